/*
 * Plain data holders whose fields all carry the WritableValue attribute and have no accessors. An
 * IntersectionRule holds a rows flow id, a columns flow id, an output type, a list flag and an
 * array of IntersectionRuleData cells.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class IntersectionRule
    {
        [WritableValue]
        private string rowsFlowId;
        [WritableValue]
        private string columnsFlowId;
        [WritableValue]
        private DecisionsType overrideOutputType;
        [WritableValue]
        private bool isList;
        [WritableValue]
        private IntersectionRuleData[] data;

        public IntersectionRule()
        {
        }
    }

    [Writable]
    public class IntersectionRuleData
    {
            [WritableValue]
            private string colPath;
             [WritableValue]
             private string rowPath;
            /// <summary>
            /// Each cell pairs a column path and a row path with this value, typed as object so it
            /// can hold any kind of value.
            /// </summary>
            [WritableValue]
            private object data;
        
            public IntersectionRuleData()
            {

            }
    }

}
