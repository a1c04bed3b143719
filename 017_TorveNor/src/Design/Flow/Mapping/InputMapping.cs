using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Input mapping element
/// </summary>
[Writable]
public interface IInputMapping
{
    string InputDataName
    {
        get;
        set;
    }

    string InputDataTypeName
    {
        get;
        set;
    }

    bool InputDataIsList
    {
        get;
        set;
    }

    /// <summary>
    /// expectedType and expectingArray describe what the consumer wants; parentObject is set when
    /// the value is resolved inside a containing object.
    /// </summary>
    object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject = null);

    bool UsesData(string name);

    /// <summary>
    /// Used when data is renamed, so the mapping follows the new name; UsesData tells whether this
    /// mapping is affected.
    /// </summary>
    void ChangeDataName(string fromName, string toName);
}

/// <summary>
/// Interface used to present complex input mappings. Complex mappings could be very
/// convenient for step developers. For typical step user it brings complexity, since extra options
/// are shown.
/// If you are step developer and need complex mapping - implement this interface on your InputMapping class
/// and return all subMappings.
/// </summary>
public interface IComplexInputMapping
{
    /// <summary>
    /// Each sub-mapping is a full input mapping and is resolved the same way as a top-level one.
    /// </summary>
    IInputMapping[] SubMappings { get; }
}

/// <summary>
/// Same as IComplexInputMapping, but for Output mapping
/// </summary>
public interface IComplexOutputMapping
{
    IOutputMapping[] SubMappings { get; }
}
