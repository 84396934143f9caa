using Framework.DalServiceHelper;
using Xunit;

public class DALServiceHelperTests
{
	[Fact]
	public void SetConnByConfigDecryptsThePasswordAndTakesTheDatabaseArgument()
	{
		Assert.Equal("server=127.0.0.1,14331;user id=sa;password=secret;database=backend", DALServiceHelper.SetConnByConfig(null));
		Assert.Equal("server=127.0.0.1,14331;user id=sa;password=secret;database=other", DALServiceHelper.SetConnByConfig("other"));
	}

	[Fact]
	public void ConditionBuildersGiveTheirText()
	{
		Assert.Equal(" select * from t where a=1", DALServiceHelper.Condition_SELECT("t", "a=1"));
		Assert.Equal(" select * from t where 1=2", DALServiceHelper.Condition_SELECT_BLANK("t"));
		Assert.Equal(" delete  from t where a=1;\n", DALServiceHelper.Condition_DELETE("t", "a=1"));
		Assert.Equal(" insert into t (a) \n values (1);\n", DALServiceHelper.Condition_INSERT("t", "(a)", "(1)"));
		Assert.Equal(" update t set a=2 \n where a=1;\n", DALServiceHelper.Condition_UPDATE("t", "a=2", "a=1"));
	}
}
