// Stand-in for the Jet OLE DB provider, which Mono lacks: the Data Source is a SQLite file, read through Mono.Data.Sqlite.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection : IDisposable
	{
		internal SqliteConnection connection;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			// Only the Data Source key is read, and its backslashes become the local separator;
			// the real class needs a Provider key, which this stub ignores.
			string file = builder["Data Source"].ToString().Replace('\\', Path.DirectorySeparatorChar);
			this.connection = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
		}

		public void Open()
		{
			this.connection.Open();
		}

		public void Close()
		{
			this.connection.Close();
		}

		public void Dispose()
		{
			this.connection.Dispose();
		}
	}

	public class OleDbCommand
	{
		private SqliteCommand command;

		public OleDbCommand(string sql, OleDbConnection connection)
		{
			this.command = new SqliteCommand(sql, connection.connection);
		}

		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(this.command.ExecuteReader());
		}
	}

	public class OleDbDataReader
	{
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			return this.reader.Read();
		}

		public object this[string name]
		{
			get
			{
				return this.reader[name];
			}
		}

		public void Close()
		{
			this.reader.Close();
		}
	}
}
