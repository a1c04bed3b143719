/*
 * A data reference to a named lookup list constant: only the name is persisted, and the LookupData
 * is looked up by that name on the first read.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.ToolboxFilter
{
    [Writable]
    public class LookupListDataReference : AbstractDataReference
    {
        [WritableValue]
        private string name;
        private LookupData value;

        public LookupListDataReference(string name, LookupData value)
        {
            this.name = name;
            this.value = value;
        }

        public LookupListDataReference() { }

        public override object GetValue()
        {
            if(value == null)
            {
                Tuple<string, LookupData>[] data = LookupListFlowBehavior.GetConstantsObjects();
                if (data != null)
                {
                    // Takes the first constant whose name matches; with no match, value stays
                    // null, so the search runs again on the next call.
                    value = data.FirstOrDefault(c => c.Item1 == name)?.Item2;
                }
            }
            return value;
        }
    }
}
