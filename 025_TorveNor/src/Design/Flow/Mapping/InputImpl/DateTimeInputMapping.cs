/*
 * Returns a stored DateTime as the input value, whatever the flow data or expected type; the value
 * is persisted through the WritableValue property.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using System;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public sealed class DateTimeInputMapping : InputMappingBase
  {
    [WritableValue]
    public DateTime Value
    {
      get => this.dateValue;
      set => this.dateValue = value;
    }

    /// <summary>
    /// Defaults to zero ticks with UTC kind until a value is set.
    /// </summary>
    private DateTime dateValue = new DateTime(0L, DateTimeKind.Utc);

    public DateTimeInputMapping()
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
      return (object) this.Value;
    }

    /// <summary>
    /// Short date and short time formats of the current culture, so seconds are not shown.
    /// </summary>
    public override string ToString() => this.Value.ToShortDateString() + " " + this.Value.ToShortTimeString();
  }
}
