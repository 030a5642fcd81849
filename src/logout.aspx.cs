namespace foruminaspnet
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	
	public class logout : System.Web.UI.Page {
	    
		protected CommonFunctions CF = new CommonFunctions();
		protected System.Web.UI.WebControls.Literal css_file;

		private void Page_Load(object sender, System.EventArgs e) {

		    try {
			    HttpCookie cID = new HttpCookie("plan9id");
			    cID.Value = "";
			    // A past expiry makes the browser delete each cookie. The names must match those
			    // set in login.
			    cID.Expires = DateTime.Now.AddDays(-100);
			    Response.Cookies.Add(cID);
			    
			    cID = new HttpCookie("strHash");
			    cID.Value = "";
			    cID.Expires = DateTime.Now.AddDays(-100);
			    Response.Cookies.Add(cID);
			    // Redirect raises a thread abort inside this try. The runtime rethrows it after
			    // the empty catch, so the redirect still happens.
			    Response.Redirect("default.aspx");
			} catch {}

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
