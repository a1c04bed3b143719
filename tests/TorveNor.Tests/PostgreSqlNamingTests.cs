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
	}
}
