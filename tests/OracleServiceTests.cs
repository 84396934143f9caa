using System;
using System.Data;
using System.Linq;
using Framework.OracleService;
using Xunit;

[Collection("StandIn")]
public class OracleServiceTests
{
	private static void People(string table)
	{
		OracleService.ExecuteNonQuery("create table " + table + " (id INTEGER PRIMARY KEY, name TEXT NOT NULL)");
		Assert.Equal(2, OracleService.ExecuteNonQuery("insert into " + table + " values (1, 'ann'), (2, 'bob')"));
	}

	[Fact]
	public void BlankSchemaRefusesABadTableName()
	{
		People("oblank");
		Assert.Equal(new[] { "id", "name" }, OracleService.GetBlankTable("oblank").Columns.Cast<DataColumn>().Select(column => column.ColumnName));
		Assert.Equal("oblank", OracleService.GetBlankSet(new[] { "oblank", null }).Tables.Cast<DataTable>().Single().TableName);
		Assert.Throws<ArgumentException>(() => OracleService.GetBlankTable("oblank; drop table oblank"));
		Assert.Null(OracleService.GetBlankTable(""));
	}

	[Fact]
	public void Query()
	{
		People("oquery");
		Assert.Equal("ann,bob", StandIn.Names(OracleService.Query("select * from oquery order by id")));
		DataSet set = OracleService.Query(new[] { "select * from oquery where id = 1", "select * from oquery where id = 2" }, new[] { "a", "b" });
		Assert.Equal("bob", StandIn.Names(set.Tables["b"]));
		OracleService.Fill(set, "select * from oquery", "c");
		Assert.Equal("ann,bob", StandIn.Names(set.Tables["c"]));
	}

	[Fact]
	public void UpdateWithAndWithoutTranse()
	{
		People("osave");
		DataTable table = OracleService.Query("select * from osave order by id", "osave");
		table.Rows[0]["name"] = "anne";
		table.Rows[1].Delete();
		OracleService.UpdateWithTranse(table);
		DataTable more = OracleService.GetBlankTable("osave");
		more.Rows.Add(3, "cy");
		OracleService.UpdateWithoutTranse(more);
		Assert.Equal("anne,cy", StandIn.Names(OracleService.Query("select * from osave order by id")));
		DataTable inSet = OracleService.GetBlankSet(new[] { "osave" }).Tables[0];
		inSet.Rows.Add(6, "fay");
		OracleService.UpdateWithTranse(inSet);
		inSet.Rows.Add(7, "gus");
		OracleService.UpdateWithoutTranse(inSet);
		Assert.Equal("anne,cy,fay,gus", StandIn.Names(OracleService.Query("select * from osave order by id")));
		DataTable failing = OracleService.GetBlankTable("osave");
		failing.Rows.Add(4, "dee");
		failing.Rows.Add(5, null);
		Assert.ThrowsAny<Exception>(() => OracleService.UpdateWithTranse(failing));
		Assert.Equal("anne,cy,fay,gus", StandIn.Names(OracleService.Query("select * from osave order by id")));
	}
}
