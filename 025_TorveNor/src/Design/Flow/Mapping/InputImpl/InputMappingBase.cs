/*
 * Abstract base for the input mappings: subclasses supply the value, the usage check and the
 * rename. It stores the target input's name, type name and list flag, and identifies a mapping by
 * its InputDataName when objects are compared.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  [ValidationRules]
  public abstract class InputMappingBase : 
    IInputMapping,
    IObjectComparisonEquals,
    IObjectComparisonDescriptor
  {
    public abstract object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject);

    public abstract bool UsesData(string name);

    public abstract void ChangeDataName(string fromName, string toName);

    public InputMappingBase()
    {
    }

    [WritableValue]
    public string InputDataName { get; set; }

    [WritableValue]
    public string InputDataTypeName { get; set; }

    [WritableValue]
    public bool InputDataIsList { get; set; }

    /// <summary>
    /// Any IInputMapping with the same InputDataName counts as the same object, whatever its
    /// concrete type or settings; two mappings with null names also match.
    /// </summary>
    public bool IsSameObject(object o)
    {
      return o is IInputMapping inputMapping && inputMapping.InputDataName == this.InputDataName;
    }

    /// <summary>
    /// Label for object comparison, built from the input name.
    /// </summary>
    public string Descriptor => "Input Mapping: " + this.InputDataName;
  }
}
