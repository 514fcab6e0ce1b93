namespace Enterprise.Common.Interop.PostMortemDebugging;

using System;
using System.Runtime.InteropServices;

public class CrashDumpCreatingUnhandledExceptionsHandler : IDisposable
{
    unsafe void DisposeSubobjects()
    {
        // The holder lives in a static on NativeGlobals, so disposing any handler releases the one
        // shared holder.
        CrashDumpNativeTypes.ExceptionFilterParametersHolder* t = NativeGlobals.ExceptionFilterParameters;

        void* a;

        if(t is not null)
        {
            a = NativeGlobals.DeallocateFilterParametersHolder(t, 1U);
        }
        else
        {
            a = null;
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
