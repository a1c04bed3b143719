/*
 * PostgreSQL string and text conditions that use ILIKE for every pattern match, so contains,
 * starts-with and ends-with ignore case even in their case-sensitive forms. Equality and the
 * ordering comparisons are inherited. Starts-with "Ab" becomes "Ab%" and matches "abc".
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class PGSqlSimpleTextOperations : GeneralFieldOperations
	{
		/// <summary>
		/// ILIKE already ignores case, so this gives the same result as GetContainsCondition.
		/// </summary>
		public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value+"%";
			return String.Format("{0} ILIKE {1}", fieldName, paramName);
		}
		public override string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value+"%";
			return String.Format("{0} ILIKE {1}", fieldName, paramName);
		}

		public override string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = value+"%";
			return String.Format("{0} ILIKE {1}", fieldName, paramName);
		}

		public override string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = "%"+value;
			return String.Format("{0} ILIKE {1}", fieldName, paramName);
		}
        /// <summary>
        /// The negated forms use "not ILIKE" and also ignore case.
        /// </summary>
        public override string GetDoesNotEndWithCondition(string fieldname, string parameter, ref object value)
        {
            value = "%" + value;
            return String.Format("{0} not ILIKE {1}", fieldname, parameter);
        }

        public override string GetDoesnotContainsCondition(string fieldname, string parameter, ref object value)
        {
            value = "%" + value + "%";
            return String.Format("{0} not ILIKE {1}", fieldname, parameter);
        }

        public override string GetDoesNotStartWithCondition(string fieldname, string parameter, ref object value)
        {
            value = value + "%";
            return String.Format("{0} not ILIKE {1}", fieldname, parameter);
        }
    }
}
