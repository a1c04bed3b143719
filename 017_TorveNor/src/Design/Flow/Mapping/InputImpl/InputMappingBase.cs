/*
 * Holds the saved fields that every input mapping shares and leaves value lookup, data-name checks
 * and renaming to subclasses. Comparison and the descriptor depend on InputDataName alone.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    [ValidationRules]
    public abstract class InputMappingBase : IInputMapping, IObjectComparisonEquals, IObjectComparisonDescriptor
    {
        [WritableValue]
        public string InputDataName { get; set; }

        [WritableValue]
        public string InputDataTypeName { get; set; }

        [WritableValue]
        public bool InputDataIsList { get; set; }

        public InputMappingBase() { }

        public abstract object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject);
        public abstract bool UsesData(string name);
        public abstract void ChangeDataName(string fromName, string toName);

        /// <summary>
        /// Mappings count as the same when their InputDataName strings are equal, whatever their
        /// subclass or other fields, so an ignore mapping and an exposed mapping both named "Total"
        /// match, and so do two null names.
        /// </summary>
        public bool IsSameObject(object o) {
            return o is IInputMapping && (o as IInputMapping).InputDataName == this.InputDataName;
        }

        public string Descriptor {
            get {
                return "Input Mapping: " + this.InputDataName;
            }
        }
    }
}
