/*
 * Tests the forum pages end to end: the thread list in its three view modes and its visited
 * marking, reading posts with their markup, protection levels, new threads, replies, quotes, edits
 * and deletes, polls, admin thread actions, search, the redirector, smileys and settings. Listed
 * turns a thread-list page into depth:id:css entries in page order, and Post reads one forum row
 * for comparison. Posts come from the Browser helpers NewThread and Reply, and direct SQL sets the
 * cases the pages cannot make, such as sticky type, view limits, edit stamps and member levels.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static ForumTests.Browser;

namespace ForumTests;

[Collection("site")]
public class ForumTests(Site site)
{
    /// <summary>
    /// Thread.aspx writes three "&amp;nbsp;" per level before a link, 18 characters in all, so the
    /// captured indent length divided by 18 gives the depth. For example, a reply at level 1 with
    /// id 57 and no class becomes "1:57:".
    /// </summary>
    static string[] Listed(string page) => Regex.Matches(page, "((?:&nbsp;)*)<a href='message\\.aspx\\?id=(\\d+)'[^>]*class='([^']*)'").Select(m => m.Groups[1].Value.Length / 18 + ":" + m.Groups[2].Value + ":" + m.Groups[3].Value).ToArray();

    /// <summary>
    /// Columns come back joined by "|", for example "no|0|0|J11 subject|0" for a new open thread.
    /// </summary>
    string Post(string id) => site.Sql($"SELECT protected, intLevel, hasChild, strSubject, parentId FROM forum WHERE id = {id}");

    [Fact]
    public void ThreadListShowsTheNewestPostsAndItsLinks()
    {
        var b = site.Member("j9member");
        string id = b.NewThread("J9 thread", "text");
        string page = b.Get("Thread.aspx");
        // The link shows a » before the subject and /author after it. The class is empty because
        // nobody has opened the post yet.
        Assert.Contains($"<a href='message.aspx?id={id}' target='message' class=''>» J9 thread</a>/j9member", page);
        foreach (string link in new[] { "newMessage.aspx", "Search.aspx", "chat_frameset.aspx", "chat_frameset.aspx?action=pm" })
            Assert.Contains($"href=\"{link}\"", page);
    }

    [Fact]
    public void EachViewModeListsAsItSays()
    {
        var b = site.Member("j9views");
        string first = b.NewThread("J9 first", "text");
        string reply = b.Reply("reply", first, "0", "reply");
        string second = b.NewThread("J9 second", "text");
        // Type 1 makes the first thread sticky. BB and thread view sort by type before id, so it
        // then lists ahead of the newer second thread.
        site.Sql($"UPDATE forum SET type = 1 WHERE id = {first}");
        // The limits match this test's posts: three posts in date view, and two thread starters in
        // BB and thread view.
        site.Sql("UPDATE forum_user SET posts_date = '3', posts_BB = '2', posts_thread = '2' WHERE strName = 'j9views'");

        b.Get("Misc.aspx?action=dateView");
        // Date view lists every post by id, newest first: second, reply, first.
        Assert.Equal(new[] { second, reply, first }, Listed(b.Get("Thread.aspx")).Select(l => l.Split(':')[1]));
        b.Get("Misc.aspx?action=BB");
        // BB lists only thread starters, sticky first, so first comes before second even though it
        // is older.
        Assert.Equal(new[] { first, second }, Listed(b.Get("Thread.aspx")).Select(l => l.Split(':')[1]));
        b.Get("Misc.aspx?action=thread");
        // Thread view puts each starter's replies under it at depth intLevel. The part after the
        // last ':' (the css) is cut off before comparing.
        Assert.Equal(new[] { "0:" + first, "1:" + reply, "0:" + second }, Listed(b.Get("Thread.aspx")).Select(l => l.Substring(0, l.LastIndexOf(':'))));
    }

    [Fact]
    public void ThreadReadsAsVisitedUntilANewReplyOrEdit()
    {
        var owner = site.Member("j9owner");
        var reader = site.Member("j9reader");
        string id = owner.NewThread("J9 visited", "text");
        // Gives the css class of this test's thread in the current list.
        string Css(Browser b) => Listed(b.Get("Thread.aspx")).First(l => l.Split(':')[1] == id).Split(':')[2];

        // In BB view the visited key carries the reply count, so the owner's reply below changes
        // the key and the thread reads as unread again.
        reader.Get("Misc.aspx?action=BB");
        Assert.Equal("", Css(reader));
        reader.Get("message.aspx?id=" + id);
        Assert.Equal("visited_post", Css(reader));
        owner.Reply("reply", id, "0", "news");
        Assert.Equal("", Css(reader));

        // Date view leaves the reply count out of the key, so here only the edit stamp, the last
        // four characters of strEditDate, changes the key and makes the post unread again.
        reader.Get("Misc.aspx?action=dateView");
        reader.Get("message.aspx?id=" + id);
        Assert.Equal("visited_post", Css(reader));
        site.Sql($"UPDATE forum SET strEditDate = '{Site.Now(0.01)}' WHERE id = {id}");
        Assert.Equal("", Css(reader));
    }

    [Fact]
    public void ReadingAPostLeavesAPostWhoseIdEndsItsIdUnread()
    {
        var b = site.Member("j9suffix");
        string id = b.NewThread("J9 short id", "text");
        string other = b.NewThread("J9 long id", "text");
        // Gives the second post the first post's id with a 9 in front, for example 42 and 942, so
        // the key of 942 ends with the key of 42. The checks below expect the visit to 942 to be
        // matched whole.
        site.Sql($"UPDATE forum SET id = 9{id} WHERE id = {other}");
        b.Get("Misc.aspx?action=dateView");
        b.Get($"message.aspx?id=9{id}");
        string page = b.Get("Thread.aspx");
        Assert.Contains($"id=9{id}' target='message' class='visited_post'", page);
        Assert.Contains($"id={id}' target='message' class=''", page);
    }

    [Fact]
    public void ReadShowsThePostCountsTheViewAndSendsGuestsToLogin()
    {
        var b = site.Member("j10member");
        string id = b.NewThread("J10 subject", "some [b]bold[/b] and :-) [hr]");
        string page = b.Get("message.aspx?id=" + id);
        Assert.Contains("<b>J10 subject</b>", page);
        // [b] turns into bold, ":-)" into smiley1.gif, and [hr] into a thin noshade rule.
        Assert.Contains("some <b>bold</b> and <img src=images/smiley1.gif valign=absmiddle hspace=2> <hr noshade size=1>", page);
        Assert.Contains($"<a href=\"User_info.aspx?user={site.Id("j10member")}\">j10member</a>", page);
        // A thread starter's reply and quote links carry parentId=0.
        Assert.Contains($"newMessage.aspx?action=reply&Id={id}&parentId=0", page);
        Assert.Contains($"newMessage.aspx?action=quot&Id={id}&parentId=0", page);
        b.Get("message.aspx?id=" + id);
        // Both reads by the author count, so viewed reaches 2.
        Assert.Equal("2", site.Sql($"SELECT viewed FROM forum WHERE id = {id}"));
        b.Reply("reply", id, "0", "J10 answer");
        b.Get("Misc.aspx?action=BB");
        Assert.Contains("J10 answer", b.Get("message.aspx?id=" + id));

        var guest = new Browser(site);
        guest.Get("message.aspx?id=" + id);
        // A guest who opens a post is sent to the login page.
        Assert.Equal("/login.aspx", guest.Location);
    }

    [Fact]
    public void LockedPostsAreHiddenFromMembersBelowTheirLevel()
    {
        var admin = site.Member("j10admin", admin: true);
        var member = site.Member("j10plain");
        // protect: "half" and "yes" create the post at those levels, and the protected column
        // keeps the word as given.
        string half = admin.NewThread("J10 half", "text", protect: "half");
        string locked = admin.NewThread("J10 locked", "text", protect: "yes");
        Assert.Equal("half", Post(half).Split('|')[0]);
        string list = member.Get("Thread.aspx");
        Assert.DoesNotContain("J10 half", list);
        Assert.DoesNotContain("J10 locked", list);
        Assert.DoesNotContain("J10 half", member.Get("message.aspx?id=" + half));
        Assert.DoesNotContain("J10 locked", member.Get("message.aspx?id=" + locked));
        // The same Browser sees the half-locked thread right after this update without logging in
        // again, so the test expects the level to be read on each request.
        site.Sql("UPDATE forum_user SET strLevel = '2' WHERE strName = 'j10plain'");
        Assert.Contains("J10 half", member.Get("Thread.aspx"));
        Assert.Contains("J10 locked", admin.Get("message.aspx?id=" + locked));
    }

    [Fact]
    public void OnlyTheOwnerEditsAndDeletesWhileThereIsNoReply()
    {
        var owner = site.Member("j10owner");
        var other = site.Member("j10other");
        string id = owner.NewThread("J10 own", "text");
        string page = owner.Get("message.aspx?id=" + id);
        // Only the author sees the Edit link and the della delete script.
        Assert.Contains($"newMessage.aspx?action=edit&Id={id}&parentId=0><b>Edit</b>", page);
        Assert.Contains($"javascript:della('{id}');", page);
        page = other.Get("message.aspx?id=" + id);
        Assert.DoesNotContain("action=edit", page);
        Assert.DoesNotContain("javascript:della(", page);
        other.Reply("reply", id, "0", "answer");
        // Once another member has replied, the author loses the delete link.
        Assert.DoesNotContain($"javascript:della('{id}');", owner.Get("message.aspx?id=" + id));
    }

    [Fact]
    public void NewThreadIsStoredAndReloadsTheList()
    {
        var b = site.Member("j11member");
        string id = b.NewThread("J11 subject", "J11 text");
        Assert.Equal("no|0|0|J11 subject|0", Post(id));
        // The page the new post redirects to reloads frame 2, the left frame, with
        // Thread.aspx?cache=off.
        Assert.Contains("parent.frames[2].window.document.location=\"Thread.aspx?cache=off\";", b.Get(b.Location.TrimStart('/')));

        var admin = site.Member("j11admin", admin: true);
        admin.Get("newMessage.aspx");
        string page = admin.Get("newMessage.aspx");
        // For an admin the new-post form has "yes" (locked) selected by default.
        Assert.Contains("id=\"yes\" type=\"radio\" name=\"prot\" value=\"yes\" checked=\"checked\"", page);
        // TypeOneBox posts a sticky thread, stored as type 1.
        admin.Post("newMessage.aspx", page, F("strSubject", "J11 sticky", "strMessage", "x", "prot", "half", "type", "TypeOneBox"), "Button1");
        Assert.Equal("half|1", site.Sql("SELECT protected, type FROM forum WHERE strSubject = 'J11 sticky'"));
    }

    [Fact]
    public void ReplyAndQuoteTakeTheParentsProtectionAndLevel()
    {
        var admin = site.Member("j12admin", admin: true);
        string id = admin.NewThread("J12 thread", "original", protect: "half");
        string page = admin.Get($"newMessage.aspx?action=quot&Id={id}&parentId=0");
        Assert.Contains("value=\"Re: J12 thread\"", page);
        // A quote starts with "Re: " and the subject, and wraps the quoted text in [i] after
        // "author wrote:".
        Assert.Contains("[i]j12admin wrote:\n\noriginal\n[/i]", page);
        string quote = admin.Reply("quot", id, "0", "quoting");
        // A quote of a starter takes its "half" protection and sits at level 1 under it.
        Assert.Equal($"half|1|0|Re: J12 thread|{id}", Post(quote));
        // Answering the quote (Id=quote, parentId=thread) gives level 2, but parentId stays the
        // thread starter's id; the quote's hasChild becomes 1.
        string reply = admin.Reply("reply", quote, id, "deeper");
        Assert.Equal($"half|2|0|Re: J12 thread|{id}", Post(reply));
        Assert.Equal("1", Post(quote).Split('|')[2]);
    }

    [Fact]
    public void EditPrefillsAndStoresThePost()
    {
        var b = site.Member("j13member");
        string id = b.NewThread("J13 subject", "before");
        string path = $"newMessage.aspx?action=edit&Id={id}&parentId=0";
        string page = b.Get(path);
        Assert.Contains("before</textarea>", page);
        b.Post(path, page, F("strSubject", "J13 edited", "strMessage", "after"), "Button1");
        // After an edit, the post shows an edit line with today's date.
        Assert.Contains("* Post was edited: " + DateTime.Now.ToString("yyyy-MM-dd"), b.Get("message.aspx?id=" + id));
        Assert.Equal("J13 edited|after", site.Sql($"SELECT strSubject, strMessage FROM forum WHERE id = {id}"));
        var other = site.Member("j13other");
        // Another member posting the owner's edit form leaves the row unchanged.
        other.Post(path, other.Get(path), F("strSubject", "J13 taken", "strMessage", "overwritten"), "Button1");
        Assert.Equal("J13 edited|after", site.Sql($"SELECT strSubject, strMessage FROM forum WHERE id = {id}"));
    }

    [Fact]
    public void EditKeepsTheProtectionAndTypedTextAsTyped()
    {
        var admin = site.Member("j13admin", admin: true);
        string id = admin.NewThread("J13 half", "text", protect: "half");
        string reply = admin.Reply("reply", id, "0", "answer");
        string path = $"newMessage.aspx?action=edit&Id={reply}&parentId={id}";
        admin.Post(path, admin.Get(path), F("strSubject", "Kalle's <i>båt</i>", "strMessage", "<b>fet</b> och 1 < 2"), "Button1");
        // Editing keeps the "half" protection. Subject and text are stored with < and >
        // HTML-encoded, while the apostrophe and å are kept as typed.
        Assert.Equal("half|Kalle's &lt;i&gt;båt&lt;/i&gt;|&lt;b&gt;fet&lt;/b&gt; och 1 &lt; 2", site.Sql($"SELECT protected, strSubject, strMessage FROM forum WHERE id = {reply}"));
    }

    [Fact]
    public void DeleteRemovesOnlyTheOwnersPost()
    {
        var owner = site.Member("j14owner");
        string id = owner.NewThread("J14 subject", "text");
        site.Member("j14other").Get($"newMessage.aspx?action=del&Id={id}");
        Assert.Equal("1", site.Sql($"SELECT count(*) FROM forum WHERE id = {id}"));
        owner.Get($"newMessage.aspx?action=del&Id={id}");
        // The owner's delete ends at Misc.aspx?action=refresh.
        Assert.Equal("/Misc.aspx?action=refresh", owner.Location);
        Assert.Equal("0", site.Sql($"SELECT count(*) FROM forum WHERE id = {id}"));
    }

    [Fact]
    public void InsertAddsAnImageTag()
    {
        var b = site.Member("j15member");
        // The insert button (Button3) adds [img]url[/img] to the text, both in a new post and in a
        // chat line.
        Assert.Contains("text[img]http://127.0.0.1/a.png[/img]</textarea>", b.Submit("newMessage.aspx", F("strMessage", "text", "ddl", "[img]", "url_img", "http://127.0.0.1/a.png"), "Button3"));
        Assert.Contains("value=\"line[img]http://127.0.0.1/b.png[/img]\"", b.Submit("chat_input.aspx", F("chat", "line", "ImageList", "[img]", "url_img", "http://127.0.0.1/b.png"), "Button3"));

        // Binding port 0 gets a free port from the system, which is released at once so
        // HttpListener can take it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var pictures = new System.Net.HttpListener();
        pictures.Prefixes.Add($"http://127.0.0.1:{port}/");
        pictures.Start();
        int fetched = 0;
        // Counts a request, if one arrives. Errors are swallowed because stopping the listener
        // ends the pending call.
        pictures.BeginGetContext(r => { try { var c = pictures.EndGetContext(r); fetched++; c.Response.Close(); } catch (Exception) { } }, null);
        string id = b.NewThread("J15 pictures", $"[img]http://127.0.0.1:{port}/a.gif[/img] [img]pic.gif?a=1&b=2[/img] [url]http://example.com/?a=1&b=2[/url]");
        string page = b.Get("message.aspx?id=" + id);
        // Showing a post with an [img] aimed at the listener must not fetch the picture on the
        // server, so the count stays 0.
        Assert.Equal(0, fetched);
        pictures.Stop();
        // & in image and link addresses is written as &amp; inside the attributes.
        Assert.Contains("<img src=\"pic.gif?a=1&amp;b=2\"", page);
        Assert.Contains("<a href=\"http://example.com/?a=1&amp;b=2\" target=_blank>", page);
    }

    [Fact]
    public void PollVotesOnceThenShowsResultsAndEndedPollsShowVoters()
    {
        var b = site.Member("j16owner");
        var voter = site.Member("j16voter");
        // The array holds the poll question followed by its answers.
        string id = b.NewThread("J16 poll", "vote", new[] { "Best color?", "red", "blue" });
        string poll = site.Sql($"SELECT poll_id FROM forum WHERE id = {id}");
        string page = voter.Get("message.aspx?id=" + id);
        Assert.Contains($"value=\"{poll}_1\"", page);
        // The radio posts back through __EVENTTARGET. Value "{poll}_1" is the second answer, blue,
        // so intHits_2 becomes 1 and blue's result row shows [1].
        voter.Post("message.aspx?id=" + id, page, F("__EVENTTARGET", "PollOptions_1", "PollOptions", poll + "_1"));
        Assert.StartsWith($"/redirector.aspx?id={id}&sec=1&page=message", voter.Location);
        page = voter.Get("message.aspx?id=" + id);
        Assert.Contains("<br><b>Best color?</b>", page);
        Assert.Contains("<tr><td>blue</td><td NOWRAP><img src=images/bg_stealth.gif width=8 height=12> [1]</td></tr>", page);
        Assert.DoesNotContain("PollOptions_0", page);
        // strVoters gains the voter's name with a space in front.
        Assert.Equal("0|1| j16voter", site.Sql($"SELECT intHits_1, intHits_2, strVoters FROM poll WHERE Id = {poll}"));

        // The owner has not voted, so he still gets the choices.
        Assert.Contains("PollOptions_0", b.Get("message.aspx?id=" + id));
        // Setting the end date three days back ends the poll, and an ended poll lists its voters.
        site.Sql($"UPDATE poll SET strDateEnd = '{Site.Now(-3).Substring(0, 10)}' WHERE Id = {poll}");
        page = b.Get("message.aspx?id=" + id);
        Assert.Contains("finished", page);
        Assert.Contains("Röstat:</span>  j16voter", page);
    }

    [Fact]
    public void AdminThreadActionsChangeTheThread()
    {
        var admin = site.Member("j17admin", admin: true);
        var member = site.Member("j17member");
        string id = member.NewThread("J17 thread", "text");
        Assert.DoesNotContain("name=\"action\"", member.Get("message.aspx?id=" + id));
        // Posts the admin's action choice back and returns the text of the msg span. parentId is
        // the thread's own id.
        string Act(string action) => Regex.Match(admin.Submit("message.aspx?id=" + id, F("__EVENTTARGET", "action", "action", action, "parentId", id)), "<span id=\"msg\">(.*?)</span>").Groups[1].Value;
        Assert.Equal("Sticky changedt.", Act("make_sticky"));
        Assert.Equal("1", site.Sql($"SELECT type FROM forum WHERE id = {id}"));
        Assert.Equal("Thread is half locked.", Act("protected_half"));
        Assert.Equal("Thread is locked.", Act("protected_yes"));
        Assert.Equal("yes", Post(id).Split('|')[0]);
        // A locked thread leaves the member's list.
        Assert.DoesNotContain("J17 thread", member.Get("Thread.aspx"));
        Assert.Equal("Thread is open.", Act("protected_no"));
        Assert.Equal("Thread has been removed.", Act("protected_locked"));
    }

    [Fact]
    public void SearchNeedsEveryWordHighlightsAndSaysNoHits()
    {
        var b = site.Member("j18member");
        b.NewThread("J18 one", "alpha beta gamma");
        b.NewThread("J18 two", "alpha only");
        b.Submit("Search.aspx", F("strSubject", "alpha beta", "strName", ""), "Button1");
        // The query goes into the redirector URL encoded: space as +, & as %26.
        Assert.Equal("/redirector.aspx?sec=1&page=message&searchQuery=alpha+beta&name=&msg=Searching...", b.Location);
        b.Submit("Search.aspx", F("strSubject", "fish&chips", "strName", ""), "Button1");
        Assert.Equal("/redirector.aspx?sec=1&page=message&searchQuery=fish%26chips&name=&msg=Searching...", b.Location);
        string page = b.Get("message.aspx?searchQuery=alpha+beta&name=");
        // Every search word is highlighted in each hit.
        Assert.Contains("<b style='color:purple'><u>alpha</b></u> <b style='color:purple'><u>beta</b></u> gamma", page);
        // A post that lacks one of the words is not a hit.
        Assert.DoesNotContain("alpha only", page);
        Assert.StartsWith("Search word: <b> zzzq </b>&nbsp;&nbsp;(max 50 hits)<br><p>No hits.", b.Get("message.aspx?searchQuery=zzzq&name="));
        Assert.Contains("Search words required.", b.Submit("Search.aspx", F("strSubject", "", "strName", ""), "Button1"));
    }

    [Fact]
    public void RedirectorOpensThePageAfterTheDelay()
    {
        string page = new Browser(site).Get("redirector.aspx?id=7&sec=2&page=message&searchQuery=a+b&name=x&msg=Searching...");
        // The meta refresh waits sec seconds, opens page plus ".aspx", and forwards id,
        // searchQuery and name with & written as &amp;.
        Assert.Contains("content=\"2;URL=message.aspx?id=7&amp;searchQuery=a+b&amp;name=x\"", page);
        Assert.Contains("Searching...", page);
    }

    [Fact]
    public void SmileysAreListedWithTheirPictures()
    {
        Assert.Contains(":-) <img src=\"images/smiley1.gif\">", site.Member("j20member").Get("inc_Smileys.aspx"));
    }

    [Fact]
    public void SettingsSetTheViewAndShowAdminsTheirPanel()
    {
        var b = site.Member("j21member");
        string page = b.Get("Misc.aspx?action=thread");
        // The view chosen in Misc.aspx is stored in the member's vy column.
        Assert.Equal("thread", site.Sql("SELECT vy FROM forum_user WHERE strName = 'j21member'"));
        Assert.Contains("Members: " + site.Sql("SELECT count(*) FROM forum_user"), page);
        // The settings page reloads frame 2 so the list follows the new view.
        Assert.Contains("parent.frames[2].location.reload();", page);
        Assert.DoesNotContain("action=lock", page);

        var admin = site.Member("j21admin", admin: true);
        var locked = admin.NewThread("J21 locked", "text", protect: "yes");
        admin.NewThread("J21 open", "text", protect: "no");
        Assert.Contains("action=lock", admin.Get("Misc.aspx"));
        // For the admin, lock limits the thread list to locked posts and unlock restores every
        // post; Thread.aspx keeps that choice in Session["prot"].
        admin.Get("Misc.aspx?action=lock");
        string list = admin.Get("Thread.aspx");
        Assert.Contains("J21 locked", list);
        Assert.DoesNotContain("J21 open", list);
        admin.Get("Misc.aspx?action=unlock");
        Assert.Contains("J21 open", admin.Get("Thread.aspx"));

        var guest = new Browser(site);
        guest.Get("Misc.aspx");
        // A guest who opens the settings page is sent to login.
        Assert.Equal("/login.aspx", guest.Location);
    }
}
