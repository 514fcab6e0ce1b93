namespace Enterprise.Common.Interop.Tests;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Interfaces;
using PostMortemDebugging;
using Xunit;

public class Tests : IInteropLogger
{
    private readonly List<string> logged_ = [];

    void IInteropLogger.LogError(string message)
    {
        logged_.Add(message);
    }

    [Fact]
    public void ExampleDumpsTheCaughtAndTheUnhandledException()
    {
        // The dumps folder does not exist yet, so the dump code must create it.
        string dir = Directory.CreateTempSubdirectory().FullName + "/dumps";
        using Process example = Process.Start(new ProcessStartInfo("dotnet",
            ["run", "../../../../example/Example.cs", dir]) { RedirectStandardInput = true, RedirectStandardOutput = true })!;
        // With stdin closed, the picker gets no input and the example does not wait.
        example.StandardInput.Close();

        // Output is read to the end before WaitForExit, so a full pipe cannot stall the child.
        Assert.Contains("Caught after its dump", example.StandardOutput.ReadToEnd());
        example.WaitForExit();
        Assert.Equal(2, Directory.GetFiles(dir, "*.dmp").Length);
    }

    [Fact]
    public void CreatorKeepsTheNewestDumpsAndLogsWhenItFails()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        using CrashDumpCreator creator = new(this, 2);
        creator.CreateDumpForStructuredException(IntPtr.Zero, dir);
        string first = Directory.GetFiles(dir).Single();
        creator.CreateDumpForStructuredException(IntPtr.Zero, dir);
        creator.CreateDumpForStructuredException(IntPtr.Zero, dir);

        string[] dumps = Directory.GetFiles(dir, "*.dmp");
        Assert.Equal(2, dumps.Length);
        // The limit is 2, so the third dump removes the oldest.
        Assert.DoesNotContain(first, dumps);
        // A path below a file cannot be a directory, so the write fails and is logged.
        creator.CreateDumpForStructuredException(IntPtr.Zero, dumps[0] + "/x");
        Assert.StartsWith("Dump not written", Assert.Single(logged_));
    }

    [Theory]
    [InlineData("nobody; root;none", true, "nobody 65534,root 0")]
    [InlineData("nobody;root", false, "nobody 65534")]
    [InlineData(" ", true, "")]
    public void PickerReturnsTheTypedUsers(string typed, bool multiple, string expected)
    {
        Console.SetIn(new StringReader(typed));
        IEnumerable<ObjectSelection> picked = new AdObjectPicker().PickObjects(IntPtr.Zero, multiple, null, ["uidNumber"]);
        Assert.Equal(expected, string.Join(",", picked.Select(o => o.Name + " " + o.FetchedAttributes["uidNumber"])));
    }
}
