namespace Enterprise.Common.Interop.Interfaces;

using System;
using System.Collections.Generic;

public interface IInteropLogger
{
    void LogError(string message);
}

public interface ICrashDumpToProvidedDirectoryCreator
{
    /// <summary>
    /// The tests pass IntPtr.Zero here. A dump that cannot be written is reported to the logger
    /// rather than thrown.
    /// </summary>
    void CreateDumpForStructuredException(IntPtr exceptionPointers, string dumpDirectory);
}

public interface ICrashProducer
{
    void ProduceAccessViolation();
}

public interface IAdObjectPicker
{
    IEnumerable<ObjectSelection> PickObjects(IntPtr parentWindow, bool allowMultipleSelection,
        ScopeDescription[]? scopes, string[]? attributeNamesToFetch);
}

public class ScopeDescription
{
}

public record ObjectSelection(string Name, IReadOnlyDictionary<string, object?> FetchedAttributes);
