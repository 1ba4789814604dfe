// The console program susid (001_SUSIDCLI), run as a process under Mono.
using System.Collections.Generic;
using System.IO;
using Xunit;

public class SusIdTests
{
    static readonly string Exe = Path.Combine(Harness.Root, "001_SUSIDCLI/bin/Debug/net48/SUSIDCLI.exe");

    /// <summary>
    /// Builds a fresh registry tree in a new temp directory on each call. WS01 holds one byte-array
    /// value under the update key, WS02 has only an empty LocalMachine folder, and WS03 has no
    /// folder at all.
    /// </summary>
    public static string Registry()
    {
        string root = Directory.CreateTempSubdirectory("registry").FullName;
        AddKey(root, "WS01", "software/microsoft/windows/currentversion/windowsupdate", "PingID", "bytearray", "BasAEA==");
        Directory.CreateDirectory(Path.Combine(root, "WS02/LocalMachine"));
        return root;
    }

    public static void AddKey(string root, string machine, string key, string name, string type, string value)
    {
        // The layout is root/machine/LocalMachine/key, and each key's values sit in one values.xml
        // file.
        string folder = Path.Combine(root, machine, "LocalMachine", key);
        Directory.CreateDirectory(folder);
        // Name, type and value are inserted into the XML unescaped, so they must not contain
        // quotes or angle brackets.
        File.WriteAllText(Path.Combine(folder, "values.xml"), $"<values><value name=\"{name}\" type=\"{type}\">{value}</value></values>");
    }

    /// <summary>
    /// Each run gets its own tree, passed to the mono process through SUS_REMOTE_REGISTRY.
    /// </summary>
    static string SusId(string args) => Harness.Run("mono", Exe + " " + args, new Dictionary<string, string> { ["SUS_REMOTE_REGISTRY"] = Registry() });

    [Fact]
    public void NoArgumentPrintsTheUsage() => Assert.StartsWith("SUS Client ID\nUsage:  susid <computername or address>\n", SusId(""));

    [Fact]
    public void PrintsThePingIdAsHex() => Assert.Equal("05AB0010", SusId("WS01"));

    [Fact]
    public void ReportsAMissingMachineAndAMissingKey()
    {
        // WS03 has no machine folder, while WS02 has the machine folder but lacks the key.
        Assert.StartsWith("System.IO.IOException: The network path was not found.", SusId("WS03"));
        Assert.StartsWith("System.NullReferenceException", SusId("WS02"));
    }
}
