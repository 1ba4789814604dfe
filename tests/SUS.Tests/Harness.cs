// Runs the built programs as their users do: as processes, and the site over HTTP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Harness
{
    /// <summary>
    /// The root is found once for the whole run, when Harness is first used.
    /// </summary>
    public static readonly string Root = FindRoot(AppContext.BaseDirectory);

    /// <summary>
    /// Walks up from the test binary's folder to the first folder that holds SUS.slnx. If no folder
    /// does, GetDirectoryName of the file-system root returns null and Path.Combine throws.
    /// </summary>
    static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "SUS.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir));

    public static string Run(string file, string args, Dictionary<string, string> env = null, int seconds = 120)
    {
        var info = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
        foreach (var pair in env ?? new Dictionary<string, string>()) info.Environment[pair.Key] = pair.Value;
        using var process = Process.Start(info);
        // Closing stdin at once means a child that reads input gets end of input instead of
        // waiting forever.
        process.StandardInput.Close();
        // stderr is drained asynchronously while stdout is read to its end. This way neither pipe
        // can fill up and stall the child, and the stderr text is ready for the failure message.
        var stderr = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        // WaitForExit takes milliseconds, so the default of 120 seconds becomes 120000 ms; a run
        // that outlasts it fails the test.
        Assert.True(process.WaitForExit(seconds * 1000), file + " did not end");
        Assert.True(process.ExitCode == 0, file + " " + args + " failed: " + output + stderr.Result);
        return output;
    }
}

// The database, straight through MariaDB: the tests put their data in and read it back here.
static class Db
{
    /// <summary>
    /// The static constructor runs start.sh once per test run, the first time any Db member is
    /// used, so the database is up before the first query.
    /// </summary>
    static Db() => Harness.Run(Path.Combine(Harness.Root, "stubs/SqlServer/start.sh"), "");

    /// <summary>
    /// TRUNCATE also resets MariaDB's AUTO_INCREMENT counters. The IDs the tests expect, such as
    /// CompID 2 and 11 or susLogTaskID 1 and 2, rely on numbering starting at 1 again.
    /// </summary>
    public static void Reset() => Exec("TRUNCATE susLogEntry; TRUNCATE susLogs; TRUNCATE susClientNodes; TRUNCATE susLogTasks");

    public static List<object[]> Rows(string sql, params object[] values)
    {
        using var connection = new MySqlConnection("Server=127.0.0.1;Port=3307;User ID=sus;Password=sus;Database=SUSReport");
        connection.Open();
        var command = new MySqlCommand(sql, connection);
        // Values bind by position: the first is @p0, the second @p1, and so on.
        for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        using var reader = command.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// Exec runs the statement through Rows and discards whatever rows come back.
    /// </summary>
    public static void Exec(string sql, params object[] values) => Rows(sql, values);

    /// <summary>
    /// Returns the first column of the first row; a query with no rows makes the indexer throw.
    /// </summary>
    public static object Scalar(string sql, params object[] values) => Rows(sql, values)[0][0];

    public static void AddClient(string name, string susid, string ip) =>
        Exec("INSERT INTO susClientNodes (CompName, CompSUSID, CompLastIP) VALUES (@p0, @p1, @p2)", name, susid, ip);

    public static void AddEntry(int log, string susid, string ip, string activity, string status, string language) =>
        Exec("INSERT INTO susLogEntry (susLogFileID, LogDate, LogTime, ClientSUSID, ClientIP, ClientActivity, ClientStatus, ClientLanguage) VALUES (@p0, NOW(), NOW(), @p1, @p2, @p3, @p4, @p5)",
            log, susid, ip, activity, status, language);
}

// A browser on the site: keeps the last page and posts its form back with the page's hidden fields.
class Browser
{
    /// <summary>
    /// Static, so the site is started once, by the first Browser created. Each Browser still keeps
    /// its own HttpClient, path and page.
    /// </summary>
    static readonly string Site = StartSite();
    readonly HttpClient http = new HttpClient { BaseAddress = new Uri(Site) };
    string path;
    public string Page;

    static string StartSite()
    {
        string output = Harness.Run(Path.Combine(Harness.Root, "002_SUSReport/start.sh"), "8181", seconds: 300);
        // The base address is taken from the start script's output; if that URL is not printed,
        // Value is empty and the Uri constructor throws.
        return Regex.Match(output, @"http://127\.0\.0\.1:8181/").Value;
    }

    public string Get(string url)
    {
        path = url;
        return Page = Read(http.GetAsync(url));
    }

    // Posts the form as a browser would, the event target being the control whose link has this text.
    public string PostBack(string linkText, int occurrence = 0, params (string, string)[] fields)
    {
        // Gathers every hidden input, such as the page's view state, and HTML-decodes the values,
        // because ASP.NET expects them posted back unchanged.
        var form = Regex.Matches(Page, @"<input type=""hidden"" name=""([^""]+)""[^>]*?value=""([^""]*)""")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        if (linkText != null)
            form["__EVENTTARGET"] = Regex.Matches(Page, @"__doPostBack\(&#39;([^&]+)&#39;,&#39;&#39;\)"">" + Regex.Escape(linkText) + "<")[occurrence].Groups[1].Value;
        foreach (var (name, value) in fields) form[name] = value;
        // Posts back to the path of the last Get, and the answer becomes the new Page.
        return Page = Read(http.PostAsync(path, new FormUrlEncodedContent(form)));
    }

    /// <summary>
    /// Returns the full form name ending in "$" plus the id, which is how a control inside a grid
    /// row is named; it is empty when no such field exists.
    /// </summary>
    public string FieldName(string id) => Regex.Match(Page, @"name=""([^""]*\$" + id + @")""").Groups[1].Value;

    static string Read(System.Threading.Tasks.Task<HttpResponseMessage> request)
    {
        var response = request.Result;
        string body = response.Content.ReadAsStringAsync().Result;
        // A response outside the 2xx range fails the test, with the body as the message.
        Assert.True(response.IsSuccessStatusCode, body);
        return body;
    }
}
