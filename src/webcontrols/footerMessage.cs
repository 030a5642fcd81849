/*
 * Renders the footer message stored in the misc table, prefixed by its change date reformatted as
 * yyyy-MM-dd HH:mm:ss, or nothing if no row exists.
 */
using System;
using System.Web.UI;
using System.Data.OleDb;
using System.Configuration;

namespace foruminaspnet.webcontrols
{
	public class footerMessage : Control
	{
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private string sql;
		private OleDbDataReader dr;
		private OleDbCommand cmd;

		protected override void Render(HtmlTextWriter output)
		{
			try
			{
				sql = "SELECT value,change_date FROM misc WHERE param = 'footer_message'";
				cmd = new OleDbCommand(sql, objConn);
				objConn.Open();
				dr = cmd.ExecuteReader();
				if(dr.Read())
					output.Write(DateTime.Parse(dr.GetString(1)).ToString("yyyy-MM-dd HH:mm:ss") + "&nbsp; " + dr.GetString(0));
				objConn.Close();
			}
			catch(System.Exception ex)
			{
				// Any failure, such as a change_date that does not parse, leaves the output empty
				// and goes to the page trace instead of being raised.
				objConn.Close();
				Context.Trace.Write("footerMessage", ex.Message);
			}
		}
	}
}
