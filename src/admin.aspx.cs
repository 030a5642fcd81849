/*
 * Admin page that shows row counts for members, forum posts, chat posts and PMs in a grid, with a
 * button that deletes outdated PMs and chat posts. Page_Load fills the grid only on the first
 * request. The click handler calls the Clean methods with day limits taken from CommonFunctions
 * and appends their results to msg. When that feature is enabled, it also posts a footer message
 * naming the current user.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Configuration;

namespace foruminaspnet
{
	/// <summary>
	/// Summary description for admin.
	/// </summary>
	public class admin : System.Web.UI.Page
	{
		OleDbCommand cmd;
		OleDbDataReader dr;
		OleDbDataAdapter da;
		DataSet ds;
		// ------- SqlConnection -------
		OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		
		protected Button Button1;
		protected Label msg;
		protected DataGrid DataGrid1;
		protected CommonFunctions CF = new CommonFunctions();
		
		protected System.Web.UI.WebControls.Literal css_file;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// On postbacks, such as the clean-up click, the counts are not queried again.
			if (!Page.IsPostBack)
			{
				this.load_data();
				// Must follow load_data, which only sets DataGrid1.DataSource; this page-wide
				// DataBind is what fills the grid.
				this.DataBind();

			}
		}
		private void load_data()
		{
			
			// Each query returns one row made of a fixed label column and a count. All four fills
			// go into the same DataSet, which becomes the grid's source.
			string sql ="SELECT TOP 1 'Registered members',count(*) FROM forum_user";
			da = new OleDbDataAdapter(sql, objConn);
			ds = new DataSet();
			da.Fill(ds);
			// Counts only forum rows whose protected value is not 'locked'; under SQL rules, rows
			// with a null protected value are left out too.
			sql ="SELECT TOP 1 'Forum posts',count(id) FROM forum WHERE protected <> 'locked'";
			da = new OleDbDataAdapter(sql, objConn);
			da.Fill(ds);
			sql ="SELECT TOP 1 'Chat posts',count(*) FROM chat";
			da = new OleDbDataAdapter(sql, objConn);
			da.Fill(ds);
			sql ="SELECT TOP 1 'PMs',count(*) FROM msg";
			da = new OleDbDataAdapter(sql, objConn);
			da.Fill(ds);
			DataGrid1.DataSource=ds;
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
		#region InitializeComponent
		private void InitializeComponent()
		{
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion 

		private void Button1_Click(object sender, System.EventArgs e)
		{
			
			Clean objC = new Clean();
			CommonFunctions objCF = new CommonFunctions();

			// Int32.Parse throws if the configured day count is not a whole number. The value each
			// Clean call returns is shown as the number deleted.
			msg.Text += "<br><li>Deleted " + objC.PM_Clean(System.Int32.Parse(CommonFunctions.AdminCleaningDBDeletePMsOlderThandays)).ToString() +" outdated PM:s (older than " + CommonFunctions.AdminCleaningDBDeletePMsOlderThandays +" days)";
			msg.Text += "<br><li>Deleted: " + objC.delete_chat(System.Int32.Parse(CommonFunctions.AdminCleaningDBDeleteChatpostsOlderThandays)).ToString() +" chat-posts (older than " + CommonFunctions.AdminCleaningDBDeleteChatpostsOlderThandays + " days)";
			msg.Text += "</span>";
			if (CommonFunctions.IsFooterAdminMessageEnabled)
			{
				// The name comes from the page's CF instance, not from objCF.
				objCF.insertFooterMessage("Forum was cleaned up by " + CF.Get_strName() + ".");
			}

		}
		#endregion

	}
}
