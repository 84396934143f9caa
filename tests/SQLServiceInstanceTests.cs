using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Framework.SqlService;
using Xunit;

[Collection("StandIn")]
public class SQLServiceInstanceTests
{
	private static SQLService Open(string table, string database = null)
	{
		SQLService service = database == null ? new SQLService() : new SQLService(database);
		service.ExeNonQuery("create table " + table + " (id INTEGER PRIMARY KEY, name TEXT); insert into " + table + " values (1, 'ann'), (2, 'bob')");
		return service;
	}

	[Fact]
	public void OpensOnTheConfiguredOrANamedDatabase()
	{
		Open("opened");
		Open("opened", "instance");
		Assert.Equal("2", SQLService.GetValue("select count(*) from opened", "instance"));
	}

	[Fact]
	public void BlankSchemaAndQuery()
	{
		SQLService service = Open("inquery");
		Assert.Equal(new[] { "id", "name" }, service.GetBlankDT("inquery").Columns.Cast<DataColumn>().Select(column => column.ColumnName));
		Assert.Null(service.GetBlankDT(""));
		Assert.Equal("inquery", service.GetBlankDS(new[] { "inquery" }).Tables[0].TableName);
		Assert.Equal("ann,bob", StandIn.Names(service.ExeQuery("select * from inquery order by id", "t")));
		DataSet set = service.ExeQuery(new[] { "select * from inquery where id = 1", "select * from inquery where id = 2" }, new[] { "a", "b" });
		Assert.Equal("bob", StandIn.Names(set.Tables["b"]));
	}

	[Fact]
	public void ExeUpdateSavesTheTable()
	{
		SQLService service = Open("inupdate");
		DataTable table = service.ExeQuery("select * from inupdate order by id", "inupdate");
		table.Rows[0]["name"] = "anne";
		table.Rows[1].Delete();
		table.Rows.Add(3, "cy");
		service.ExeUpdate(table);
		Assert.Equal("anne,cy", StandIn.Names(SQLService.Query("select * from inupdate order by id")));
		DataTable inSet = service.GetBlankDS(new[] { "inupdate" }).Tables[0];
		inSet.Rows.Add(4, "dee");
		service.ExeUpdate(inSet);
		Assert.Equal("anne,cy,dee", StandIn.Names(SQLService.Query("select * from inupdate order by id")));
	}

	[Fact]
	public void StatementsWithAndWithoutParameters()
	{
		SQLService service = Open("statements");
		Assert.Equal(2, service.ExeNonQuery("update statements set name = upper(name)"));
		Assert.Equal("BOB", StandIn.Names(service.ExeQueryByParm(CommandType.Text, "select * from statements where id = @id", new SqlParameter("@id", 2))));
		service.IsTrans = true;
		Assert.Equal(1, service.ExeNonQueryByParm(CommandType.Text, "delete from statements where id = @id", new SqlParameter("@id", 1)));
		service.CommitTrans();
		Assert.Equal("BOB", StandIn.Names(SQLService.Query("select * from statements")));
	}

	[Fact]
	public void ExeNonQueryByParmWithoutIsTrans()
	{
		SQLService service = Open("nontrans");
		Assert.Equal(1, service.ExeNonQueryByParm(CommandType.Text, "delete from nontrans where id = @id", new SqlParameter("@id", 1)));
		Assert.Equal("bob", StandIn.Names(SQLService.Query("select * from nontrans")));
	}

	[Fact]
	public void ExeQueryByParmWithIsTrans()
	{
		SQLService service = Open("intrans");
		service.IsTrans = true;
		service.ExeNonQuery("insert into intrans values (3, 'cy')");
		Assert.Equal("cy", StandIn.Names(service.ExeQueryByParm(CommandType.Text, "select * from intrans where id = @id", new SqlParameter("@id", 3))));
		service.RollbackTrans();
	}

	[Fact]
	public void CommitTransKeepsAndRollbackTransUndoes()
	{
		SQLService kept = Open("units");
		kept.IsTrans = true;
		kept.ExeNonQuery("insert into units values (3, 'cy')");
		kept.CommitTrans();
		kept.ExeNonQuery("insert into units values (5, 'eve')");
		kept.CommitTrans();
		SQLService undone = new SQLService();
		undone.IsTrans = true;
		undone.ExeNonQuery("insert into units values (4, 'dee')");
		undone.RollbackTrans();
		Assert.Equal("ann,bob,cy,eve", StandIn.Names(SQLService.Query("select * from units order by id")));
	}
}
