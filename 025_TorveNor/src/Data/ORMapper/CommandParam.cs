/*
 * Describes named command parameters and turns them into provider parameters on an IDbCommand. A
 * parameter's type comes from an explicit Type or a DecisionsType, and its converter from the
 * constructor or the driver. AddToCommand resolves these, asks the driver for a safe name and lets
 * ORMHelper.BuildParameter build the parameter. ProcedureParam reuses that path and then sets a
 * direction on the parameter just added.
 */
namespace TorveNor.Data.ORMapper;

using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.Mapping;

[DataContract]
public class CommandParam
{
    public CommandParam(string name, object value)
    {
        this.name = name;
        this.value = value;
        this.converter = null;
    }

    public CommandParam(string name, object value, Type type):this(name, value)
    {
        this.type = type;
    }


    public CommandParam(string name, object value, DecisionsType decType ):this(name, value)
    {
        this.decisionsType = decType;
    }
    public CommandParam(string name, object value, IORMFieldConverter converter):this(name, value)
    {
        this.converter = converter;
    }
    
    private DecisionsType decisionsType;


    [DataMember]
    public string Name
    {
        get { return name; }
        set { name = value; }
    }


    [DataMember]
    public object Value
    {
        get { return value; }
        set { this.value = value; }
    }
    private string name;
    private object value;
    private Type type;
    private IORMFieldConverter converter;

    [DataMember]
    public DecisionsType DecisionsType 
    { 
        get{return decisionsType;}
        set { decisionsType = value;}
    }

    [DataMember]
    public IORMFieldConverter TypeConverter
    {
        get { return converter; }
        set { converter = value; }
    }

    [DataMember]
    public bool IsQuoted { get; set; }

    /// <summary>
    /// An explicit Type wins over the DecisionsType's native type. With no type, the parameter is
    /// built with the given converter, or without one if none was given. With a type but no
    /// converter, the driver's mapping converter for that type is fetched and stored in the field,
    /// so later calls on this instance reuse the resolved type and converter.
    /// </summary>
    public virtual void AddToCommand(IDbCommand command, IORMDatabaseInterface driver) 
    {
        if(type == null && DecisionsType != null)
        type = DecisionsType.GetNativeType();

        IDataParameter param;
        // ProcedureParam recomputes this same safe name from Name and IsQuoted to find the
        // parameter again.
        string p_name = driver.GetSafeFieldName(Name, IsQuoted);
        if(type == null) 
        {
            if(converter == null)
                param = ORMHelper.BuildParameter(command, p_name, value, driver);
            else
                param = ORMHelper.BuildParameter(command, p_name, value, converter, driver);
        } 
        else 
        {
            if (converter == null)
                converter = driver.GetMappingConverter(type);
            param = ORMHelper.BuildParameter(command, p_name, value, converter, driver);
        }
        command.Parameters.Add(param);
    }

}

[DataContract]
public class ProcedureParam : CommandParam 
{
    public ProcedureParam(string name, object value):base(name, value){}

    public ProcedureParam(string name, object value, Type type):
        base(name, value, type)
    {}

    public ProcedureParam(string name, object value, DecisionsType decType):base(name, value, decType){}

    public ProcedureParam(string name, object value, IORMFieldConverter converter):base(name, value, converter){}

    [DataMember]
    public ParameterDirection Direction
    {
        get { return direction; }
        set { direction = value; }
    }
    /// <summary>
    /// Defaults to Input, so a procedure parameter with no Direction set is added as an input
    /// parameter.
    /// </summary>
    private ParameterDirection direction = ParameterDirection.Input;

    public override void AddToCommand(IDbCommand command, IORMDatabaseInterface driver) 
    {
        base.AddToCommand(command, driver);
        // Names are matched case-insensitively and the loop does not stop at the first match, so
        // every parameter on the command whose name equals this safe name gets this Direction.
        foreach (IDataParameter param in command.Parameters)
        {
            if (param.ParameterName.Equals(driver.GetSafeFieldName(Name, IsQuoted), StringComparison.OrdinalIgnoreCase))
            {
                param.Direction = Direction;
            }
        }
    }
}
