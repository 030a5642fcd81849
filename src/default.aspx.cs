namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
			
		
	
	/// <summary>
	/// Summary description for Default.
	/// </summary>
	public class _default : System.Web.UI.Page {
	
        protected string leftFramePage="Welcome.aspx";
		protected CommonFunctions CF = new CommonFunctions();
		
		private void Page_Load(object sender, System.EventArgs e) {
			// Appending "" turns a null id into an empty string, so the comparisons below work.
			string plan9id = CF.Get_plan9id() + "";
			string strName =  CF.Get_strName();

			// "unregistered" shows the welcome page only to visitors without an id. "never" always
			// opens Thread.aspx. Any other value always shows Welcome.aspx.
			if(CommonFunctions.WelcomePage == "unregistered") {//Logged in users won't see it, Logged out users will!
				if(plan9id!="") {
					leftFramePage = "Thread.aspx";
				}
			}
			else if(CommonFunctions.WelcomePage == "never") {//No welcome page at all
				leftFramePage = "Thread.aspx";
			}
			
			if (plan9id.Length>0) {
				// The visit is recorded only for a non-empty id.
				CF.VisitorCheck(plan9id);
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
