// Stand-in for System.Data.OracleClient, which no package serves for .NET 10. Only what OracleService calls:
// each class hands its work to its System.Data.SqlClient counterpart with the same connection string, so
// OracleService runs against the same database stand-in (stubs/SqlServer) as SQLService.
using System.Data.SqlClient;

namespace System.Data.OracleClient
{
	public sealed class OracleConnection
	{
		internal readonly SqlConnection Connection;

		public OracleConnection(string connectionString) { Connection = new SqlConnection(connectionString); }

		public void Open() { Connection.Open(); }

		public void Close() { Connection.Close(); }

		public OracleTransaction BeginTransaction() { return new OracleTransaction(Connection.BeginTransaction()); }
	}

	public sealed class OracleTransaction
	{
		internal readonly SqlTransaction Transaction;

		internal OracleTransaction(SqlTransaction transaction) { Transaction = transaction; }

		public void Commit() { Transaction.Commit(); }

		public void Rollback() { Transaction.Rollback(); }
	}

	public sealed class OracleCommand
	{
		internal readonly SqlCommand Command;

		public OracleCommand(string commandText, OracleConnection connection) : this(new SqlCommand(commandText, connection.Connection)) { }

		internal OracleCommand(SqlCommand command) { Command = command; }

		public OracleTransaction Transaction { set { Command.Transaction = value.Transaction; } }

		public int ExecuteNonQuery() { return Command.ExecuteNonQuery(); }
	}

	public sealed class OracleDataAdapter
	{
		internal readonly SqlDataAdapter Adapter;

		public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
		{
			Adapter = new SqlDataAdapter(selectCommandText, selectConnection.Connection);
			SelectCommand = new OracleCommand(Adapter.SelectCommand);
		}

		public OracleCommand SelectCommand { get; private set; }

		public int Fill(DataSet dataSet, string srcTable) { return Adapter.Fill(dataSet, srcTable); }

		public int Fill(DataTable dataTable) { return Adapter.Fill(dataTable); }

		public int Update(DataTable dataTable) { return Adapter.Update(dataTable); }
	}

	public sealed class OracleCommandBuilder
	{
		public OracleCommandBuilder(OracleDataAdapter adapter) { new SqlCommandBuilder(adapter.Adapter); }
	}
}
