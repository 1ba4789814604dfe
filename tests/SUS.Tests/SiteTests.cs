// The report site's jobs, over HTTP against the running site, on data each test puts in the database.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SiteTests
{
    /// <summary>
    /// Each test gets a new Browser; the site itself is started only once, by the static field.
    /// </summary>
    readonly Browser browser = new Browser();

    public SiteTests() => Db.Reset();

    static int Count(string page, string pattern) => Regex.Matches(page, pattern).Count;

    // Twelve clients S01..S12, each with one entry, in two logs and three languages; S01 and S02
    // installed (status s and r), S03 failed an install, S04 did something else.
    static void AddReports()
    {
        // After Reset these two logs get IDs 1 and 2, the values AddEntry uses below.
        Db.Exec("INSERT INTO susLogs (susLogName, susLogDateTime, susLogSize) VALUES ('h_a.log', 1, 1), ('h_b.log', 2, 2)");
        string[] activity = { "i", "i", "i", "d" }, status = { "s", "r", "f", "s" }, language = { "en", "de", "fr" };
        for (int i = 0; i < 12; i++)
        {
            string id = "S" + (i + 1).ToString("00");
            Db.AddClient(null, id, "192.0.2." + (i + 1));
            // For example, i=0 gives S01 in log 1 with i, s, en; i=2 gives S03 in log 1 with i, f,
            // fr; i=3 gives S04 in log 2 with d, s, en. Languages cycle en, de, fr, so each
            // language has four clients.
            Db.AddEntry(1 + i % 2, id, "192.0.2." + (i + 1), i < 4 ? activity[i] : "d", i < 4 ? status[i] : "s", language[i % 3]);
        }
    }

    [Fact]
    public void DefaultShowsTheFourCounts()
    {
        AddReports();
        string page = browser.Get("Default.aspx");
        Assert.Contains("<span id=\"lblClients\">12</span>", page);
        Assert.Contains("<span id=\"lblLogs\">2</span>", page);
        Assert.Contains("<span id=\"lblLang\">3</span>", page);
        Assert.Contains("<span id=\"lblInstalls\">2</span>", page);
    }

    [Fact]
    public void SummaryViewsListWhatTheirQueriesSelectAndPage()
    {
        AddReports();
        // S01 now has two entries, yet the Clients view still lists twelve clients: ten on the
        // first page and two on page 2. The All view lists thirteen entries, so its page 2 holds
        // three.
        Db.AddEntry(1, "S01", "192.0.2.1", "d", "s", "en");
        Assert.Equal(10, Count(browser.Get("SUSSummary.aspx?View=Clients"), "SUSDetail.aspx\\?ClientSUSID="));
        Assert.Equal(2, Count(browser.PostBack("2"), "SUSDetail.aspx\\?ClientSUSID="));
        Assert.Equal(2, Count(browser.Get("SUSSummary.aspx?View=Logs"), "SUSDetail.aspx\\?ClientSUSID="));
        Assert.Equal(3, Count(browser.Get("SUSSummary.aspx?View=Lang"), "SUSDetail.aspx\\?ClientSUSID="));
        string installs = browser.Get("SUSSummary.aspx?View=Installs");
        Assert.Equal(new[] { "S01", "S02" }, Regex.Matches(installs, @"ClientSUSID=(S\d\d)").Select(m => m.Groups[1].Value));
        browser.Get("SUSSummary.aspx?View=All");
        Assert.Equal(3, Count(browser.PostBack("2"), "SUSDetail.aspx\\?ClientSUSID="));
    }

    [Fact]
    public void DetailListsThatClientsEntriesOnly()
    {
        AddReports();
        Db.AddEntry(2, "S05", "192.0.2.50", "d", "s", "en");
        string page = browser.Get("SUSDetail.aspx?ClientSUSID=S05");
        // S05 has two entries, the one from AddReports and the one added above. The pattern below
        // matches every other ID from S01 to S12: 0[1-46-9] covers 01–04 and 06–09, and 1\d covers
        // 10–12.
        Assert.Equal(2, Count(page, "<td>S05</td>"));
        Assert.Equal(0, Count(page, @"<td>S(0[1-46-9]|1\d)</td>"));
    }

    [Fact]
    public void SearchComparesAFieldWithAPageSizeAndPages()
    {
        AddReports();
        // Adds S13 to S30, one entry each, for thirty entries in all.
        for (int i = 13; i <= 30; i++) Db.AddEntry(1, "S" + i, "192.0.2." + i, "d", "s", "en");
        string Search(string field, string oper, string keyword, string size)
        {
            browser.Get("SUSSearch.aspx");
            // Posts with no event target but with btnSearch's value, so the button's click handler
            // runs.
            return browser.PostBack(null, 0, ("cmbSearchField", field), ("cmbOperator", oper), ("txtKeyword", keyword), ("cmbPageSize", size), ("btnSearch", "Search"));
        }
        Assert.Equal(new[] { "S05" }, Regex.Matches(Search("ClientSUSID", "eq", "S05", "10"), @"<td>(S\d\d)</td>").Select(m => m.Groups[1].Value));
        // Every entry except S05 matches: 29 in all, 25 on the first page and 4 on page 2.
        Assert.Equal(25, Count(Search("ClientSUSID", "dneq", "S05", "25"), @"<td>S\d\d</td>"));
        // The search fields are sent again, because Browser carries only the hidden fields from
        // page to page.
        Assert.Equal(4, Count(browser.PostBack("2", 0, ("cmbSearchField", "ClientSUSID"), ("cmbOperator", "dneq"), ("txtKeyword", "S05"), ("cmbPageSize", "25")), @"<td>S\d\d</td>"));
        // A new search from the second page, with fewer results, starts again on the first.
        Assert.Equal(1, Count(browser.PostBack(null, 0, ("cmbSearchField", "ClientSUSID"), ("cmbOperator", "eq"), ("txtKeyword", "S05"), ("cmbPageSize", "25"), ("btnSearch", "Search")), @"<td>S05</td>"));
        // Ten IDs, S10 to S19, contain "S1".
        Assert.Equal(10, Count(Search("ClientSUSID", "IsLike", "S1", "50"), @"<td>S1\d</td>"));
    }

    [Fact]
    public void AddTaskAddsTheTask()
    {
        browser.Get("SUSAddTask.aspx");
        string page = browser.PostBack(null, 0, ("txtHost", "web1"), ("txtLogPath", "/srv/logs"), ("btnAdd", "Add"));
        Assert.Contains("The task was added to database.", page);
        Assert.Equal("web1|/srv/logs", string.Join("|", Db.Rows("SELECT susHost, susLogPath FROM susLogTasks").Single()));
        Assert.Contains("web1 / /srv/logs", browser.Get("SUSUpdLogTasks.aspx"));
    }

    [Fact]
    public void LogTasksEditUpdateCancelAndDelete()
    {
        Db.Exec("INSERT INTO susLogTasks (susHost, susLogPath) VALUES ('web1', '/a'), ('web2', '/b')");
        browser.Get("SUSUpdLogTasks.aspx");
        // Occurrence 1 is the second row, web2 with ID 2, which is updated to web3 and /c.
        browser.PostBack("Edit", 1);
        browser.PostBack("Update", 0, (browser.FieldName("Host"), "web3"), (browser.FieldName("LogPath"), "/c"));
        Assert.Contains("web3 / /c", browser.Page);
        browser.PostBack("Edit", 0);
        // Cancel posts changed values, but the database below keeps web1 and /a.
        browser.PostBack("Cancel", 0, (browser.FieldName("Host"), "lost"), (browser.FieldName("LogPath"), "/lost"));
        Assert.Equal("1 web1 /a|2 web3 /c", string.Join("|", Db.Rows("SELECT susLogTaskID, susHost, susLogPath FROM susLogTasks ORDER BY 1").Select(r => string.Join(" ", r))));
        // Deleting is done by posting the custom_action and custom_deleteID fields directly, with
        // no event target.
        browser.PostBack(null, 0, ("custom_action", "delete"), ("custom_deleteID", "1"));
        Assert.DoesNotContain("web1", browser.Page);
        Assert.Equal(2, Db.Scalar("SELECT susLogTaskID FROM susLogTasks"));
        // After row 1 was deleted, these get IDs 3 to 12, making eleven rows; page 2's first Edit
        // is ID 12, so the update must reach that row and not one on page 1.
        for (int i = 3; i <= 12; i++) Db.Exec("INSERT INTO susLogTasks (susHost, susLogPath) VALUES (@p0, '/p')", "web" + i);
        browser.Get("SUSUpdLogTasks.aspx");
        browser.PostBack("2");
        browser.PostBack("Edit", 0);
        browser.PostBack("Update", 0, (browser.FieldName("Host"), "web13"), (browser.FieldName("LogPath"), "/d"));
        Assert.Equal("2 web3 /c|12 web13 /d", string.Join("|", Db.Rows("SELECT susLogTaskID, susHost, susLogPath FROM susLogTasks WHERE susLogTaskID IN (2, 12)").Select(r => string.Join(" ", r))));
    }

    [Fact]
    public void CompNameUpdateSavesOnFirstAndLaterPages()
    {
        AddReports();
        browser.Get("SUSUpdCompName.aspx");
        // The second row is CompID 2, and page 2's first row is CompID 11, as the expected result
        // shows.
        browser.PostBack("Edit", 1);
        browser.PostBack("Update", 0, (browser.FieldName("CompName"), "WS02"), (browser.FieldName("IP"), "198.51.100.2"));
        browser.PostBack("2");
        browser.PostBack("Edit", 0);
        browser.PostBack("Update", 0, (browser.FieldName("CompName"), "WS11"), (browser.FieldName("IP"), "198.51.100.11"));
        Assert.Equal("2 WS02 198.51.100.2|11 WS11 198.51.100.11",
            string.Join("|", Db.Rows("SELECT CompID, CompName, CompLastIP FROM susClientNodes WHERE CompName IS NOT NULL ORDER BY 1").Select(r => string.Join(" ", r))));
    }

    [Theory]
    [InlineData("SUSAdmin.aspx", "Administration")]
    [InlineData("SUSHelp.aspx", "Help")]
    [InlineData("sitemap.aspx", "Site map")]
    public void StaticPagesAnswer(string url, string title) => Assert.Contains("<h1>" + title + "</h1>", browser.Get(url));
}
