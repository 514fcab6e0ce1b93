#:project ../src/Enterprise.Common.Interop.csproj

using System;

using Enterprise.Common.Interop;
using Enterprise.Common.Interop.Interfaces;
using Enterprise.Common.Interop.PostMortemDebugging;

// args[0] is the directory that both kinds of dump go to.
string dumpDirectory = args[0];
CrashDumpCreator creator = new(new ConsoleLogger());

using var handler = new CrashDumpCreatingUnhandledExceptionsHandler(creator, dumpDirectory);

foreach(ObjectSelection o in new AdObjectPicker().PickObjects(IntPtr.Zero, true, null, ["gidNumber"]))
{
    Console.WriteLine($"{o.Name} gidNumber {o.FetchedAttributes["gidNumber"]}");
}

try
{
    // Execute writes a dump, and the exception still reaches the catch below.
    ExecuterWithDumpCreation.Execute(new CrashProducer().ProduceAccessViolation, creator, dumpDirectory);
}
catch(NullReferenceException)
{
    Console.WriteLine("Caught after its dump");
}

// Left uncaught, so the handler above writes the second dump that the test counts.
new CrashProducer().ProduceAccessViolation();

class ConsoleLogger : IInteropLogger
{
    public void LogError(string message)
    {
        Console.Error.WriteLine(message);
    }
}
