namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Builds SQL condition fragments from a field name and a parameter name, so values always
	/// travel as parameters.
	/// </summary>
	public interface IFieldConditionOperations
	{
		string GetEqualsCondition(string fieldName, string paramName);
		string GetEqualsWithoutCaseCondition(string fieldName, string paramName);
		/// <summary>
		/// The returned value of value will need to be used instead of the original value, as it might be modified to deal for special cases like Null value.
		/// </summary>
		string GetContainsCondition(string fieldName, string paramName, ref object value);
		/// <summary>
		/// Same ref rule as GetContainsCondition: bind the value as it is after the call, not as it
		/// was before.
		/// </summary>
		string GetContainsWithoutCaseCondition( string fieldName, string paramName, ref object value );
		/// <summary>
		/// Prefix matching can rewrite value, so the returned value must be the one bound.
		/// </summary>
		string GetStartsWithCondition(string fieldName, string paramName, ref object value);
		/// <summary>
		/// Suffix matching can rewrite value, so the returned value must be the one bound.
		/// </summary>
		string GetEndsWithCondition(string fieldName, string paramName, ref object value);
		string GetDoesNotEqualCondition(string fieldName, string paramName);
		/// <summary>
		/// Takes paramName for a uniform signature, even though a null check needs no value.
		/// </summary>
		string GetIsNullCondition(string fieldName, string paramName);
		string GetIsNotNullCondition(string fieldName, string paramName);

		string GetGreaterThanOrEqualToCondition(string fieldName, string paramName);
		string GetLessThanOrEqualToCondition(string fieldName, string paramName);
		string GetGreaterThanCondition(string fieldName, string paramName);
		string GetLessThanCondition(string fieldName, string paramName);
		/// <summary>
		/// The negated pattern forms also take value by ref, so bind the value as it is after the
		/// call.
		/// </summary>
		string GetDoesnotContainsCondition(string fieldname, string parameter,  ref object value);
		string GetDoesNotStartWithCondition(string fieldname, string parameter,  ref object value);
		string GetDoesNotEndWithCondition(string fieldname, string parameter, ref object value);

	}
}
