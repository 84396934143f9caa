using System;
using System.Data;
using System.Data.OracleClient;
using System.Data.Common;
using Framework.DalServiceHelper;
using System.Text.RegularExpressions;
namespace Framework.OracleService
{
	///<summary>
	///database common service for web page. include some function for web form  and database
	///<permission cref="System.Para">Everyone can access</permission>
	///</summary>
	public class OracleService
	{
		/// <summary>
		/// Accepts one identifier or owner.identifier, starting with a letter or underscore, e.g.
		/// "HR.PERSON". Quoted names, spaces and semicolons fail, which keeps the concatenated
		/// schema select to a single table reference.
		/// </summary>
		private static readonly Regex TableNamePattern=new Regex(@"^[A-Za-z_][A-Za-z0-9_$#]*(\.[A-Za-z_][A-Za-z0-9_$#]*)?$");

		///<summary>
		/// Common constructor, 
		/// <permission cref="System.Para">Everyone can access.</permission>
		///</summary>
		static OracleService()
		{
			// Every method reads DALServiceHelper.ConnectionString, so configuration is loaded
			// once before first use of the class.
			DALServiceHelper.ConnectionString=DALServiceHelper.SetConnByConfig(null);
		}

		/// <summary>
		/// 生成取得表构架的Sql语句，表名须为合法的标识符。
		/// </summary>
		/// <param name="tableName">表名。</param>
		/// <returns>不返回数据行的Sql语句。</returns>
		private static string BuildSchemaSql(string tableName)
		{
			if (tableName==null || !TableNamePattern.IsMatch(tableName))
			{
				throw new ArgumentException("Invalid table name.","tableName");
			}
			// The condition 1=2 matches no rows, so Fill returns only the column layout.
			return "select * from "+tableName+" where 1=2";
		}

		#region GetBlankSet
		/// <summary>
        /// 获取数据库特定表的DataSet。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="tableNames">
		/// 包含表名称的数组。
		/// </param>
		/// <returns>
		/// 相应表的DataSet。
		/// </returns>
		/// <example>
		/// <code>
		/// string[] tableNames={"Person","Group"};
		/// DataSet set=OracleService.GetBlankSet(tableNames);
		/// </code>
		/// </example>
		public static DataSet GetBlankSet(string[] tableNames)
		{
			DataSet ds=new DataSet();
			// An empty array returns an empty DataSet without opening a connection; a null array
			// throws here.
			if (tableNames.Length<1)return ds;

			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			try
			{
				conn.Open();
				for (int i=0;i<tableNames.Length;i++)
				{
					String tableName=tableNames[i];					
					// Null or empty entries are skipped; any other name that fails the pattern
					// throws and stops the loop, leaving earlier tables filled.
					if (tableName!=null && tableName!="")
					{
						String sqlStr=BuildSchemaSql(tableName);
						OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter(sqlStr,conn);
						myOracleDataAdapter.Fill(ds,tableName);
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				conn.Close();
			}		
			return ds;
		}		
		#endregion
        #region GetBlankTable
        /// <summary>
        /// 指定表名取得一个表构件
        /// <permission cref="System.Para">Everyone can access.</permission>
        /// </summary>
        /// <param name="tableName">表名。</param>
        /// <returns>表构件，表名为空时返回null。</returns>
        public static DataTable GetBlankTable(string tableName)
        {
            DataTable dt = new DataTable();
            // Returns null rather than an empty table, so callers must check for null.
            if (tableName == null || tableName == "") return null;

            dt.TableName = tableName;
            OracleConnection conn = new OracleConnection(DALServiceHelper.ConnectionString);
            try
            {
                conn.Open();
                //取得表构架
                String sqlStr = BuildSchemaSql(tableName);
                OracleDataAdapter myOracleDataAdapter = new OracleDataAdapter(sqlStr, conn);
                myOracleDataAdapter.Fill(dt);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }
        #endregion        
		#region Fill
		/// <summary>
		/// 执行特定的Sql语句并将结果填充到DataSet的指定表中。表名为空时不做任何操作。
		/// </summary>
		/// <param name="ds">需要填充的DataSet。</param>
		/// <param name="sql">Sql语句。</param>
		/// <param name="tableName">数据表的名字。</param>
		public static void Fill(System.Data.DataSet ds,string sql,string tableName)
		{
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			try
			{
				conn.Open();
				// The connection is already open when an empty name returns; the finally block
				// still closes it.
				if(tableName==null || tableName=="")
				{
                    return;
				}
				OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter(sql,conn);
				myOracleDataAdapter.Fill(ds,tableName);
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				conn.Close();
			}		
		}
		#endregion
		#region Query
		/// <summary>
        /// 执行特定的Sql语句并返回查询结果。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="sql">
		/// Sql语句。
		/// </param>
		/// <returns>
		/// 返回查询的DataTable。
		/// </returns>
		/// <example> 
		/// <code>
		/// string sql="select * from Person";
		/// DataTable table=OracleService.Query(sql);
		/// </code>
		/// </example>
		public static DataTable Query(string sql)
		{
			// An empty name gives a DataTable with the default empty TableName.
			return Query(sql,"");
		}
		/// <summary>
        /// 执行特定的Sql语句并返回查询结果。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="sql">
		/// Sql语句。
		/// </param>
		/// <param name="tableName">
		/// 数据表的名字。
		/// </param>
		/// <returns>
		/// 返回查询的DataTable。
		/// </returns>
		public static DataTable Query(string sql,string tableName)
		{
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			try
			{
				conn.Open();
				OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter(sql,conn);
				DataTable dt=new DataTable(tableName);
				myOracleDataAdapter.Fill(dt);
				return dt;
			}
			catch(Exception)
			{
				throw;				
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion
		#region ExecuteNonQuery
		/// <summary>
        /// 执行特定的SQL.Update,Insert,Delete语句。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="sql">
		/// 特定的SQL.Update,Insert,Delete语句。
		/// </param>
		/// <returns>
		/// 返回受影响的行数。
		/// </returns>
		public static int ExecuteNonQuery(string sql)
		{
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			try
			{
				conn.Open();
				OracleCommand myOracleCommand=new OracleCommand(sql,conn);
				return myOracleCommand.ExecuteNonQuery();
			}
			catch(Exception)
			{
				throw;				
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion
		#region Query
		/// <summary>
        /// 执行特定的Sql语句并返回查询结果。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="sqlArray">
		/// Sql语句数组。
		/// </param>
		/// <param name="tableNameArray">
		/// 表的名字数组。
		/// </param>
		/// <returns>
		/// 返回查询构成的DataSet。
		/// </returns>
		public static DataSet Query(string[] sqlArray,string[] tableNameArray)
		{
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			DataSet ds=new DataSet();
			try
			{
				conn.Open();
				for (int i=0;i<sqlArray.Length;i++)
				{
					string sql=sqlArray[i];
					// tableNameArray must be at least as long as sqlArray, or indexing throws
					// partway and the tables already filled are lost with the exception.
					string tableName=tableNameArray[i];
					OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter(sql,conn);
					// Fill creates or reuses the named table in ds; two entries with the same
					// name append into one table.
					myOracleDataAdapter.Fill(ds,tableName);
				}
				return ds;
			}
			catch(Exception)
			{
				throw;				
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion
		#region UpdateWithTranse
		/// <summary>
		/// Service for Update 
		/// </summary>
		/// <param name="table">
		/// a table data
		/// </param>
		public static void UpdateWithTranse(System.Data.DataTable table)
		{
			// A table that already belongs to a DataSet is saved through that DataSet, since it
			// cannot be added to another one.
			System.Data.DataSet set=table.DataSet;
			if (set==null)
			{
				set=new DataSet();
				set.Tables.Add(table);
			}
			UpdateWithTranse(set);
		}		
		/// <summary>
        /// 按指定DataSet事务性更新数据库。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="ds">
		/// 需要更新的DataSet
		/// </param>
		public static void UpdateWithTranse(DataSet ds)
		{		
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			OracleTransaction trans=null;
			try
			{
				conn.Open();
                trans = conn.BeginTransaction();
				for (int i=0;i<ds.Tables.Count;i++)
				{
					DataTable table=ds.Tables[i];
					// TableName must pass the identifier pattern, since it is used to build the
					// select the command builder reads.
					string tableName=table.TableName;
					OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter
						(BuildSchemaSql(tableName),conn);
                    //Oracle事务：
                    myOracleDataAdapter.SelectCommand.Transaction=trans;
                    OracleCommandBuilder myOracleCommandBuilder=new OracleCommandBuilder(myOracleDataAdapter);
					// The command builder registered above derives INSERT/UPDATE/DELETE from the
					// schema select, so the select must carry the transaction. Rows are sent per
					// table in DataSet order, so parent tables must come before children. Any
					// failure rolls back every table.
					myOracleDataAdapter.Update(table);
				}
                trans.Commit();
			}
			catch(Exception e)
			{
                // trans stays null if Open or BeginTransaction threw, so there is nothing to roll
                // back then. Rethrowing with "throw e" resets the stack trace to this method.
                if (trans!=null) trans.Rollback();
				throw e;
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion
		#region UpdateWithoutTranse
		/// <summary>
		/// Service for Update 
		/// </summary>
		/// <param name="table">
		/// a table data
		/// </param>
		public static void UpdateWithoutTranse(System.Data.DataTable table)
		{
			// Same rule as the transactional overload: a table that already belongs to a DataSet
			// is saved through that DataSet.
			System.Data.DataSet set=table.DataSet;
			if (set==null)
			{
				set=new DataSet();
				set.Tables.Add(table);
			}
			UpdateWithoutTranse(set);
		}
		/// <summary>
        /// 按指定DataSet更新数据库。
        /// <permission cref="System.Para">Everyone can access.</permission>
		/// </summary>
		/// <param name="ds">
		/// 需要更新的DataSet
		/// </param>
		public static void UpdateWithoutTranse(DataSet ds)
		{		
			OracleConnection conn=new OracleConnection(DALServiceHelper.ConnectionString);
			try
			{
				conn.Open();
				for (int i=0;i<ds.Tables.Count;i++)
				{
					DataTable table=ds.Tables[i];
					string tableName=table.TableName;
					OracleDataAdapter myOracleDataAdapter=new OracleDataAdapter
						(BuildSchemaSql(tableName),conn);
                    OracleCommandBuilder myOracleCommandBuilder=new OracleCommandBuilder(myOracleDataAdapter);
					// Each table is saved on its own; a failure in a later table leaves earlier
					// tables, and rows already sent in the failing one, written to the database.
					myOracleDataAdapter.Update(table);
				}
			}
			catch(Exception)
			{
				throw;
			}
			finally
			{
				conn.Close();
			}
		}
		#endregion
	}
}
