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
            // Matches the name itself or a member path under it: "Order" also matches "Order.Total"
            // but not "OrderId". A null InputDataName matches nothing.
            return this.InputDataName != null && (this.InputDataName == name || this.InputDataName.StartsWith(name + "."));
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (this.UsesData(fromName))
            {
                // Replace swaps every occurrence of fromName in the string, not just the leading
                // prefix that UsesData checked.
                this.InputDataName = this.InputDataName.Replace(fromName, toName);
            }
        }

        /// <summary>
        /// Looks up ExposeAsName, not InputDataName. Returns null when the flow has no value under
        /// that name, rather than failing.
        /// </summary>
        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
        {
            if (!currentData.DataNames.Contains(this.ExposeAsName))
            {
                return null;
            }

            return currentData[this.ExposeAsName];
        }

        public override string ToString() 
        { 
            // An empty name fails the fatal validation rule, so the display flags it instead of
            // showing an empty label.
            if (string.IsNullOrEmpty(this.ExposeAsName))
            {
                return "[invalid mapping]";
            }

            return string.Format("[exposed as: {0}]", this.ExposeAsName);
        }
    }
}
