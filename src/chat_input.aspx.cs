/*
 * Drives the chat input frame. On first load it fills the settings boxes from the user's stored
 * values. On the send click it saves those settings and passes the text through CF.fixa_insert,
 * EF.replaceSmileys_new and EF.replaceTags. It then inserts the result into the chat table with
 * the current time. After any postback, Script() tells the sibling "chat" frame to reload, so the
 * new line appears. The image button builds an opening and closing tag pair around a URL in the
 * text box.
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

	
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class chat_input : System.Web.UI.Page {

	    public string sql;
        public string refresh;
	    public string PendingText;
		protected CommonFunctions CF = new CommonFunctions();
		protected extraFunctions EF = new extraFunctions();
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private CultureInfo ci  = new CultureInfo(ConfigurationSettings.AppSettings["Culture"],false); 		
	    private OleDbCommand cmd; 
	    private OleDbDataReader dr; 
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.TextBox chat;
		protected System.Web.UI.WebControls.TextBox hour;
		protected System.Web.UI.WebControls.TextBox chat_refresh_sec;
		protected System.Web.UI.WebControls.TextBox url_img;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.DropDownList ImageList;
		protected System.Web.UI.WebControls.Literal css_file;

	    private void Page_Load(object sender, System.EventArgs e) {
        	// Registered on every request, including postbacks, so the cursor returns to the chat
        	// box after each send.
        	SetFocus(chat.UniqueID); 
		    if (!IsPostBack) {
		        hour.Text = CommonFunctions.Get_Forum_user_StringValue(CF.Get_plan9id(),"chat_hour");

			    chat_refresh_sec.Text = CommonFunctions.Get_Forum_user_StringValue(CF.Get_plan9id(),"chat_refresh_sec");
		        // Shows 60 when nothing is stored, the same default chat.aspx uses.
		        if (chat_refresh_sec.Text == "") {
					chat_refresh_sec.Text = "60";
				}
		    }

		}

		// Set focus on control specified by ID in Focus variable.
		public void SetFocus(string ID) {
		    System.Text.StringBuilder builder = new System.Text.StringBuilder();
		    
		        // Blurring before focusing makes the focus call take effect; the block is
		        // registered under key "Focus", so a page gets at most one.
		        builder.Append("\n<script language=\"javascript\">\n");
		        builder.Append(" document.getElementById(\"" + ID + "\").blur();\n");
		        builder.Append(" document.getElementById(\"" + ID + "\").focus();\n");
		        builder.Append("</script>\n");
		        
		          Page.RegisterStartupScript("Focus", builder.ToString());
		}
		
		public void chat_insert(string chat_text) {
			// A null text inserts nothing.
			if (chat_text != null) {

		    // The timestamp is written as "yyyy-MM-dd HH:mm:ss" text, the form chat.aspx filters
		    // and sorts on; name and message bind to the two ? markers in the order the parameters
		    // are added.
		    sql = "INSERT INTO chat (strDate,strName,strMessage) VALUES('"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"',?,?)";
		    cmd = new OleDbCommand(sql,objConn);
		    cmd.Parameters.Add(new OleDbParameter("strName", CF.Get_strName()));
		    cmd.Parameters.Add(new OleDbParameter("strMessage", chat_text));
		    objConn.Open();
		    cmd.ExecuteNonQuery();
		    objConn.Close();
		    }
		}
		
		public string Script() {
		    // On a postback the script reloads the "chat" frame and refocuses the input box; on
		    // first load it returns an empty string.
		    if (IsPostBack) {
    		     return 
    		     			"parent.frames[\"chat\"].location.href=\"chat.aspx\";\n"+
                            "window.focus();\n"+
				            "document.getElementById(\"" + chat.UniqueID + "\").focus(); \n"+
				            "//location.href=\"chat_input.aspx\";";
    		    }
		    return "";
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button3.Click += new System.EventHandler(this.Button3_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		
		#endregion

		private void Button1_Click(object sender, System.EventArgs e) {
            if (CF.Get_plan9id()!="") {
                CF.VisitorCheck(CF.Get_plan9id());
            }

		    if (hour.Text!=null) {
		        if (hour.Text.Length>0) {
			        // Stored through int.Parse, so "08" is saved as "8"; non-numeric input is
			        // silently ignored.
			        try {
			            CommonFunctions.update_Forum_user_WithStringValue(CF.Get_plan9id(),"chat_hour",int.Parse(hour.Text).ToString());
			        } catch {}
			    }
		    }
		    
		    
		    if (chat_refresh_sec.Text!=null) {
		        // The length test requires at least two characters, so a one-digit value like "5"
		        // is never saved.
		        if (chat_refresh_sec.Text.Length>1) {
                    try {
			            CommonFunctions.update_Forum_user_WithStringValue(CF.Get_plan9id(),"chat_refresh_sec",int.Parse(chat_refresh_sec.Text).ToString());			            
                    } catch {}
			    }
		    }

			// The order matters: fixa_insert runs first, then smiley and tag replacement, and the
			// transformed text is what gets stored; the box is cleared afterwards.
			if (chat.Text != null && chat.Text.Length > 0) {
				chat.Text = CF.fixa_insert(chat.Text);
				chat.Text = EF.replaceSmileys_new(chat.Text);
				chat.Text = EF.replaceTags(chat.Text);
				
				
				chat_insert(chat.Text);
			    chat.Text = "";
			}
		}

		private void Button3_Click(object sender, System.EventArgs e) {
			string sText = ImageList.SelectedItem.Value;
			// Example: selected value "[img]" and URL "x.png" append "[img]x.png[/img]", because
			// the closing tag is the first character, a slash, then the rest of the value; an
			// empty value throws in Substring.
			chat.Text = chat.Text + sText + url_img.Text + sText.Substring(0, 1) + "/" + sText.Substring(1, sText.Length - 1);
			url_img.Text = "";
		}

	    /// <summary>
	    /// Returns the total number of chat rows, read as an Int32 from the first column, or 0 if
	    /// no row is returned.
	    /// </summary>
	    private int chatPosts() {
	        int res = 0;
	        sql="SELECT count(*) FROM chat";
		    cmd = new OleDbCommand(sql,objConn);
		    objConn.Open();
		    dr = cmd.ExecuteReader();
		    if (dr.Read()) {
		        res = dr.GetInt32(0);
		    }
		    objConn.Close();
		    return res;
		}

	}
}
