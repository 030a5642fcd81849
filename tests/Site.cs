/*
 * Runs the forum as a live process for tests: Site copies the src folder to a fresh temp
 * directory, starts run.sh on it and waits until the front page answers, and Browser drives it
 * over HTTP. Tests reach the database only through Site.Sql, which runs the sqlite3 command-line
 * tool on App_Data/forum.db inside the copy. Member and Id combine both: registration goes through
 * the real form, then SQL raises rights or looks up ids. Each Browser keeps its own cookies, so
 * each instance is one separate session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace ForumTests;

/// <summary>
/// Binding the fixture to a collection makes xUnit create one Site for all tests in "site" and
/// dispose it after the last of them.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }

// A copy of src/ with a fresh database, started through run.sh on a port of its own.
public sealed class Site : IDisposable
{
    public static readonly string Root = FindRoot();
    /// <summary>
    /// A new GUID per run gives each fixture its own directory, which Dispose deletes.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "forum-test-" + Guid.NewGuid().ToString("N"));
    public readonly int Port = 18080;
    public string MailDir => Path.Combine(Dir, "mail");
    readonly Process process;

    public Site()
    {
        Copy(Path.Combine(Root, "src"), Dir);
        // exec makes bash turn into run.sh itself, and both output streams go to run.log, which is
        // quoted if startup fails.
        var psi = new ProcessStartInfo("bash", new[] { "-c", $"exec '{Root}/run.sh' > '{Dir}/run.log' 2>&1" });
        psi.Environment["SITE"] = Dir;
        psi.Environment["PORT"] = Port.ToString();
        psi.Environment["MAILDIR"] = MailDir;
        process = Process.Start(psi);
        // Polls the root once a second for up to 120 tries, swallowing connection errors while the
        // server starts; the site counts as up once the response contains a frameset.
        for (int i = 0; i < 120; i++)
        {
            try { if (new Browser(this).Get("") .Contains("frameset")) return; } catch (Exception) { }
            Thread.Sleep(1000);
        }
        throw new Exception("the site did not start: " + File.ReadAllText(Path.Combine(Dir, "run.log")));
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, so anything run.sh started also stops before the
        // directory is removed.
        process.Kill(true);
        process.WaitForExit();
        Directory.Delete(Dir, true);
    }

    public string Sql(string query)
    {
        // The query goes in as one argument, so sqlite3 prints one row per line with columns split
        // by '|'; Trim drops the trailing newline, and no rows gives an empty string.
        var psi = new ProcessStartInfo("sqlite3", new[] { Path.Combine(Dir, "App_Data", "forum.db"), query }) { RedirectStandardOutput = true };
        using var p = Process.Start(psi);
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Trim();
    }

    /// <summary>
    /// Local time as yyyy-MM-dd HH:mm:ss; addDays may be fractional, e.g. -0.5 gives the time
    /// twelve hours back.
    /// </summary>
    public static string Now(double addDays = 0) => DateTime.Now.AddDays(addDays).ToString("yyyy-MM-dd HH:mm:ss");

    public Browser Member(string name, bool admin = false)
    {
        var b = new Browser(this);
        // Every member gets the password secret1 and an e-mail made from the name, with the terms
        // box ticked.
        b.Submit("register.aspx", Browser.F("strName", name, "password", "secret1", "password2", "secret1", "strEmail", name + "@example.com", "villkor", "on"), "btnSubmit");
        // Rights are raised directly in the database after the registration form has been sent.
        if (admin) Sql($"UPDATE forum_user SET strLevel = '3' WHERE strName = '{name}'");
        return b;
    }

    public string Id(string name) => Sql($"SELECT id FROM forum_user WHERE strName = '{name}'");

    /// <summary>
    /// Walks up from the test binary's folder until it reaches one holding run.sh.
    /// </summary>
    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "run.sh"))) dir = dir.Parent;
        return dir.FullName;
    }

    /// <summary>
    /// Recursive copy that skips any file whose path contains .db, so the copy starts without the
    /// source database, and skips every obj folder.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from).Where(f => !f.Contains(".db")))
            File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(from).Where(d => Path.GetFileName(d) != "obj"))
            Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }
}

// A visitor's browser: cookies kept, redirects left to the test, forms posted back with their hidden fields.
public sealed class Browser
{
    readonly HttpClient http;
    public HttpResponseMessage Last;

    public Browser(Site site)
    {
        // Redirects are not followed so tests can read Location; the cookie container carries the
        // session between requests.
        var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false };
        http = new HttpClient(handler) { BaseAddress = new Uri($"http://127.0.0.1:{site.Port}/"), Timeout = TimeSpan.FromMinutes(3) };
    }

    public static Dictionary<string, string> F(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        // Reads arguments in pairs; a repeated key keeps the later value, and an odd count makes
        // kv[i + 1] throw.
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        return d;
    }

    public string Location => Last.Headers.Location?.ToString() ?? "";

    public string Get(string path)
    {
        // Result blocks until the response arrives; error status codes do not throw, so checking
        // them is left to the caller.
        Last = http.GetAsync(path).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    public string Post(string path, string page, Dictionary<string, string> fields, string button = null)
    {
        // Collects hidden inputs written as type, name, id, value in exactly that order and
        // HTML-decodes their values; inputs with any other attribute order are not picked up.
        var form = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // Given fields override hidden ones, and the pressed button is sent with its own name as
        // the value.
        foreach (var f in fields) form[f.Key] = f.Value;
        if (button != null) form[button] = button;
        Last = http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Fetches the form first so that Post can send its hidden fields back.
    /// </summary>
    public string Submit(string path, Dictionary<string, string> fields, string button = null) => Post(path, Get(path), fields, button);

    // Starts a thread through newMessage.aspx and returns its id; a poll is (question, answer, answer).
    public string NewThread(string subject, string text, string[] poll = null, string protect = null)
    {
        var f = F("strSubject", subject, "strMessage", text);
        if (protect != null) f["prot"] = protect;
        string page = Get("newMessage.aspx");
        if (poll != null)
        {
            // A first post with __EVENTTARGET set to poll_yes brings the page back with poll
            // fields; the value of its "3 days" option becomes the poll's end date.
            page = Post("newMessage.aspx", page, new Dictionary<string, string>(f) { ["__EVENTTARGET"] = "poll_yes", ["poll"] = "poll_yes" });
            string end = Regex.Match(page, "<option value=\"([0-9-]+)\">3 days").Groups[1].Value;
            foreach (var kv in F("poll", "poll_yes", "txtQuestion", poll[0], "txtAnswer_1", poll[1], "txtAnswer_2", poll[2], "strDate", end)) f[kv.Key] = kv.Value;
        }
        Post("newMessage.aspx", page, f, "Button1");
        // The new id is read from the redirect to message.aspx; the result is empty if the post
        // did not redirect there.
        return Regex.Match(Location, @"message\.aspx\?id=(\d+)&action=refresh").Groups[1].Value;
    }

    public string Reply(string action, string id, string parentId, string text)
    {
        string path = $"newMessage.aspx?action={action}&Id={id}&parentId={parentId}";
        string page = Get(path);
        // Keeps the textarea's prefilled text, minus a leading line break, and the existing
        // subject, so the given text is appended after any quoted text.
        string prefilled = WebUtility.HtmlDecode(Regex.Match(page, "<textarea[^>]*>\\r?\\n?(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);
        string subject = WebUtility.HtmlDecode(Regex.Match(page, "value=\"([^\"]*)\" name=\"strSubject\"").Groups[1].Value);
        Post(path, page, F("strSubject", subject, "strMessage", prefilled + text), "Button1");
        // Returns the first id= number in the redirect target, or an empty string if there is
        // none.
        return Regex.Match(Location, @"id=(\d+)").Groups[1].Value;
    }
}
