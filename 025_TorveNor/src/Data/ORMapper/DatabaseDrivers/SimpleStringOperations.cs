/*
 * Overrides the two "without case" conditions to compare upper() of both sides, making them
 * case-insensitive while keeping every other condition from GeneralFieldOperations.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.SchemaReader;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class SimpleStringOperations : GeneralFieldOperations
	{
		public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
			// Example: "upper(Name) = upper(@p)"; no wildcards are added, so the value is left as
			// it is.
			return string.Format("upper({0}) = upper({1})", fieldName, paramName);
		}

		public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("%{0}%", value);
			return string.Format("upper({0}) like upper({1})", fieldName, paramName);
		}
	}
}
