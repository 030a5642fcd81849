namespace foruminaspnet
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Data.OleDb;

	/// <summary>
	/// A logged-in page showing the player list from Common.GetPlayers().
	/// </summary>
	public class Misc : System.Web.UI.Page
	{

		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private string sql;  
		private OleDbDataReader dr;
		private OleDbCommand cmd;


		protected System.Web.UI.WebControls.Literal css_file;
		protected CommonFunctions Common = new CommonFunctions();
		protected System.Web.UI.WebControls.PlaceHolder AdminPanel;


		private void Page_Load(object sender, System.EventArgs e)
		{
			// The action runs before the login check, but only with a plan9id, so anonymous
			// requests never run it.
			if  ( Request.QueryString["action"]!=null 
				&& Common.Get_plan9id()!="")
			{
				Common.action_execute(Request.QueryString["action"]);
			}


			if (Common.Get_plan9id()=="")
			{
				// Redirect with true ends the response, so DataBind is never reached without a
				// plan9id.
				Response.Redirect("login.aspx", true);
			}

			this.DataBind();
		}

		public string Players()
		{
			return Common.GetPlayers();
		}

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
