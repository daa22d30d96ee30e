// Stand-in for the Jet/OleDb classes that the site window calls (System.Data.OleDb over
// Microsoft.Jet.OLEDB.4.0), since the Jet engine does not exist here. The file named by the
// connection's Data Source holds its tables as DataSet XML (with schema); a TableDirect command
// names one of them. Fill reads that table, and Update, once a command builder is attached, writes
// the changed rows back into the file.
namespace System.Data.OleDb
{
	using System;
	using System.Data;
	using System.IO;

	public class OleDbConnection : IDisposable
	{
		public string DataSource;

		public OleDbConnection(string connectionString)
		{
			foreach (string part in connectionString.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
					DataSource = part.Substring(eq + 1).Trim();
			}
		}

		public void Open()
		{
			if (DataSource == null || !File.Exists(DataSource))
				throw new InvalidOperationException("Could not find file '" + DataSource + "'.");
		}

		public OleDbCommand CreateCommand()
		{
			OleDbCommand c = new OleDbCommand();
			c.Connection = this;
			return c;
		}

		public void Dispose()
		{
		}
	}

	public class OleDbCommand : IDisposable
	{
		public OleDbConnection Connection;
		public string CommandText;
		public CommandType CommandType;

		public void Dispose()
		{
		}
	}

	public class OleDbDataAdapter : IDisposable
	{
		private readonly OleDbCommand select;
		internal bool HasBuilder;

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			select = selectCommand;
		}

		private DataSet ReadFile()
		{
			DataSet file = new DataSet();
			file.ReadXml(select.Connection.DataSource, XmlReadMode.ReadSchema);
			if (select.CommandType != CommandType.TableDirect || !file.Tables.Contains(select.CommandText))
				throw new InvalidOperationException("Table '" + select.CommandText + "' not found.");
			return file;
		}

		public int Fill(DataSet dataSet)
		{
			DataTable table = ReadFile().Tables[select.CommandText].Copy();
			table.TableName = "Table";
			if (dataSet.Tables.Contains("Table"))
				dataSet.Tables.Remove("Table");
			dataSet.Tables.Add(table);
			table.AcceptChanges();
			return table.Rows.Count;
		}

		public int Update(DataSet dataSet)
		{
			if (!HasBuilder)
				throw new InvalidOperationException("Update requires a valid UpdateCommand.");
			DataSet file = ReadFile();
			DataTable changed = dataSet.Tables["Table"];
			DataTable table = changed.Copy();
			table.TableName = select.CommandText;
			int count = changed.GetChanges() == null ? 0 : changed.GetChanges().Rows.Count;
			file.Tables.Remove(select.CommandText);
			file.Tables.Add(table);
			file.WriteXml(select.Connection.DataSource, XmlWriteMode.WriteSchema);
			changed.AcceptChanges();
			return count;
		}

		public void Dispose()
		{
		}
	}

	public class OleDbCommandBuilder
	{
		public OleDbCommandBuilder(OleDbDataAdapter adapter)
		{
			adapter.HasBuilder = true;
		}
	}
}
