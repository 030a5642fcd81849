namespace foruminaspnet
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Configuration;
	using System.Data.OleDb;

	public class Thread : System.Web.UI.Page
	{
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private string sql;

		protected CommonFunctions Common = new CommonFunctions();
		protected System.Web.UI.WebControls.Literal Literal1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Literal1.Text = GetThreads();
			this.DataBind();
		}

		public string GetThreads()
		{
			// newest posts the member may see; an admin's lock action (Session["prot"]) replaces his level
			string s = "";
			string plan9id = Common.Get_plan9id();
			string prot = Session["prot"] != null ? Session["prot"].ToString() : Common.strProtected;

			// BB and thread list the thread starters, sticky ones first; dateView every post
			int max = Common.posts_thread();
			string where = "parentId = 0 AND " + prot + " ORDER BY type DESC, id DESC";
			if (Common.ViewMode == "BB")
			{
				max = Common.posts_BB();
			}
			else if (Common.ViewMode != "thread")
			{
				max = Common.posts_date();
				where = prot + " ORDER BY id DESC";
			}
			sql = "SELECT TOP " + max + " id,protected,strEditDate,intLevel FROM forum WHERE " + where;

			foreach (DataRow row in GetRows(sql).Rows)
			{
				s += LinePrinter(row, plan9id);
				if (Common.ViewMode == "thread")
				{
					sql = "SELECT id,protected,strEditDate,intLevel FROM forum WHERE parentId = " + row["id"] + " AND " + prot + " ORDER BY id";
					foreach (DataRow reply in GetRows(sql).Rows)
					{
						s += LinePrinter(reply, plan9id);
					}
				}
			}
			return s;
		}

		private DataTable GetRows(string sql)
		{
			DataSet ds = new DataSet();
			OleDbDataAdapter da = new OleDbDataAdapter(sql, objConn);
			da.Fill(ds);
			return ds.Tables[0];
		}

		private string LinePrinter(DataRow row, string plan9id)
		{
			// the key Message.aspx stores for a visited post: id_replycount_editstamp
			string id = row["id"].ToString();
			string edit = row["strEditDate"].ToString();
			string key = id + "_" + (Common.ViewMode == "BB" ? Common.PostsPerParent(id) : "") + "_" + (edit.Length > 3 ? edit.Substring(edit.Length - 4, 4) : "");
			string indent = "";
			for (int i = 0; Common.ViewMode == "thread" && i < int.Parse("0" + row["intLevel"]); i++)
			{
				indent += "&nbsp;&nbsp;&nbsp;";
			}
			return indent + Common.lockimage(row["protected"].ToString()) + Common.LinkPrinter(int.Parse(id), Common.forum_user_visitedPost_css(key, plan9id)) + "<br>\n";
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
