/*
 * Reads one named value straight from the current flow data and returns null when that name is
 * absent. ExposeAsName is its only link to flow data, so usage checks and renames compare against
 * it exactly, and the validation rule rejects an empty name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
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
      // Only a name equal to the exposed name counts. For example,
      // "Order" does not match "OrderItems".
      return this.ExposeAsName != null && this.ExposeAsName == name;
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      if (!this.UsesData(fromName))
        return;
      // The exposed name is replaced as a whole, never in part.
      this.ExposeAsName = toName;
    }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      // Checks DataNames before indexing, so a missing name gives null; the value is returned
      // without conversion to expectedType.
      return ((IEnumerable<string>) currentData.DataNames).Contains<string>(this.ExposeAsName) ? currentData[this.ExposeAsName] : (object) null;
    }

    public override string ToString()
    {
      // Both null and empty names show as invalid.
      return string.IsNullOrEmpty(this.ExposeAsName) ? "[invalid mapping]" : string.Format("[exposed as: {0}]", (object) this.ExposeAsName);
    }
  }
}
