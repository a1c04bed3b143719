/*
 * Sets a column to a literal SQL expression instead of a bound value. The expression text stands
 * where a parameter placeholder would go, both in assignments and in INSERT value lists, and no
 * parameter is added to the command.
 */
namespace TorveNor.Data.ORMapper;

using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

[Serializable]
[DataContract]
public class FieldSetExpression:FieldSetValue
{
    public FieldSetExpression(string fieldName, string expression) : base(fieldName, null)
    {
        this.expression = expression;
    }

    [DataMember]
    public string ValueExpression
    {
        get { return expression; }
        set { expression = value; }
    }
    private string expression;

    public override string GetAssignmentString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
    {
        return GetFieldName(driver) + " = " + ValueExpression;
    }
    /// <summary>
    /// Adds nothing, because the value is already part of the SQL text.
    /// </summary>
    public override void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence) {}

    public override string GetFieldParameterName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
    {
        return ValueExpression;
    }
}
