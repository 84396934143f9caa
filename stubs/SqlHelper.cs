// Stand-in for Microsoft.SQLHelper.SqlHelper, the data-access helper that SQLService calls; no registry serves it.
// Only the members SQLService calls: each runs a SqlCommand with the given command type, text and parameters.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.SQLHelper
{
	public sealed class SqlHelper
	{
		public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return CreateCommand(transaction.Connection, transaction, commandType, commandText, commandParameters).ExecuteNonQuery();
		}

		public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return CreateCommand(connection, null, commandType, commandText, commandParameters).ExecuteNonQuery();
		}

		public static DataTable ExecuteDataTable(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return ExecuteDataTable(CreateCommand(connection, null, commandType, commandText, commandParameters));
		}

		public static DataTable ExecuteDataTable(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return ExecuteDataTable(CreateCommand(transaction.Connection, transaction, commandType, commandText, commandParameters));
		}

		private static DataTable ExecuteDataTable(SqlCommand command)
		{
			DataTable table = new DataTable();
			new SqlDataAdapter(command).Fill(table);
			return table;
		}

		private static SqlCommand CreateCommand(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters)
		{
			SqlCommand command = new SqlCommand(commandText, connection, transaction);
			command.CommandType = commandType;
			if (commandParameters != null)
				command.Parameters.AddRange(commandParameters);
			return command;
		}
	}
}
