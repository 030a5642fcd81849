using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace foruminaspnet
{
	/// <summary>
	/// Summary description for rss.
	/// </summary>
	public class rss : System.Web.UI.Page
	{
		protected CommonFunctions Functions = new CommonFunctions();
		protected System.Web.UI.WebControls.Literal Literal1;

		/// <summary>
		/// Literal1 renders the returned markup as-is. DataBind runs on every request here, since
		/// it is not limited to the first load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			Literal1.Text = Functions.GetRssTable();

			if(Functions.Get_plan9id() != "")
			{
				Functions.VisitorCheck(Functions.Get_plan9id());
			}

			DataBind();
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
