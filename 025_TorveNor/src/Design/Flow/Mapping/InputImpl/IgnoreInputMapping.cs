/*
 * Maps nothing: returns null for every call, uses no data and ignores renames; only its display
 * text "[ignore]" tells it apart.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public sealed class IgnoreInputMapping : InputMappingBase
  {
    public IgnoreInputMapping()
    {
    }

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
      return (object) null;
    }

    public override string ToString() => "[ignore]";
  }
}
