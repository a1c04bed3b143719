/*
 * Lets a WHERE condition test an expression instead of a plain column: the base class gets the
 * expression in the field name's place, while the parameter name is built from a separate alias
 * field.
 */
namespace TorveNor.Data.ORMapper
{
    using TorveNor.Data.ORMapper.DatabaseDrivers;
    using System;

    [Serializable()]
    public class FieldExpressionWhereCondition : FieldWhereCondition
    {
        private String aliasField;

        public FieldExpressionWhereCondition(String expression, string fieldName, QueryMatchType conditionMatchType, object value) : base(expression, conditionMatchType, value)
        {
            aliasField = fieldName;
        }

        public override string GetParamName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
        {
            if (!String.IsNullOrEmpty(paramName))
            {
                return paramName;
            }

            // The name is cached in the base class's field, so later calls reuse it.
            paramName = ORMHelper.GetParameterNameForField(driver, aliasField, sequence);

            return paramName;
        }

    }
}
