/*
 * A user control that refreshes the rss table from an external feed on the first load, when RSS is
 * enabled. Execute_task first notes the newest stored title, then downloads and parses
 * CommonFunctions.RssUrl. Next it empties the table, stamps rss_date in misc and inserts each feed
 * item. It then reads the newest title again and adds a footer message with its link when that
 * title changed. An error in a single item skips only that item; any other error ends the task and
 * goes to the trace.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Text;
using System.Xml;

namespace foruminaspnet
{
    public abstract class uc_task_rss : System.Web.UI.UserControl
    {
        OleDbConnection objConn = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);

        private string sql;
        OleDbCommand cmd;
        OleDbDataReader dr;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: Detta anrop krävs av Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Designerstöd - skriv inte över innehållet i den här metoden med kodredigeraren
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Postbacks and a disabled RSS setting both skip the refresh.
            if (!IsPostBack && CommonFunctions.IsRssEnabled)
            {
                Execute_task();
            }
        }

        // *************************************************************************
        private void Execute_task()
        {
            try
            {
                string old_rss = "";
                string new_rss = "";
                string new_link = "";

                // A.Hämta senste feed från forumet
                sql = "SELECT TOP 1 title FROM rss ORDER BY pubDate DESC";
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open();
                dr = cmd.ExecuteReader();
                // Stays "" when the table is empty, so the first fill that finds any title counts
                // as a new feed.
                if (dr.Read()) { old_rss = dr.GetString(0); }
                objConn.Close();

                //läs in url och konvertera funkytecken
                CommonFunctions CF = new CommonFunctions();

                //trimma XML Document
                XmlDocument doc = new XmlDocument();
                StringBuilder xml = new StringBuilder(CF.GetHttpFile(CommonFunctions.RssUrl));
                // Every U+0016 control character is removed, since XML 1.0 does not allow it and
                // LoadXml would reject the document.
                xml.Replace("\u0016", "");
                // Parsing comes before the DELETE, so a failed download or bad XML goes to the
                // outer catch with the old rows untouched.
                doc.LoadXml(xml.ToString());

                // B.Radera alla articles 
                sql = "DELETE FROM rss";
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open();
                cmd.ExecuteNonQuery();
                objConn.Close();

                // uppdatera senaste exekveringstid
                DateTime d = DateTime.Now;
                // The timestamp is written before any item is inserted, so it changes even if
                // every insert fails.
                sql = "UPDATE misc SET value = '" + d.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE param = 'rss_date'";
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open();
                cmd.ExecuteNonQuery();
                objConn.Close();


                //variabler
                string title = "";
                string link = "";
                string description = "";
                string pubDate = "";

                // Matches item elements at any depth in the document.
                XmlNodeList items = doc.GetElementsByTagName("item");

                // C.Koppla upp mot databasen och uppdatera tabellen articles
                foreach (XmlNode item in items)
                {
                    // A missing title, link, description or pubDate makes SelectSingleNode return
                    // null, and the NullReferenceException skips only that item.
                    try
                    {
                        //Title
                        title = item.SelectSingleNode("title").InnerText;
                        // Länk
                        link = item.SelectSingleNode("link").InnerText;
                        //content
                        description = item.SelectSingleNode("description").InnerText;
                        //Datum
                        DateTime pubDateTime = DateTime.Parse(item.SelectSingleNode("pubDate").InnerText.Substring(0, 25));
                        // The first 25 characters fit the "ddd, dd MMM yyyy HH:mm:ss" date form
                        // without its zone; a shorter value throws and skips the item. The
                        // yyyy-MM-dd HH:mm:ss text sorts in date order for the ORDER BY pubDate
                        // queries.
                        pubDate = pubDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        // OleDb fills ? placeholders by position, so the AddWithValue calls must
                        // keep the column order; their names are not used for matching.
                        sql = "INSERT INTO rss (title,link,description,pubDate) VALUES(?,?,?,?)";
                        cmd = new OleDbCommand(sql, objConn);
                        cmd.Parameters.AddWithValue("@title", title);
                        cmd.Parameters.AddWithValue("@link", link);
                        cmd.Parameters.AddWithValue("@description", description);
                        cmd.Parameters.AddWithValue("@pubDate", pubDate);
                        objConn.Open();
                        cmd.ExecuteNonQuery();
                        objConn.Close();

                    }
                    catch (Exception ex)
                    {
                        // Closes a connection that the failed item may have left open, since Open
                        // on an open connection would throw for the next item.
                        objConn.Close();
                        Trace.Write("Execute_task() RSS ", ex.Message);
                    }
                }

                // D.Hämta senste feed

                sql = "SELECT TOP 1 title,link FROM rss ORDER BY pubDate DESC";
                cmd = new OleDbCommand(sql, objConn);
                objConn.Open();
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    new_rss = dr.GetString(0);
                    new_link = dr.GetString(1);
                }
                objConn.Close();

                // E.Uppdatera inläggs meddelande om ny feed
                if (old_rss != new_rss)
                {
                    // The link is filtered by LinkForHref and then attribute-encoded, and the
                    // title is HTML-encoded.
                    CF.insertFooterMessage(CommonFunctions.RssFooterPrefix + " <a href=\"" + HttpUtility.HtmlAttributeEncode(LinkForHref(new_link)) + "\" target=\"_blank\">&raquo;&nbsp;" + HttpUtility.HtmlEncode(new_rss) + " </a>");
                }

            }
            catch (Exception ce)
            {
                Trace.Write("Execute_task() RSS ", ce.Message + "\n\n" + ce.StackTrace);
            }
        }

        /// <summary>
        /// Returns the normalised absolute URI only for http and https; a relative path, an empty
        /// string or any other scheme gives "#".
        /// </summary>
        private static string LinkForHref(string link)
        {
            Uri uri;
            if (Uri.TryCreate(link, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return uri.AbsoluteUri;
            }
            return "#";
        }

    }//exit class
}//exit namespace
