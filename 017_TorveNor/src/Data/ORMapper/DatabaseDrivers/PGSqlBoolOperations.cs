using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// "Not equal" with a boolean value compares as text, as SQL Server converts implicitly: the
	/// upgrade steps set true against text columns (UpdateIntegrationConfigForElementRegistrations),
	/// which PostgreSQL's boolean has no operator for.
	/// </summary>
	public class PGSqlBoolOperations : GeneralFieldOperations
	{
		public override string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return String.Format("{0}::text != {1}::text", fieldName, paramName);
		}
	}
}
