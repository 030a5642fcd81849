/*
 * Builds the chat log for a logged-in user as one HTML string and puts it in Literal1. It reads
 * two per-user settings: how many hours back to show and how often to refresh. It then queries
 * chat rows newer than that cutoff in date order. A weekday header is added whenever a row's day
 * changes. The refresh value stays in a protected field, so the page markup can bind to it when
 * DataBind runs.
 */
namespace foruminaspnet
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;
		
	
	public class ChatPage : System.Web.UI.Page {
	
		/// <summary>
		/// Culture taken from the "Culture" app setting; it parses the stored date strings and
		/// names the weekday in day headers.
		/// </summary>
		private CultureInfo ci  = new CultureInfo(ConfigurationSettings.AppSettings["Culture"],false); 		
		protected CommonFunctions CF = new CommonFunctions();
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
        /// <summary>
        /// Default refresh interval; GetChatDB overwrites it from the user's setting before
        /// DataBind evaluates the markup.
        /// </summary>
        protected String RefreshSeconds = "60";
	    private OleDbCommand cmd; 
	    private OleDbDataReader dr; 
		protected System.Web.UI.WebControls.Literal Literal1;
        protected string sql;

	    private void Page_Load(object sender, System.EventArgs e) {
		    // The redirect ends the response, so GetChatDB never runs for a visitor without an id.
		    if (CF.Get_plan9id()=="" || CF.Get_plan9id()==null) {
			    Response.Redirect("login.aspx",true);
		    }

		    // This must run before DataBind so RefreshSeconds already holds the user's value when
		    // binding expressions are evaluated.
		    Literal1.Text = GetChatDB();
		    this.DataBind();
		}		

		public string GetChatDB() {
		    String msg = "";
		    String hour = "";
		    String txt = "";
		    String desc = "";

		    // Any exception from a settings read is swallowed, so the field keeps its prior value
		    // and the defaults below apply.
		    try {
			    hour = CommonFunctions.Get_Forum_user_StringValue(CF.Get_plan9id(),"chat_hour");
			  } catch {}

			try {
				RefreshSeconds = CommonFunctions.Get_Forum_user_StringValue(CF.Get_plan9id(),"chat_refresh_sec");
			} catch {}

			// Example: at 14:00 with hour "3" the cutoff is 11:00 that day; an empty or null
			// setting means a 12-hour window.
			if (hour==null || hour=="") {
				hour = "12";
			}
			if (RefreshSeconds == "") {
				RefreshSeconds = "60";
			}
	
	
			// The cutoff is compared as text, so filtering and ORDER BY follow time order only for
			// strDate values in the same "yyyy-MM-dd HH:mm:ss" form that chat_input writes;
			// int.Parse throws on a non-numeric hour.
			sql = "SELECT strDate,strName,strMessage FROM chat WHERE strDate > '"+DateTime.Now.AddHours(-int.Parse(hour)).ToString("yyyy-MM-dd HH:mm:ss")+"' ORDER BY strDate ASC";
			cmd = new OleDbCommand(sql,objConn);
		    objConn.Open();
		    dr = cmd.ExecuteReader();
		    
		    // Starts from today's date, so the first row gets a weekday header only if its day
		    // differs from today's.
		    DateTime olddate = DateTime.Parse(DateTime.Now.ToShortDateString(),ci);
		    while (dr.Read()) {
		        desc = "<b>"+dr.GetString(1)+"</b>: ";
		        txt = dr.GetValue(2).ToString();
			    // A "/me " message drops the bold "name:" prefix and shows the name followed by
			    // the text; Replace removes every "/me " occurrence, not only the leading one.
			    if (txt.StartsWith("/me ")) {
			        desc = dr.GetString(1);
			        txt = txt.Replace("/me ","");
			    }
			    if (DateTime.Parse(dr.GetValue(0).ToString(),ci).Day != olddate.Day) {
			        msg += "<br><br><span class=chat_header>"+DateTime.Parse(dr.GetValue(0).ToString()).ToString("dddd", ci)+"</span><br>\n<script>\nwindow.scrollTo(0,150000);\n</script>\n";
				}
				// A row with a null message writes no line but still updates olddate below.
				if (!dr.IsDBNull(2)) {
			        // Each line carries a scroll script, so the frame stays at the newest message
			        // as it renders.
			        msg+="<br>("+DateTime.Parse(dr.GetValue(0).ToString()).ToString("HH:mm")+")&nbsp;"+desc+" "+txt+"\n<script>\nwindow.scrollTo(0,150000);\n</script>\n";
				}
				olddate = DateTime.Parse(dr.GetValue(0).ToString());
		    }
		    objConn.Close();
		    return msg;
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
				
		#endregion
	}
}
