// The reporting service (003_SUSReportingSvc), started by its start script under mono-service on
// settings and folders each test makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class ServiceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own temporary folder with
    /// logs, registry, app, temp and proc inside.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("susrptsvc").FullName;
    readonly string logs, registry;

    public ServiceTests()
    {
        // Runs before every test, so each test starts with empty tables and IDs counting from 1.
        Db.Reset();
        logs = Directory.CreateDirectory(Path.Combine(dir, "logs")).FullName;
        registry = Directory.CreateDirectory(Path.Combine(dir, "registry")).FullName;
    }

    void Start(bool deleteAfterProc = true)
    {
        string app = Directory.CreateDirectory(Path.Combine(dir, "app")).FullName;
        string build = Path.Combine(Harness.Root, "003_SUSReportingSvc/bin/Debug/net48");
        File.Copy(Path.Combine(build, "SUSRptSvc.exe"), Path.Combine(app, "SUSRptSvc.exe"));
        // The exe and its config are copied into a per-test app folder. The temp and processed
        // folders are pointed into the test folder, DeleteAfterProc is set from the argument, and
        // every quoted "300" and "600" in the config text becomes "1" and "3".
        File.WriteAllText(Path.Combine(app, "SUSRptSvc.exe.config"), File.ReadAllText(Path.Combine(build, "SUSRptSvc.exe.config"))
            .Replace("/var/tmp/SUSRptSvc/Temp", dir + "/temp").Replace("/var/tmp/SUSRptSvc/Processed", dir + "/proc")
            .Replace("\"DeleteAfterProc\" value=\"true\"", "\"DeleteAfterProc\" value=\"" + deleteAfterProc.ToString().ToLower() + "\"")
            .Replace("\"300\"", "\"1\"").Replace("\"600\"", "\"3\""));
        // SUS_REMOTE_REGISTRY points the registry stub at this test's registry folder, where
        // AddKey writes the remote machines' values.
        Harness.Run(Path.Combine(Harness.Root, "003_SUSReportingSvc/start.sh"), app, new Dictionary<string, string> { ["SUS_REMOTE_REGISTRY"] = registry });
    }

    public void Dispose()
    {
        string lockFile = Path.Combine(dir, "app/SUSRptSvc.lock");
        // The lock file holds the id of the service process, which is passed to kill. With no lock
        // file, nothing is stopped.
        if (File.Exists(lockFile)) Harness.Run("kill", File.ReadAllText(lockFile).Trim());
    }

    static void WaitFor(Func<bool> condition)
    {
        // Checks up to 60 times, 500 ms apart, about 30 seconds in all, then asserts once more, so
        // a condition met on the very last check still passes.
        for (int i = 0; i < 60 && !condition(); i++) Thread.Sleep(500);
        Assert.True(condition());
    }

    /// <summary>
    /// MariaDB returns COUNT(*) as a 64-bit integer, hence the cast to long.
    /// </summary>
    static long Count(string table) => (long)Db.Scalar("SELECT COUNT(*) FROM " + table);

    /// <summary>
    /// Writes an IIS-style W3C log: two header lines, with #Fields naming the columns, then the
    /// given lines, each ending in CRLF.
    /// </summary>
    void WriteLog(string name, params string[] lines) =>
        File.WriteAllText(Path.Combine(logs, name), "#Software: IIS\r\n#Fields: date time c-ip cs-method cs-uri-stem cs-uri-query sc-status\r\n" + string.Join("\r\n", lines) + "\r\n");

    const string Report1 = "2026-12-01 10:00:00 192.0.2.10 GET /wutrack.bin V=4.0&U=05ab0010&C=c&A=i&I=item1&P=s&L=en&S=0&M=hello%20world 200";
    const string Report2 = "2026-12-01 10:05:00 192.0.2.11 GET /wutrack.bin V=4.1&U=0000ff01&C=c&A=d&I=item2&P=f&L=de&S=80070005&&M=none& 200";

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ImportsTheLogsOfEachTask(bool deleteAfterProc)
    {
        Start(deleteAfterProc);
        Thread.Sleep(4000); // past the first import cycle, run with no task and no temp folder, as on a new install
        Db.Exec("INSERT INTO susLogTasks (susHost, susLogPath) VALUES ('web1', @p0)", logs);
        WriteLog("ex1.log", Report1, "2026-12-01 10:01:00 192.0.2.12 GET /content/other.cab - 200", Report2);
        // Three lines are written, but the other.cab request is not a /wutrack.bin report, so only
        // two entries are expected.
        WaitFor(() => Count("susLogEntry") == 2);
        Assert.Equal("web1_ex1.log", Db.Scalar("SELECT susLogName FROM susLogs"));
        // The first entry by time comes from Report1: it has log ID 1 and ClientType and
        // ClientActivity in upper case. Its message %20 is decoded into a space, and ErrCode is 0
        // from S=0.
        Assert.Equal("1 2026-12-01 05ab0010 192.0.2.10 C I s 4.0 en hello world item1 0",
            string.Join(" ", Db.Rows("SELECT susLogFileID, DATE_FORMAT(LogDate, '%Y-%m-%d'), ClientSUSID, ClientIP, ClientType, ClientActivity, ClientStatus, ClientVersion, ClientLanguage, ClientMessage, ClientItem, ErrCode FROM susLogEntry ORDER BY LogTime").First()));
        // Each reporting client is added to susClientNodes with its ID and IP, in the order the
        // lines appear.
        Assert.Equal("05ab0010 192.0.2.10|0000ff01 192.0.2.11", string.Join("|", Db.Rows("SELECT CompSUSID, CompLastIP FROM susClientNodes ORDER BY CompID").Select(r => string.Join(" ", r))));
        WaitFor(() => !Directory.EnumerateFiles(dir + "/temp").Any());
        // With DeleteAfterProc false, exactly one copy named web1_ex1.*.log is left in the proc
        // folder; with true, none is.
        Assert.Equal(deleteAfterProc ? 0 : 1, Directory.Exists(dir + "/proc") ? Directory.GetFiles(dir + "/proc", "web1_ex1.*.log").Length : 0);
    }

    [Fact]
    public void SkipsAnUnchangedLogAndReimportsAChangedOne()
    {
        Db.Exec("INSERT INTO susLogTasks (susHost, susLogPath) VALUES ('web1', @p0)", logs);
        WriteLog("ex1.log", Report1);
        Start();
        WaitFor(() => Count("susLogEntry") == 1);
        // Waits over several cycles; the unchanged count shows that an unchanged file is not
        // imported again.
        Thread.Sleep(3000);
        Assert.Equal(1, Count("susLogEntry"));
        WriteLog("ex1.log", Report1, Report2);
        WaitFor(() => Count("susLogEntry") == 2);
        // Marks every row; if a later cycle deleted and re-imported the entries, the mark would be
        // gone.
        Db.Exec("UPDATE susLogEntry SET ClientMessage = 'kept'");
        Thread.Sleep(3000);
        Assert.Equal(2, Count("susLogEntry"));
        Assert.Equal(2, Count("susLogEntry WHERE ClientMessage = 'kept'"));
        // Even after the file changed, the log is still recorded in a single susLogs row.
        Assert.Equal(1, Count("susLogs"));
    }

    [Fact]
    public void LooksUpTheNamesOfClientsWhosePingIdMatches()
    {
        foreach (var (ip, susid) in new[] { ("192.0.2.10", "05ab0010"), ("192.0.2.11", "0000ff01"), ("192.0.2.12", "0000ff02") })
            Db.AddClient(null, susid, ip);
        Start();
        Thread.Sleep(1000);
        SusIdTests.AddKey(registry, "192.0.2.10", "software/microsoft/windows/currentversion/windowsupdate", "PingID", "bytearray", "BasAEA==");
        SusIdTests.AddKey(registry, "192.0.2.10", "system/currentcontrolset/control/computername/activecomputername", "ComputerName", "string", "WS10");
        SusIdTests.AddKey(registry, "192.0.2.11", "software/microsoft/windows/currentversion/windowsupdate", "PingID", "bytearray", "BasAEA==");
        SusIdTests.AddKey(registry, "192.0.2.11", "system/currentcontrolset/control/computername/activecomputername", "ComputerName", "string", "WS11");
        WaitFor(() => Count("susClientNodes WHERE CompName IS NOT NULL") > 0);
        // Waits further after the first name appears, so that a wrong name written in a later
        // cycle would still show up in the assertion below.
        Thread.Sleep(3000);
        Assert.Equal("05ab0010 WS10", string.Join("|", Db.Rows("SELECT CompSUSID, CompName FROM susClientNodes WHERE CompName IS NOT NULL").Select(r => string.Join(" ", r))));
    }

    [Fact]
    public void FailuresAreLoggedAndOtherTasksAndLaterCyclesStillImport()
    {
        // web0's folder does not exist, so its task fails while web1's task must still be
        // imported.
        Db.Exec("INSERT INTO susLogTasks (susHost, susLogPath) VALUES ('web0', @p0), ('web1', @p1)", dir + "/nosuch", logs);
        WriteLog("ex1.log", Report1);
        // The last line is left without its CRLF and is cut short. The count of 1 below shows that
        // this line is not imported.
        File.AppendAllText(Path.Combine(logs, "ex1.log"), "2026-12-01 10:10:00 192.0.2.13 GET /wutrack.bin"); // cut short while written
        Db.Exec("RENAME TABLE susLogTasks TO susLogTasksAway"); // the first cycles find no tasks table
        Start();
        Thread.Sleep(4000);
        Db.Exec("RENAME TABLE susLogTasksAway TO susLogTasks");
        WaitFor(() => Count("susLogEntry") == 1 && !Directory.EnumerateFiles(dir + "/temp").Any());
        Thread.Sleep(2000);
        Assert.Equal(1, Count("susLogEntry"));
        string events = string.Join("\n", Directory.GetFiles(dir + "/app/eventlog", "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        Assert.Contains("InstanceID: 3000", events);
        Assert.Contains("InstanceID: 1400", events);
        // Expects the missing folder's path directly followed by the exception's type name in the
        // event log text.
        Assert.Contains(dir + "/nosuch" + "System.IO.DirectoryNotFoundException", events);
    }
}
