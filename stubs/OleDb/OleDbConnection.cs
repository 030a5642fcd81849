// Stand-in for System.Data.OleDb.OleDbConnection: Mono has no OLE DB and SQL Server cannot be had here,
// so the site's SQL runs on SQLite through Mono.Data.Sqlite. Only the members the site calls.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		private string connectionString;
		internal SqliteConnection Sqlite;
		internal List<SqliteDataReader> Readers = new List<SqliteDataReader>();
		// @@IDENTITY: the last id inserted through this object since it was opened, as in one SQL Server session.
		internal long LastInsertId;

		public OleDbConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public ConnectionState State
		{
			get { return Sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		public void Open()
		{
			if (Sqlite != null)
			{
				throw new InvalidOperationException("The connection is already open.");
			}
			string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
			string cs = connectionString.Replace("|DataDirectory|", dataDirectory == null ? "" : dataDirectory.TrimEnd('/') + "/");
			Sqlite = new SqliteConnection(cs);
			LastInsertId = 0;
			Sqlite.Open();
			using (SqliteCommand pragma = new SqliteCommand("PRAGMA busy_timeout = 10000", Sqlite))
			{
				pragma.ExecuteNonQuery();
			}
		}

		public void Close()
		{
			if (Sqlite == null)
			{
				return;
			}
			foreach (SqliteDataReader reader in Readers)
			{
				reader.Close();
			}
			Readers.Clear();
			Sqlite.Close();
			Sqlite = null;
		}
	}
}
