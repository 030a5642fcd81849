/*
 * Search form page: it puts focus on the subject box, runs the visitor check when plan9id is set,
 * and on a valid submit passes the subject and name terms to redirector.aspx as URL-encoded query
 * values.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

namespace foruminaspnet
{
	/// <summary>
	/// Summary description for Search.
	/// </summary>
	public class Search : System.Web.UI.Page
	{
		protected string sql;
		protected CommonFunctions Functions = new CommonFunctions();
		protected string TotalDb = "";
		protected string accessDB = "";
		protected string sqlDB = "";
		private System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);
		protected System.Web.UI.WebControls.Literal css_file;
		protected System.Web.UI.WebControls.Label rubrik;
		protected System.Web.UI.WebControls.CheckBox db_val;
		protected System.Web.UI.WebControls.RequiredFieldValidator val_subj;
		protected System.Web.UI.WebControls.TextBox strSubject;
		protected System.Web.UI.WebControls.TextBox strName;
		protected System.Web.UI.WebControls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.SetFocus(strSubject.UniqueID);

			if(Functions.Get_plan9id() != "")
			{
				Functions.VisitorCheck(Functions.Get_plan9id());
			}			
		}

		/// <summary>
		/// Emits a startup script, keyed 'Focus', that focuses the element with the given id once
		/// the page has rendered.
		/// </summary>
		public void SetFocus(string ID)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("\n<script language='javascript'>\n");
			sb.Append(" document.getElementById('" + ID + "').focus();\n");
			sb.Append("</script>\n");
			Page.RegisterStartupScript("Focus", sb.ToString());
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void Button1_Click(object sender, System.EventArgs e)
		{
			// Page.IsValid includes val_subj, so a submit without a subject goes nowhere.
			// UrlEncode stops spaces and & in the terms from breaking the query string: 'a&b'
			// becomes 'a%26b'.
			if (Page.IsValid)
			{
				Response.Redirect("redirector.aspx?sec=1&page=message&searchQuery=" + Server.UrlEncode(strSubject.Text) + "&name=" + Server.UrlEncode(strName.Text) + "&msg=Searching...");
			}
		}
	}
}
