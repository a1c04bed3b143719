/*
 * Adds case-insensitive matching to the contains, starts-with and ends-with conditions by applying
 * upper() to both the column and the parameter. Each method puts the % wildcards into the
 * parameter value through the ref argument, as the base class does. The "without case" variants
 * come from SimpleStringOperations.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.SchemaReader;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class ForceCaseInsensitiveOperationsForKeyField : SimpleStringOperations
	{
		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			// Example: value "ab" becomes "%ab%" and the result is "upper(Name) like upper(@p)"
			// for fieldName "Name" and paramName "@p".
			value = string.Format("%{0}%", value);
			return string.Format("upper({0}) like upper({1})", fieldName, paramName);
		}

		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("{0}%", value);
			return string.Format("upper({0}) like upper({1})", fieldName, paramName);
		}

		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("%{0}", value);
			return string.Format("upper({0}) like upper({1})", fieldName, paramName);
		}

	}
}
