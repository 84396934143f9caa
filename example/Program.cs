using System;
using System.Data;
using System.Data.SqlClient;
using Framework.OracleService;
using Framework.SqlService;

namespace Example
{
	/// <summary>
	/// Runs the library against the SQL Server stand-in that App.config names.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			SQLService.ExecuteNonQuery("drop table if exists person; create table person (id INTEGER PRIMARY KEY, name TEXT NOT NULL, age INTEGER)");

			DataTable person = SQLService.GetBlankTable("person");
			person.Rows.Add(1, "Ann", 34);
			person.Rows.Add(2, "Bob", 27);
			SQLService.UpdateWithTranse(person);

			foreach (DataRow row in SQLService.Query("select * from person order by id", "person").Rows)
				Console.WriteLine("person {0}: {1}, {2}", row["id"], row["name"], row["age"]);
			Console.WriteLine("count: " + SQLService.GetValue("select count(*) from person"));
			Console.WriteLine("Bob exists: " + SQLService.RecordExistsParam("select * from person where name = @name", CommandType.Text, new SqlParameter[] { new SqlParameter("@name", "Bob") }));
			Console.WriteLine("through OracleService: " + OracleService.Query("select name from person where age > 30").Rows[0]["name"]);
		}
	}
}
