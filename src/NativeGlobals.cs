namespace Enterprise.Common.Interop;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Interfaces;

internal struct _EXCEPTION_POINTERS
{
}

internal static class CrashDumpNativeTypes
{
    internal struct ExceptionFilterParametersHolder
    {
        public GCHandle crashDumpCreator_;
        public GCHandle dumpDirectory_;
    }
}

internal struct CrashDumpCreatorImplementation
{
    public GCHandle logger_;
    public int maximumDumpsCount_;
    public bool addSeDebugPrivilege_;
}

internal static unsafe class NativeGlobals
{
    public static CrashDumpNativeTypes.ExceptionFilterParametersHolder* ExceptionFilterParameters;

    /// <summary>
    /// The handle sits inside the unmanaged block, so it must be freed before the block itself.
    /// </summary>
    public static void DeallocateCreatorImplementation(CrashDumpCreatorImplementation* implementation)
    {
        implementation->logger_.Free();
        Marshal.FreeHGlobal((IntPtr)implementation);
    }

    /// <summary>
    /// Both handles are read from the block, so they are freed before FreeHGlobal.
    /// </summary>
    public static void DeallocateFilterParametersHolder(CrashDumpNativeTypes.ExceptionFilterParametersHolder* holder)
    {
        holder->crashDumpCreator_.Free();
        holder->dumpDirectory_.Free();
        Marshal.FreeHGlobal((IntPtr)holder);
    }

    public static IEnumerable<ObjectSelection> PickObjects(IntPtr parentWindow, bool allowMultipleSelection,
        ScopeDescription[]? scopes, string[]? attributeNamesToFetch)
    {
        // Null attribute names mean none are fetched, and a null dialog result becomes an empty
        // sequence for the caller.
        return new DsObjectPicker(allowMultipleSelection, attributeNamesToFetch ?? []).InvokeDialog(parentWindow) ?? [];
    }
}
