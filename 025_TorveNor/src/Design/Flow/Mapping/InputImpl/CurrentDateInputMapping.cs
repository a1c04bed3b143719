/*
 * Supplies the current date and time from DateUtilities.Now, read again on every call, ignoring
 * flow data and the expected type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public sealed class CurrentDateInputMapping : InputMappingBase
  {
    public CurrentDateInputMapping()
    {
    }

    /// <summary>
    /// No data names are referenced, so renames never affect this mapping.
    /// </summary>
    public override bool UsesData(string name) => false;

    public override void ChangeDataName(string fromName, string toName)
    {
    }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      return (object) DateUtilities.Now();
    }

    public override string ToString() => "[current date]";
  }
}
