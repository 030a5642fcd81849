/*
 * Shows the current user's private messages as a mailbox: box=2 gives the sent list, any other
 * value the inbox. Page_Load first swaps identity and identity_remote for the sent box, then shows
 * the requested or newest message, runs a delete or clean action, and on first load binds up to
 * 400 messages to Repeater1. Every query shares objConn, opening and closing it around each
 * command, and limits rows to ones where the current plan9id is sender or recipient.
 */
namespace foruminaspnet
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.OleDb;
	using System.Configuration;
	/// <summary>
	/// Summary description for PrivateMessage.
	/// </summary>
	public class PrivateMessage : System.Web.UI.Page
	{

		protected string msgId = "";
		protected string msgSendId = "";
		protected System.Data.OleDb.OleDbDataReader DataReader;
		protected System.Web.UI.WebControls.Label from;
		protected System.Web.UI.WebControls.Label sent;
		protected System.Web.UI.WebControls.Label read;
		protected System.Web.UI.WebControls.Label msg;
		protected System.Data.OleDb.OleDbCommand cmd;

		protected System.Web.UI.WebControls.Repeater Repeater1;

		private System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("sv-SE",false);
		protected CommonFunctions Functions = new CommonFunctions();
		protected extraFunctions Extra = new extraFunctions();
		protected System.Data.OleDb.OleDbConnection objConn = new System.Data.OleDb.OleDbConnection(System.Configuration.ConfigurationSettings.AppSettings["strConn"]);

		
		protected string box = System.Web.HttpContext.Current.Request.QueryString["box"] != null? System.Web.HttpContext.Current.Request.QueryString["box"].ToString() : "1";

		/// <summary>
		/// Defaults describe the inbox: identity is the column matched to the current user and
		/// identity_remote the column naming the other party. BoxKey is the other box's key.
		/// </summary>
		public string identity = "msgGetId";
		public string identity_remote = "msgSendId";
		public string HeaderLabel = "From";
		public string BoxKey = "2";
		public string boxname = "Inbox";
		protected string rensa = "<a href=\"pm.aspx?action=rensa\" title=\"Older than 1 month\">Clean box »</a>";

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(box == "2")
			{
				identity = "msgSendId";
				identity_remote = "msgGetId";
				HeaderLabel = "To";
				BoxKey = "1";
				boxname = "Sent";
			}

			// The clean link is kept only for the inbox, the one box Clean acts on.
			if(BoxKey != "2")
			{
				rensa = "";
			}

			if(Request.QueryString["msgId"] != null)
			{
				msgId = Request.QueryString["msgId"].ToString();
				show_message(System.Int32.Parse(msgId));
				// GetSender runs after show_message and replaces the msgSendId it set; it matches
				// only messages the user received, so for a sent message it yields an empty
				// string.
				msgSendId = GetSender(msgId);
			}
			else
			{
				// With no messages, GetLatestMsgId returns an empty string, Int32.Parse throws,
				// and the empty catch leaves the view blank.
				try
				{
					show_message(System.Int32.Parse(GetLatestMsgId()));
					msgSendId = GetSender(GetLatestMsgId());
				}
				catch{}
			}

			// Delete needs both action and msgId; the redirect ends the request and drops the
			// action from the URL, so a refresh does not repeat it.
			if(Request.QueryString["action"] != null && Request.QueryString["msgId"] != null)
			{
				if (Request.QueryString["action"] == "delete")
				{
					Delete(msgId);
					Response.Redirect("pm.aspx?box=" + box,true);
				}
			}

			if(Request.QueryString["action"] != null)
			{
				if (Request.QueryString["action"] == "rensa")
				{
					this.Clean();
					Response.Redirect("pm.aspx?box=" + box,true);
				}
			}

			if(Functions.Get_plan9id() != "")
			{
				Functions.VisitorCheck(Functions.Get_plan9id());
			}

			if(!IsPostBack)
			{
				Repeater1.DataSource = GetMsgs();
				DataBind();
			}
		}

		private void Clean()
		{
			// Removes only messages the current user received whose msgDate is more than 30 days
			// before now: a message 31 days old gives DATEDIFF -31, which passes < -30.
			string sql = "DELETE FROM msg WHERE msgGetId = ? AND DATEDIFF(day,GetDate(),msgDate) < -30";
			
			cmd = new OleDbCommand(sql,objConn);
			// OleDb binds ? placeholders by position, so parameters must be added in the order of
			// the ? marks; the names given are not matched.
			cmd.Parameters.AddWithValue("@msgGetId", Functions.Get_plan9id());
			objConn.Open();
			cmd.ExecuteNonQuery();
			objConn.Close();
		}

		private DataSet GetMsgs()
		{
			DataSet ds = new DataSet();

			// Joining forum_user on the identity_remote column makes strName the other party's
			// name: the sender in the inbox, the recipient in the sent box.
			string sql = "SELECT TOP 400 msgId,msgSendId,msgText,msgDate,msgReadDate,strName FROM msg INNER JOIN forum_user u ON u.id = msg." + identity_remote + " WHERE " + identity + " = ? ORDER BY msgDate DESC";
			OleDbDataAdapter da = new OleDbDataAdapter(sql,objConn);
			da.SelectCommand.Parameters.AddWithValue("@identity", Functions.Get_plan9id());
			objConn.Open();
			da.Fill(ds);
			objConn.Close();
			
			return ds;
		}

		private string GetLatestMsgId()
		{
			string result = "";

			// Returns the newest msgId in the current box, or an empty string when the box is
			// empty.
			string sql = "SELECT TOP 1 msgId FROM msg WHERE " + identity + " = ? ORDER BY msgDate DESC";

			cmd = new OleDbCommand(sql,objConn);
			cmd.Parameters.AddWithValue("@identity", Functions.Get_plan9id());
			objConn.Open();
			DataReader = cmd.ExecuteReader();
			if (DataReader.Read())
			{
				result = DataReader.GetValue(0).ToString();
			}
			
			objConn.Close();

			return result;
		}

		private string GetSender(string id)
		{
			string result = "";

			if(id != "")
			{
				string sql = "SELECT TOP 1 msgSendId FROM msg WHERE msgGetId = ? AND msgId = ?";

				cmd = new OleDbCommand(sql,objConn);
				cmd.Parameters.AddWithValue("@msgGetId", Functions.Get_plan9id());
				cmd.Parameters.AddWithValue("@msgId", id);
				objConn.Open();
				DataReader = cmd.ExecuteReader();
				if (DataReader.Read())
				{
					result = DataReader.GetValue(0).ToString();
				}
			
				objConn.Close();
			}

			return result;
		}

		private void Delete(string id)
		{
			if(id !="")
			{
				string sql;

				sql = "DELETE FROM msg WHERE (msgGetId = ? OR msgSendId = ?) AND msgId = ?";

				cmd = new OleDbCommand(sql,objConn);
				cmd.Parameters.AddWithValue("@msgGetId", Functions.Get_plan9id());
				cmd.Parameters.AddWithValue("@msgSendId", Functions.Get_plan9id());
				cmd.Parameters.AddWithValue("@msgId", id);
				objConn.Open();
				cmd.ExecuteNonQuery();
				objConn.Close();
			}
		}

		protected void show_message(int id)
		{
			string sql = "SELECT " + identity_remote + ",msgText,msgDate,msgReadDate FROM msg WHERE (msgGetId = ? OR msgSendId = ?) AND msgId = " + id;

			cmd = new OleDbCommand(sql,objConn);
			cmd.Parameters.AddWithValue("@msgGetId", Functions.Get_plan9id());
			cmd.Parameters.AddWithValue("@msgSendId", Functions.Get_plan9id());
			objConn.Open();
			DataReader = cmd.ExecuteReader();
			if (DataReader.Read())
			{
				msgSendId = DataReader.GetValue(0).ToString();
				msg.Text = DataReader.GetValue(1).ToString();
				// Newlines become <br> first, then the Extra replacements run in order: smileys,
				// image tags, other tags.
				msg.Text = msg.Text.Replace("\n","<br>");
				msg.Text = Extra.replaceSmileys_new(msg.Text);
				msg.Text = Extra.replaceIMGTags(msg.Text);
				msg.Text = Extra.replaceTags(msg.Text);
				from.Text = CommonFunctions.Get_Forum_user_StringValue(DataReader.GetValue(0).ToString(),"strName");
				sent.Text = DataReader.GetValue(2).ToString();
				if(!DataReader.IsDBNull(3))
				{
					read.Text = DataReader.GetValue(3).ToString();
				}
			}
			objConn.Close();

			// An empty read label means no read date was loaded. The UPDATE stamps the current
			// time only where the user is the recipient, so opening one's own sent message does
			// not mark it read.
			if(read.Text == null || read.Text == "")
			{
				//mark as read
				sql = "UPDATE msg SET msgReadDate = '" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' WHERE msgGetId = ? AND msgId = " + id;
				
				cmd = new OleDbCommand(sql,objConn);
				cmd.Parameters.AddWithValue("@msgGetId", Functions.Get_plan9id());
				objConn.Open();
				cmd.ExecuteNonQuery();
				objConn.Close();
			}
		}

		protected void delete_message(string id)
		{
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
