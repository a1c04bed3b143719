/*
 * SQL Server XML column conditions, which convert both sides to nvarchar(MAX) because SQL Server
 * does not compare xml values directly. Matching is therefore done on the serialized text.
 * Ordering comparisons throw. The negated pattern methods are inherited and compare the field
 * without CONVERT.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class SQLXMLOperations : GeneralFieldOperations
	{
		public override string GetEqualsCondition(string fieldName, string paramName)
		{
			// Compares serialized text, so XML that differs only in formatting does not count as
			// equal.
			return String.Format("CONVERT(nvarchar(MAX),{0}) = CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}

		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			// Gets the usual "%value%" wildcards, which are applied to the converted text.
			value = "%"+value+"%";
			return String.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}

		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = value+"%";
			return String.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}
		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value;
			return String.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}
		public override string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return String.Format("CONVERT(nvarchar(MAX),{0}) != CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}
		/// <summary>
		/// The same as plain equals; case handling follows the collation.
		/// </summary>
		public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
			return String.Format("CONVERT(nvarchar(MAX),{0}) = CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}
		public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value+"%";
			return String.Format("CONVERT(nvarchar(MAX),{0}) like CONVERT(nvarchar(MAX),{1})", fieldName, paramName);
		}

		/// <summary>
		/// Refused when the query is built, as are the other three ordering comparisons.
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
