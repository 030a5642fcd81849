/*
 * A user control that lists members active in the last 20 minutes, each with their comment while
 * it is still current. GetVisitors reads forum_user rows whose message_datum is later than now
 * minus 20 minutes, newest first. It builds one numbered table row for each, with a link to
 * User_info.aspx. The comment stays visible for Kommentar_timmar hours after Kommentar_datum, or
 * 10 hours when no count is stored. Page_Load puts the finished HTML into Label1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace foruminaspnet
{
    public abstract class uc_visitors : UserControl
    {

        OleDbConnection objConn = new OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);


        protected Label Label1;
        protected Label Label2;
        protected Label Label3;

        protected CommonFunctions CF = new CommonFunctions();
        protected extraFunctions EF = new extraFunctions();

        private string sql;

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///    Required method for Designer support - do not modify
        ///    the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void Page_Load(object sender, System.EventArgs e)
        {
            Label1.Text = GetVisitors();
        }

        //*****************************************************
        // Besökare
        //*****************************************************
        public string GetVisitors()
        {
            string ret = "<table border=0 cellpadding=0 cellspacing=0>";
            string username = "";
            // Counts the rows added, giving the 1., 2., ... numbers shown in the first column.
            decimal number = 0;

            DateTime timeOfStart;
            DateTime timeOfEnd;
            int tim = 0;
            string hours = "";
            bool showMsg = false;

            // plocka ut alla unika namn
            // från inlägg som är under 20 minuter gamla.
            sql = "SELECT id,strName,Kommentar,Kommentar_datum,Kommentar_timmar FROM forum_user WHERE message_datum > '";
            DateTime DateMinusTime = DateTime.Now;
            DateMinusTime = DateMinusTime.AddMinutes(-20);
            // The cutoff is quoted text; example: at 14:30:00 the query asks for message_datum
            // later than 14:10:00 the same day.
            sql = sql + DateMinusTime.ToString("yyyy-MM-dd HH:mm:ss") + "' ORDER BY message_datum DESC";

            OleDbCommand cmd = new OleDbCommand(sql, objConn);
            objConn.Open();
            OleDbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Default Kommentar d;lger 10 timmar;
                tim = 10;
                // Reset for each row so one expired comment does not hide the next user's.
                showMsg = true;
                // A row that fails to read or parse is written to the trace; it adds no table row,
                // and the loop moves on to the next user.
                try
                {
                    if (!dr.IsDBNull(4))
                    {
                        hours = dr.GetString(4);
                        // The hour count is stored as text, so "24" gives 24, and an empty string
                        // keeps the default of 10.
                        if (hours.Length > 0) { tim = int.Parse(hours); }
                    }
                    if (!dr.IsDBNull(3))
                    {
                        timeOfStart = DateTime.Parse(dr.GetString(3));
                        timeOfEnd = timeOfStart.AddHours(tim);

                        // Example: a comment set at 08:00 with 10 hours ends at 18:00; at 18:05
                        // the span is negative, so the comment is hidden.
                        TimeSpan ts = timeOfEnd - DateTime.Now;
                        if (ts.TotalMinutes < 0) { username = dr.GetValue(0).ToString(); showMsg = false; }
                    }
                    number++;
                    // The id is URL-encoded for the query string and the name HTML-encoded for the
                    // link text.
                    username = "<a href='User_info.aspx?user=" + HttpUtility.UrlEncode(dr.GetValue(0).ToString()) + "' title=''>" + HttpUtility.HtmlEncode(dr.GetString(1)) + "</a>";
                    ret += "\n<tr>";
                    ret += "<td align=right valign=middle>" + number.ToString() + ".</td><td>&nbsp;&raquo; " + username + "</td>";
                    // A comment must be non-null and at least two characters long; it goes through
                    // replaceSmileys_new first and then replaceTags.
                    if (showMsg && !dr.IsDBNull(2) && dr.GetString(2).Length > 1)
                        ret += "<td valign=middle>(" + EF.replaceTags(EF.replaceSmileys_new(dr.GetString(2))) + ")</td>";
                    else
                        ret += "<td>&nbsp;</td>";
                    ret += "</tr>\n";
                }
                catch (Exception e)
                {
                    Trace.Write("GetVIsitors", e.Message + e.StackTrace);
                }
            }
            // Runs after the loop has read every row, including rows skipped by the catch.
            objConn.Close();

            ret += "</table>";
            return ret;
        }
    }
}
