// Stand-in for System.Data.OleDb.OleDbDataAdapter: fills the table "Table" of a DataSet from its
// SelectCommand, naming nameless columns Column1, Column2, ... as ADO.NET does.
using System;
using System.Data;

namespace System.Data.OleDb
{
	public class OleDbDataAdapter
	{
		private OleDbCommand selectCommand;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			selectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public OleDbCommand SelectCommand
		{
			get { return selectCommand; }
		}

		public int Fill(DataSet dataSet)
		{
			OleDbConnection connection = selectCommand.Connection;
			bool wasClosed = connection.State == ConnectionState.Closed;
			if (wasClosed)
			{
				connection.Open();
			}
			DataTable table = dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table");
			OleDbDataReader reader = selectCommand.ExecuteReader();
			string[] names = new string[reader.FieldCount];
			for (int i = 0; i < names.Length; i++)
			{
				string name = reader.GetName(i);
				names[i] = name == "" ? "Column" + (i + 1) : name;
				if (!table.Columns.Contains(names[i]))
				{
					// Added without a type, so every column holds strings, unlike
					// OleDbDataAdapter.Fill, which types each column from the reader.
					table.Columns.Add(names[i]);
				}
			}
			int count = 0;
			while (reader.Read())
			{
				DataRow row = table.NewRow();
				for (int i = 0; i < names.Length; i++)
				{
					row[names[i]] = reader.GetValue(i);
				}
				table.Rows.Add(row);
				count++;
			}
			reader.Close();
			if (wasClosed)
			{
				connection.Close();
			}
			return count;
		}
	}
}
