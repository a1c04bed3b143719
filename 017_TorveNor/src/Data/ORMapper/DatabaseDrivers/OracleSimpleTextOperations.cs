/*
 * Builds conditions for Oracle text columns with DBMS_LOB functions instead of "=" and "like". The
 * contains, starts-with and ends-with methods add no wildcards, since instr looks for the value
 * itself. Ordering comparisons throw. The negated pattern methods and the null checks are
 * inherited unchanged from GeneralFieldOperations.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class OracleSimpleTextOperations : GeneralFieldOperations
	{
		public override string GetEqualsCondition(string fieldName, string paramName)
		{
			// DBMS_LOB.COMPARE returns 0 when both values match.
			return String.Format("DBMS_LOB.COMPARE({0}, {1}) = 0", fieldName, paramName);
		}
		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			// instr returns the position of the first match, or 0 when there is none; the value is
			// left without wildcards.
			return String.Format("DBMS_LOB.instr({0}, {1}) != 0", fieldName, paramName);
		}

		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			// A result of 1 means the first match starts at the first character.
			return String.Format("DBMS_LOB.instr({0}, {1}) = 1", fieldName, paramName);
		}

		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			// The search starts at the field length minus the value length plus one. For a 10-character
			// field and a 3-character value it starts at 8, so a match there is found from the 8th
			// position on.
			return String.Format("DBMS_LOB.instr({0},{1} ,DBMS_LOB.getlength({0})- DBMS_LOB.getlength({1}) + 1) != 0", fieldName, paramName);
		}

		public override string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return String.Format("DBMS_LOB.COMPARE({0}, {1}) != 0", fieldName, paramName);
		}

		/// <summary>
		/// Ignores case by applying NLS_UPPER to both sides before comparing.
		/// </summary>
		public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
			return String.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) = 0", fieldName, paramName);
		}

		public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			return String.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
		}

		/// <summary>
		/// Ordering comparisons are refused when the query is built, here and in the three methods
		/// below.
		/// </summary>
		public override string GetGreaterThanOrEqualToCondition(string fieldName, string paramName)
		{
			 throw new LoggedException("The operation does not support");
		}

		public override string GetLessThanOrEqualToCondition(string fieldName, string paramName)
		{
			 throw new LoggedException("The operation does not support");
		}

		public override string GetGreaterThanCondition(string fieldName, string paramName)
		{
			 throw new LoggedException("The operation does not support");
		}

		public override string GetLessThanCondition(string fieldName, string paramName)
		{
			 throw new LoggedException("The operation does not support");
		}
    }
}
