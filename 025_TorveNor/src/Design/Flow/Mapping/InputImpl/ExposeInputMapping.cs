using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  /// <summary>
  /// Reads a value that has been placed in flow data under ExposeAsName.
  /// </summary>
  [Writable]
  [ValidationRules]
  public sealed class ExposeInputMapping : InputMappingBase
  {
    public ExposeInputMapping()
    {
    }

    [WritableValue]
    [EmptyStringRule("You must enter a name.", BreakLevel.Fatal)]
    public string ExposeAsName { get; set; }

    public override bool UsesData(string name)
    {
      // Matches the name itself or a member path under it: "Order" also matches "Order.Total"
      // but not "OrderItems".
      return this.InputDataName != null && (this.InputDataName == name || this.InputDataName.StartsWith(name + "."));
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      if (!this.UsesData(fromName))
        return;
      // Replace changes every occurrence, including any in the middle of the name, not just the
      // prefix.
      this.InputDataName = this.InputDataName.Replace(fromName, toName);
    }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      // A name absent from flow data gives null rather than an exception.
      return ((IEnumerable<string>) currentData.DataNames).Contains<string>(this.ExposeAsName) ? currentData[this.ExposeAsName] : (object) null;
    }

    public override string ToString()
    {
      return string.IsNullOrEmpty(this.ExposeAsName) ? "[invalid mapping]" : string.Format("[exposed as: {0}]", (object) this.ExposeAsName);
    }
  }
}
