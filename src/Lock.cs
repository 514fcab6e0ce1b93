namespace Enterprise.Common.Interop;

using System;
using System.Runtime.InteropServices;
using System.Threading;

internal class Lock : IDisposable
{
    private object? object_;

    #region Lock, RAII-related code

    void DisposeSubobjects()
    {
        // Must run on the thread that entered the monitor on object_, or Monitor.Exit throws
        // SynchronizationLockException.
        Monitor.Exit(this.object_);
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
};
