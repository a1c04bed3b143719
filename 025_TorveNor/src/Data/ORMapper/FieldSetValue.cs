/*
 * Pairs a column name with a value and turns the pair into SQL fragments and a bound parameter.
 * The parameter name is drawn once from an ORMCommandSequence and cached. As a result, the text
 * from GetFieldParameterName or GetAssignmentString and the parameter added by
 * ApplyValuesToCommand share one name. An optional converter can be given directly or rebuilt from
 * its serialized type name.
 */
namespace TorveNor.Data.ORMapper;

using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities;

[Serializable]
[DataContract]
public class FieldSetValue
{
    private string parameterName = null;
    public FieldSetValue()
    {
        // Defaults to true; GetFieldName passes this flag to driver.GetSafeFieldName.
        IsQuoted = true;
    }

    public FieldSetValue(string fieldName, object value) : this()
    {
        this.fieldName = fieldName;
        this.value = value;
    }

    public FieldSetValue(string fieldName, object value, IORMFieldConverter overrideConverter) : this()
    {
        this.fieldName = fieldName;
        this.value = value;
        this.overrideConverter = overrideConverter;
    }

    [DataMember]
    public string FieldName
    {
        get { return fieldName; }
        set { fieldName = value; }
    }

    [DataMember]
    public object Value
    {
        get { return value; }
        set
        {
            this.value = value;
        }
    }

    [DataMember]
    public bool IsQuoted { get; set; }

    /// <summary>
    /// Null until GetFieldParameterName has run on this instance; SqlStatementHelper reads it to
    /// name DataPairs.
    /// </summary>
    public string AssignedSequentialParamNameTransient { get { return parameterName; } }

    protected String fieldName;
    protected object value;
    private IORMFieldConverter overrideConverter;
    private string overrideConverterTypeName;
    /// <summary>
    /// Only the type name is a data member, so after deserialization the converter is created from
    /// OverrideConverterTypeName on first read. Setting a converter also records its full type
    /// name.
    /// </summary>
    public IORMFieldConverter OverrideConverter { get
        {
            if(overrideConverter == null && !String.IsNullOrEmpty(OverrideConverterTypeName))
            {
                overrideConverter = ORMFieldConverterSerializationHelper.CreateOverrideConverter(OverrideConverterTypeName);
            }
            return overrideConverter;
        } set
        {
            overrideConverter = value;
            if(overrideConverter != null)
            {
                OverrideConverterTypeName = TypeUtilities.GetFullTypeName(overrideConverter.GetType());
            }
        }
    }

    [DataMember]
    public string OverrideConverterTypeName
    {
        get
        {
            // The constructors assign the converter field directly and leave the name empty. This
            // fills the name from the converter's type so that it is written when the instance is
            // serialized.
            if(overrideConverter != null && String.IsNullOrEmpty(overrideConverterTypeName))
            {
                overrideConverterTypeName = TypeUtilities.GetFullTypeName(overrideConverter.GetType());
            }
            return overrideConverterTypeName;
        }
        set
        {
            overrideConverterTypeName = value;
        }
    }
    
    public virtual string GetAssignmentString(IORMDatabaseInterface driver, ORMCommandSequence sequence)
    {
        return GetFieldName(driver) + " = " + GetFieldParameterName(driver, sequence);
    }

    public string GetFieldName(IORMDatabaseInterface driver)
    {
        return driver.GetSafeFieldName(fieldName, IsQuoted);
    }

    public virtual string GetFieldParameterName(IORMDatabaseInterface driver, ORMCommandSequence sequence)
    {
        // Only the first call consults the sequence; later calls return the cached name even if a
        // different sequence is passed.
        if(String.IsNullOrEmpty(parameterName))
            parameterName = ORMHelper.GetParameterNameForField(driver, FieldName, sequence);
        return parameterName;
    }

    public virtual void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver, ORMCommandSequence sequence) 
    {
        bool replacedparam = false;
        // With a driver that supports named parameters, a parameter already on the command with
        // exactly this name gets its value replaced instead of being added twice. In any other
        // case a new parameter is built with the override converter.
        if (driver.DoesSupportNamedParameter)
        {
            //care about the named parameter the driver sql text is using
            foreach (System.Data.Common.DbParameter parameter in command.Parameters)
                if (parameter.ParameterName == GetFieldParameterName(driver, sequence))
                {
                    replacedparam = true;
                    parameter.Value = ORMHelper.GetDbParamValue(Value);
                    break;
                }
        }
        if (replacedparam) 
            return;

        IDataParameter param = ORMHelper.BuildParameter(command, GetFieldParameterName(driver, sequence), ORMHelper.GetDbParamValue(Value), OverrideConverter, driver);
        command.Parameters.Add(param);
    }
}
