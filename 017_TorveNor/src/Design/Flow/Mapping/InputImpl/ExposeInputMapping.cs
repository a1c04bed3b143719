/*
 * Maps an input to a value already in the flow data under the name saved in ExposeAsName, which
 * must not be empty. Renames of flow data follow through ChangeDataName, which relies on the exact
 * match in UsesData, and GetInputValue reads the value under that name.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.validation.Rules;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    [ValidationRules]
    public sealed class ExposeInputMapping : InputMappingBase
    {
        
        [WritableValue]
        [EmptyStringRule("You must enter a name.", BreakLevel.Fatal)]
        public string ExposeAsName { get; set; }

        public ExposeInputMapping() {}

        public override bool UsesData(string name)
        {
            // Only a name equal to the exposed name counts: "Order" does not match "OrderId". A
            // null ExposeAsName matches nothing.
            return this.ExposeAsName != null && this.ExposeAsName == name;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (this.UsesData(fromName))
            {
                // The exposed name is replaced as a whole, never in part.
                this.ExposeAsName = toName;
            }
        }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
        {
            // A name missing from DataNames gives null rather than indexing currentData, so a
            // missing value reads the same as an ignored input.
            if (!currentData.DataNames.Contains(this.ExposeAsName))
            {
                return null;
            }

            return currentData[this.ExposeAsName];
        }

        public override string ToString() 
        { 
            // Null and empty names both show as invalid, in line with the empty-string rule on
            // ExposeAsName.
            if (string.IsNullOrEmpty(this.ExposeAsName))
            {
                return "[invalid mapping]";
            }

            return string.Format("[exposed as: {0}]", this.ExposeAsName);
        }
    }
}
