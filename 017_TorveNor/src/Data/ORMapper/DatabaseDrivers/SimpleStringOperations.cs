/*
 * String conditions whose case-insensitive equals and contains apply upper() to both sides. Every
 * other condition is inherited from GeneralFieldOperations.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class  SimpleStringOperations : GeneralFieldOperations
	{
		public override string GetEqualsWithoutCaseCondition(string fieldName, string paramName)
		{
			return string.Format("upper({0}) = upper({1})", fieldName, paramName);
		}
        public override string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value)
		{
			// For example, "ab" becomes "%ab%" and the result is "upper(Name) like upper(@p)".
			value = "%"+value+"%";
			return string.Format("upper({0}) like upper({1})", fieldName, paramName);
		}
	}
}
