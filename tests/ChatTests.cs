/*
 * Checks chat and private messages: a chat line from one member reaching another, the hour window
 * and refresh interval stored per member, and sending, reading, answering, deleting and clearing
 * messages in the msg table. Some tests write rows straight through site.Sql to get dates, senders
 * and NULL texts the pages would not produce.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static ForumTests.Browser;

namespace ForumTests;

/// <summary>
/// Shares the one Site with the other "site" test classes, and runs one test at a time.
/// </summary>
[Collection("site")]
public class ChatTests(Site site)
{
    [Fact]
    public void ChatLinesReachTheOtherMemberAndSettingsAreKept()
    {
        var sender = site.Member("j22sender");
        var reader = site.Member("j22reader");
        Assert.Contains("<frame name=\"chat\" src=\"chat.aspx\">", sender.Get("chat_frameset.aspx"));
        Assert.Contains("<frame name=\"input\" src=\"chat_input.aspx\">", sender.Get("chat_frameset.aspx"));
        // Besides the line itself, this post stores hour 5 and refresh 30, which the checks below
        // read back in forum_user, in the meta refresh and in the input form.
        string page = sender.Submit("chat_input.aspx", F("chat", "hello :-) [b]all[/b]", "hour", "5", "chat_refresh_sec", "30"), "Button1");
        // After a post, the input frame's answer reloads the chat frame through script.
        Assert.Contains("parent.frames[\"chat\"].location.href=\"chat.aspx\";", page);
        // The reader's page shows the sender in bold, then two spaces, then the text with ":-)"
        // turned into smiley1.gif and [b] into bold.
        Assert.Contains("<b>j22sender</b>:  hello <img src=images/smiley1.gif valign=absmiddle hspace=2> <b>all</b>", reader.Get("chat.aspx"));
        Assert.Equal("5|30", site.Sql("SELECT chat_hour, chat_refresh_sec FROM forum_user WHERE strName = 'j22sender'"));
        Assert.Contains("<meta http-equiv=\"refresh\" content=\"30\">", sender.Get("chat.aspx"));
        Assert.Contains("value=\"5\"", sender.Get("chat_input.aspx"));
    }

    [Fact]
    public void ChatShowsOnlyTheLastHoursAndMeLinesWithoutColon()
    {
        var b = site.Member("j22hours");
        // The three values fill the chat columns in order: time, name, text. The time is local and
        // formatted yyyy-MM-dd HH:mm:ss, the same form the SQLite translation of GetDate()
        // produces.
        site.Sql($"INSERT INTO chat VALUES ('{DateTime.Now.AddHours(-3):yyyy-MM-dd HH:mm:ss}', 'j22old', 'three hours ago')");
        // A line whose text is NULL is in the table when chat.aspx renders, so the page has to
        // cope with it.
        site.Sql($"INSERT INTO chat VALUES ('{DateTime.Now:yyyy-MM-dd HH:mm:ss}', 'j22null', NULL)");
        // "/me waves" has to show as the name followed by the text, with no colon.
        b.Submit("chat_input.aspx", F("chat", "/me waves", "hour", "2", "chat_refresh_sec", "60"), "Button1");
        string page = b.Get("chat.aspx");
        Assert.Contains(")&nbsp;j22hours waves", page);
        Assert.DoesNotContain("three hours ago", page);
        // An empty line only changes the settings. With a four-hour window the three-hour-old line
        // is inside, while the two-hour window above left it out.
        b.Submit("chat_input.aspx", F("chat", "", "hour", "4", "chat_refresh_sec", "60"), "Button1");
        Assert.Contains("three hours ago", b.Get("chat.aspx"));
    }

    [Fact]
    public void PrivateMessageIsSentToTheChosenMember()
    {
        var sender = site.Member("j23sender");
        site.Member("j23receiver");
        string id = site.Id("j23receiver");
        string page = sender.Get("chat_priv_msg.aspx?user=" + id);
        // The user parameter preselects that member in the recipient list.
        Assert.Contains($"<option selected=\"selected\" value=\"{id}\">j23receiver", page);
        page = sender.Post("chat_priv_msg.aspx?user=" + id, page, F("msgGetId", id, "txtMessage", "hi there"), "btnSkicka");
        Assert.Contains("Message sent to: j23receiver", page);
        // The msg row keeps the sender's id and the text exactly as typed.
        Assert.Equal(site.Id("j23sender") + "|hi there", site.Sql($"SELECT msgSendId, msgText FROM msg WHERE msgGetId = {id}"));
    }

    [Fact]
    public void HeaderAlertOpensTheMessageBesideAReplyForm()
    {
        var sender = site.Member("j24sender");
        var receiver = site.Member("j24receiver");
        string to = site.Id("j24receiver"), from = site.Id("j24sender");
        sender.Submit("chat_priv_msg.aspx", F("msgGetId", to, "txtMessage", "read me :-)"), "btnSkicka");
        string msgId = site.Sql($"SELECT msgId FROM msg WHERE msgGetId = {to}");

        // The header alert calls readMsg with the message id and the sender's id and shows the
        // unread count.
        Assert.Contains($"onclick='readMsg({msgId},{from});'>You have unread messages&nbsp;&nbsp;(<b>1</b>)</a>", receiver.Get("Header.aspx"));
        // Given msgId and msgSendId, the chat frameset shows the message in the chat frame and a
        // reply form to the sender in the input frame.
        string frames = receiver.Get($"chat_frameset.aspx?msgId={msgId}&msgSendId={from}");
        Assert.Contains($"<frame name=\"chat\" src=\"pm.aspx?msgId={msgId}\">", frames);
        Assert.Contains($"<frame name=\"input\" src=\"chat_priv_msg.aspx?user={from}\">", frames);
        string page = receiver.Get("pm.aspx?msgId=" + msgId);
        Assert.Contains("<span id=\"from\">j24sender</span>", page);
        Assert.Contains("read me <img src=images/smiley1.gif", page);
        Assert.Contains($"href=\"chat_priv_msg.aspx?user={from}\" target=\"input\">Reply", page);
        // Opening the message stamps msgReadDate, which is why the header below no longer mentions
        // unread messages.
        Assert.NotEqual("", site.Sql($"SELECT msgReadDate FROM msg WHERE msgId = {msgId}"));
        Assert.DoesNotContain("unread", receiver.Get("Header.aspx"));

        receiver.Submit("chat_priv_msg.aspx?user=" + from, F("msgGetId", from, "txtMessage", "answer"), "btnSkicka");
        // Box 2 is the sent box and lists the recipient; box 1, the inbox, lists the sender.
        page = receiver.Get("pm.aspx?box=2");
        Assert.Contains("<h3>Sent</h3>", page);
        Assert.Contains("<td>j24sender</td>", page);
        Assert.Contains("<td>j24receiver</td>", sender.Get("pm.aspx?box=1"));
    }

    [Fact]
    public void MessagesAreReadDeletedAndCleanedOnlyByTheirMembers()
    {
        var owner = site.Member("j24owner");
        var stranger = site.Member("j24stranger");
        string me = site.Id("j24owner"), other = site.Id("j24stranger");
        // Inserts a message to `to` from the stranger and returns its id: the SELECT runs in the
        // same site.Sql call as the INSERT, so last_insert_rowid refers to that row.
        string Insert(string to, string date, string text) =>
            site.Sql($"INSERT INTO msg (msgGetId, msgSendId, msgText, msgDate) VALUES ({to}, {other}, '{text}', '{date}'); SELECT last_insert_rowid();");
        string secret = Insert(me, Site.Now(), "private words");
        string old = Insert(me, Site.Now(-40), "old words");
        string recent = Insert(me, Site.Now(-20), "recent words");

        // Making the owner also the sender leaves the third member no part in the message.
        site.Sql($"UPDATE msg SET msgSendId = {me} WHERE msgId = {secret}");
        var third = site.Member("j24third");
        Assert.DoesNotContain("private words", third.Get("pm.aspx?msgId=" + secret));
        // A refused read must not mark the message read either.
        Assert.Equal("", site.Sql($"SELECT msgReadDate FROM msg WHERE msgId = {secret}"));
        third.Get($"pm.aspx?action=delete&msgId={secret}");
        Assert.Equal("1", site.Sql($"SELECT count(*) FROM msg WHERE msgId = {secret}"));

        owner.Get($"pm.aspx?box=1&action=delete&msgId={secret}");
        // A delete that names box=1 sends the owner back to that box.
        Assert.Equal("/pm.aspx?box=1", owner.Location);
        Assert.Equal("0", site.Sql($"SELECT count(*) FROM msg WHERE msgId = {secret}"));

        stranger.Get("pm.aspx?action=rensa");
        // The stranger's clear-out must leave the owner's messages alone.
        Assert.Equal("1", site.Sql($"SELECT count(*) FROM msg WHERE msgId = {old}"));
        // The clear-out link appears only in the inbox.
        Assert.Contains("pm.aspx?action=rensa", owner.Get("pm.aspx?box=1"));
        Assert.DoesNotContain("pm.aspx?action=rensa", owner.Get("pm.aspx?box=2"));
        owner.Get("pm.aspx?action=rensa");
        // The owner's clear-out removes the row dated Site.Now(-40) and keeps the one dated
        // Site.Now(-20), so its cut-off lies between them. "0|1" holds both counts, one per
        // subquery.
        Assert.Equal("0|1", site.Sql($"SELECT (SELECT count(*) FROM msg WHERE msgId = {old}), (SELECT count(*) FROM msg WHERE msgId = {recent})"));
    }
}
