/*
 * Builds SQL WHERE fragments from a field name and a parameter name, one method per comparison,
 * all virtual so that provider classes can override them. Pattern methods also change the caller's
 * value through ref to add % wildcards, so the caller must bind the changed value to the
 * parameter. The "without case" methods here match case-sensitively, like their plain
 * counterparts; SimpleStringOperations overrides them.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.SchemaReader;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class GeneralFieldOperations : IFieldConditionOperations
	{
		public virtual string GetEqualsCondition(string fieldName, string paramName)
		{
			return string.Format("{0} = {1}", fieldName, paramName);
		}

		public virtual string GetContainsCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("%{0}%", value);
			return string.Format("{0} like {1}", fieldName, paramName);
		}

		public virtual string GetStartsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("{0}%", value);
			return string.Format("{0} like {1}", fieldName, paramName);
		}

		public virtual string GetEndsWithCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("%{0}", value);
			return string.Format("{0} like {1}", fieldName, paramName);
		}

		public virtual string GetDoesNotEqualCondition(string fieldName, string paramName)
		{
			return string.Format("{0} != {1}", fieldName, paramName);
		}

		public virtual string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
			// Same output as GetEqualsCondition; case handling is left to subclasses.
			return string.Format("{0} = {1}", fieldName, paramName);
		}

		public virtual string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			value = string.Format("%{0}%", value);
			return string.Format("{0} like {1}", fieldName, paramName);
		}

		/// <summary>
		/// paramName is ignored, so no parameter needs to be bound for null tests.
		/// </summary>
		public virtual string GetIsNullCondition(string fieldName, string paramName)
		{
			return string.Format("{0} is null", fieldName);
		}

		public virtual string GetIsNotNullCondition(string fieldName, string paramName)
		{
			return string.Format("{0} is not null", fieldName);
		}

		public virtual string GetGreaterThanOrEqualToCondition(string fieldName, string paramName)
		{
			return string.Format("{0} >= {1}", fieldName, paramName);
		}

		public virtual string GetLessThanOrEqualToCondition(string fieldName, string paramName)
		{
			return string.Format("{0} <= {1}", fieldName, paramName);
		}

		public virtual string GetGreaterThanCondition(string fieldName, string paramName)
		{
			return string.Format("{0} > {1}", fieldName, paramName);
		}

		public virtual string GetLessThanCondition(string fieldName, string paramName)
		{
			return string.Format("{0} < {1}", fieldName, paramName);
		}

		/// <summary>
		/// Same wildcard handling as GetContainsCondition, with the match negated.
		/// </summary>
		public virtual string GetDoesnotContainsCondition(string fieldname, string parameter, ref object value)
		{
			value = string.Format("%{0}%", value);
			return string.Format("{0} not like {1}", fieldname, parameter);
		}

		public virtual string GetDoesNotStartWithCondition(string fieldname, string parameter, ref object value)
		{
			value = string.Format("{0}%", value);
			return string.Format("{0} not like {1}", fieldname, parameter);
		}

		public virtual string GetDoesNotEndWithCondition(string fieldname, string parameter, ref object value)
		{
			value = string.Format("%{0}", value);
			return string.Format("{0} not like {1}", fieldname, parameter);
		}

	}
}
