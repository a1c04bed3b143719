using TorveNor.Data.ORMapper.DatabaseDrivers;
using Xunit;

namespace TorveNor.Tests
{
	public class PostgreSqlNamingTests
	{
		/// <summary>
		/// Statements name a column as the table was made with it: a name within PostgreSQL's
		/// 63-character limit is kept whole (quoted when it has capitals).
		/// </summary>
		[Fact]
		public void AColumnNameWithinTheLimitIsKeptWhole()
		{
			PostgreSqlDatabase driver = new PostgreSqlDatabase();

			Assert.Equal("make_subdirectory_module_in_default_export_directory", driver.GetSafeFieldName("make_subdirectory_module_in_default_export_directory"));
			Assert.Equal("\"EntityName\"", driver.GetSafeFieldName("EntityName"));
		}

		/// <summary>
		/// An ODBC date addition adds the given amount in the given unit, with the driver's
		/// TIMESTAMPADD escape.
		/// </summary>
		[Fact]
		public void AnODBCDateAdditionAddsTheAmountInItsUnit()
		{
			ODBCDatabase driver = new ODBCDatabase((IConnectionStringHolder)null);

			Assert.Equal("{fn TIMESTAMPADD(SQL_TSI_DAY, 3, d)}", driver.GetDateAddExpression("d", DatePartForSQLDate.Days, 3));
		}
	}
}
