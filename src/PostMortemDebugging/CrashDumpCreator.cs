namespace Enterprise.Common.Interop.PostMortemDebugging;

using System;
using System.IO;
using System.Runtime.InteropServices;

using Interfaces;

public partial class CrashDumpCreator : ICrashDumpToProvidedDirectoryCreator, IDisposable
{
    /// <summary>
    /// Native implementation owned by this instance; DisposeSubobjects releases it and sets the
    /// field to null.
    /// </summary>
    private unsafe CrashDumpCreatorImplementation* pimpl_;

    #region CrashDumpCreator, RAII-related code

    public CrashDumpCreator(IInteropLogger logger,
                            int maximumDumpsCount,
                            [MarshalAs(UnmanagedType.U1)]
                            bool addSeDebugPrivilege)
    {
        Initialize(logger, maximumDumpsCount, addSeDebugPrivilege);
    }

    public CrashDumpCreator(IInteropLogger logger, int maximumDumpsCount)
    {
        Initialize(logger, maximumDumpsCount, false);
    }

    public CrashDumpCreator(IInteropLogger logger)
    {
        // Uses DefaultMaxDumpCount (3) and does not request the debug privilege.
        Initialize(logger, DefaultMaxDumpCount, false);
    }

    unsafe void Initialize(IInteropLogger logger, int maximumDumpsCount, bool addSeDebugPrivilege)
    {
        pimpl_ = (CrashDumpCreatorImplementation*)Marshal.AllocHGlobal(sizeof(CrashDumpCreatorImplementation));
        pimpl_->logger_ = GCHandle.Alloc(logger);
        pimpl_->maximumDumpsCount_ = maximumDumpsCount;
        pimpl_->addSeDebugPrivilege_ = addSeDebugPrivilege;
    }

    void DisposeSubobjects()
    {
        unsafe
        {
            if(pimpl_ is not null)
            {
                NativeGlobals.DeallocateCreatorImplementation(pimpl_);
            }

            // Nulling pimpl_ makes repeated Dispose calls skip deallocation.
            pimpl_ = null;
        }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if(disposing)
        {
            DisposeSubobjects();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    // Runs in a failing process, so it never throws.
    public unsafe void CreateDumpForStructuredException(IntPtr exceptionPointers, string dumpDirectory)
    {
        IInteropLogger logger = (IInteropLogger)pimpl_->logger_.Target!;

        try
        {
            if(pimpl_->addSeDebugPrivilege_ && !Environment.IsPrivilegedProcess)
            {
                logger.LogError("The debug privilege could not be added");
            }

            Directory.CreateDirectory(dumpDirectory);

            // The names sort by time; with the new one at most maximumDumpsCount_ stay.
            string[] dumps = Directory.GetFiles(dumpDirectory, "*.dmp");
            Array.Sort(dumps, StringComparer.Ordinal);

            for(int i = 0; i <= dumps.Length - pimpl_->maximumDumpsCount_; i++)
            {
                File.Delete(dumps[i]);
            }

            int id = Environment.ProcessId;
            string fileName = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}_{id}.dmp";

            DbgHelp.MiniDumpWriteDump(id, Path.Combine(dumpDirectory, fileName), exceptionPointers);
        }
        catch(Exception e)
        {
            logger.LogError("Dump not written: " + e.Message);
        }
    }

    /// <summary>
    /// Static and not readonly, so changing it affects every later one-argument construction.
    /// </summary>
    private static int DefaultMaxDumpCount = 3;
};
