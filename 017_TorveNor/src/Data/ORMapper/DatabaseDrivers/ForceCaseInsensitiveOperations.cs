/*
 * Extends the key-field variant so equals and does-not-equal also ignore case, by applying upper()
 * to both sides: field Name with parameter @p gives "upper(Name) = upper(@p)".
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class  ForceCaseInsensitiveOperations : ForceCaseInsensitiveOperationsForKeyField
	{
		public override string GetEqualsCondition(string fieldName, string paramName)
		{
			return String.Format("upper({0}) = upper({1})", fieldName, paramName);
		}
		public override string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return String.Format("upper({0}) != upper({1})", fieldName, paramName);
		}
	}
}
