// Stand-in for System.Data.OleDb's parameters: a positional value; the name and type are kept only
// because the site's code passes them.
using System;
using System.Collections.Generic;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		Integer = 3,
		VarWChar = 202
	}

	public class OleDbParameter
	{
		public OleDbParameter(string name, object value)
		{
			Value = value;
		}

		public object Value { get; set; }
	}

	public class OleDbParameterCollection
	{
		internal List<OleDbParameter> Items = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter value)
		{
			Items.Add(value);
			return value;
		}

		public OleDbParameter Add(string parameterName, OleDbType oleDbType)
		{
			return Add(new OleDbParameter(parameterName, null));
		}

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			return Add(new OleDbParameter(parameterName, value));
		}
	}
}
