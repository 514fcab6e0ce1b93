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
        int t;
        IntPtr a = (IntPtr)exceptionPointers;

        crashDumpCreator.CreateDumpForStructuredException(a, dumpDirectory);

        // Zero means continue search: the dump is written first, then outer handlers still see the
        // exception.
        t = 0;

        return t;
    }
};
