using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Framework.SqlService;
using Xunit;

[Collection("StandIn")]
public class SQLServiceTests
{
	private static void People(string table, string database = null)
	{
		SQLService.ExecuteNonQuery("create table " + table + " (id INTEGER PRIMARY KEY, name TEXT NOT NULL, score REAL); insert into " + table + " values (1, 'ann', 1.5), (2, 'bob', 2.5)", database);
	}

	[Fact]
	public void BlankSchema()
	{
		People("blank1");
		People("blank2");
		DataTable table = SQLService.GetBlankTable("blank1");
		Assert.Equal("blank1", table.TableName);
		Assert.Equal(new[] { "id", "name", "score" }, table.Columns.Cast<DataColumn>().Select(column => column.ColumnName));
		Assert.Empty(table.Rows);
		DataSet set = SQLService.GetBlankSet(new[] { "blank1", "", "blank2" });
		Assert.Equal(new[] { "blank1", "blank2" }, set.Tables.Cast<DataTable>().Select(t => t.TableName));
		Assert.Null(SQLService.GetBlankTable(""));
	}

	[Fact]
	public void DatabaseArgumentPicksAnotherDatabase()
	{
		People("elsewhere", "other");
		Assert.Equal("ann,bob", StandIn.Names(SQLService.Query("select * from elsewhere", "t", "other")));
		Assert.Throws<Exception>(() => SQLService.Query("select * from elsewhere"));
	}

	[Fact]
	public void Query()
	{
		People("query");
		Assert.Equal("ann,bob", StandIn.Names(SQLService.Query("select * from query order by id")));
		Assert.Equal("q", SQLService.Query("select * from query", "q").TableName);
		DataSet set = SQLService.Query(new[] { "select * from query where id = 1", "select * from query where id = 2" }, new[] { "a", "b" });
		Assert.Equal("ann", StandIn.Names(set.Tables["a"]));
		Assert.Equal("bob", StandIn.Names(set.Tables["b"]));
		SQLService.Fill(set, "select * from query", "c");
		Assert.Equal("ann,bob", StandIn.Names(set.Tables["c"]));
	}

	[Fact]
	public void QueryByParamWithTextAndStoredProcedure()
	{
		People("param");
		SQLService.ExecuteNonQuery("CREATE PROCEDURE param_from @min float AS select * from param where score >= @min");
		Assert.Equal("bob", StandIn.Names(SQLService.QueryByParam("select * from param where name = @name", CommandType.Text, new[] { new SqlParameter("@name", "bob") })));
		Assert.Equal("ann,bob", StandIn.Names(SQLService.QueryByParam("param_from", CommandType.StoredProcedure, new[] { new SqlParameter("@min", 1.0) })));
		Assert.Equal("bob", StandIn.Names(SQLService.ExeStoredProcedure_FillDataSet("param_from", new[] { new SqlParameter("@min", 2.0) }).Tables[0]));
	}

	[Fact]
	public void RecordExistsAndGetValue()
	{
		People("found");
		Assert.True(SQLService.RecordExists("select * from found where id = 1"));
		Assert.False(SQLService.RecordExists("select * from found where id = 9"));
		Assert.True(SQLService.RecordExistsParam("select * from found where id = @id", CommandType.Text, new[] { new SqlParameter("@id", 2) }));
		Assert.Equal("2", SQLService.GetValue("select count(*) from found"));
		Assert.Equal("ann", SQLService.GetValueByParam("select name from found where id = @id", new[] { new SqlParameter("@id", 1) }));
	}

	[Fact]
	public void ConnectionsGoBackToThePool()
	{
		People("pooled");
		// The pool holds 100 connections: one call more than that waits for one that was never closed.
		for (int i = 0; i < 101; i++)
		{
			SQLService.QueryByParam("select * from pooled where id = @id", CommandType.Text, new[] { new SqlParameter("@id", 1) });
			SQLService.RecordExistsParam("select * from pooled where id = @id", CommandType.Text, new[] { new SqlParameter("@id", 1) });
			SQLService.GetValueByParam("select name from pooled where id = @id", new[] { new SqlParameter("@id", 1) });
			using (SQLService service = new SQLService())
				service.ExeQuery("select * from pooled", "pooled");
		}
	}

	[Fact]
	public void ExecuteNonQueryGivesRowsAffected()
	{
		People("affected");
		Assert.Equal(2, SQLService.ExecuteNonQuery("update affected set score = 0"));
	}

	[Fact]
	public void UpdateWithTranseSavesInsertedChangedAndDeletedRows()
	{
		People("saved");
		DataTable table = SQLService.Query("select * from saved order by id", "saved");
		table.Rows[0]["name"] = "anne";
		table.Rows[1].Delete();
		table.Rows.Add(3, "cy", 3.5);
		SQLService.UpdateWithTranse(table);
		Assert.Equal("anne,cy", StandIn.Names(SQLService.Query("select * from saved order by id")));
		DataTable inSet = SQLService.GetBlankSet(new[] { "saved" }).Tables[0];
		inSet.Rows.Add(4, "dee", null);
		SQLService.UpdateWithTranse(inSet);
		Assert.Equal("anne,cy,dee", StandIn.Names(SQLService.Query("select * from saved order by id")));
	}

	[Fact]
	public void UpdateWithTranseFailureRollsBackEveryTable()
	{
		People("first");
		People("second");
		DataSet set = SQLService.GetBlankSet(new[] { "first", "second" });
		set.Tables["first"].Rows.Add(3, "cy", 3.5);
		set.Tables["second"].Rows.Add(1, "duplicate", 0);
		Assert.ThrowsAny<Exception>(() => SQLService.UpdateWithTranse(set));
		Assert.Equal("2", SQLService.GetValue("select count(*) from first"));
	}

	[Fact]
	public void UpdateWithoutTranse()
	{
		People("plain");
		DataTable table = SQLService.GetBlankTable("plain");
		table.Rows.Add(3, "cy", null);
		SQLService.UpdateWithoutTranse(table);
		Assert.Equal("ann,bob,cy", StandIn.Names(SQLService.Query("select * from plain order by id")));
		DataTable inSet = SQLService.GetBlankSet(new[] { "plain" }).Tables[0];
		inSet.Rows.Add(4, "dee", null);
		SQLService.UpdateWithoutTranse(inSet);
		Assert.Equal("ann,bob,cy,dee", StandIn.Names(SQLService.Query("select * from plain order by id")));
	}
}
