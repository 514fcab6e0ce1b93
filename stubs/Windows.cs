// Stand-ins for Windows parts: DbgHelp for dbghelp.dll, handing on to the .NET runtime's dump writer;
// DsObjectPicker for the object picker dialog, over this machine's users.
namespace Enterprise.Common.Interop;

using System;
using System.IO;
using System.Linq;

using Interfaces;
using Microsoft.Diagnostics.NETCore.Client;

internal static class DbgHelp
{
    public static void MiniDumpWriteDump(int processId, string fileName, IntPtr exceptionPointers)
    {
        new DiagnosticsClient(processId).WriteDump(DumpType.Normal, fileName);
    }
}

internal class DsObjectPicker(bool multiSelect, string[] attributeNames)
{
    // The columns of /etc/passwd; scopes are not used: the one directory is this machine.
    private static readonly string[] columns_ =
        ["uid", "userPassword", "uidNumber", "gidNumber", "gecos", "homeDirectory", "loginShell"];

    public ObjectSelection[]? InvokeDialog(IntPtr parentWindow)
    {
        string[] names = (Console.ReadLine() ?? "").Split(';',
            StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

        if(names.Length == 0)
        {
            return null;
        }

        string[][] users = File.ReadAllLines("/etc/passwd").Select(l => l.Split(':')).ToArray();

        return names.SelectMany(n => users.Where(u => u[0] == n)).Take(multiSelect ? names.Length : 1).Select(u =>
            new ObjectSelection(u[0], attributeNames.ToDictionary(a => a, a =>
                (object?)(Array.IndexOf(columns_, a) is var i and >= 0 ? u[i] : null)))).ToArray();
    }
}
