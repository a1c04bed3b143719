/*
 * Case-insensitive versions of the Oracle LOB conditions, applying NLS_UPPER to both sides. Like
 * the parent, these leave the value unchanged, since instr searches for the literal text.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class  OracleForceCaseInsensitiveTextOperations : OracleSimpleTextOperations
	{
		public override string GetEqualsCondition(string fieldName, string paramName)
		{
			return String.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) = 0", fieldName, paramName);
		}
		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			return String.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
		}

		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			return String.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1})) = 1", fieldName, paramName);
		}

		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			// Uses the same start-offset arithmetic as the parent: for a 10-character field and a
			// 3-character value, the search starts at position 8.
			return String.Format("DBMS_LOB.instr(NLS_UPPER({0}), NLS_UPPER({1}) ,DBMS_LOB.getlength({0}) - DBMS_LOB.getlength({1}) + 1) != 0", fieldName, paramName);
		}

		/// <summary>
		/// This three-argument method is a separate overload. The two-argument
		/// GetDoesNotEqualCondition remains the inherited DBMS_LOB.COMPARE without NLS_UPPER.
		/// </summary>
		public  virtual string GetDoesNotEqualCondition(string fieldName, string paramName, ref object value)
		{
			return String.Format("DBMS_LOB.COMPARE(NLS_UPPER({0}), NLS_UPPER({1})) != 0", fieldName, paramName);
		}
	}
}
