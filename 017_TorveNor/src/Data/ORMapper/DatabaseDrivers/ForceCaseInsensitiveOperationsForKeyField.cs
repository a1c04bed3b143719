/*
 * Makes contains, starts-with and ends-with ignore case by applying upper() to both sides of
 * "like", while equality stays case-sensitive as inherited.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class  ForceCaseInsensitiveOperationsForKeyField : SimpleStringOperations
	{
		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			// The value is rewritten in place; for example, "ab" becomes "%ab%".
			value = "%"+value+"%";
			return String.Format("upper({0}) like upper({1})", fieldName, paramName);
		}
		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = value+"%";
			return String.Format("upper({0}) like upper({1})", fieldName, paramName);
		}
		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value;
			return String.Format("upper({0}) like upper({1})", fieldName, paramName);
		}
	}
}
