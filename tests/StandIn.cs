using System;
using System.Data;
using System.IO;
using System.Linq;
using SqlServerStandIn;
using Xunit;

/// <summary>Starts the SQL Server stand-in on a fresh folder, at the port that App.config names.</summary>
public class StandIn
{
	public StandIn()
	{
		TdsServer.Start(14331, Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N")));
	}

	/// <summary>The name column of the rows, joined with commas.</summary>
	public static string Names(DataTable table)
	{
		return string.Join(",", table.Rows.Cast<DataRow>().Select(row => row["name"]));
	}
}

/// <summary>The tests that use the stand-in run one at a time, each on tables of its own.</summary>
[CollectionDefinition("StandIn")]
public class StandInCollection : ICollectionFixture<StandIn>
{
}
