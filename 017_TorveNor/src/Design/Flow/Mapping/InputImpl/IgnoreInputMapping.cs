/*
 * Maps an input to nothing: the consumer gets null on every call, no flow data name is used, and
 * renames change nothing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class IgnoreInputMapping : InputMappingBase
    {
        public IgnoreInputMapping() { }

        public override bool UsesData(string name) => false;

        public override void ChangeDataName(string fromName, string toName) { }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject) => null;

        /// <summary>
        /// The text is fixed because this mapping holds no name of its own.
        /// </summary>
        public override string ToString() => "[ignore]";
    }
}
