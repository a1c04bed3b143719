/*
 * Supplies the current date as an input value, whatever the flow data holds, and reads no named
 * data, so renames leave it untouched.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class CurrentDateInputMapping : InputMappingBase
    {
        public CurrentDateInputMapping() { }

        public override bool UsesData(string name) => false;

        public override void ChangeDataName(string fromName, string toName) { }

        /// <summary>
        /// Each call asks DateUtilities afresh, so two reads in one run can differ, and every
        /// argument goes unused.
        /// </summary>
        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject) => DateUtilities.Now();

        public override string ToString() => "[current date]";
    }
}
