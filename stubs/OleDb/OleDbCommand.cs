// Stand-in for System.Data.OleDb.OleDbCommand: runs the site's T-SQL on SQLite through Mono.Data.Sqlite,
// translating only what the site's SQL uses (TOP n, GetDate(), DATEDIFF(day, a, b), LEN, @@IDENTITY and
// the string concatenation strVoters + ?). Parameters are positional, as in OLE DB; their names are ignored.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbCommand
	{
		private OleDbConnection connection;
		private OleDbParameterCollection parameters = new OleDbParameterCollection();

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			this.connection = connection;
		}

		public string CommandText { get; set; }

		/// <summary>
		/// Fixed at Text and read-only in this stub, unlike OleDbCommand, whose CommandType can be
		/// set to StoredProcedure or TableDirect.
		/// </summary>
		public CommandType CommandType
		{
			get { return CommandType.Text; }
		}

		public OleDbParameterCollection Parameters
		{
			get { return parameters; }
		}

		internal OleDbConnection Connection
		{
			get { return connection; }
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = Prepare())
			{
				int rows = command.ExecuteNonQuery();
				if (Regex.IsMatch(CommandText, @"^\s*INSERT\s", RegexOptions.IgnoreCase))
				{
					using (SqliteCommand identity = new SqliteCommand("SELECT last_insert_rowid()", connection.Sqlite))
					{
						connection.LastInsertId = (long)identity.ExecuteScalar();
					}
				}
				return rows;
			}
		}

		public OleDbDataReader ExecuteReader()
		{
			SqliteDataReader reader = Prepare().ExecuteReader();
			connection.Readers.Add(reader);
			return new OleDbDataReader(reader);
		}

		private SqliteCommand Prepare()
		{
			if (connection.Sqlite == null)
			{
				throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
			}
			SqliteCommand command = new SqliteCommand(Translate(CommandText), connection.Sqlite);
			foreach (OleDbParameter parameter in parameters.Items)
			{
				SqliteParameter p = new SqliteParameter();
				p.Value = parameter.Value ?? DBNull.Value;
				command.Parameters.Add(p);
			}
			return command;
		}

		private string Translate(string sql)
		{
			Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
			if (top.Success)
			{
				sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
			}
			sql = Regex.Replace(sql, @"DATEDIFF\(\s*day\s*,\s*(GetDate\(\)|[^,()]+?)\s*,\s*(GetDate\(\)|[^,()]+?)\s*\)",
				"CAST(julianday(date($2)) - julianday(date($1)) AS INTEGER)", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"GetDate\(\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\bLEN\(", "length(", RegexOptions.IgnoreCase);
			sql = sql.Replace("@@IDENTITY", connection.LastInsertId == 0 ? "NULL" : connection.LastInsertId.ToString());
			return sql.Replace("strVoters + ?", "strVoters || ?");
		}
	}
}
