namespace Enterprise.Common.Interop.PostMortemDebugging;

using System;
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

    void DisposeSubobjects()
    {
        unsafe
        {
            CrashDumpCreatorImplementation* t = pimpl_;
            void* a;

            if(t is not null)
            {
                a = NativeGlobals.DeallocateCreatorImplementation(t, 1U);
            }
            else
            {
                a = null;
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

    /// <summary>
    /// Static and not readonly, so changing it affects every later one-argument construction.
    /// </summary>
    private static int DefaultMaxDumpCount = 3;
};
