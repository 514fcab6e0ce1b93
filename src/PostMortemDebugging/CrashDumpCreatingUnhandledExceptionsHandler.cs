namespace Enterprise.Common.Interop.PostMortemDebugging;

using System;
using System.Runtime.InteropServices;

using Interfaces;

public class CrashDumpCreatingUnhandledExceptionsHandler : IDisposable
{
    static unsafe CrashDumpCreatingUnhandledExceptionsHandler()
    {
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            CrashDumpNativeTypes.ExceptionFilterParametersHolder* t = NativeGlobals.ExceptionFilterParameters;

            if(t is not null)
            {
                ((ICrashDumpToProvidedDirectoryCreator)t->crashDumpCreator_.Target!).
                    CreateDumpForStructuredException(Marshal.GetExceptionPointers(), (string)t->dumpDirectory_.Target!);
            }
        };
    }

    public unsafe CrashDumpCreatingUnhandledExceptionsHandler(ICrashDumpToProvidedDirectoryCreator crashDumpCreator,
        string dumpDirectory)
    {
        var t = (CrashDumpNativeTypes.ExceptionFilterParametersHolder*)
            Marshal.AllocHGlobal(sizeof(CrashDumpNativeTypes.ExceptionFilterParametersHolder));

        t->crashDumpCreator_ = GCHandle.Alloc(crashDumpCreator);
        t->dumpDirectory_ = GCHandle.Alloc(dumpDirectory);
        NativeGlobals.ExceptionFilterParameters = t;
    }

    unsafe void DisposeSubobjects()
    {
        // The holder lives in a static on NativeGlobals, so disposing any handler releases the one
        // shared holder.
        CrashDumpNativeTypes.ExceptionFilterParametersHolder* t = NativeGlobals.ExceptionFilterParameters;

        if(t is not null)
        {
            NativeGlobals.DeallocateFilterParametersHolder(t);
        }

        // Clearing the shared pointer makes a later Dispose skip deallocation.
        NativeGlobals.ExceptionFilterParameters = null;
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
};
