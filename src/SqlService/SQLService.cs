/*
 * Runs SQL Server queries, commands and DataSet updates in two styles. An instance opens one
 * connection in its constructor and keeps it until Dispose or RollbackTrans closes it. While
 * IsTrans is true, the first query, update or non-query call begins a transaction that later calls
 * share until CommitTrans or RollbackTrans, and a failure in those calls rolls it back before
 * rethrowing. The static methods each open a fresh connection through
 * DALServiceHelper.SetConnByConfig, do one job and close it in finally. Updates in both styles put
 * a SqlCommandBuilder over a no-row select of the table's name, so DataTable row changes become
 * INSERT, UPDATE and DELETE statements.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Framework.DalServiceHelper;
using Microsoft.SQLHelper;

namespace Framework.SqlService
{
	/// <summary>
	/// SQLService 的摘要说明。
	/// </summary>
	public class SQLService : IDisposable
	{
		#region 0实例化SQL,创建默认的SQL连接
		/// <summary>
		/// 实例化SQL,创建默认的SQL连接
		/// 
		/// </summary>
		public SQLService()
		{
			this.createSQLConn();
		}

		/// <summary>
		/// 实例化SQL,创建指定的SQL连接
		/// </summary>
		/// <param name="database_">SQL数据库名称</param>
		public SQLService( string database_ ) 
		{
			// database must be set before createSQLConn, which passes it to SetConnByConfig; null
			// or empty selects the configured database.
			this.database = database_;
			this.createSQLConn();
		}


		/// <summary>
		/// 创建SQL数据库连接
		/// </summary>
		private void createSQLConn()
		{
			try
			{
				// Opening here means an instance holds an open connection from construction on;
				// only Dispose and RollbackTrans close it.
				conn = new SqlConnection( DALServiceHelper.SetConnByConfig(this.database) );

				conn.Open();
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		#endregion

		#region 1 GetBlankDT
		/// <summary>
		/// 返回空DataTable
		/// </summary>
		/// <param name="tableName">表名称</param>
		/// <returns>返回空DataTable</returns>
		/// 
		public DataTable GetBlankDT( string tableName )
		{
			DataTable myTable = new DataTable();

			// A null or empty name returns null, not an empty table.
			if( tableName == null || tableName == "" )
				return null;

			myTable.TableName = tableName;

			SqlDataAdapter dataAdp;
			SqlCommandBuilder myBuilder;
			try
			{
				dataAdp = new SqlDataAdapter(
					DALServiceHelper.Condition_SELECT_BLANK( tableName ),
					conn
					);
				// SqlClient refuses to run a command on a connection with a pending local
				// transaction unless the command carries that transaction. For this reason the
				// instance methods attach trans whenever it is set.
				if(trans!=null)
					dataAdp.SelectCommand.Transaction=trans;
				myBuilder = new SqlCommandBuilder( dataAdp );
				dataAdp.Fill( myTable );

			}
			catch (Exception e)
			{
				throw e;
			}

			return myTable;
		}
		#endregion

		//////////////////////////////////////////////////////////////////////
		#region 2 GetBlankDS
		/// <summary>
		/// 把所有指定的表的结构数据取出来，放在一个DataSet里面返回
		/// 要求进来的数据的格式就是 select * from dbo.[UserInfo] where 1=2 类型的字符串数组
		/// </summary>
		/// <param name="tableNames">表名称数组</param>
		/// <returns>返回空DataSet</returns>
		public DataSet GetBlankDS( string[] tableNames )
		{
			DataSet myDataSet = new DataSet();
			// An empty array returns an empty DataSet, and null or empty entries are skipped. Each
			// remaining entry is a bare table name, which is wrapped in the no-row select and
			// becomes a DataTable of that name.
			if( 0 == tableNames.Length )
				return myDataSet;
			try
			{
				for( int i = 0; i < tableNames.Length; i++ )
				{
					string tableName = tableNames[i];
					if( tableName == null || tableName == "" )
					{
						continue;
					}
					SqlDataAdapter dataAdp_i = new SqlDataAdapter(
						DALServiceHelper.Condition_SELECT_BLANK( tableName ),
						conn
						);
					if(trans!=null)
						dataAdp_i.SelectCommand.Transaction=trans;

					SqlCommandBuilder myBuilder = new SqlCommandBuilder( dataAdp_i );
					dataAdp_i.Fill( myDataSet, tableName );

				}

			}
			catch (Exception e)
			{
				// Unlike the query and update methods, a failure here does not roll back a
				// transaction; the exception is rethrown as is.
				throw e;
			}

			return myDataSet;
		}
		#endregion

		//////////////////////////////////////////////////////////////////////
		#region 3 Query
		/// <summary>
		/// 给定一个SQL，返回一个DataTable
		/// </summary>
		/// <param name="sql">SQL语句</param>
		/// <param name="tableName">DataTable表的名字</param>
		/// <returns>DataTable表对象</returns>
		public DataTable ExeQuery( string sql, string tableName )
		{
			// Starts the shared transaction only when IsTrans is true and none is pending, so
			// consecutive calls reuse one transaction until CommitTrans or RollbackTrans clears
			// trans.
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}
				
			try
			{
				SqlDataAdapter dataAdp = new SqlDataAdapter( sql, conn );
				DataTable dt = new DataTable( tableName );

				if(trans!=null)
					dataAdp.SelectCommand.Transaction=trans;

				SqlCommandBuilder myBuilder = new SqlCommandBuilder( dataAdp );
				dataAdp.Fill( dt );

				return dt;
			}
			catch ( Exception e )
			{
				// This rolls back only if IsTrans is still true. With IsTrans false, the error is
				// rethrown and the connection stays open.
				this.RollbackTrans();
				throw e;
			}		
		}
		#endregion

		/// <summary>
		/// ***************************************************************
		/// 给定一个SQL，返回一个DataSet,并开启事物 
		/// 一定要传数组，有事物必须是数组
		/// </summary>
		/// <param name="sqlArray">SQL语句</param>
		/// <param name="tableNameArray">DataTable表的名字</param>
		/// <returns>DataSet对象</returns>
		public DataSet ExeQuery( string[] sqlArray, string[] tableNameArray ) 
		{ 
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}

			DataSet ds = new DataSet();

			try
			{
				// All statements share one connection and transaction. tableNameArray needs at
				// least as many entries as sqlArray or the indexing throws. A repeated name fills
				// the same DataTable again, merging into it.
				for( int i = 0; i < sqlArray.Length; i++ )
				{
					string sql = sqlArray[i];
					string tableName = tableNameArray[i];

					SqlDataAdapter dataAdp = new SqlDataAdapter( sql, conn );

					if(trans!=null)
						dataAdp.SelectCommand.Transaction=trans;

					SqlCommandBuilder myBuilder = new SqlCommandBuilder( dataAdp );
					dataAdp.Fill( ds, tableName );

				}

				return ds;
			}
			catch ( Exception e )
			{
				this.RollbackTrans();
				throw e;
			}	
		}

		#region 3.5 Update
		/// ***************************************************************		
		/// 给定一个DataSet更新数据库 
		/// 用全部表更新。
		/// 将会从第一张表开始更新
		/// 从DataSet ds 中抽取 SQL语句来更新数据库
		/// </summary>		
		public void ExeUpdate( DataSet ds )
		{
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}
			try
			{
				// Tables are written in DataSet order with one Update each, so the order matters
				// when foreign keys link them. With a transaction active, a failure in a later
				// table also rolls back the earlier tables' statements.
				for (int i=0; i< ds.Tables.Count; i++)
				{
					DataTable table = ds.Tables[i];
					String TableName = table.TableName;
					//                                      连接语句参数
					SqlDataAdapter da = new SqlDataAdapter("select * from [" + TableName.Replace("]", "]]") + "] where 1=2", conn);
					if(trans!=null)
						da.SelectCommand.Transaction=trans;

					SqlCommandBuilder scb = new SqlCommandBuilder(da);
					da.Update(table);
				}
			}// try
			catch (Exception e)
			{
				this.RollbackTrans();
				throw e;
			}
		}
		/// ***************************************************************		
		/// 给定一个DataTable更新数据库 
		/// </summary>		
		public void ExeUpdate( DataTable table )
		{
			// 已属于某个DataSet的表不能再加入新的DataSet，随它所在的DataSet一起更新
			DataSet ds = table.DataSet;
			// When the table already belongs to a DataSet, that whole DataSet is passed on, so
			// every table in it is updated, not only this one.
			if( ds == null )
			{
				ds = new DataSet();
				ds.Tables.Add( table );
			}
			this.ExeUpdate( ds );
		}
		#endregion

		//////////////////////////////////////////////////////////////////////
		#region 4.1 ExeNonQuery
		/// <summary>
		/// 给定一个SQL, 执行并返回改变了的行数
		/// </summary>
		/// <param name="sql">SQL语句</param>
		/// <returns>改变了的行数</returns>
		public int ExeNonQuery( string sql )
		{
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}
			try
			{
				SqlCommand cmd = new SqlCommand( sql, conn );

				if(trans!=null)
					cmd.Transaction=trans;
				// Returns the row count reported by SQL Server, which is -1 for statements other
				// than INSERT, UPDATE and DELETE.
				return cmd.ExecuteNonQuery();
			}
			catch ( Exception e )
			{
				this.RollbackTrans();
				throw e;
			}		
		}
		#endregion

		/// <summary>
		/// 给定一个带参数的T-SQL，执行并返回影响行数
		/// </summary>
		/// <param name="commandType">命令类型</param>
		/// <param name="commandText">命令文本</param>
		/// <param name="commandParameters">命令参数</param>
		/// <returns>返回影响的行数</returns>
		public int ExeNonQueryByParm( CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}
			try
			{
				if(trans!=null)
					return  SqlHelper.ExecuteNonQuery( trans, commandType, commandText, commandParameters );
				return  SqlHelper.ExecuteNonQuery( conn, commandType, commandText, commandParameters );
			}
			catch ( Exception e )
			{
				this.RollbackTrans();
				throw e;
			}		
		}

		#region 5 ExeQueryByParm
		/// <summary>
		/// 给定一个带参数的T-SQL，返回一个DataTable
		/// </summary>
		/// <param name="commandType">命令类型</param>
		/// <param name="commandText">命令文本</param>
		/// <param name="commandParameters">命令参数</param>
		/// <returns>datatable</returns>
		public DataTable ExeQueryByParm( CommandType commandType, string commandText, params SqlParameter[] commandParameters )
		{
			if (IsTrans)
			{
				if (trans==null)
				{
					trans = conn.BeginTransaction();
				}
			}
			try
			{
				if(trans!=null)
					return SqlHelper.ExecuteDataTable(trans, commandType, commandText, commandParameters );
				return SqlHelper.ExecuteDataTable(conn, commandType, commandText, commandParameters );
			}
			catch ( Exception e )
			{
				this.RollbackTrans();
				throw e;
			}		
		}
		#endregion
		#region 6.1 RollbackTrans
		/// <summary>
		/// 简单Rollback，不带参数
		/// </summary>
		public void RollbackTrans()
		{
			// Does nothing while IsTrans is false. Otherwise it rolls back any pending
			// transaction, closes the instance connection and resets IsTrans and trans, so a new
			// transaction needs IsTrans set again.
			if(IsTrans) 
			{
				if ( null != trans )
				{
					trans.Rollback();
				}
				conn.Close();
				this.IsTrans = false;
				trans = null;
			}

		}
		#endregion

		#region 6.2 CommitTrans
		/// <summary>
		/// 简单提交，不带参数
		/// </summary>
		public void CommitTrans()
		{
			// Commits and clears trans but leaves IsTrans true and the connection open, so the
			// next query, update or non-query call begins a new transaction. A failed commit goes
			// through RollbackTrans, which also closes the connection.
			if(isTrans) 
			{
				if ( null != trans )
				{
					try
					{
						trans.Commit();
						trans = null;
					}
					catch ( Exception e )
					{
						this.RollbackTrans();
						throw e;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// 关闭构造时打开的连接
		/// </summary>
		public void Dispose()
		{
			// Closing the connection rolls back any transaction still pending, so work not passed
			// through CommitTrans is discarded.
			conn.Close();
		}

		
		/// <summary>
		/// 是否启用事务,true启用，false不启用
		/// </summary>
		public bool IsTrans
		{
			get
			{
				return isTrans; 
			}
			// Set this before the first command to group calls into one transaction. Turning it
			// off while a transaction is pending does not end that transaction: later calls still
			// attach trans, but CommitTrans and RollbackTrans both skip it.
			set
			{
				 isTrans= value; 
			}
		}

		#region Private声明
		private SqlConnection conn;
		/// <summary>
		/// The transaction shared by instance calls; null when none is pending.
		/// </summary>
		private SqlTransaction trans = null;
		private bool isTrans = false;
		/// <summary>
		/// Passed to SetConnByConfig; null selects the configured database.
		/// </summary>
		private string database = null;
		#endregion

/// <summary>
/// Static counterpart of GetBlankDS on its own short-lived connection; the overload with a database
/// argument picks another database.
/// </summary>
public static DataSet GetBlankSet( string[] tableNames )
{
			return GetBlankSet(tableNames,null);
}
public static DataSet GetBlankSet( string[] tableNames,string database )
{
			DataSet ds = new DataSet();
			if(tableNames.Length == 0)
				return ds;

			// Open sits inside try, so finally closes the connection on every path, including
			// skipped names and a failed fill.
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();

				for (int i = 0; i < tableNames.Length; i++)
				{
					string tableName = tableNames[i];
					if(tableName == null || tableName == "")
					{
						continue;
					}
					SqlDataAdapter dataAdp_i = new SqlDataAdapter(
						DALServiceHelper.Condition_SELECT_BLANK(tableName),conn);

					dataAdp_i.Fill(ds,tableName);
				}
			}
			catch(Exception ex)
			{
				throw ex;	
			}
			finally
			{
				conn.Close();
			}

			return ds;
}

public static DataTable GetBlankTable( string tableName)
{
			return GetBlankTable(tableName,null);
}
public static DataTable GetBlankTable( string tableName,string database)
{
			DataTable mytable = new DataTable();

			// A null or empty name returns null before any connection is made.
			if(tableName == null || tableName == "")
				return null;

			mytable.TableName = tableName;

			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{ 
				conn.Open();
				SqlDataAdapter dataAdp = new SqlDataAdapter(
					DALServiceHelper.Condition_SELECT_BLANK(tableName),conn);
				
				dataAdp.Fill(mytable);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				conn.Close();
			}

			return mytable;
}

public static void Fill(DataSet ds, string sql, string tableName)
{
			Fill(ds, sql, tableName, null);
}

public static void Fill(DataSet ds, string sql, string tableName, string database)
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();

				// The name check follows Open, so a null or empty tableName still opens and closes
				// a connection and leaves ds unchanged.
				if(tableName == null || tableName == "")
					return;

				SqlDataAdapter Data_adap = new SqlDataAdapter(sql,conn);
				Data_adap. Fill(ds, tableName);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				conn.Close();
			}
}

public static System.Data.DataTable Query( string sql)
{
			return Query(sql,"",null);
}

public static System.Data.DataTable Query( string sql, string tableName)
{
			return Query(sql,tableName,null);
}


public static System.Data.DataTable Query( string sql, string tableName, string database)
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();
				SqlDataAdapter Data_adap = new SqlDataAdapter(sql,conn);
				DataTable myTable = new DataTable(tableName);
				Data_adap.Fill(myTable);

				return myTable;
			}
			catch( Exception E)
			{
				// Rethrows as a plain Exception carrying only the message. Callers of the Query
				// overloads, RecordExists and GetValue(sql, database) therefore see no
				// SqlException type.
				throw new Exception(E.Message);
			}
			finally
			{
				conn.Close();
			}
}

public static System.Data.DataSet Query( string[] sqlArray, string[] tableNameArray)
{
			return Query( sqlArray,  tableNameArray,null);
}

public static System.Data.DataSet Query( string[] sqlArray, string[] tableNameArray, string database)
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			DataSet myDataSet = new DataSet();
			try
			{
				conn.Open();
				// tableNameArray must have at least as many entries as sqlArray. The statements
				// share one connection but no transaction.
				for(int i=0; i<sqlArray.Length; i++)
				{
					string sql = sqlArray[i];
					string tableName = tableNameArray[i];

					SqlDataAdapter Data_adap = new SqlDataAdapter(sql,conn);
					Data_adap.Fill(myDataSet, tableName);
				}
				
				return myDataSet;
			}
			catch( Exception E)
			{
				throw new Exception(E.Message);
			}
			finally
			{
				conn.Close();
			}
}

public static System.Data.DataTable QueryByParam(  string sql,CommandType cmdType, System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			return QueryByParam( sql,null,cmdType,sqlParameter );
}

public static System.Data.DataTable QueryByParam(  string sql, string database,CommandType cmdType, System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();				
				return	SqlHelper.ExecuteDataTable(conn, cmdType, sql, sqlParameter);
			}
			catch( Exception E)
			{
				throw E;
			}
			finally
			{
				conn.Close();
			}
}


public static bool RecordExists( string sql)
{
			return RecordExists(sql,null);
}

public static bool RecordExists( string sql,string database)
{
			// Loads the whole result into a table named Table1 and reports whether it holds at
			// least one row.
			DataTable myTable = Query(sql,"Table1",database);
			if( myTable != null && myTable.Rows.Count > 0 ) 
				return true;
			else
				return false;
}


public static bool RecordExistsParam(  string sql,CommandType cmdType, System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			return RecordExistsParam( sql,null,cmdType,sqlParameter );
}

public static bool RecordExistsParam(  string sql,string database,CommandType cmdType, System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));

			try
			{
				conn.Open();				
				DataTable myTable = SqlHelper.ExecuteDataTable(conn, cmdType, sql, sqlParameter);

				if( myTable != null && myTable.Rows.Count > 0 )  
					return true;
				else
					return false;
			}
			catch( Exception E)
			{
				throw E;
			}
			finally
			{
				conn.Close();
			}
}


public static int ExecuteNonQuery( string sql)
{
			return ExecuteNonQuery(sql,null);
}
	
public static int ExecuteNonQuery( string sql, string database )
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();

				SqlCommand cmd = new SqlCommand(sql,conn);

				return cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				throw ex ;
			}
			finally
			{
				conn.Close();
			}
}


public static void UpdateWithTranse( DataTable table)
{
			UpdateWithTranse(table,null);

}

public static void UpdateWithTranse( DataTable table, string database)
{
			// 已属于某个DataSet的表不能再加入新的DataSet，随它所在的DataSet一起更新
			DataSet ds = table.DataSet;
			if(ds == null)
			{
				ds = new DataSet();
				ds.Tables.Add(table);
			}
			UpdateWithTranse(ds,database);
}

public static void UpdateWithTranse( DataSet ds)
{
			UpdateWithTranse(ds,null);
}

public static void UpdateWithTranse( DataSet ds, string database)
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			// Trans stays null until BeginTransaction succeeds, which is why the rollback below
			// checks it: a failure in Open leaves nothing to roll back.
			SqlTransaction Trans = null;
			
			string TableName = null;
			try
			{
				conn.Open();
				Trans = conn.BeginTransaction();
				for(int i=0; i<ds.Tables.Count; i++)
				{
					DataTable table = ds.Tables[i];
					TableName  = table.TableName;

					SqlDataAdapter da = new SqlDataAdapter("select * from [" + TableName.Replace("]", "]]") + "] where 1=2",conn);

					// The builder copies the connection and transaction from the select command,
					// so setting the transaction here places each generated INSERT, UPDATE and
					// DELETE in Trans.
					da.SelectCommand.Transaction = Trans ;

					SqlCommandBuilder scb = new SqlCommandBuilder(da);
					da.Update(table);	
				}
				// Commit runs only after every table has been written, so a failure in any table
				// undoes all of them.
				Trans.Commit();

			}
			catch( Exception E)
			{
				if(null != Trans)
					Trans.Rollback();
				throw E;
			}
			finally
			{
				conn.Close();
			}
}


public static void UpdateWithoutTranse( DataTable table)
{
			UpdateWithoutTranse(table,null);
}	
public static void UpdateWithoutTranse( DataTable table, string database)
{
			// 已属于某个DataSet的表不能再加入新的DataSet，随它所在的DataSet一起更新
			DataSet ds = table.DataSet;
			if(ds == null)
			{
				ds = new DataSet();
				ds.Tables.Add(table);
			}
			UpdateWithoutTranse(ds,database);
}

public static void UpdateWithoutTranse( DataSet ds)
{
			UpdateWithoutTranse(ds,null);
}
public static void UpdateWithoutTranse( DataSet ds, string database)
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();

				// Without a transaction, each table's statements take effect as they run, so a
				// failure partway leaves earlier tables already written.
				for(int i=0; i<ds.Tables.Count; i++)
				{
					DataTable table = ds.Tables[i];
					string TableName  = table.TableName;

					SqlDataAdapter da = new SqlDataAdapter("select * from [" + TableName.Replace("]", "]]") + "] where 1=2",conn);

					SqlCommandBuilder scb = new SqlCommandBuilder(da);
					da.Update(table);	
				}

			}
			catch( Exception E)
			{
				throw E;
			}
			finally
			{
				conn.Close();
			}


}

public static System.Data.DataSet ExeStoredProcedure_FillDataSet( string Name, System.Data.SqlClient.SqlParameter[] commandParameters )
{
			return ExeStoredProcedure_FillDataSet(Name,commandParameters,null);
}
public static System.Data.DataSet ExeStoredProcedure_FillDataSet( string Name, System.Data.SqlClient.SqlParameter[] commandParameters,string database )
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{

				conn.Open();				
				SqlCommand cmd = new SqlCommand( Name , conn );
				cmd.CommandType = CommandType.StoredProcedure;

				// Each parameter joins this command's collection. A SqlParameter already held by
				// another command's collection cannot be added, so callers need fresh parameter
				// objects per call.
				foreach ( SqlParameter parameter in commandParameters )
				{
					//check the parameter direction
					if ( parameter.Direction == ParameterDirection.InputOutput && parameter.Value == null )
					{
						// SqlClient treats a null Value as not supplied, so InputOutput parameters
						// left null are sent as database NULL instead.
						parameter.Value = DBNull.Value;
					}
					cmd.Parameters.Add (parameter);
				}

				SqlDataAdapter da =new SqlDataAdapter(cmd);
				DataSet ds=new DataSet();
				// Each result set of the procedure becomes a table named Table, Table1, Table2 and
				// so on.
				da.Fill(ds);
				return ds;
			}
			catch( Exception  E)
			{
				throw E;
			}
			finally
			{
				conn.Close();
			}
}

public static string GetValue( string sql)
{
			return GetValueByParam(sql,null);
}
public static string GetValue( string sql,string database )
{
			DataTable myTable=Query(sql,"",database);
			if(myTable!=null &&myTable.Rows.Count>0)
			{	
				// Returns the first column of the first row as text. No rows gives null, while a
				// NULL cell gives an empty string because DBNull converts to one.
				return myTable.Rows[0][0].ToString();
			}
			return null;
}

public static string GetValueByParam( string sql, System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			return GetValueByParam(sql,null,sqlParameter);
}
public static string GetValueByParam( string sql,string database,System.Data.SqlClient.SqlParameter[] sqlParameter )
{
			SqlConnection conn = new SqlConnection(DALServiceHelper.SetConnByConfig(database));
			try
			{
				conn.Open();			
				DataTable myTable = SqlHelper.ExecuteDataTable(conn, CommandType.Text, sql, sqlParameter);
				if( myTable != null && myTable.Rows.Count > 0 ) 
				{	
					return myTable.Rows[0][0].ToString();
				}
				return null;
			}
			catch( Exception E)
			{
				throw E;
			}
			finally
			{
				conn.Close();
			}
}
	}
}
