/*
 * Exercises member-facing pages of a forum running in the shared Site fixture: profiles, admin
 * editing, the admin cleanup page, the visitors list, the RSS worker and the footer. Each test
 * registers its own members through Site.Member, using name prefixes unique to that test so that
 * tests sharing one database do not collide. Each then changes rows directly with Site.Sql and
 * checks the HTML that a Browser gets back. The RSS test rewrites web.config and writes the
 * shipped copy back in its finally block, so later tests see the original settings.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static ForumTests.Browser;

namespace ForumTests;

/// <summary>
/// Joins the "site" collection, so xUnit hands every test here the one Site instance built for
/// SiteCollection and does not run them in parallel with each other.
/// </summary>
[Collection("site")]
public class MemberTests(Site site)
{
    [Fact]
    public void ProfileShowsTheMemberAndMasksAHiddenEmail()
    {
        var viewer = site.Member("j25viewer");
        site.Member("j25shown");
        // Registration only fills name, password and e-mail, so city, country and picture are set
        // straight in the database; the profile page should then show the city and an img under
        // files/.
        site.Sql("UPDATE forum_user SET strCity = 'Lund', strCountry = 'Sweden', foto_namn = 'j25.jpg' WHERE strName = 'j25shown'");
        string page = viewer.Get("User_info.aspx?user=" + site.Id("j25shown"));
        Assert.Contains("<h3>j25shown</h3>", page);
        Assert.Contains("City: Lund", page);
        Assert.Contains("E-mail: j25shown@example.com", page);
        Assert.Contains("<img src=\"files/j25.jpg\"", page);
        Assert.DoesNotContain("Edit user", page);
        // Sql returns the trimmed stored hash, so this checks that the exact hash string never
        // appears in the page.
        Assert.DoesNotContain(site.Sql("SELECT strHash FROM forum_user WHERE strName = 'j25shown'"), page);

        // Uses a fresh Browser instead of Site.Member because only this form ticks strEmail_hide;
        // even an admin then sees the address masked, while also getting the edit link.
        new Browser(site).Submit("register.aspx", F("strName", "j25hidden", "password", "secret1", "password2", "secret1", "strEmail", "j25hidden@example.com", "strEmail_hide", "on", "villkor", "on"), "btnSubmit");
        page = site.Member("j25admin", admin: true).Get("User_info.aspx?user=" + site.Id("j25hidden"));
        Assert.Contains("E-mail: ***************", page);
        Assert.Contains($"user_edit.aspx?id={site.Id("j25hidden")}", page);

        // A Browser without a session cookie is sent away; AllowAutoRedirect is off, so Location
        // holds the login target instead of the page being followed.
        var guest = new Browser(site);
        guest.Get("User_info.aspx?user=1");
        Assert.Equal("/login.aspx", guest.Location);
    }

    [Fact]
    public void AdminEditsAMemberAndDeletesHisPicture()
    {
        var member = site.Member("j26member");
        string id = site.Id("j26member");
        // A member without admin rights who opens the edit page is redirected to Misc.aspx instead
        // of seeing the form.
        member.Get("user_edit.aspx?id=" + id);
        Assert.Equal("/Misc.aspx", member.Location);

        var admin = site.Member("j26admin", admin: true);
        Assert.Contains("value=\"j26member@example.com\"", admin.Get("user_edit.aspx?id=" + id));
        // Passing an empty page string means no hidden fields are copied and no button is named,
        // so only these three fields reach the server.
        admin.Post("user_edit.aspx?id=" + id, "", F("id", id, "strName", "j26renamed", "strEmail", "j26new@example.com"));
        Assert.Equal("j26renamed|j26new@example.com", site.Sql($"SELECT strName, strEmail FROM forum_user WHERE id = {id}"));

        // A real file is created in the copied site's files folder so the delete action has
        // something to remove, then foto_namn is pointed at it.
        File.WriteAllText(Path.Combine(site.Dir, "files", "j26.jpg"), "picture");
        site.Sql($"UPDATE forum_user SET foto_namn = 'j26.jpg' WHERE id = {id}");
        Assert.Contains("style=\"display:block\">delete picture", admin.Get("user_edit.aspx?id=" + id));
        admin.Get($"user_edit.aspx?id={id}&action=deletePicture");
        Assert.False(File.Exists(Path.Combine(site.Dir, "files", "j26.jpg")));
        // sqlite3 prints NULL and an empty string both as empty output, so this passes whether the
        // column was cleared or nulled.
        Assert.Equal("", site.Sql($"SELECT foto_namn FROM forum_user WHERE id = {id}"));
    }

    [Fact]
    public void AdminPageCountsAndCleansOldRows()
    {
        var admin = site.Member("j27admin", admin: true);
        string page = admin.Get("Admin.aspx");
        // The expected count is read from the same database, so members registered by other tests
        // are included.
        Assert.Contains($"<td>Registered members</td><td>{site.Sql("SELECT count(*) FROM forum_user")}</td>", page);
        foreach (string row in new[] { "Forum posts", "Chat posts", "PMs" })
            Assert.Contains($"<td>{row}</td>", page);

        // PMs aged 200 and 100 days lie on both sides of the 183-day cutoff the page reports, and
        // chat rows aged 3 and 1 days on both sides of its 2-day cutoff, so only each 'old' row
        // should go.
        site.Sql($"INSERT INTO msg (msgGetId, msgSendId, msgText, msgDate) VALUES (1, 1, 'j27 old', '{Site.Now(-200)}'), (1, 1, 'j27 new', '{Site.Now(-100)}')");
        site.Sql($"INSERT INTO chat VALUES ('{Site.Now(-3)}', 'j27', 'j27 old'), ('{Site.Now(-1)}', 'j27', 'j27 new')");
        // Posts back the page just fetched so its hidden fields travel along, and names Button1 as
        // the pressed button.
        page = admin.Post("Admin.aspx", page, F(), "Button1");
        Assert.Contains("Deleted 1 outdated PM:s (older than 183 days)", page);
        // Any positive count is accepted because other tests may have left older chat rows.
        Assert.Matches("Deleted: [1-9]\\d* chat-posts \\(older than 2 days\\)", page);
        // sqlite3 joins columns with '|', so the four counts read: old PM, new PM, old chat, new
        // chat.
        Assert.Equal("0|1|0|1", site.Sql("SELECT (SELECT count(*) FROM msg WHERE msgText = 'j27 old'), (SELECT count(*) FROM msg WHERE msgText = 'j27 new'), (SELECT count(*) FROM chat WHERE strMessage = 'j27 old'), (SELECT count(*) FROM chat WHERE strMessage = 'j27 new')"));
        Assert.Equal("Forum was cleaned up by j27admin.", site.Sql("SELECT value FROM misc WHERE param = 'footer_message'"));
    }

    [Fact]
    public void VisitorsListsRecentMembersWithTheirComments()
    {
        // j28recent and j28stale load a page after registering; j28away only has message_datum
        // moved a day back and must be left off the list.
        site.Member("j28recent").Get("default.aspx");
        site.Member("j28away");
        site.Member("j28stale").Get("default.aspx");
        site.Sql($"UPDATE forum_user SET message_datum = '{Site.Now(-1)}' WHERE strName = 'j28away'");
        site.Sql($"UPDATE forum_user SET Kommentar = 'at home :-)', Kommentar_datum = '{Site.Now()}' WHERE strName = 'j28recent'");
        // j28stale's comment is half a day old with Kommentar_timmar at 2, so the comment is
        // expected to be hidden while the name still shows.
        site.Sql($"UPDATE forum_user SET Kommentar = 'gone fishing', Kommentar_datum = '{Site.Now(-0.5)}', Kommentar_timmar = '2' WHERE strName = 'j28stale'");
        string page = new Browser(site).Get("visitors.aspx");
        // The ':-)' in j28recent's comment must come out as the smiley1.gif image.
        Assert.Contains($"<a href='User_info.aspx?user={site.Id("j28recent")}' title=''>j28recent</a></td><td valign=middle>(at home <img src=images/smiley1.gif", page);
        Assert.Contains(">j28stale</a>", page);
        Assert.DoesNotContain("gone fishing", page);
        Assert.DoesNotContain("j28away", page);
    }

    [Fact]
    public void RssTaskStoresTheFeedOnlyWhenEnabled()
    {
        string feed = Path.Combine(site.Dir, "feed.xml");
        // A two-item feed whose newer title holds a euro sign and an escaped '<', so the test can
        // check the title is stored decoded and shown escaped again.
        File.WriteAllText(feed, "<?xml version=\"1.0\"?><rss><channel>"
            + "<item><title>Older news</title><link>http://example.com/1</link><description>first</description><pubDate>Sat, 12 Dec 2026 10:00:00 GMT</pubDate></item>"
            + "<item><title>Newest news: tea €5 + milk &lt; 6</title><link>http://example.com/2</link><description>second</description><pubDate>Sun, 13 Dec 2026 09:00:00 GMT</pubDate></item>"
            + "</channel></rss>");
        string config = Path.Combine(site.Dir, "web.config");
        string shipped = File.ReadAllText(config);
        // Points Rss.Url at the local file while Rss.Enabled keeps its shipped false value; the
        // Replace calls only match if the shipped config holds those exact empty and false values.
        File.WriteAllText(config, shipped.Replace("\"Rss.Url\" value=\"\"", $"\"Rss.Url\" value=\"file://{feed}\""));
        // Pauses before calling worker.aspx so the site can pick up the rewritten web.config.
        Thread.Sleep(3000);
        new Browser(site).Get("worker.aspx");
        Assert.Equal("0", site.Sql("SELECT count(*) FROM rss"));

        File.WriteAllText(config, shipped.Replace("\"Rss.Url\" value=\"\"", $"\"Rss.Url\" value=\"file://{feed}\"").Replace("\"Rss.Enabled\" value=\"false\"", "\"Rss.Enabled\" value=\"true\""));
        try
        {
            Thread.Sleep(3000);
            new Browser(site).Get("worker.aspx");
            // Rows come back newest first, one per line, with pubDate turned from the feed's GMT
            // form into yyyy-MM-dd HH:mm:ss.
            Assert.Equal("Newest news: tea €5 + milk < 6|2026-12-13 09:00:00\nOlder news|2026-12-12 10:00:00", site.Sql("SELECT title, pubDate FROM rss ORDER BY pubDate DESC"));
            Assert.Matches("<b>Newest news: tea €5 \\+ milk &lt; 6</b>.*<b>Older news</b>", new Browser(site).Get("rss.aspx"));
            Assert.Contains("&raquo;&nbsp;Newest news: tea €5 + milk &lt; 6 </a>", site.Sql("SELECT value FROM misc WHERE param = 'footer_message'"));

            // A feed URL that points at a missing file must leave the two stored rows in place
            // instead of clearing the table.
            File.WriteAllText(config, shipped.Replace("\"Rss.Url\" value=\"\"", $"\"Rss.Url\" value=\"file://{feed}.gone\"").Replace("\"Rss.Enabled\" value=\"false\"", "\"Rss.Enabled\" value=\"true\""));
            Thread.Sleep(3000);
            new Browser(site).Get("worker.aspx");
            Assert.Equal("2", site.Sql("SELECT count(*) FROM rss"));
        }
        finally
        {
            // Writing the shipped config back and pausing again keeps the RSS settings from
            // leaking into later tests.
            File.WriteAllText(config, shipped);
            Thread.Sleep(3000);
        }
    }

    [Fact]
    public void FooterShowsTheMessageOnTheThreadListAndWelcomePage()
    {
        var member = site.Member("j30member");
        site.Sql("UPDATE misc SET value = 'j30 footer', change_date = '2026-01-02 03:04:05' WHERE param = 'footer_message'");
        Assert.Contains("2026-01-02 03:04:05&nbsp; j30 footer", new Browser(site).Get("Welcome.aspx"));
        Assert.Contains("2026-01-02 03:04:05&nbsp; j30 footer", member.Get("Thread.aspx"));
        // A change_date that is not a date must not leave the word DateTime in the page; the next
        // statement puts a valid date back for later tests.
        site.Sql("UPDATE misc SET change_date = 'no date' WHERE param = 'footer_message'");
        Assert.DoesNotContain("DateTime", new Browser(site).Get("Welcome.aspx"));
        site.Sql("UPDATE misc SET change_date = '2026-01-02 03:04:05' WHERE param = 'footer_message'");
    }
}
