/*
 * Runs SQL statements that return no rows against the database named by the strConn app setting.
 * Each instance has one connection, which execute_query opens when it needs to and closes after
 * each statement.
 */
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;

namespace foruminaspnet
{
	/// <summary>
	/// CommonMessage handles changes of posts and polls.
	/// </summary>
	public class CommonMessage
	{
		// ------- SqlConnection -------
		OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);

		string sql;
		OleDbDataReader dr;
		OleDbCommand cmd;
		
		public CommonMessage()
		{
		}

		public void Change_threads_protection_level(string thread_id,string new_level)
		{
		}

		// function for updating a post
		public  void post_update(string id,string strSubject,string strMessage) 
		{
		}
		
		// update the poll
		public  void poll_update(string forum_id,string question,string a1,string a2,string a3,string a4,string a5,string a6,string a7,string a8,string a9, string a10) 
		{
		}
		public void execute_query(string sql)
		{
			// The state is compared by name, so a connection that is already open is reused
			// instead of being opened a second time, which would throw.
			if(objConn.State.ToString()== ConnectionState.Closed.ToString())
			{
				objConn.Open();
			}
			cmd = new OleDbCommand(sql, objConn);
			// Writes the statement to the request trace under the category Message SQL, so a call
			// needs a current HTTP request.
			HttpContext.Current.Trace.Write("Message SQL", sql);
			cmd.ExecuteNonQuery();
			objConn.Close();
		}
	}
}
