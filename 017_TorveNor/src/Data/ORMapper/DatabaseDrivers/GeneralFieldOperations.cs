/*
 * Default builder of SQL condition fragments, each comparing a field with a named parameter. The
 * pattern methods also rewrite the value by reference, adding % wildcards, so the caller must bind
 * that rewritten value to the parameter. The factories fall back to this class, and the
 * database-specific classes override parts of it.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class GeneralFieldOperations : IFieldConditionOperations
	{
		public virtual string GetEqualsCondition(string fieldName, string paramName)
		{
			return String.Format("{0} = {1}", fieldName, paramName);
		}

		public virtual string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			value = "%" + value + "%";
			return String.Format("{0} like {1}", fieldName, paramName);
		}
		public virtual string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			// For example, "ab" becomes "ab%" and matches text that begins with "ab".
			value = value + "%";
			return String.Format("{0} like {1}", fieldName, paramName);
		}
		public virtual string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			// For example, "ab" becomes "%ab" and matches text that ends with "ab".
			value = "%"+value;
			return String.Format("{0} like {1}", fieldName, paramName);
		}
		public virtual string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return String.Format("{0} != {1}", fieldName, paramName);
		}
		/// <summary>
		/// This is the same as plain equals here; whether case is ignored depends on the database's
		/// collation.
		/// </summary>
		public virtual string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
            return String.Format("{0} = {1}", fieldName, paramName);
		}
		/// <summary>
		/// The same as plain contains here; case handling is left to the database.
		/// </summary>
		public virtual string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			value = "%" + value + "%";
			return String.Format("{0} like {1}", fieldName, paramName);
		}
		/// <summary>
		/// paramName is unused, so no parameter needs binding for this condition or the next.
		/// </summary>
		public virtual string GetIsNullCondition(string fieldName, string paramName)
		{
			return String.Format("{0} is null", fieldName);
		}
		public virtual string GetIsNotNullCondition(string fieldName, string paramName)
		{
			return String.Format("{0} is not null", fieldName);
		}
		public virtual string GetGreaterThanOrEqualToCondition(string fieldName, string paramName)
		{
			return String.Format("{0} >= {1}", fieldName, paramName);
		}
		public virtual string GetLessThanOrEqualToCondition(string fieldName, string paramName)
		{
			return String.Format("{0} <= {1}", fieldName, paramName);
		}
		public virtual string GetGreaterThanCondition(string fieldName, string paramName)
		{
			return String.Format("{0} > {1}", fieldName, paramName);
		}
		public virtual string GetLessThanCondition(string fieldName, string paramName)
		{
			return String.Format("{0} < {1}", fieldName, paramName);
		}
        /// <summary>
        /// The negated pattern methods rewrite the value exactly as their positive counterparts and
        /// use "not like".
        /// </summary>
        public virtual string GetDoesnotContainsCondition(string fieldname, string parameter, ref object value)
        {
            value = "%"+value+"%";
            return String.Format("{0} not like {1}", fieldname, parameter);
        }

        public virtual string GetDoesNotStartWithCondition(string fieldname, string parameter, ref object value)
        {
            value = value + "%";
            return String.Format("{0} not like {1}", fieldname, parameter);
        }

        public virtual string GetDoesNotEndWithCondition(string fieldname, string parameter, ref object value)
        {
            value = "%" + value;
            return String.Format("{0} not like {1}", fieldname, parameter);
        }
    }
}
