/*
 * Builds SQL Server connection strings from application settings and composes SQL statement text
 * by plain string concatenation. SetConnByConfig reads the settings again on each call and keeps
 * nothing in this class. SQLService builds each of its connections through it and feeds the
 * Condition_ text to its adapters. The static ConnectionString property is separate storage: it
 * returns only what a caller assigns, and SetConnByConfig neither reads nor writes it.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using Framework.SqlService;
using Framework.SysBlackNet ;

namespace Framework.DalServiceHelper
{
	/// <summary>
	/// DALServiceHelper 的摘要说明。
	/// </summary>
	public class DALServiceHelper
	{
		private static string _ConnectionString;
		private static string _DefaultDatabase;
		public   static bool isReadXML=false;

		public static void isReadXMLOnly()
		{
			isReadXML=true;
		}

		public static void ReadXMLStart(string sPath)
		{
			return ;
		}

		/// <summary>
		/// Fills each missing setting with a fixed fallback and joins four keywords into one
		/// string. A non-empty database argument takes priority over the dbConn_database setting.
		/// For example, with dbConn_database set to Main, SetConnByConfig("Sales") gives
		/// ...;database=Sales, while null or "" keeps database=Main.
		/// </summary>
		public static string SetConnByConfig(string database)
		{
			string str_ConnectionString = "";
			string dbConn_DBServer = System.Configuration.ConfigurationSettings.AppSettings["dbConn_DBServer"]; 
			string dbConn_userid = System.Configuration.ConfigurationSettings.AppSettings["dbConn_userid"];
			string dbConn_password = System.Configuration.ConfigurationSettings.AppSettings["dbConn_password"];
			string dbConn_pwd_encrypt = System.Configuration.ConfigurationSettings.AppSettings["pwd_encrypt"];
			string dbConn_database = System.Configuration.ConfigurationSettings.AppSettings["dbConn_database"];

			if(dbConn_DBServer == null)
				dbConn_DBServer = "(local)" ;               
			if ( dbConn_userid == null)
				dbConn_userid = "sa" ;
			// Decryption runs only when pwd_encrypt is exactly the lowercase text true, untrimmed,
			// and a password is configured. It runs before the fallback below, so the fallback
			// value is never passed to Decrypt.
			if(dbConn_pwd_encrypt != null && 
				dbConn_pwd_encrypt == "true" &&
				dbConn_password != null )
			{
				dbConn_password = SysBlack.Decrypt( dbConn_password );				
			}
			if ( dbConn_password == null)                                 
				dbConn_password = "password";
			if (database!= null && database!="") 
				dbConn_database = database;
			if (dbConn_database == null) 
				dbConn_database = "DefaultDBName";

			// Each value is inserted verbatim with no quoting, so each setting must be a plain
			// connection-string value.
			str_ConnectionString = "server="+dbConn_DBServer+";user id="+dbConn_userid+";password="+dbConn_password+";database="+dbConn_database;

			return str_ConnectionString;
		}
		/// <summary>
		/// 根据配置文件相应启用字段linkpoolisuse的值，对连接池中相应字段赋值。
		/// </summary>
		/// true启用连接池，false不启用
		/// <returns></returns>
		private static string SetConnParamByConfig()
		{
			string str_allpoolcontion = string.Empty;
			string str_poolcontion = string.Empty;
			string dbpoolcontion = string.Empty; //连接池参数拼字符串

			string dbConn_IsPooling = System.Configuration.ConfigurationSettings.AppSettings["IsPooling"];
			if (dbConn_IsPooling.Trim() == "true")
			{
				dbpoolcontion = ";Pooling='true';Connection Reset='false';Enlist='true'";
			}

			string dbConn_IsConnParam = System.Configuration.ConfigurationSettings.AppSettings["IsConnParam"];
			string dbConn_MinPoolSize = System.Configuration.ConfigurationSettings.AppSettings["dbConn_MinPoolSize"];
			string dbConn_MaxPoolSize = System.Configuration.ConfigurationSettings.AppSettings["dbConn_MaxPoolSize"];
			string dbConn_LifeTime = System.Configuration.ConfigurationSettings.AppSettings["dbConn_LifeTime"];

			if (dbConn_IsConnParam.Trim() == "true")
			{
				str_poolcontion = ";Connection Lifetime=" + dbConn_LifeTime + ";Min Pool Size="+ dbConn_MinPoolSize +";Max Pool Size=" + dbConn_MaxPoolSize;
			}
			
			str_allpoolcontion = dbpoolcontion + str_poolcontion;
			return str_allpoolcontion;
		}
		public static string ConnectionString
		{
			get
			{
				return _ConnectionString;
			}
			set
			{
				_ConnectionString=value;
			}
		}

		/*
		 * 封装 select insert update delete 语句 的一些方法
		 */
		public static string Condition_SELECT( string tabName, string whereClause )
		{
			return " select * from " + tabName + " where " + whereClause ;
		}
		/// <summary>
		/// The condition 1=2 matches no row, so filling an adapter from this text yields the
		/// table's columns and types but no data; SQLService's blank-table and blank-set loaders
		/// depend on this.
		/// </summary>
		public static string Condition_SELECT_BLANK( string tabName )
		{
			return " select * from " + tabName + " where 1=2"  ;
		}
		public static string Condition_DELETE( string tabName, string whereClause )
		{
			return " delete  from " + tabName + " where " + whereClause + ";\n";
		}
		/// <summary>
		/// fields carries the parenthesised column list and whereClause the values list, e.g. ("T",
		/// "(a,b)", "(1,2)") produces insert into T (a,b), a newline, then values (1,2); and a
		/// newline.
		/// </summary>
		public static string Condition_INSERT( string tabName, string fields, string whereClause )
		{
			return " insert into " + tabName + " " + fields + " \n values " + whereClause + ";\n";
		}
		public static string Condition_UPDATE( string tabName, string values, string whereClause )
		{

			return " update "	+ tabName + " set " + values + " \n where " + whereClause + ";\n";
		}
		/// <summary>
		/// 解析SQL
		/// 
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="sql">
		/// 如果直接传入sql语句，那么将直接返回；如果传入的sql为null，tablename中的表名和whereclause
		/// 的条件将组合成简单查询语句;</param>
		/// <param name="whereclause">sql为null时使用的查询条件SQL;</param>
		/// <returns></returns>
		private static System.Collections.ArrayList GetSQL( string tableName,object sql,object whereclause )
		{
			System.Collections.ArrayList arrSQL = null;
			string[] tableNames = tableName.Split(';');
			string[] exeSQLArr = null;
			if( null == sql )
			{
				if( null == whereclause )
				{
					return null;
				}
				string[] whereclauses = whereclause.ToString().Split(';');
				int whereclauseLen = whereclauses.Length;
				exeSQLArr = new string[whereclauseLen];
				for( int i = 0; i < whereclauseLen; i++ )
				{
					exeSQLArr[i] = DALServiceHelper.Condition_SELECT( tableNames[i],whereclauses[i]);
				}
			}
			else
			{
				exeSQLArr = sql.ToString().Split(';');
			}
			arrSQL = new System.Collections.ArrayList( 2 );
			arrSQL.Add( exeSQLArr );
			arrSQL.Add( tableNames );

			return arrSQL;
		}

	}
}
