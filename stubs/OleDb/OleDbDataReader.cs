// Stand-in for System.Data.OleDb.OleDbDataReader over a Mono.Data.Sqlite reader. An expression column
// without an alias reads as nameless, as it does from SQL Server.
using System;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbDataReader
	{
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public int FieldCount
		{
			get { return reader.FieldCount; }
		}

		public bool Read()
		{
			return reader.Read();
		}

		public bool NextResult()
		{
			return reader.NextResult();
		}

		public void Close()
		{
			reader.Close();
		}

		public bool IsDBNull(int i)
		{
			return reader.IsDBNull(i);
		}

		public object GetValue(int i)
		{
			return reader.GetValue(i);
		}

		public string GetString(int i)
		{
			// as OLE DB's reader does, a NULL is no string
			if (reader.IsDBNull(i))
			{
				throw new InvalidCastException("Specified cast is not valid.");
			}
			return Convert.ToString(reader.GetValue(i));
		}

		public int GetInt32(int i)
		{
			return Convert.ToInt32(reader.GetValue(i));
		}

		public string GetName(int i)
		{
			string name = reader.GetName(i);
			return Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_]*$") ? name : "";
		}
	}
}
