namespace Enterprise.Common.Interop;

using System;
using System.Runtime.InteropServices;

using Interfaces;

public class ExecuterWithDumpCreation
{
    public static unsafe void Execute(Action action, ICrashDumpToProvidedDirectoryCreator crashDumpCreator,
        string dumpDirectory)
    {
        try
        {
            action();
        }
        catch when(ExceptionFilter((_EXCEPTION_POINTERS*)Marshal.GetExceptionPointers(), crashDumpCreator,
            dumpDirectory) != 0)
        {
        }
    }

    private unsafe static int ExceptionFilter(_EXCEPTION_POINTERS* exceptionPointers,
         ICrashDumpToProvidedDirectoryCreator crashDumpCreator,
                                              string dumpDirectory)
    {
        crashDumpCreator.CreateDumpForStructuredException((IntPtr)exceptionPointers, dumpDirectory);

        // Zero means continue search: the dump is written first, then outer handlers still see the
        // exception.
        return 0;
    }
};
