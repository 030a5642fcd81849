namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Security.Cryptography;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// Summary description for Header.
	/// </summary>
	public class Header : System.Web.UI.Page {
		protected CommonFunctions CF = new CommonFunctions();
		/// <summary>
		/// {0} takes the unread count. {1} is the message id, used both as the anchor and as the
		/// first readMsg argument. {2} is the sender id.
		/// </summary>
		private string msg_link_pattern = "<a href='#{1}' class=PM_alert onclick='readMsg({1},{2});'>You have unread messages&nbsp;&nbsp;(<b>{0}</b>)</a>";
		/// <summary>
		/// This is shown to visitors who have no login id and no queued messages.
		/// </summary>
		protected string msg="<a href='login.aspx' target='message'>Log in</a> | <a href='register.aspx' target='message'>Register</a>";
		private void Page_Load(object sender, System.EventArgs e) {
			// Unread messages take precedence over the logged-in links, except when an "action"
			// query value is present.
			if(CF.PM_getMessageQueueNumber() > 0 && Request.QueryString["action"]==null) {
			   // The queue count is fetched a second time here for the link text.
			   msg = String.Format(msg_link_pattern, CF.PM_getMessageQueueNumber().ToString(),CF.PM_getMsgIdInLine(),CF.PM_getMsgSendIdInLine());
			}
			else if (CF.Get_plan9id()!="") {
			   msg = "<a href='logout.aspx'>Log out</a> | <a href=Misc.aspx target=message>My Settings</a>";
			   // The Admin link is only appended for a logged-in id.
			   if (CF.IsPlan9Admin()) {
				   msg += " | <a href='Admin.aspx' target='message'>Admin</a>";
			   }
			}
			this.DataBind();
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
