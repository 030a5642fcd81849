/*
 * Chooses the pages for the chat frameset's two frames from the query string and exposes them as
 * public fields for binding: sida for the input frame and chat_sida for the message frame.
 * Visitors without an id are redirected to login first.
 */
namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	
	public class chat_frameset : System.Web.UI.Page {
		protected CommonFunctions CF = new CommonFunctions();
		
		public string sida;
		public string chat_sida = "chat.aspx";
		public string msgSendId = "";
		public string msgId = "";

		private void Page_Load(object sender, System.EventArgs e) {
			if (CF.Get_plan9id()=="" || CF.Get_plan9id()==null) {
				Response.Redirect("login.aspx",true);
			}
			
			if (Request.QueryString["msgId"] != null) {
				msgId = Request.QueryString["msgId"].ToString();
			}
			
			if (Request.QueryString["msgSendId"] != null) {
				msgSendId = Request.QueryString["msgSendId"].ToString();
			}
			
			// Example: ?msgSendId=7&msgId=42 gives sida "chat_priv_msg.aspx?user=7" and chat_sida
			// "pm.aspx?msgId=42"; msgId alone changes nothing.
			sida = "chat_input.aspx";
			if (msgSendId.Length > 0) {
				sida = "chat_priv_msg.aspx?user="+msgSendId;
				if (msgId.Length > 0) {
					chat_sida = "pm.aspx?msgId="+msgId;
				}
			}
			// action=pm overrides both choices and drops any user or message id.
			if (Request.QueryString["action"]!=null && Request.QueryString["action"]=="pm") {
				sida = "chat_priv_msg.aspx";
				chat_sida = "pm.aspx";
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
