/*
 * Holds the shared data-access and helper routines of an ASP.NET forum. It reads and writes users,
 * posts, polls, private messages, RSS items and the misc settings table over OleDb, identifies the
 * current user from two request cookies, fetches remote feeds, and builds HTML snippets and chart
 * images. Instance methods share the sql, cmd, dr and objConn fields, and most of them open
 * objConn, run one query and close it again, so calls on one instance must not overlap while a
 * reader is in use. Most user-specific methods first call Get_plan9id, which returns an empty
 * string for guests. Static members read application settings once, and the static database
 * helpers open their own connection.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace foruminaspnet
{
public class CommonFunctions
{
    public static string SiteName = ConfigurationSettings.AppSettings["Site.Name"];  
    // Namnet på sajten.  
    public static string FilesRelativeUrl = ConfigurationSettings.AppSettings["Files.RelativeUrl"];  
    // Biblioteksplatsen/Aliasplatsen om installationen är installerad i ett subdirectory till web_root
    // exempelvis "" eller "/subdir"
    public static bool IsVisitorsEnabled = (ConfigurationSettings.AppSettings["Visitors.Enabled"]!=null ? ConfigurationSettings.AppSettings["Visitors.Enabled"].ToLower() == "true" : false);  
    // Ska antalet besökare visas?   
    public static bool IsRssEnabled = (ConfigurationSettings.AppSettings["Rss.Enabled"]!=null ? ConfigurationSettings.AppSettings["Rss.Enabled"].ToLower() == "true" : false);  
    // Ska RSS-funktionen köras automatiskt från översidan ?  
    public static string RssUrl = (ConfigurationSettings.AppSettings["Rss.Url"] != null ? ConfigurationSettings.AppSettings["Rss.Url"] : "" );       // URL till en RSS-feed, exempelvis "http://news.cnet.com/rss/gaming/0-1403-30-403-190.xml"
    /// <summary>
    /// A missing key falls back to an empty string, so code reading RssUrl or RssName gets ""
    /// rather than null.
    /// </summary>
    public static string RssName = (ConfigurationSettings.AppSettings["Rss.Name"] != null ? ConfigurationSettings.AppSettings["Rss.Name"] : "" );       // Namnet på feeden, exempelvis exempelvis "CNET"
    public static string RssFooterPrefix = (ConfigurationSettings.AppSettings["Rss.Footer.Prefix"] != null ? ConfigurationSettings.AppSettings["Rss.Footer.Prefix"] : "RSS: " );       // Texten som ska pre-a akualitetstexten i sidfoten, exempelvis "RSS: [text från RSS-feed]"
    /// <summary>
    /// True only when the setting equals "true" in any letter case; a missing key or any other
    /// value gives false, the same rule as the two flags above.
    /// </summary>
    public static bool IsFooterAdminMessageEnabled = (ConfigurationSettings.AppSettings["Admin.ShowActionInFooter.Enabled"]!=null ? ConfigurationSettings.AppSettings["Admin.ShowActionInFooter.Enabled"].ToLower() == "true" : false);  
    // Ska misc-tabellens data visas i sidfoten?
    public static string AdminCleaningDBDeletePMsOlderThandays = (ConfigurationSettings.AppSettings["Admin.CleaningDB.Delete.PMs.OlderThan.days"] != null ? ConfigurationSettings.AppSettings["Admin.CleaningDB.Delete.PMs.OlderThan.days"] : "183" );       // Antal dagar innan gamla PMs tas bort
    /// <summary>
    /// Both cleaning ages are kept as strings, defaulting to "183" and "2" days, so any conversion
    /// to a number happens where they are used.
    /// </summary>
    public static string AdminCleaningDBDeleteChatpostsOlderThandays = (ConfigurationSettings.AppSettings["Admin.CleaningDB.Delete.Chatposts.OlderThan.days"] != null ? ConfigurationSettings.AppSettings["Admin.CleaningDB.Delete.Chatposts.OlderThan.days"] : "2" );       // Antal dagar innan gamla chattinlägg tas bort
    public static string SearchHighLightColor = (ConfigurationSettings.AppSettings["Search.HighLight.Color"] != null ? ConfigurationSettings.AppSettings["Search.HighLight.Color"] : "purple" );       // Vid sökvians av trådar Görs ett table-element runt förekommanden med denna bakgrundsfärg (css)
    /// <summary>
    /// The setting is lower-cased here, so comparisons elsewhere must use lower-case values; a
    /// missing key means "always".
    /// </summary>
    public static string WelcomePage = (ConfigurationSettings.AppSettings["WelcomePage.Show"] != null ? ConfigurationSettings.AppSettings["WelcomePage.Show"].ToLower() : "always" );       // visa välkomstsidan automatiskt:  onlyForGuest, always, neverNow

/// <summary>
/// This is shared per-instance query state: nearly every instance method overwrites sql and cmd, so
/// a value read from them is only valid until the next call, including the calls made inside
/// Get_plan9id.
/// </summary>
string sql  = null;
OleDbDataReader dr = null;
OleDbCommand cmd = null;
/// <summary>
/// There is one connection per instance, built from the strConn app setting; methods open it before
/// each query and close it afterwards, and a few open it only when its State shows it closed.
/// </summary>
OleDbConnection objConn = 
        new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

/// <summary>
/// The constructor overwrites this with GetViewMode's result, which is "dateView" for guests or for
/// users with no stored view.
/// </summary>
public string ViewMode = "date";
/// <summary>
/// This SQL WHERE fragment limits which protected values a user may see; the constructor replaces
/// it with GetLevel's result.
/// </summary>
public string strProtected = " protected = 'no' ";
// OBS! start med mellanslag om fler strängar i sql ska läggas till sen i sql_strng!

    public CommonFunctions ()
    {
        // init
        System.Globalization.CultureInfo ci  = new System.Globalization.CultureInfo("sv-SE");
        // The Swedish culture is set on the request thread so that DateTime.ToString() calls
        // without a format, as in VisitorCheck and update_RSS, and DateTime.Parse use one
        // consistent date layout.
        System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        // Both calls below run Get_plan9id, which reads request cookies, so an instance can only
        // be built while HttpContext.Current is set; for logged-in users each call also costs
        // database round trips.
        ViewMode = GetViewMode();
        strProtected = GetLevel();

    }

    /// <summary>
    /// Stamps message_datum for any given user id, not only the current one. The id is bound as a
    /// parameter, while the timestamp text is formatted with the thread culture. Any database
    /// failure is written to the ASP.NET trace and otherwise ignored.
    /// </summary>
    public void VisitorCheck(string id)
    {
        try {
            // AJAX activity to forum_user
            DateTime date = System.DateTime.Now;
            sql = "UPDATE forum_user SET message_datum = '" + date.ToString() + "' WHERE id = ?";
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();

        }	
        catch(Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("VisitorCheck() id = " + id, ex.Message);
        }
    }

    /// <summary>
    /// Does the same timestamp update as VisitorCheck, but for the cookie-validated current user
    /// and without catching errors, so a failed update throws to the caller.
    /// </summary>
    public void update_forum_user_message_datum()
    {
        // when posting, update date
         string plan9id = Get_plan9id();
        // Get_plan9id is called once for this check and again while building the SQL, so the
        // cookie pair is validated against the database twice.
        if (plan9id != null && plan9id.Length > 0)
        {
            DateTime date = System.DateTime.Now;
            sql = "UPDATE forum_user SET message_datum = '" + date.ToString() + "' WHERE id = " + Get_plan9id();
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
        }
    }

    /// <summary>
    /// Returns the stored vy column for the current user. Guests, users without a row, and rows
    /// where vy is NULL get "dateView". action_execute writes the values BB, thread and dateView
    /// into this column.
    /// </summary>
    public string GetViewMode()
    {
        string s = "dateView";
        // returns view preference (BB, DateView, thread)
        if (this.Get_plan9id() != "")
        {
            sql = "SELECT vy FROM forum_user WHERE id = " + Get_plan9id();
            
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                if (!dr.IsDBNull(0))
                {
                    s = dr.GetString(0);
                }
            }
            objConn.Close();
        }
        return s;
    }

    /// <summary>
    /// Returns how many posts the date view shows: 30 by default, otherwise the user's posts_date
    /// column parsed as an integer. A NULL or empty column keeps the default, while text that is
    /// not a number makes Int32.Parse throw. posts_BB and posts_thread below follow the same steps
    /// with their own defaults.
    /// </summary>
    public int posts_date()
    {
        string posts_date = "30";
        int i = 30;
        // returns preference (posts_date, posts_BB, posts_thread)
        if (this.Get_plan9id() != "")
        {
            sql = "SELECT posts_date FROM forum_user WHERE id = " + Get_plan9id();
            
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                if (!dr.IsDBNull(0))
                {
                    posts_date = dr.GetString(0);
                }
            }
            objConn.Close();
            if (posts_date.Length > 0)
            {
                i = Int32.Parse(posts_date);
            }
        }
        return i;
    }
    /// <summary>
    /// Follows the same pattern as posts_date, reading the posts_BB column with a default of 20.
    /// </summary>
    public int posts_BB()
    {
        string posts_BB = "20";
        int i = 20;
        if (this.Get_plan9id() != "")
        {
        sql = "SELECT posts_BB FROM forum_user WHERE id = " + Get_plan9id();
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                posts_BB = dr.GetString(0);
            }
        }
        objConn.Close();
        if (posts_BB.Length > 0)
        {
            i = Int32.Parse(posts_BB);
        }
        }
        return i;
    }
    /// <summary>
    /// Follows the same pattern as posts_date, reading the posts_thread column with a default of 8.
    /// </summary>
    public int posts_thread()
    {
        string posts_thread = "8";
        int i = 8;
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT posts_thread FROM forum_user WHERE id = " + Get_plan9id();
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                posts_thread = dr.GetString(0);
            }
        }
        objConn.Close();
        if (posts_thread.Length > 0)
        {
            i = Int32.Parse(posts_thread);
        }
        }
        return i;
    }

    /// <summary>
    /// Builds a change marker from the forum table: the strDate of the row with the highest id,
    /// directly followed by the greatest strEditDate. The two texts are joined with no separator,
    /// so the result changes whenever a post is added or a post gets a later edit stamp. An empty
    /// table gives an empty string.
    /// </summary>
    public string GetLatestPostTime()
    {
        string postDate = "";
        string editDate = "";
        sql = "SELECT TOP 1 strDate FROM forum ORDER BY id DESC";
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        // A local reader shadows the dr field here, and both queries in this method use it.
        OleDbDataReader dr = cmd.ExecuteReader();
        if (dr.Read()) { if (!dr.IsDBNull(0)) { postDate = dr.GetString(0); } }
        objConn.Close();
        sql = "SELECT TOP 1 strEditDate FROM forum ORDER BY strEditDate DESC";
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read()) { if (!dr.IsDBNull(0)) { editDate = dr.GetString(0); } }
        objConn.Close();
        return postDate + editDate;
    }

    /// <summary>
    /// Maps the current user's strLevel to a WHERE fragment on the protected column. Level "3"
    /// allows no, yes and half, and "2" allows no and half. Any other level, a NULL level, or a
    /// guest gets only no. The fragment begins with a space so it can be appended directly to SQL
    /// text.
    /// </summary>
    public string GetLevel()
    {
        string strProtected = " protected = 'no' ";
        if (this.Get_plan9id() != "")
        {
            sql = "SELECT strLevel FROM forum_user WHERE id = " + Get_plan9id();
            
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                if (!dr.IsDBNull(0))
                {
                    if (dr.GetString(0) == "3") { strProtected = " (protected = 'no' or protected = 'yes' or protected = 'half') "; }
                    if (dr.GetString(0) == "2") { strProtected = " (protected = 'no' or protected = 'half') "; }
                }
            }
            objConn.Close();
        }
        return strProtected;
    }

    /// <summary>
    /// True only when a logged-in user's strLevel is exactly the text "3", the same value that
    /// GetLevel treats as the widest access.
    /// </summary>
    public bool IsPlan9Admin()
    {
        bool b = false;
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT strLevel FROM forum_user WHERE id = " + Get_plan9id();
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if ((!dr.IsDBNull(0)) && (dr.GetString(0) == "3"))
            {
                b = true;
            }
        }
        objConn.Close();
        }
        return b;
    }

    /// <summary>
    /// Reports whether the current user has cast at least one map_vote for any map of the given
    /// type. TOP 1 stops after the first joined row, since only its existence matters. Guests
    /// always get false.
    /// </summary>
    public bool IsVoter(int type)
    {
        bool b = false;
        if (this.Get_plan9id() != "")
        {
 
        sql = "SELECT TOP 1 * FROM map_vote v INNER JOIN map m On m.id = v.map_id WHERE m.type = " + type + " AND v.plan9id = " + Get_plan9id();
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            b = true;
        }
        objConn.Close();
        }
        return b;
    }

    /// <summary>
    /// True only for a logged-in user whose strLevel is the exact text "privilegium", a value
    /// separate from the numeric levels checked by IsPlan9Admin and GetLevel.
    /// </summary>
    public bool IsPlan9Priviliged()
    {
        bool b = false;
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT strLevel FROM forum_user WHERE id = " + Get_plan9id(); 
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if ((!dr.IsDBNull(0)) && (dr.GetString(0) == "privilegium" ))
            {
                b = true;
            }
        }
        objConn.Close();
        }
        return b;
    }

    /// <summary>
    /// Counts unread private messages for the current user: msg rows addressed to them through
    /// msgGetId whose msgReadDate is NULL. The count goes through GetValue and Int32.Parse, so it
    /// works whatever numeric type the provider returns. Guests get 0.
    /// </summary>
    public int PM_getMessageQueueNumber()
    {
        int i = 0;
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT count(msgId) FROM msg WHERE msgGetId = " + Get_plan9id() + " AND msgReadDate is null";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                i = Int32.Parse(dr.GetValue(0).ToString());
            }
        }
        objConn.Close();
        }
        return i;
    }

    /// <summary>
    /// Returns, as text, the id of the oldest unread message for the current user, that is the
    /// lowest msgId because of the ORDER BY; only the first row is read. An empty string means no
    /// unread message or a guest, and "?" marks a row whose msgId is NULL.
    /// </summary>
    public string PM_getMsgIdInLine()
    {
        string s = "";
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT msgId FROM msg WHERE msgGetId = " + Get_plan9id() + " AND msgReadDate is null ORDER BY msgId";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
        	System.Web.HttpContext.Current.Trace.Write("READ ");
            if (!dr.IsDBNull(0))
            {
                s = dr.GetValue(0).ToString();
            }
            else
            {
               	s = "?";
            }
        }
        objConn.Close();
        }
        return s;
    }

    /// <summary>
    /// Uses the same selection as PM_getMsgIdInLine but returns the sender id, msgSendId, of that
    /// oldest unread message. It gives "" for none and "?" for a NULL sender.
    /// </summary>
    public string PM_getMsgSendIdInLine()
    {
        string s = "";
        if (this.Get_plan9id() != "")
        {
        
        sql = "SELECT TOP 1 msgSendId FROM msg WHERE msgGetId = " + Get_plan9id() + " AND msgReadDate is null ORDER BY msgId";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
    			s = dr.GetValue(0).ToString();
            }
            else
            {
                s = "?";
            }
        }
        objConn.Close();
        }
        return s;
    }

    

    /// <summary>
    /// Picks a random refresh interval whose base depends on the server's local hour: 55 from 15 to
    /// 19, 40 from 20 to 23, 80 from 0 to 2, and 90 otherwise. Random.Next excludes its upper
    /// bound, so the result runs from the base up to three times the base minus one: at 21:00 it is
    /// 40 to 119 seconds, at 10:00 it is 90 to 269.
    /// </summary>
    private int GetSecondsDependingOnHours()
    {
        System.Random ran = new Random();
        int seconds = 90;
        int hh = System.DateTime.Now.Hour;
        if ((hh >= 15) && (hh <= 19))
        {
            seconds = 55;
        }
        if ((hh >= 20) && (hh <= 23))
        {
            seconds = 40;
        }
        if ((hh >= 0) && (hh <= 2))
        {
            seconds = 80;
        }
        return ran.Next(seconds, (seconds + seconds + seconds));

    }

    /// <summary>
    /// Replaces the cached feed in the rss table. It remembers the title of the row with the
    /// highest id, empties the table, stamps rss_date in misc, then downloads and parses the feed
    /// at url and inserts one row per item tagged with the given seconds. Finally it posts a footer
    /// message when that title has changed. Because the table is emptied before the download, a
    /// fetch or parse failure leaves it empty until a later successful run. Every exception ends in
    /// the trace.
    /// </summary>
    public void update_RSS(String url, int seconds)
    {
        // gets RSS from URL and Stores it in rss (Table)
        try
        {
            //title
            // rss_name
            // link
            // description
            // id

            string latestTitlePreUpdate = "";
            string title = "";
            string link = "";
            // The id column holds the value cut from each item's link, so the top row here is the
            // one with the highest such id, not the latest insert.
            sql = "SELECT TOP 1 title FROM rss ORDER BY id DESC";
            
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read()) { latestTitlePreUpdate = dr.GetString(0);  }
            objConn.Close();


            // delete table rss
            sql = "DELETE FROM rss"; 
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();

            DateTime date = System.DateTime.Now;
            // The rss_date stamp is written before fetching, so it records the attempt even when
            // the download then fails.
            sql = "UPDATE misc SET value = '" + date.ToString() + "' WHERE param = 'rss_date'";

            cmd = new OleDbCommand(sql, objConn);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();

            
            // read and store new rss values
                string title_nr = "";
                string linkarna = "";
                string description = "";
                string id = "";
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Setting XmlResolver to null stops LoadXml from fetching any external DTD or
                // entity named in the downloaded feed.
                doc.XmlResolver = null;
           
                System.Text.StringBuilder fileText = new System.Text.StringBuilder(this.GetHttpFile(url));

                fileText = fileText.Replace("\u0016", "");  // some (cnet?) creates XML-error with this otherwise in feed
    
                // GetHttpFile returns an empty string when a download fails, and that empty string
                // makes LoadXml throw, which sends the method to its catch block.
                doc.LoadXml(fileText.ToString());

	            System.Xml.XmlNodeList items = doc.GetElementsByTagName("item");

	            foreach(System.Xml.XmlNode  item in items) 
                {

                    // SelectSingleNode returns null when an item lacks title, link or description,
                    // and reading InnerText then throws, so one incomplete item stops all
                    // remaining inserts.
                    title_nr = item.SelectSingleNode("title").InnerText;
                    linkarna = item.SelectSingleNode("link").InnerText;
                    description = item.SelectSingleNode("description").InnerText;
                    // The id is everything after the first "&a=" in the item link; GetIdFromLink
                    // shows what happens when that marker is absent.
                    id = GetIdFromLink(linkarna, "&a=");  // if this changes, you need to change URL backwards in views.asxpx func rss_item_add_url()

                    // The rss_name is a fixed literal whatever feed is read, and only seconds is
                    // placed in the text, as an integer. The four feed values are positional
                    // parameters, bound in the order they are added below.
                    sql = "INSERT INTO rss (title,rss_name,link,description,id,seconds) VALUES(?,'DN',?,?,?," + seconds + ")";
                    
                    cmd = new OleDbCommand(sql, objConn);
                    cmd.Parameters.AddWithValue("?", title_nr);
                    cmd.Parameters.AddWithValue("?", linkarna);
                    cmd.Parameters.AddWithValue("?", description);
                    cmd.Parameters.AddWithValue("?", id);
                    objConn.Open();
                    cmd.ExecuteNonQuery();
                    objConn.Close();

                }

                // store the latest RSS-title in footer_message if it's not the same as before
                sql = "SELECT TOP 1 title,link FROM rss ORDER BY id DESC";
                
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open();
                dr = cmd.ExecuteReader();
                if (dr.Read()) { title = dr.GetString(0); link = dr.GetString(1); }
                objConn.Close();

                // The title of the highest-id row after reloading is compared with the one read
                // before, and only a change writes a footer message. The link passes through
                // fixa_url and the title is HTML-encoded, because the message is stored as markup.
                if (latestTitlePreUpdate != title)
                {
                    insertFooterMessage("Nyhet hämtades:<b> <a href=\"" + fixa_url(link) + "\" target=_blank >&raquo;&nbsp;" + HttpUtility.HtmlEncode(title) + " </a></b>");
                }
        }
        catch(Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("UpdateRSS() ", ex.Message);

        }
    }

    

    /// <summary>
    /// Returns the tail of txt after the first occurrence of hook. For "x?b=1&amp;a=42" and hook
    /// "&amp;a=", IndexOf gives 5, i becomes 8 and the result is "42". When hook is absent, IndexOf
    /// gives -1, so i becomes hook.Length - 1 and the text from that position on is returned.
    /// </summary>
    public string GetIdFromLink(string txt, string hook)
    {
        int length = txt.Length;
        int i = (txt.IndexOf(hook) + hook.Length);
        string s = txt.Substring(i, (length - i));
        return s;
    }

    /// <summary>
    /// Overwrites the misc row whose param is footer_message. The text is stored as a parameter,
    /// with null becoming an empty string, and the time in the sortable yyyy-MM-dd HH:mm:ss form
    /// that GetFooterMessage later parses.
    /// </summary>
    public void insertFooterMessage(string msg)
    {
        DateTime date = System.DateTime.Now;
        sql = "UPDATE misc SET value = ?, change_date = '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE param = 'footer_message'";
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", msg ?? "");
        objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();

    }

    /// <summary>
    /// Identifies the current user. Both the plan9id and strHash cookies must be present and
    /// non-empty, and a forum_user row must match both values, which are bound as parameters. The
    /// method then returns the id text exactly as it came from the cookie; otherwise it returns an
    /// empty string, which the callers here treat as a guest.
    /// </summary>
    public string Get_plan9id()
    {
        string id = "";
        string plan9id = "";
        string pass = "";

        // kolla cookies
        HttpCookie cookie_id = System.Web.HttpContext.Current.Request.Cookies["plan9id"];
        if (cookie_id != null)
        {
            id = cookie_id.Value;
        }
        HttpCookie cookie_pass = System.Web.HttpContext.Current.Request.Cookies["strHash"];
        if (cookie_pass != null)
        {
            pass = cookie_pass.Value;
        }

        // cookies kollas... id returneras om korrekt inlogg finns i plan9gruppcookies
        if ((id != "") && (pass != ""))
        {
            // This method overwrites the shared sql and cmd fields. Callers that build SQL by
            // concatenating Get_plan9id() are unaffected, because the call is evaluated before
            // their assignment to sql completes.
            sql = "SELECT strName,strLevel FROM forum_user WHERE id = ? AND strHash = ?";
            
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id);
            cmd.Parameters.AddWithValue("?", pass);
            // The connection is opened only if it is closed, yet it is closed unconditionally
            // below, so a caller that had it open finds it closed afterwards.
            if (objConn.State.ToString() == "Closed") { objConn.Open(); }
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                System.Web.HttpContext.Current.Trace.Write("<br>id:" + id);
                plan9id = id;
            }
            else
            {
                System.Web.HttpContext.Current.Trace.Write("<br>GUEST");
            }
            objConn.Close();
        }
        return plan9id;
    }
    /// <summary>
    /// Looks up a user id by exact strName, returning 0 when there is no such user. GetInt32 needs
    /// the id column to be a 32-bit integer.
    /// </summary>
    public int Get_plan9id_from_strName(string name)
    {
        int i = 0;
        sql = "SELECT id FROM forum_user WHERE strName = ?";
        
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", name ?? "");
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            i = dr.GetInt32(0);
        }
        objConn.Close();
        return i;
    }

    /// <summary>
    /// Does the reverse lookup of Get_plan9id_from_strName, returning "" when the id has no row.
    /// </summary>
    public string Get_strName_from_plan9id(int id)
    {
        string s = "";
        sql = "SELECT strName FROM forum_user WHERE id = " + id;
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            s = dr.GetString(0);
        }
        objConn.Close();
        return s;
    }

    /// <summary>
    /// Returns the current user's strName, or "" for guests and on any failure, which is traced.
    /// The catch path calls Get_plan9id again to put the id into the trace entry.
    /// </summary>
    public string Get_strName()
    {
        string s = "";
        if (this.Get_plan9id() != "")
        {
            try
            {
            sql = "SELECT strName FROM forum_user WHERE id = " + Get_plan9id();
            
            cmd = new OleDbCommand(sql, objConn);
            if (objConn.State != ConnectionState.Open) { objConn.Open(); }
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                s = dr.GetString(0);
            }
            objConn.Close();
            }
            catch(Exception ex)
            {
                System.Web.HttpContext.Current.Trace.Write("Get_strName() id = " + Get_plan9id(), ex.Message);
            }
        }
        return s;
    }

    /// <summary>
    /// Returns the raw strLevel for a valid cookie pair, checked the same way as in Get_plan9id. It
    /// returns "guest" when either cookie is missing or empty or no row matches. A matching row
    /// with a NULL strLevel makes GetString throw.
    /// </summary>
    public string Get_velrinex_level()
    {
        string level = "guest";
        // kollar cookies
        string id = "";
        string pass = "";

        HttpCookie cookie_id = System.Web.HttpContext.Current.Request.Cookies["plan9id"];
        if (cookie_id != null)
        {
            id = cookie_id.Value;
        }
        HttpCookie cookie_pass = System.Web.HttpContext.Current.Request.Cookies["strHash"];
        if (cookie_pass != null)
        {
            pass = cookie_pass.Value;
        }

        // cookies kollas... id returneras
        if ((id != "") && (pass != ""))
        {
            sql = "SELECT strLevel FROM forum_user WHERE id = ? AND strHash = ?";
            
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id);
            cmd.Parameters.AddWithValue("?", pass);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read()) { level = dr.GetString(0); }
            objConn.Close();
        }
        return level;
    }

    /// <summary>
    /// Keeps the highest concurrent visitor count per day in besokare, keyed by the date text
    /// yyyy-MM-dd. With no row for today, count is inserted. An existing row is raised only when
    /// its stored value is below count: with 12 stored, a count of 15 updates it and 10 leaves it.
    /// A NULL stored value is left untouched.
    /// </summary>
    public void check_visitorsDaily(int count)
    {
        // prepare vars
        bool insert = false;
        bool update = false;
        string date;
        System.DateTime today = System.DateTime.Now;
        date = today.ToString("yyyy-MM-dd");

        // write info about visitors-count this day
        sql = "SELECT max_besokare_samtidigt FROM besokare WHERE datum = '" + date + "'";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if ((!dr.IsDBNull(0)) && (dr.GetInt32(0) < count))
            {
                update = true;
            }
        }
        else
        {
            insert = true;
        }
        objConn.Close();

        if (insert)
        {
            sql = "INSERT INTO besokare (datum,max_besokare_samtidigt) VALUES('" + date + "'," + count + ")";
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
        }
        if (update)
        {
            sql = "UPDATE besokare SET max_besokare_samtidigt = " + count + " WHERE datum = '" + date + "'";
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
        }

    }

    /// <summary>
    /// Downloads url as bytes and turns them into text. Any failure, network or decoding, is traced
    /// and gives an empty string.
    /// </summary>
    public string GetHttpFile(String url)
    {
        String s = "";
        try
        {
            System.Net.WebClient  cl = new System.Net.WebClient();
            byte[] buf = cl.DownloadData(url);
            // the feed's own encoding: its byte order mark or XML declaration, else UTF-8
            System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(new System.IO.MemoryStream(buf));
            xr.DtdProcessing = DtdProcessing.Ignore;
            // Read() must run before Encoding is available. Ignoring DTDs keeps a DOCTYPE in the
            // feed from throwing at this point.
            xr.Read();
            // The StreamReader gets a fresh stream over the same bytes, so decoding starts at the
            // first byte. With detection on, a byte order mark still takes precedence over the
            // encoding passed in.
            s = new System.IO.StreamReader(new System.IO.MemoryStream(buf), xr.Encoding, true).ReadToEnd();
        }
        catch (Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("GetHttpFile() Problem med GetHttpURL(" + url + ")", ex.Message);
        }
        return s;
    }

    /// <summary>
    /// Fetches url with HttpWebRequest and returns the body, or "" on any failure. A null url or
    /// one shorter than ten characters, a failure creating the request, and a failed response each
    /// write a footer message through insertFooterMessage, so these problems show up in the page
    /// footer.
    /// </summary>
    public string GetHttpWebRequest(String url)
    {
        if ((url == null) || (url.Length < 10))
        {
            insertFooterMessage("Saknas url i GetHttpWebRequest(" + url + ")");
            return "";
        }

        String s = "";
        try
        {
            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            System.Net.HttpWebRequest request = null;
            try
            {
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            }
            catch(Exception ex)
            {
                System.Web.HttpContext.Current.Trace.Write("GetHttpWebRequest", ex.Message);
                insertFooterMessage("Problem med att skapa HttpWebRequest,Create(" + url + ")");
                return "";

            }
            System.Net.HttpWebResponse resp = null;
            System.Version httpVersion;

            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.0; .NET CLR 1.1.4322; .NET CLR 1.0.3705)";
            request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            request.ContentType = "text/html";
            request.Method = "GET";
            request.Headers.Add("SERVER_PROTOCOL","HTTP/1.1");
            request.Headers.Add("a", "true");
            request.AllowAutoRedirect = true;
            // The timeout is 2000 milliseconds, so a slow server yields an empty result rather
            // than holding the page. The footer message then carries the WebException status, such
            // as Timeout.
            request.Timeout = 2000;

            try
            {
                resp = (System.Net.HttpWebResponse)request.GetResponse();
            }
            catch (Exception ex)
            {
                insertFooterMessage("Problem med GetHttpWebRequest(" + url + ") response = " + (ex is System.Net.WebException ? ((System.Net.WebException)ex).Status.ToString() : ex.Message));
                return "";
            }

            System.IO.Stream instream = resp.GetResponseStream();
            // The body is always decoded as UTF-8, whatever charset the response declares. The
            // outer empty catch turns read errors into the empty string.
            System.IO.StreamReader sr = new System.IO.StreamReader(instream, enc);
            s = sr.ReadToEnd();
        }
        catch
        {
        }
        return s;

    }

    /// <summary>
    /// Splits html on commas and returns the last piece that contains key anywhere inside it, or ""
    /// when none does. For "a:1,b:2,ab:3" and key "b", both "b:2" and "ab:3" match; "ab:3" is
    /// returned because later matches overwrite earlier ones.
    /// </summary>
    public String GetAjaxItem(string html, string key)
    {
        // for AJAX ASP.NET parsing
        String s = "";
        if (html != null && key != null)
        {
            string[] keys = html.Split(",".ToCharArray());
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i].IndexOf(key) > -1)
                {
                    s = keys[i];
                }
            }
        }
        return s;
    }

    /// <summary>
    /// Returns the text between the first and second colon of html, so "b:2" gives "2" and "x:1:2"
    /// gives "1". Input with no colon raises an index error, which the empty catch turns into "".
    /// </summary>
    public String GetAjaxValue(string html)
    {
        // for AJAX ASP.NET parsing
        String s = "";
        try
        {
            if (html != null)
            {
                string[] vals = html.Split(":".ToCharArray());
                s = vals[1];
            }
        }
        catch {}
        return s;
    }

    /// <summary>
    /// Renders each rss row as its own small HTML table. The title and description are
    /// HTML-encoded, and the link passes through fixa_url and opens in a new window. Rows are
    /// ordered by pubDate, newest first; an empty table gives an empty string.
    /// </summary>
    public string GetRssTable()
    {
        // Get all articles from rss into a HTML table
        string s = "";
        sql = "SELECT title,link,description FROM rss ORDER BY pubDate DESC";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        while (dr.Read())
        {
            s += "<table cellpadding=4 cellspacing=0 width='450'>";
            s += "<tr><td><b>" + HttpUtility.HtmlEncode(dr.GetString(0)) + "</b>";
            s += " <a href=\"" + fixa_url(dr.GetString(1)) + "\" target=_blank>»»";
            s += "</a></td></tr>";
            s += "<tr><td class=bg_light valign=top>" + HttpUtility.HtmlEncode(dr.GetString(2)) + "</td></tr>";
            s += "</table><br>";
        }

        objConn.Close();
        return s;
    }


    /// <summary>
    /// Returns the seconds from the server_traffic row's next_datum to the database server's
    /// current time, computed in SQL by DateDiff after casting the stored value to DateTime. The
    /// result is negative when next_datum lies in the future, and 0 when serverAlias is null or no
    /// row exists.
    /// </summary>
    public int GetSecondsSinceLastPlayersUpdate(string serverAlias)
    {
        int j = 0;
        if (serverAlias != null)
        {
    
             sql = "SELECT DateDiff(second,Cast(next_datum As DateTime),GetDate()) FROM server_traffic WHERE server = ?";
           
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", serverAlias);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                j = dr.GetInt32(0);
            }
            objConn.Close();
        }
        return j;
    }

    /// <summary>
    /// Returns the footer message prefixed by its change time, reformatted as yyyy-MM-dd HH:mm and
    /// followed by three non-breaking spaces; the message itself comes back as stored markup. A
    /// change_date that DateTime.Parse cannot read, or any database error, is traced and gives an
    /// empty string.
    /// </summary>
    public string GetFooterMessage()
    {
        string s = "";
        try
        {
            sql = "SELECT TOP 1 value,change_date FROM misc WHERE param = 'footer_message'";
            cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                s = System.DateTime.Parse(dr.GetString(1)).ToString("yyyy-MM-dd HH:mm") + " &nbsp;&nbsp;&nbsp;" +
                 dr.GetString(0);
            }
            objConn.Close();
        }
        catch (Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("GetFooterMessage()  sql = " + sql, ex.Message);
        }

        return s;
    }

    /// <summary>
    /// Applies a page action for a logged-in user; guests are ignored. A view name is saved to vy
    /// and clears Session["prot"]. "activity" refreshes message_datum. "lock" stores a protected =
    /// 'yes' filter in Session["prot"], but only for admins, and "unlock" clears it. Any other
    /// action does nothing.
    /// </summary>
    public void action_execute(string action)
    {
        if (Get_plan9id() != "")
        {
            // Only these three exact values reach the SQL text, so action is never concatenated in
            // any other form.
            if ((action == "BB") || (action == "thread") || (action == "dateView"))
            {
                sql = "UPDATE forum_user SET vy = '" + action + "' WHERE id = " + Get_plan9id();
    
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
                System.Web.HttpContext.Current.Session["prot"] = null;
            }
            if (action == "activity") 
            {
                update_forum_user_message_datum();
            }   
            if ((action == "lock") && IsPlan9Admin())
            {
                System.Web.HttpContext.Current.Session["prot"] = " protected = 'yes' ";
            }
            if (action == "unlock")
            {
                System.Web.HttpContext.Current.Session["prot"] = null;
            }           


        }
    }

    /// <summary>
    /// Performs admin-only moderation on the post parentId. Sticky actions set forum.type to 1 or
    /// 0. Protection actions set protected on the post and on every row whose parentId equals it.
    /// The acting admin's id goes into type_edited_by. The returned status text is empty when the
    /// user is not an admin, parentId is empty, or the action is unknown.
    /// </summary>
    public string message_action_execute(string action, string parentId)
    {
        string StatusMessage = "";
        if (IsPlan9Admin())
        {
            if (parentId.Length > 0)
            {
                if ((action == "make_sticky") || (action == "remove_sticky"))
                {
                    if (action == "make_sticky"){ sql = "UPDATE forum SET type = 1,type_edited_by = " + this.Get_plan9id() + " WHERE id = ?"; }
                    if (action == "remove_sticky"){ sql = "UPDATE forum SET type = 0,type_edited_by = " + this.Get_plan9id() + " WHERE id = ?"; }
                    
                    cmd = new OleDbCommand(sql, objConn);
                    cmd.Parameters.AddWithValue("?", parentId);
                    objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
                    StatusMessage = "Sticky changedt.";
                }

                // The same value is bound twice because the positional placeholders for id and
                // parentId each need their own parameter. protected_locked sets the value locked,
                // which none of the fragments from GetLevel include.
                if (action == "protected_no" || action == "protected_half" || action == "protected_yes" || action == "protected_locked")
                {
                    StatusMessage = "Permission changed.";
                    if (action == "protected_no"){ sql = "UPDATE forum SET protected = 'no',type_edited_by = " + this.Get_plan9id() + " WHERE id = ? OR parentId = ?"; StatusMessage = "Thread is open."; }
                    if (action == "protected_half"){ sql = "UPDATE forum SET protected = 'half',type_edited_by = " + this.Get_plan9id() + " WHERE id = ? OR parentId = ?"; StatusMessage = "Thread is half locked."; }
                    if (action == "protected_yes"){ sql = "UPDATE forum SET protected = 'yes',type_edited_by = " + this.Get_plan9id() + " WHERE id = ? OR parentId = ?"; StatusMessage = "Thread is locked."; }
                    if (action == "protected_locked"){ sql = "UPDATE forum SET protected = 'locked',type_edited_by = " + this.Get_plan9id() + " WHERE id = ? OR parentId = ?"; StatusMessage = "Thread has been removed."; }

                    cmd = new OleDbCommand(sql, objConn);
                    cmd.Parameters.AddWithValue("?", parentId);
                    cmd.Parameters.AddWithValue("?", parentId);
                    objConn.Open(); cmd.ExecuteNonQuery(); objConn.Close();
                }

            }

 
        }
        return StatusMessage;

    }

    /// <summary>
    /// Counts forum rows whose parentId equals id and returns the number as text; an id with no
    /// replies gives "0".
    /// </summary>
    public string PostsPerParent(string id)
    {
        int i = 0;
        // return the number of posts in this thread (nested post count)
        sql = "SELECT COUNT (id) AS antal FROM forum WHERE parentId = ?";
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", id);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            i = dr.GetInt32(0);
        }
        objConn.Close();
        return i.ToString();
    }

    /// <summary>
    /// Prepares user text for storage and display. Any text containing &lt;script in any letter
    /// case is replaced entirely by a fixed notice, then angle brackets become entities and each
    /// run of four spaces becomes a tab. fixa_insert_reverse undoes these replacements, but a text
    /// that already held a literal &amp;lt; or a tab comes back as &lt; or four spaces. Null is
    /// returned unchanged.
    /// </summary>
    public string fixa_insert(string t)
    {

        // textfix HTML-säkerhet
        if (t != null) {
            if (t.ToLower().IndexOf("<script") > -1)
            {
                t = "no script tag allowed";
            }
            
            t = t.Replace("<", "&lt;");
            t = t.Replace(">", "&gt;");
            t = t.Replace("    ", "\t");
        }
        return t;
    }

    /// <summary>
    /// Keeps HTML, but still replaces any text containing &lt;script with the notice, then doubles
    /// single quotes so the result can sit inside a quoted SQL literal.
    /// </summary>
    public string fixa_insert_allow_html(string t)
    {
        if (t != null)
        {
            if (t.ToLower().IndexOf("<script") > -1)
            {
                t = "no script tag allowed";
            }
            t = t.Replace("'", "''");
        }
        return t;
    }

    /// <summary>
    /// Turns stored text back for editing by reversing fixa_insert's entity and tab replacements;
    /// null passes through.
    /// </summary>
    public string fixa_insert_reverse(string t)
    {
        // reverse fix SQL-säkerhet
        if (t != null)
        {
            t = t.Replace("&lt;", "<");
            t = t.Replace("&gt;", ">");
            t = t.Replace("\t", "    ");
        }
        return t;
    }

    /// <summary>
    /// Prepares a URL for an href or src attribute. Spaces and control characters are removed only
    /// for the scheme check, and the scheme is whatever precedes the first colon that comes before
    /// any /, ? or #. Any scheme other than http, https, ftp or mailto, in any case, turns the
    /// whole URL into "#": "data:text/html,x" becomes "#", an upper-case HTTPS scheme is kept, and
    /// "/p?q=a:b" counts as relative. The result is attribute-encoded.
    /// </summary>
    public static string fixa_url(string url)
    {
        // href/src-säkerhet: bara http, https, ftp, mailto eller en relativ adress
        Match m = Regex.Match(Regex.Replace(url, @"[\x00-\x20]", ""), "^([^/?#]*?):");
        if (m.Success && !Regex.IsMatch(m.Groups[1].Value, "^(https?|ftp|mailto)$", RegexOptions.IgnoreCase))
        {
            url = "#";
        }
        return HttpUtility.HtmlAttributeEncode(url);
    }

    /// <summary>
    /// Returns the host name that the DNS lookup reports for hostString, which may be a name or an
    /// address text, or "" when the lookup fails.
    /// </summary>
    public string Resolve(string hostString)
    {
        string s = "";
        try
        {
            System.Net.IPHostEntry host = System.Net.Dns.Resolve(hostString);
            s += host.HostName;
        }
        catch {}
        return s;
    }

    /// <summary>
    /// Counts all forum_user rows and returns the number as text, or "" if no row comes back.
    /// </summary>
    public string GetPlayers()
    {
        string s = "";

        sql = "SELECT count(id) as hits FROM forum_user";
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            s = dr.GetInt32(0).ToString();
        }
        objConn.Close();
        return s;
    }

    /// <summary>
    /// Builds a link to message.aspx for post id showing its subject and author name. When the post
    /// does not exist, it returns a placeholder span carrying the id in its title. It uses its own
    /// command and reader but still overwrites the shared sql field.
    /// </summary>
    public string LinkPrinter(int id, string css)
    {
        string s = "";
        sql = "SELECT TOP 1 strSubject,strName FROM forum WHERE id = " + id;        
        OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
        objConn.Open();
        OleDbDataReader dr2 = cmd2.ExecuteReader();
        if (dr2.Read())
        {
            s = s + "<a href='message.aspx?id=" + id + "' target='message' class='" + css + "'>» " + dr2.GetString(0) + "</a>/" + dr2.GetString(1);
        }
        else
        {
            s = s + "<span title='" + id + "'> - </span>";
        }
        objConn.Close();
        return s;

    }

    /// <summary>
    /// Looks up a single value: the first matching value converted to text and trimmed, or "" for
    /// no row or NULL. Table and field names are inserted into the SQL text as given and must each
    /// be longer than one character, otherwise nothing is queried. Only the matching value is a
    /// parameter, with null sent as "".
    /// </summary>
    public string ReturnStringFromTable(string table, string return_field, string match_field, string matching_value)
    {
        string s = "";
        if ((table.Length > 1) && (match_field.Length > 1) && ((return_field.Length > 1)))
        {
            sql = "SELECT TOP 1 " + return_field + " FROM " + table + " WHERE " + match_field + " = ?";
           
            OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
            cmd2.Parameters.AddWithValue("?", matching_value ?? "");
            objConn.Open();
            OleDbDataReader dr2 = cmd2.ExecuteReader();
            if (dr2.Read())
            {
                if (!dr2.IsDBNull(0))
                {
                    s = dr2.GetValue(0).ToString().Trim();
                }
            }
            objConn.Close();
        }
        return s;
    }

    /// <summary>
    /// In this integer overload the matching value is written into the SQL text as a number, which
    /// lets message_add_reply pass a parsed id; results follow the string overload.
    /// </summary>
    public string ReturnStringFromTable(string table, string return_field, string match_field, int matching_value)
    {
        string s = "";
        if ((table.Length > 1) && (match_field.Length > 1) && ((return_field.Length > 1)))
        {
            sql = "SELECT TOP 1 " + return_field + " FROM " + table + " WHERE " + match_field + " = " + matching_value;
                        
            OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
            objConn.Open();
            OleDbDataReader dr2 = cmd2.ExecuteReader();
            if (dr2.Read())
            {
                if (!dr2.IsDBNull(0))
                {
                    s = dr2.GetValue(0).ToString().Trim();
                }
            }
            objConn.Close();
        }
        return s;
    }

    /// <summary>
    /// Fetches an XML status document and keeps a per-alias copy on disk as a fallback. A fetched
    /// document is saved only when its status element reads "0", and it is returned even when it is
    /// not saved. An empty or unparsable response, or a failed write, sets doc to null, and the
    /// saved copy for serverAlias is loaded instead; if that also fails, null is returned.
    /// </summary>
    public XmlDocument XmlFeedFetcherHardto(string url, string serverAlias)
    {
        // TRY to fetch from URL
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            string status = "";

            string xml = this.GetHttpWebRequest(url);
            doc.LoadXml(xml);
            // When several gamespy elements exist, the last one's status wins; with none, status
            // stays "" and nothing is saved.
            XmlNodeList items = doc.GetElementsByTagName("gamespy");
            foreach (XmlNode item in items)
            {
                status = item.SelectSingleNode("status").InnerText;
            }

            string path = "d:\\customers\\forum.example\\wwwroot\\dynamic_files\\" + serverAlias  + ".xml";

            // if 0 = online (else dead and we use XML-file from last time we got URL (if it exists)
            if (status == "0")  
            {
                // The raw response text is saved, not the parsed document, so the fallback path
                // parses it again.
                System.IO.StreamWriter file = new System.IO.StreamWriter(path);
                file.Write(xml);
                file.Close();
            }
 
        }
        catch
        {
            doc = null;	// FavStats + Gamespy was off
        }

        // if TRY failed, we will TRY to return latest known
        if (doc == null)
        {
			if (serverAlias == null) { serverAlias = "_unknown_file_"; }	// to prevent backup_file_"" to happen					

            string path = "d:\\customers\\forum.example\\wwwroot\\dynamic_files\\" + serverAlias  + ".xml";
            try
            {
                System.IO.StreamReader file1 = new System.IO.StreamReader(path);
                XmlDocument backup = new XmlDocument();
                backup.XmlResolver = null;
                backup.LoadXml(file1.ReadToEnd());
                file1.Close();
                doc = backup;

            }
            catch (Exception ex)
            {
            }
        }
 
        return doc;
    }

    /// <summary>
    /// Removes cached entries whose key contains LAN9 anywhere after the first character. IndexOf
    /// must be greater than 0, so a key that starts with LAN9 is kept. getCache lists the same
    /// keys.
    /// </summary>
    public void emptyCache()
    {
        System.Collections.IDictionaryEnumerator  de = System.Web.HttpContext.Current.Cache.GetEnumerator();
        while (de.MoveNext())
        {
            System.Collections.DictionaryEntry  de2 = (System.Collections.DictionaryEntry) de.Current;
            // LAN9 is used as a prev key
            if ((de2.Key.ToString().IndexOf("LAN9") > 0))
            {
                System.Web.HttpContext.Current.Cache.Remove(de2.Key.ToString());
            }
        }
        }
    

    /// <summary>
    /// Creates a top-level post for the current user, with parentId, hasChild, intLevel and viewed
    /// set to 0 and strDate set to now, and returns the new id as text. plan9id and strName are
    /// read before sql is assigned, because both helpers overwrite the shared sql and cmd fields
    /// and close the connection. Guests and failures get "" plus a trace entry.
    /// </summary>
    public string message_add_new(string text, string subject, string protect, string type)
    {
        string id = "";
        if (this.Get_plan9id() != "")
        {
	        try
	        {
            string plan9id = Get_plan9id();
            string strName = Get_strName();
            sql = "INSERT INTO FORUM (strSubject,strMessage,plan9id,strName,viewed,protected,strDate,parentId,hasChild,intLevel,type) VALUES(?,?,?,?,0,?,'" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0,0,0,?)";
                        
            System.Web.HttpContext.Current.Trace.Write("SQL", sql);
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", subject ?? "");
            cmd.Parameters.AddWithValue("?", text ?? "");
            cmd.Parameters.AddWithValue("?", plan9id);
            cmd.Parameters.AddWithValue("?", strName);
            cmd.Parameters.AddWithValue("?", protect ?? "");
            cmd.Parameters.AddWithValue("?", type ?? "");
            objConn.Open();
            // The connection stays open after the INSERT, so SELECT @@IDENTITY runs on the same
            // session and returns the identity generated by this insert.
            cmd.ExecuteNonQuery();

            // Get ID
            sql = "SELECT @@IDENTITY as id"; 
            System.Web.HttpContext.Current.Trace.Write("SQL", sql);
            cmd = new OleDbCommand(sql, objConn);
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                id = dr.GetValue(0).ToString();
            }
            objConn.Close();

	        }
	        catch (Exception ex)
	        {
	            System.Web.HttpContext.Current.Trace.Write("message_add_new() sql = " + sql, ex.Message + ex.StackTrace);
	        }
        }
        else 
        {
            System.Web.HttpContext.Current.Trace.Write("New ", "Not authorized by cookie");
        }
        return id;
    }

    /// <summary>
    /// Creates the poll row attached to forum post id and returns its new identity as text. Unlike
    /// message_add_new, a guest or any error writes a message into the response and ends it, so the
    /// rest of the page is not produced.
    /// </summary>
    public string message_add_new_poll(string id, 
        string q,
        string endDate,
        string a1,
        string a2,
        string a3,
        string a4,
        string a5,
        string a6,
        string a7,
        string a8,
        string a9,
        string a10)
    {
        string s = "";
        if (this.Get_plan9id() != "")
        {
        
	        try
	        {
            // OleDb binds ? placeholders by position, so the AddWithValue calls must follow the
            // column order: forum_id, then strDateEnd, then strQuestion and the ten answers.
            // strVoters starts as an empty string for IsVoter to search.
            sql = "INSERT INTO POLL (forum_id,strVoters,strDateEnd,strQuestion,strAnswer_1,strAnswer_2,strAnswer_3,strAnswer_4,strAnswer_5,strAnswer_6,strAnswer_7,strAnswer_8,strAnswer_9,strAnswer_10) VALUES(?,'',?,?,?,?,?,?,?,?,?,?,?,?)";
            
            System.Web.HttpContext.Current.Trace.Write("SQL", sql);
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id ?? "");
            cmd.Parameters.AddWithValue("?", endDate ?? "");
            cmd.Parameters.AddWithValue("?", q ?? "");
            cmd.Parameters.AddWithValue("?", a1 ?? "");
            cmd.Parameters.AddWithValue("?", a2 ?? "");
            cmd.Parameters.AddWithValue("?", a3 ?? "");
            cmd.Parameters.AddWithValue("?", a4 ?? "");
            cmd.Parameters.AddWithValue("?", a5 ?? "");
            cmd.Parameters.AddWithValue("?", a6 ?? "");
            cmd.Parameters.AddWithValue("?", a7 ?? "");
            cmd.Parameters.AddWithValue("?", a8 ?? "");
            cmd.Parameters.AddWithValue("?", a9 ?? "");
            cmd.Parameters.AddWithValue("?", a10 ?? "");
            objConn.Open();
            cmd.ExecuteNonQuery();

            // Get ID
            sql = "SELECT @@IDENTITY as id";
            System.Web.HttpContext.Current.Trace.Write("SQL", sql);
            cmd = new OleDbCommand(sql, objConn);
            dr = cmd.ExecuteReader();
            if (dr.Read()) { s = dr.GetValue(0).ToString(); }
            objConn.Close();

   
        }
	        catch (Exception ex)
	        {
	            System.Web.HttpContext.Current.Response.Write("message_add_new_poll() sql = " + sql + "<br>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
	        }
        }
        else 
        {
            System.Web.HttpContext.Current.Response.Write("New POLL - Not authorized by cookie");
                System.Web.HttpContext.Current.Response.End();
        }

        return s;
    }

    /// <summary>
    /// Sets one integer column of a forum row. field goes into the SQL text as given and
    /// updateValue as a number, while forum_id is a parameter. Errors are traced, not thrown.
    /// </summary>
    public void updateForumWithIntValue (string forum_id, string field, int updateValue)
    {
        try{
    sql = "UPDATE forum SET " + field + " = " + updateValue + " WHERE id = ?";
    cmd = new OleDbCommand(sql, objConn);
    cmd.Parameters.AddWithValue("?", forum_id);
    if (objConn.State != ConnectionState.Open) { objConn.Open(); }

        cmd.ExecuteNonQuery();
    objConn.Close();
        }
        catch (Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("updateForumWithIntValue() sql = " + sql, ex.Message);
        }

    }

    /// <summary>
    /// This static helper has its own connection and local sql, so it leaves every instance's
    /// shared fields alone. It stores updateValue, with null becoming "", in the named forum_user
    /// column; errors are written into the response instead of thrown.
    /// </summary>
    public static void update_Forum_user_WithStringValue (string plan9id, string field, string updateValue)
    {
        string sql = null;
        try
        {
        OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

        sql = "UPDATE forum_user SET " + field + " = ? WHERE id = ?";
        OleDbCommand cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", updateValue ?? "");
        cmd.Parameters.AddWithValue("?", plan9id);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }

        cmd.ExecuteNonQuery();
        objConn.Close();
        }
    catch (Exception ex)
    {
        System.Web.HttpContext.Current.Response.Write("update_Forum_user_WithStringValue() sql = " + sql + ex.Message);
    }

    }


    /// <summary>
    /// Static reader for one named forum_user column, returning its value as text, or "" for no
    /// row, NULL or an error, which is traced.
    /// </summary>
    public static string Get_Forum_user_StringValue (string plan9id, string field)
    {
        string s = "";
        string sql = "";
        try
        {
        OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

        sql = "SELECT " + field + " FROM forum_user WHERE id = ?";

        OleDbCommand cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", plan9id);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }

        OleDbDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                s = dr.GetValue(0).ToString();
            }
        }
        objConn.Close();
        }
            catch (Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("Get_Forum_user_StringValue() sql = " + sql, ex.Message);
        }
        
        return s;
    }

    /// <summary>
    /// Static reader of the misc table's value for param; the brackets quote the column name value
    /// in the SQL. GetString expects a text column. No row, NULL or an error gives "".
    /// </summary>
    public static string Get_misc_StringValue (string param)
    {
        string s = "";
        string sql = "";
        try
        {
        OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

        sql = "SELECT [value] FROM misc WHERE param = ?";

        OleDbCommand cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", param ?? "");
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }

        OleDbDataReader dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                s = dr.GetString(0);
            }
        }
        objConn.Close();
        }
        catch (Exception ex)
        {
            System.Web.HttpContext.Current.Trace.Write("Get_misc_StringValue() sql = " + sql, ex.Message);
        }
        
        return s;
    }


    public string message_add_reply(string parentId, string pw, string text, string subject)
    {
        // protection and level are taken from the post replied to
		string id = "";
        if (this.Get_plan9id() != "" && parentId.Length > 0 && pw.Length > 0)
        {
            
        string plan9id = Get_plan9id();
        string strName = Get_strName();
        string parentProt = "yes";
        int levelOffset = 0;
       
        // These lookups run before the INSERT's sql is assigned, since ReturnStringFromTable
        // overwrites the shared sql field and opens and closes the connection.
        parentProt = ReturnStringFromTable("forum", "protected", "id", Int32.Parse(pw));
        levelOffset = Int32.Parse(ReturnStringFromTable("forum", "intLevel", "id", Int32.Parse(pw)))+1;

        sql = "INSERT INTO FORUM (strSubject,strMessage,plan9id,strName,viewed,protected,strDate,parentId,pw,hasChild,intLevel) VALUES(?,?,?,?,0,?,'" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',?,?,0," + levelOffset + ")";
        
        System.Web.HttpContext.Current.Trace.Write("SQL", sql);
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", subject ?? "");
        cmd.Parameters.AddWithValue("?", text ?? "");
        cmd.Parameters.AddWithValue("?", plan9id);
        cmd.Parameters.AddWithValue("?", strName);
        cmd.Parameters.AddWithValue("?", parentProt ?? "");
        cmd.Parameters.AddWithValue("?", parentId);
        cmd.Parameters.AddWithValue("?", pw);
        objConn.Open();
        cmd.ExecuteNonQuery();

        // Get ID
        sql = "SELECT @@IDENTITY as id";
        System.Web.HttpContext.Current.Trace.Write("SQL", sql);
        cmd = new OleDbCommand(sql, objConn);
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            id = dr.GetValue(0).ToString();
        }
        objConn.Close();

        // Update parent - mark it as haveing a child
        sql = "UPDATE forum SET HasChild = 1 WHERE id = " + pw;
        
        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        cmd.ExecuteNonQuery();
        objConn.Close();

        }
        else 
        {
            System.Web.HttpContext.Current.Trace.Write("reply ", "Not authorized by cookie");
        }
		return id;
    }

    /// <summary>
    /// Updates the subject, text, protection and type of post id and stamps strEditDate in sortable
    /// form, which lets GetLatestPostTime order edits as text. It checks only that someone is
    /// logged in; matching the post's owner is the job of message_IsValidForCurrentUserToUpdate,
    /// which this method does not call.
    /// </summary>
    public void message_update(string id, string text, string subject, string protect, string type)
    {
        if (this.Get_plan9id() != "")
        {
        // protected

        sql = "UPDATE forum SET strSubject = ?, strMessage = ?, protected = ?, strEditDate = '" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +"', type = ?  WHERE id = ?";
        
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", subject ?? "");
        cmd.Parameters.AddWithValue("?", text ?? "");
        cmd.Parameters.AddWithValue("?", protect ?? "");
        cmd.Parameters.AddWithValue("?", type ?? "");
        cmd.Parameters.AddWithValue("?", id ?? "");
        objConn.Open();
        cmd.ExecuteNonQuery();
        objConn.Close();

        }

    }

    /// <summary>
    /// True only when post id exists and its plan9id, converted to text, equals the id from the
    /// validated cookies. A guest's empty id only matches a stored value whose text is empty.
    /// </summary>
    public bool message_IsValidForCurrentUserToUpdate(string id)
    {
        // validates if invoked forum post is from user
        bool isValid = false;
        string cuid = this.Get_plan9id();
        
        sql = "SELECT plan9id FROM forum WHERE id = ?";
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", id);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read()) 
        { 
            if ((!dr.IsDBNull(0)) && (dr.GetValue(0).ToString()== cuid) ) 
		{
			isValid = true;
		}
	}
        objConn.Close();
        
        return isValid;
    }

    /// <summary>
    /// Returns one column of post id as text, with the column name placed into the SQL as given. A
    /// null or empty id, no row, or NULL gives "".
    /// </summary>
    public string message_get_value_from_forum(string id, string field)
    {
        string s = "";
        if (id != null && id != "")
        {
 
            
            sql = "SELECT " + field + " FROM forum WHERE id = ?";
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id);
            if (objConn.State.ToString() == "Closed")
            {
                objConn.Open();
            }
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                if (!dr.IsDBNull(0))
                {

                    s = dr.GetValue(0).ToString();
                }
            }
            objConn.Close();
        }
        return s;
    }

    /// <summary>
    /// Returns the lock icon markup for the protected values half and yes, which use the same
    /// image, and "" for anything else, including no and locked.
    /// </summary>
    public string lockimage(string prot)
    {
        string s = "";
        if (prot == "half")
        {
            s = "<img src='images/lock.gif' width=9 height=11>&nbsp;";
        }
        if (prot == "yes")
        {
            s = "<img src='images/lock.gif' width=9 height=11>&nbsp;";
        }
        return s;
    }

    /// <summary>
    /// Renders poll id as HTML, reading SELECT * by position: column 1 is the end date, 2 the
    /// question, 3 to 12 the ten answers, 13 to 22 their hit counts, and 24 the voter list,
    /// matching the constants below. Each answer shown gets a bar 8 pixels wide per hit, so 5 hits
    /// draw 40 pixels. Voters appear only once the poll has finished.
    /// </summary>
    public string message_get_poll(string id, string prot, string rubrik)
    {
        string s = "";
        if (prot == null) { prot = "no"; }
        const int c_start_at = 3; 
        const int c_hits_start_at = 13; 
        const int c_list_length = 10; 
        const int c_voters_at = 24;
        int daysLeft = 0; 
        int hits = 0; 
        int width = 0; 
        String barImage = "images/bg_stealth.gif";
        String widthText = ""; 
        String status = ""; 
        String voters = "Röstare visas efter avslutat poll.";
        if (id.Length > 0)
        {
            sql = "SELECT * FROM poll WHERE Id = ?";
            
            OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
            cmd2.Parameters.AddWithValue("?", id);
            objConn.Open();
            OleDbDataReader dr2 = cmd2.ExecuteReader();
            if (dr2.Read())
            {
                System.Web.HttpContext.Current.Trace.Write("H I T ", "id dr.read()");
                DateTime endDate = System.DateTime.Now.AddDays(1);
     
                if (!dr2.IsDBNull(1))
                {
                    endDate = System.DateTime.Parse(dr2.GetString(1));
                    TimeSpan timeLeft = endDate - System.DateTime.Now;
                    // TimeSpan.Days truncates toward zero. With an end date 10 hours ahead,
                    // daysLeft is 1; at 10 hours past it is also 1, and the poll still shows as
                    // open. Only from a full day past does daysLeft reach 0 and the poll count as
                    // finished.
                    daysLeft = timeLeft.Days + 1;
                }
                System.Web.HttpContext.Current.Trace.Write("H I T ", "date");
                
                if (daysLeft < 1){ status = "finished [" + endDate.ToShortDateString() + "].";}else{status = "days left (incl. today): " + daysLeft  ;}
                if (daysLeft < 1)
                {
                    // Each comma in the voter list gets a following space for display.
                    voters = dr2.GetString(c_voters_at);
                    voters = voters.Replace(",", ", ");
                }
                s = s + "<span ><b>POLL</b></span>&nbsp;&nbsp;" + status;
                s += "<img src=images/transparent.gif width=100 height=3 border=0><BR>";
		            s = s + "<br><b>" + dr2.GetString(2) + "</b><br><img src=images/transparent.gif width=100 height=4><br><table width='280' cellpadding=0 cellspacing=0 border=0><tr><td valign=top><table border=0 cellpadding=2 cellspacing=1>";
                for (int j = 0; j <= c_list_length - 1; j++)
                {
                    System.Web.HttpContext.Current.Trace.Write("i: ", j.ToString());
                    hits = 0; widthText = "0";
                    // An answer line is drawn only when both its answer and hit columns are
                    // non-NULL and the answer text is not empty, so unused answer slots are
                    // skipped.
                    if ( (!dr2.IsDBNull(c_start_at + j)) && (!dr2.IsDBNull(c_hits_start_at + j)) && (dr2.GetString(c_start_at + j).Length > 0))
                    {
                        if (!dr2.IsDBNull(c_hits_start_at + j))
                        {
                            hits = dr2.GetInt32(c_hits_start_at + j); width = hits * 8; widthText = width.ToString();
                        }
                        s = s + "<tr><td>" + dr2.GetString(c_start_at + j) + "</td><td NOWRAP><img src=" + barImage + " width=" + widthText + " height=12> [" + hits + "]</td></tr>";
                    }
                }
                if (daysLeft < 1)
                {
                    s = s + "<tr><td colspan=2 class=message><span >Röstat:</span> " + voters + "</td></tr>";
                }
		        s += "</table></td></tr></table><img src=images/transparent.gif width=100 height=5 border=0><BR>";

            }
            objConn.Close();
        }
        return s;
    }

	/// <summary>
	/// Lists, one per line with &lt;br&gt;, the cache keys that emptyCache would remove.
	/// </summary>
	public string getCache()
	{
	
	String html = "";
	String key = "";
		System.Collections.IDictionaryEnumerator  de = System.Web.HttpContext.Current.Cache.GetEnumerator();
		while (de.MoveNext())
		{
			System.Collections.DictionaryEntry  de2 = (System.Collections.DictionaryEntry) de.Current;
			// LAN9 is used as a prev key
			if ((de2.Key.ToString().IndexOf("LAN9") > 0))
			{
				key = de2.Key.ToString();
				html = html + key + "<br>";
			}
		}
		return html;
	}

    /// <summary>
    /// Checks whether strName appears as a space-delimited word in the poll's strVoters text. A
    /// trailing space is appended but no leading one, so " x y" matches both x and y, while "x y"
    /// matches only y. An empty poll_id returns true, and a missing poll or NULL list gives false.
    /// </summary>
    public bool IsVoter(string poll_id, string strName)
    {
        // kollar om indata strName finns i raden poll.strVoters
        bool b = true;
        string s = "";
        if (poll_id.Length > 0)
        {
        
        sql = "SELECT strVoters FROM poll WHERE Id = ?";
        
        OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
        cmd2.Parameters.AddWithValue("?", poll_id);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }
        OleDbDataReader dr2 = cmd2.ExecuteReader();
        if (dr2.Read())
        {
            if (!dr2.IsDBNull(0))
            {
                s = dr2.GetValue(0).ToString();
            }
        }

        objConn.Close();
        if ((s + " ").IndexOf(" " + strName + " ") < 0)
        {
            b = false;
        }
        }


        return b;
    }

    /// <summary>
    /// True once the poll's strDateEnd lies at least one whole day in the past, since TimeSpan.Days
    /// truncates: 36 hours past gives Days -1 and true, while 10 hours past gives 0 and false. No
    /// row or a NULL date gives false, and an unparsable date throws.
    /// </summary>
    public bool IsPollOutdated(string poll_id)
    {
        // kollar om POLL ska visa resultat
        bool b = false;
        if (poll_id.Length > 0)
        {

            DateTime dt1 = System.DateTime.Now;
            sql = "SELECT strDateEnd FROM poll WHERE Id = ?";
        
            OleDbCommand cmd2 = new OleDbCommand(sql, objConn);
            cmd2.Parameters.AddWithValue("?", poll_id);
            objConn.Open();
            OleDbDataReader dr2 = cmd2.ExecuteReader();
            if (dr2.Read())
            {
                if (!dr2.IsDBNull(0))
                {
                    DateTime dt2 = System.DateTime.Parse(dr2.GetValue(0).ToString());
                    TimeSpan T = dt2 - dt1;
                    if (T.Days < 0)
                    {
                        b = true;
                    }
                }
            }
            objConn.Close();

        }

        return b;
    }


    /// <summary>
    /// True when the current user's vy column contains BB anywhere, matched with LIKE; guests get
    /// false.
    /// </summary>
    public bool IsBBvy()
    {
        // kolla om användare har BB view or not
        bool b = false;
        string id = this.Get_plan9id();
        if (id != "")
        {


            sql = "SELECT id FROM forum_user WHERE vy LIKE '%BB%' AND id = " + id;
            cmd = new OleDbCommand(sql, objConn);
            if (objConn.State != ConnectionState.Open) { objConn.Open(); }
            dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                b = true;
            }
            objConn.Close();
        }
        return b;
    }


    /// <summary>
    /// Deletes exactly the row with this id. Replies pointing to it through parentId or pw are not
    /// touched, and the parent's HasChild flag is not changed.
    /// </summary>
    public void message_delete_forum_post(string id)
    {
        // RAW delete from forum
        if (id.Length > 0)
        {
    
            sql = "DELETE FROM forum WHERE id = ?";
            
            cmd = new OleDbCommand(sql, objConn);
            cmd.Parameters.AddWithValue("?", id);
            if (objConn.State != ConnectionState.Open) { objConn.Open(); }
            cmd.ExecuteNonQuery();
            objConn.Close();

        }
    }

    /// <summary>
    /// Prepends post_ids to the user's visited list and caps it at 3000 characters, so the oldest
    /// entries at the end are dropped first; a 3100-character result is cut to its first 2998.
    /// Callers supply the separators, since forum_user_visitedPost_css looks for each id surrounded
    /// by commas.
    /// </summary>
    public void forum_user_update_visited(string post_ids, string plan9id)
    {
        // UPDATE visted op_ids indata i forum_userv fast max 3000 tegn!!
        string s = "";
        if ((post_ids.Length > 0) && (plan9id.Length > 0))
        {

        
        // FIRST GET VISITED
        sql = "SELECT visited FROM forum_user WHERE id = ?";
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", plan9id);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                s = dr.GetString(0);
            }
        }
        // The reader is closed before the UPDATE because the same open connection is reused, and
        // an OleDb connection cannot run another command while a reader is open on it.
        dr.Close();

        // ADD THE NEW WORDS plus "," separator
        s = post_ids + s;  
        if (s.Length > 3000) { s = s.Substring(0, 3000-2); }
        
        // THEN UPDATE
        sql = "UPDATE forum_user SET visited = ? WHERE id = ?";     
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", s);
        cmd.Parameters.AddWithValue("?", plan9id);
        cmd.ExecuteNonQuery();
        objConn.Close();

        }
    }

    /// <summary>
    /// Returns the CSS class visited_post when post_id occurs in the user's visited list. A comma
    /// is prepended to the stored text and the id is wrapped in commas: with visited "1001,1110,",
    /// the id 110 is searched as ",110," and does not match, while 1110 does. This relies on each
    /// stored id ending with a comma.
    /// </summary>
    public string forum_user_visitedPost_css(string post_id, string plan9id)
    {
        // return a css IF indata post_id "1001" exists in ThisUser.visited string
        string s = "";       
        if ((post_id.Length > 0) && (plan9id.Length > 0))
        {

        sql = "SELECT visited FROM forum_user WHERE id = ?";
        cmd = new OleDbCommand(sql, objConn);
        cmd.Parameters.AddWithValue("?", plan9id);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
     
            if ((!dr.IsDBNull(0)) && (("," + dr.GetString(0)).IndexOf("," + post_id + ",") > -1))  //  ",100" so we don't match 110 for post 1110, ...fast om man har posat några fler gånger sen sista visningen hamnar 1000 överst men skit samma)
            {
                s = "visited_post";
            }
        }
        dr.Close();
        objConn.Close();
        }

        return s;
    }

    /// <summary>
    /// Runs sp_spaceused without arguments on the configured connection. Column 1 of the first
    /// result set, database_size, is returned by default. When total is false and a second result
    /// set exists, its column 0, reserved, is returned instead. Both values are text with units,
    /// and "-" means nothing was read.
    /// </summary>
    public string sp_spaceused_database_size(bool total)
    {
        // GET STATS FOR SP  see SQL 2K2 for more
        string stat = "-";
        
        sql = "EXEC sp_spaceused";
        cmd = new OleDbCommand(sql, objConn);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }
        dr = cmd.ExecuteReader();
       
        // first resultset - total DB data/index size
        if (dr.Read())
        {
            if (!dr.IsDBNull(1))
            {
                stat = dr.GetString(1);
            }
        }

        // if returned value should be local DB (from nextResultSet)
        if ((!total) && (dr.NextResult() ))
        {
                    if (dr.Read())
        {
            if (!dr.IsDBNull(0))
            {
                stat = dr.GetString(0);
            }
        }

        }
   
        dr.Close();
        objConn.Close();

        return stat;
    }

    /// <summary>
    /// With a table name, sp_spaceused returns one row whose column 2 is the reserved space. The
    /// name is embedded as a quoted literal with its single quotes doubled.
    /// </summary>
    public string sp_spaceused_database_size(string table)
    {
        // GET STATS FOR SP  see SQL 2K2 for more
        string stat = "-";
 
        sql = "EXEC sp_spaceused '" + table.Replace("'", "''") + "'";
        cmd = new OleDbCommand(sql, objConn);
        if (objConn.State != ConnectionState.Open) { objConn.Open(); }
        dr = cmd.ExecuteReader();
       
        if (dr.Read())
        {
            if (!dr.IsDBNull(2))
            {
                stat = dr.GetString(2);
            }
        }

   
        dr.Close();
        objConn.Close();

        return stat;
    }


    /// <summary>
    /// True only when every character of text appears in the allowed list below: letters including
    /// å, ä and ö, digits, space and a set of punctuation. A single other character, such as a
    /// newline or tab, makes it false, and an empty text is true.
    /// </summary>
    public bool Is_valid_characters(string text)
    {
        // prevent code injections, help "Left nav message" not to get popups
        bool b = true;
        string s = " abcdefghijklmnopqrstuvwxyzåäöABCDEFGHIJKLMNOPQRSTUVWXYZÅÄÖ0123456789.,-_[](){}!@#£¤$%/=?+-*´`'|<>:;^~Ö";
        for (int i = 0; i < text.Length; i++)
        {
            if (s.IndexOf(text.Substring(i, 1)) < 0)
            {
                b = false;
            }
        }
        return b;
    }

    /// <summary>
    /// Draws a two-slice pie chart with a header and a two-line legend, and saves it as a PNG named
    /// filename in a fixed folder. Nothing is drawn when both values are below 1. The image is
    /// width pixels wide and width times 1.4 high: width 200 gives height 280, with the pie in a
    /// 180 by 195 box at (10,40). The v1 slice and its legend square use v2_color, and v2 uses
    /// v1_color.
    /// </summary>
    public static void pie_chart(int v1, int v2, String header, String txt_v1, String txt_v2, String filename, System.Drawing.Color bg_color, System.Drawing.Color v1_color, System.Drawing.Color v2_color, int width, bool makeBlackTransparent)
    {
        // create a two slice pie chart and store it as png
    	if (v1 < 1 && v2 < 1) return;
        double d = width * 1.4;
        int height = System.Convert.ToInt32(d);
        // Create a new 32-bit bitmap image.
        System.Drawing.Bitmap bitmap_1 = new  System.Drawing.Bitmap(width, height);
        // Create a graphics object for drawing.
        System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap_1);
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(10, 40, width - 20, height - 85);
        float w1 = 0;  // Starting angle
        float w2 = v1 + v2;    // Sum of both values
        // w2 is a float, so these are not integer divisions: v1 30 and v2 10 give a sum of 40,
        // sweeps of 270 and 90 degrees, and legend percentages of 75 and 25.
        float swa_1 = (v1 / w2) * 360;  // Calculate sweep angle for this section
        float swa_2 = (v2 / w2) * 360;
        int p1 = System.Convert.ToInt32(v1/w2*100);
        int p2 = System.Convert.ToInt32(v2/w2*100);

        // Create custom colors and brushes.
        System.Drawing.SolidBrush bg = new System.Drawing.SolidBrush(bg_color);
        System.Drawing.SolidBrush Brush1  = new  System.Drawing.SolidBrush(v1_color);
        System.Drawing.SolidBrush Brush2  = new  System.Drawing.SolidBrush(v2_color);
        System.Drawing.SolidBrush textBrush  = new  System.Drawing.SolidBrush(System.Drawing.Color.Tomato);
        System.Drawing.Pen penTransparent_1 = new System.Drawing.Pen(System.Drawing.Color.FromArgb(255, 169, 151), 1);

        // Fill background (transparent)
        g.FillRectangle(bg,-1,-1,width+1,height+1);
        
        // Draw first pie slice.
        g.FillPie(Brush2, rectangle, w1, swa_1);
        // Draw second pie slice.
        g.FillPie(Brush1, rectangle, swa_1, swa_2);

        System.Drawing.Font headerFont = new System.Drawing.Font("Verdana", 7, System.Drawing.FontStyle.Bold);
        System.Drawing.Font legendFont = new System.Drawing.Font("Verdana", 7, System.Drawing.FontStyle.Regular);
        System.Drawing.StringFormat drawFormat = new System.Drawing.StringFormat();
        drawFormat.Alignment = System.Drawing.StringAlignment.Center;
        drawFormat.LineAlignment = System.Drawing.StringAlignment.Center;
        System.Drawing.StringFormat drawFormat2 = new System.Drawing.StringFormat();
        drawFormat2.Alignment = System.Drawing.StringAlignment.Near;
        drawFormat2.LineAlignment = System.Drawing.StringAlignment.Near;

        g.DrawString(header, headerFont, textBrush, new System.Drawing.Rectangle(0,0,width,40), drawFormat);
        g.FillRectangle(Brush2,6,height-40,10,14);
        g.DrawString(txt_v1 + " (" + p1 + "%)", legendFont, textBrush, new System.Drawing.Rectangle(22,height-38,width-36,20), drawFormat2);
        g.FillRectangle(Brush1,6,height-20,10,14);
        g.DrawString(txt_v2 + " (" + p2 + "%)", legendFont, textBrush, new System.Drawing.Rectangle(22,height-18,width-36,20), drawFormat2);

        // MakeTransparent clears every pixel that is exactly black, so black anywhere in the
        // chart, not just in the background, becomes transparent.
        if (makeBlackTransparent) { bitmap_1.MakeTransparent(System.Drawing.Color.Black); }  // maketransparent must alway be black back/forecolor
        bitmap_1.Save("d:\\customers\\forum.example\\wwwroot\\dynamic_files\\" + filename + ".png", System.Drawing.Imaging.ImageFormat.Png);
        bitmap_1.Dispose();

}

    /// <summary>
    /// Counts forum rows in a separate Jet database file under the site root through its own
    /// connection; the shared objConn is not used, though the shared sql field is overwritten.
    /// </summary>
    public int GetPostsInAccessDB()
    {
        int AccessCount = 0;
        // SQL 
        sql = "SELECT count(id) FROM forum ";

        // Create a connection string
        String connectionString = 
            "Provider=Microsoft.Jet.OLEDB.4.0; Data source="
            + System.Web.HttpContext.Current.Server.MapPath("/db/velrinex.mdb");
        // calc by rows
        OleDbConnection objConn =  new OleDbConnection(connectionString);
        OleDbDataReader dr;
        OleDbCommand cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            AccessCount = Int32.Parse(dr.GetValue(0).ToString());
        }
        objConn.Close();   
        return AccessCount;
    }

    /// <summary>
    /// Runs the same count of forum rows through the configured strConn connection.
    /// </summary>
    public int GetPostsInSqlDB()
    {
        int SQLDBCount = 0;
        sql = "SELECT count(id) FROM forum";

        cmd = new OleDbCommand(sql, objConn);
        objConn.Open();
        dr = cmd.ExecuteReader();
        if (dr.Read())
        {
            SQLDBCount = Int32.Parse(dr.GetValue(0).ToString());
        }
        objConn.Close();
        return SQLDBCount;
    }

    


    /// <summary>
    /// Builds a WHERE fragment that matches words in strMessage. When the text has no space after
    /// its first character, it becomes one LIKE on the whole text, so " a b" with its leading space
    /// stays a single phrase. Otherwise each space-separated word becomes its own LIKE, joined with
    /// AND: "a b" gives strMessage LIKE '%a%' AND strMessage LIKE '%b%'. Two spaces in a row give
    /// an empty word whose '%%' matches any message. Single quotes are doubled.
    /// </summary>
    public static string GetSQLwhereFROMsearchWords(string t)
    {
        // If search words exists, construct a proper SQL
        // using %a%,%b% AND %c% LIKE strMessage
        // example "a b" --> Search on "a" AND "b" in strMessage (db-field)
        //         "a" --> Search on "a"

        if ((t).IndexOf(" ") < 1)
        {
            return " strMessage LIKE '%" + t.Replace("'", "''") + "%' ";
        }
        else
        {
            string whereExtraSatsning = "";
            String[] args = t.Split(" ".ToCharArray());
            for (Int32 i = 0; i < args.Length; i++)
            {
                whereExtraSatsning = whereExtraSatsning + " strMessage LIKE '%" + args[i].Replace("'", "''") + "%' ";
                if ((i >= 0) && (i < args.Length - 1))
                {
                    whereExtraSatsning += " AND ";
                }
            }
            return whereExtraSatsning;
        }
    }

	/// <summary>
	/// Sends a plain message through System.Web.Mail with fixed sender and blind-copy addresses;
	/// SMTP errors propagate to the caller.
	/// </summary>
	public static void sendmail(string subject, string body, string email)
	{
		System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
		mail.Subject = subject;
		mail.Body = body;				
		mail.To = email;
		mail.Bcc = "admin@forum.example";
		mail.From = "admin@forum.example";
		System.Web.Mail.SmtpMail.Send(mail);		
	}


    /// <summary>
    /// Returns text up to but not including the first occurrence of charz, or the text unchanged
    /// when charz is absent: "page?x" with "?" gives "page".
    /// </summary>
    public  string CutAtChar(string charz, string text)
    {
        // if text found cut at charz
        if (text.IndexOf(charz) > -1)
        {
            text = text.Substring(0, text.IndexOf(charz));
        }

        return text;

    }

    /// <summary>
    /// Drops everything up to and one character past the first startchar, then cuts at the first
    /// charz in what remains: with "[" and "]", "ab[cd]ef" becomes "cd]ef" and then "cd". Only one
    /// character is skipped after the start of startchar, so a longer startchar leaves its tail in
    /// the result.
    /// </summary>
    public string CutAtChar_start(string charz, string startchar, string text)
    {
        // if text found cut at from charz to startchar
        if (text.IndexOf(charz) > -1 || text.IndexOf(startchar) > -1)
        {
            if (text.IndexOf(startchar) > -1)
            {
                text = text.Substring(text.IndexOf(startchar) + 1);
            }
            if (text.IndexOf(charz) > -1)
            {
                text = text.Substring(0, text.IndexOf(charz));
            }
        }

        return text;
    }


}
}
