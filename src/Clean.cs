/*
 * Counts old forum posts at a given protection level and deletes private messages and chat rows
 * older than a given number of days. The count queries combine the WHERE fragment from
 * GetProtected with a date cutoff. One counter reads a Jet database file mapped from the site
 * root. The other counter and both deletes use the connection string from app settings. Each call
 * opens and closes its connection itself, but sql, cmd and dr are fields shared by every call on
 * the instance.
 */
using System;
using System.Data.OleDb;
using System.Configuration;
using System.Web;

namespace foruminaspnet
{
	public class Clean
	{
		private OleDbConnection objConn = new OleDbConnection(ConfigurationSettings.AppSettings["strConn"]);
		private string sql;
		private OleDbDataReader dr;
		private OleDbCommand cmd;

		protected CommonFunctions cf = new CommonFunctions();
		public int Count = 0;

		public readonly int OverDue_Acc_NO = 0;
		public readonly int OverDue_Acc_HALF = 0;
		public readonly int OverDue_Acc_YES = 0;

		public readonly int OverDue_Sql_NO = 0;
		public readonly int OverDue_Sql_HALF = 0;
		public readonly int OverDue_Sql_YES = 0;

		private int GetPostsInAccessDB(int daysBack, level l)
		{
			DateTime back_from = DateTime.Now.AddDays(-daysBack);
			int i = 0;
			// The cutoff keeps only the date part and fixes the time at 01:01:01, and strDate is
			// compared as text against that formatted string.
			sql = "SELECT count(id) FROM forum WHERE " + this.GetProtected(l) + " AND strDate < '" + back_from.ToString("yyyy-MM-dd 01:01:01") + "'";
			OleDbConnection objConn2 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0; Data source=" + HttpContext.Current.Server.MapPath("/db/plan9.mdb"));
			OleDbCommand cmd2 = new OleDbCommand(sql, objConn2);
			objConn2.Open();
			OleDbDataReader dr2 = cmd2.ExecuteReader();
			if(dr2.Read())
			{
				i = int.Parse(dr2.GetValue(0).ToString());
			}
			objConn2.Close();
			return i;
		}

		private int GetPostsInSqlDB(int daysBack, level l)
		{
			DateTime back_from = DateTime.Now.AddDays(-daysBack);
			int i = 0;
			sql = "SELECT count(id) FROM forum WHERE " + this.GetProtected(l) + " AND strDate < '" + back_from.ToString("yyyy-MM-dd 01:01:01") + "'";
			cmd = new OleDbCommand(sql, objConn);
			objConn.Open();
			dr = cmd.ExecuteReader();
			if(dr.Read())
			{
				i = int.Parse(dr.GetValue(0).ToString());
			}
			objConn.Close();
			return i;
		}

		public string GetProtected(level l)
		{
			string l_str = "no";
			// NO also matches rows whose protected value is empty; a level other than these three
			// returns the plain text no.
			if(l.ToString() == "NO") l_str = " (protected = 'no' OR protected = '') ";
			if(l.ToString() == "HALF") l_str = " protected = 'half' ";
			if(l.ToString() == "YES") l_str = " protected = 'yes' ";
			return l_str;
		}

		public int PM_Clean(int DeleteDaysBack)
		{
			int nrRowsDeleted = 0;
			
			System.DateTime days = DateTime.Now;
			days = days.AddDays(-DeleteDaysBack);
			// Unlike the post counts, this cutoff keeps the current time of day, so 7 days at
			// 14:30 removes messages dated before 14:30 seven days earlier.
			string sqlStr = "DELETE FROM msg WHERE msgDate < '" + days.ToString("yyyy-MM-dd HH:mm:ss") + "'";
			cmd  = new OleDbCommand( sqlStr, objConn);
			objConn.Open();
			nrRowsDeleted = cmd.ExecuteNonQuery();
			objConn.Close();

			return nrRowsDeleted;
		}

		public int delete_chat(int DeleteDaysBack)
		{
			int nrRowsDeleted = 0;
			
			System.DateTime days = DateTime.Now;
			days = days.AddDays(-DeleteDaysBack);
			sql = "DELETE FROM chat WHERE strDate < '" + days.ToString("yyyy-MM-dd HH:mm:ss") + "'";
			cmd  = new OleDbCommand( sql, objConn);
			objConn.Open();
			nrRowsDeleted = cmd.ExecuteNonQuery();
			objConn.Close();

			return nrRowsDeleted;
		}
	}
}
