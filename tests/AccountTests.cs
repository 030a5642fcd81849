/*
 * Drives the forum's account pages over HTTP: the frameset start page, the header links for guest,
 * member and admin, registration and its refusals, login and its cookies, the mailed temporary
 * password, and logout. Each test uses a Browser against the shared Site and checks both the
 * returned HTML and the rows the pages leave behind, read back through site.Sql, which joins a
 * row's columns with "|". Every test uses its own member names, so tests that share one database
 * do not read each other's rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static ForumTests.Browser;

namespace ForumTests;

/// <summary>
/// Test classes in the "site" collection get the same Site through the constructor, and xUnit runs
/// them one after another rather than in parallel.
/// </summary>
[Collection("site")]
public class AccountTests(Site site)
{
    [Fact]
    public void StartServesTheFrameset()
    {
        // A Browser made directly, not through site.Member, is the guest in these tests.
        var guest = new Browser(site);
        // The root path has to answer with the frameset itself, and the last response has to carry
        // status 200.
        Assert.Contains("<frameset", guest.Get(""));
        Assert.Equal(200, (int)guest.Last.StatusCode);
    }

    [Fact]
    public void FramesetPutsTheLeftPageAtFrameTwoAndRecordsActivity()
    {
        // Each frame tag becomes "name=src", kept in page order, so the array comparison also
        // checks frame order: left is the third frame, index two.
        var frames = Regex.Matches(new Browser(site).Get("default.aspx"), "<frame name=\"(\\w+)\" src=\"([^\"]*)\"").Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value).ToArray();
        Assert.Equal(new[] { "header=Header.aspx", "worker=worker.aspx", "left=Welcome.aspx", "message=about:blank" }, frames);

        var member = site.Member("j2member");
        // message_datum is cleared first, so the check below proves that loading default.aspx
        // wrote it and registration did not.
        site.Sql("UPDATE forum_user SET message_datum = NULL WHERE strName = 'j2member'");
        Assert.Contains("<frame name=\"left\" src=\"Thread.aspx\">", member.Get("default.aspx"));
        // An empty result stands for NULL here, the same reading the msgReadDate check in
        // ChatTests depends on.
        Assert.NotEqual("", site.Sql("SELECT message_datum FROM forum_user WHERE strName = 'j2member'"));
    }

    [Fact]
    public void HeaderShowsTheLinksOfGuestMemberAndAdmin()
    {
        // Contains compares the exact text, so the quoting style of each link is part of what is
        // checked.
        Assert.Contains("Log in</a> | <a href='register.aspx' target='message'>Register", new Browser(site).Get("Header.aspx"));
        string member = site.Member("j3member").Get("Header.aspx");
        Assert.Contains("Log out</a> | <a href=Misc.aspx target=message>My Settings</a>", member);
        Assert.DoesNotContain("Admin.aspx", member);
        // Only a member made with admin: true gets the Admin link.
        Assert.Contains("<a href='Admin.aspx' target='message'>Admin</a>", site.Member("j3admin", admin: true).Get("Header.aspx"));
    }

    [Fact]
    public void WelcomeLinksThreadsLoginAndRegister()
    {
        string page = new Browser(site).Get("Welcome.aspx");
        Assert.Contains("href=\"Thread.aspx\"", page);
        Assert.Contains("href=\"login.aspx\"", page);
        Assert.Contains("href=\"register.aspx\"", page);
    }

    [Fact]
    public void RegisterStoresTheMemberAndLogsHimIn()
    {
        // Location is the redirect target of the last response: the registration that site.Member
        // ran has to end at default.aspx.
        var b = site.Member("j5member");
        Assert.Equal("/default.aspx", b.Location);
        string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("secret1")));
        Assert.Equal(hash + "|1|j5member@example.com", site.Sql("SELECT strHash, strLevel, strEmail FROM forum_user WHERE strName = 'j5member'"));
        Assert.Contains("New member registered: <b>j5member</b>", site.Sql("SELECT value FROM misc WHERE param = 'footer_message'"));
        Assert.Contains("Log out", b.Get("Header.aspx"));
    }

    [Fact]
    public void RegisterRefusals()
    {
        site.Member("j5taken");
        // Each attempt comes from a fresh guest. F pairs field names with values. An unticked
        // agreement box sends "" for villkor.
        string Try(string name, string pw, string pw2, string email, bool agree = true) =>
            new Browser(site).Submit("register.aspx", F("strName", name, "password", pw, "password2", pw2, "strEmail", email, "villkor", agree ? "on" : ""), "btnSubmit");
        Assert.StartsWith("Name busy! (j5taken)", Try("j5taken", "secret1", "secret1", "a@example.com"));
        // "abc" is three characters, below the six the page requires.
        Assert.StartsWith("Password must be 6 characters at least", Try("j5short", "abc", "abc", "a@example.com"));
        Assert.Contains("Passwords differ.", Try("j5differ", "secret1", "secret2", "a@example.com"));
        Assert.Contains("Invalid e-mail.", Try("j5mail", "secret1", "secret1", "not-an-address"));
        // The C# literal "j5\\x" is j5\x, and the page repeats the refused name inside bold tags.
        Assert.StartsWith("Not valid chars in <b>j5\\x</b>", Try("j5\\x", "secret1", "secret1", "a@example.com"));
        // No message is checked for the unticked box; only the count below proves that no row was
        // stored.
        Try("j5unticked", "secret1", "secret1", "a@example.com", agree: false);
        // SQLite does not treat a backslash as an escape, so 'j5\x' in this query matches the name
        // tried above.
        Assert.Equal("0", site.Sql("SELECT count(*) FROM forum_user WHERE strName IN ('j5short','j5differ','j5mail','j5\\x','j5unticked')"));
    }

    [Fact]
    public void LoginSetsTheCookiesAndRefusesWrongPasswords()
    {
        site.Member("j6member");
        var b = new Browser(site);
        // The password field is named "passord". Ticking logauto asks for a lasting login, which
        // is why an expires= attribute is expected.
        b.Submit("login.aspx", F("txtName", "j6member", "passord", "secret1", "logauto", "on"), "btnLogIn");
        Assert.Equal("/default.aspx", b.Location);
        // GetValues returns each Set-Cookie header separately, so they are joined into one string
        // for the substring checks.
        string cookies = string.Join(";", b.Last.Headers.GetValues("Set-Cookie"));
        Assert.Contains("plan9id=" + site.Id("j6member"), cookies);
        Assert.Contains("expires=", cookies);
        // The HttpOnly flag is matched case-insensitively.
        Assert.Contains(b.Last.Headers.GetValues("Set-Cookie"), c => c.StartsWith("strHash=") && c.Contains("httponly", StringComparison.OrdinalIgnoreCase));
        Assert.Contains("Log out", b.Get("Header.aspx"));

        Assert.StartsWith("Invalid login.", new Browser(site).Submit("login.aspx", F("txtName", "j6member", "passord", "secret2"), "btnLogIn"));
        // "short" has five characters, so the length rule answers before any password comparison.
        Assert.StartsWith("Password must be at least 6 characters.", new Browser(site).Submit("login.aspx", F("txtName", "j6member", "passord", "short"), "btnLogIn"));
    }

    [Fact]
    public void AMemberNamedWithAnApostropheRegistersAndLogsIn()
    {
        var b = new Browser(site);
        b.Submit("register.aspx", F("strName", "O'Brien", "password", "secret1", "password2", "secret1", "strEmail", "obrien@example.com", "villkor", "on"), "btnSubmit");
        Assert.Equal("/default.aspx", b.Location);
        b = new Browser(site);
        b.Submit("login.aspx", F("txtName", "O'Brien", "passord", "secret1"), "btnLogIn");
        Assert.Equal("/default.aspx", b.Location);
        // LIKE 'O%Brien' avoids putting an apostrophe in the test's own SQL, and exact equality
        // proves the name was stored unchanged.
        Assert.Equal("O'Brien", site.Sql("SELECT strName FROM forum_user WHERE strName LIKE 'O%Brien'"));
    }

    [Fact]
    public void ForgottenPasswordIsMailedAndReplacedAtLogin()
    {
        site.Member("j7member");
        var b = new Browser(site);
        Assert.Contains("E-mail has been sent!", b.Submit("login.aspx", F("txtEmail", "j7member@example.com"), "Button2"));
        string mail = "";
        // The mail file can appear after the response arrives, so the loop polls the maildir's new
        // folder up to 50 times, 100 ms apart. The sleep sits in the loop's iterator, so it runs
        // only after a failed check. Mails are filtered on the recipient because every test writes
        // to the same folder.
        for (int i = 0; i < 50 && !mail.Contains("To: j7member"); i++, System.Threading.Thread.Sleep(100))
            mail = string.Join("\n", Directory.GetFiles(Path.Combine(site.MailDir, "new")).Select(File.ReadAllText).Where(m => m.Contains("To: j7member")));
        // The temporary password is the word after "log in: " in the mail, and it has to equal
        // what is stored in strForumPass.
        string temp = Regex.Match(mail, "log in: (\\w+)").Groups[1].Value;
        Assert.Equal(temp, site.Sql("SELECT strForumPass FROM forum_user WHERE strName = 'j7member'"));

        // A login that sends the temporary password in passord_temp replaces the password with the
        // one in passord. The second browser then proves that newpass1 alone works.
        b.Submit("login.aspx", F("txtName", "j7member", "passord", "newpass1", "passord_temp", temp), "btnLogIn");
        Assert.Equal("/default.aspx", b.Location);
        var again = new Browser(site);
        again.Submit("login.aspx", F("txtName", "j7member", "passord", "newpass1"), "btnLogIn");
        Assert.Equal("/default.aspx", again.Location);

        Assert.StartsWith("E-mail was not found in database.", new Browser(site).Submit("login.aspx", F("txtEmail", "nobody@example.com"), "Button2"));
        // "a@b" is treated as no address at all and refused before any lookup.
        Assert.StartsWith("E-mail address required.", new Browser(site).Submit("login.aspx", F("txtEmail", "a@b"), "Button2"));
    }

    [Fact]
    public void LogoutClearsTheCookies()
    {
        var b = site.Member("j8member");
        b.Get("logout.aspx");
        // The same Browser is kept after logout, so the Log in link in the header shows its
        // cookies no longer identify the member.
        Assert.Equal("/default.aspx", b.Location);
        Assert.Contains("Log in", b.Get("Header.aspx"));
    }
}
