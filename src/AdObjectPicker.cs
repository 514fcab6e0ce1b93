namespace Enterprise.Common.Interop;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Interfaces;

public class AdObjectPicker : IAdObjectPicker
{
    /// <summary>
    /// Forwards to NativeGlobals.PickObjects as is; null scopes or attribute names are passed
    /// through unchanged.
    /// </summary>
    public virtual IEnumerable<ObjectSelection> PickObjects(IntPtr parentWindow,
              [MarshalAs(UnmanagedType.U1)]
              bool allowMultipleSelection,
              ScopeDescription[]? scopes,
              string[]? attributeNamesToFetch)
    {
        return NativeGlobals.PickObjects(parentWindow, allowMultipleSelection, scopes, attributeNamesToFetch);
    }
}
