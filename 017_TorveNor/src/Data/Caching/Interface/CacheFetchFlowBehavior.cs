using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.Caching.Interface
{
    /// <summary>
    /// Defines the contract for flows that fill cache misses. Such a flow gets a single string
    /// input "Key" and ends in either "Cache Value", carrying one object output "Value", or "No
    /// Cache Value". `BaseCacheImpl.Get` treats only the first outcome, with exactly one output, as
    /// a hit. Outputs are constrained to these outcomes, and the flow inputs are hidden from the
    /// editor.
    /// </summary>
    public class CacheFetchFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// Must match the result name a fill flow ends with for its output to be stored.
        /// </summary>
        public static string CACHE_RESULT = "Cache Value";
        public static string NO_CACHE_RESULT = "No Cache Value";
        public override string Name
        {
            get
            {
                return "System Cache Fetch Behavior";
            }
        }
        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }
        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }
        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }

        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[] 
                {
                    new OutcomeScenarioData(CACHE_RESULT, new DataDescription[] { new DataDescription(typeof(object), "Value") }),
                    new OutcomeScenarioData(NO_CACHE_RESULT)
                };
            }
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[] { new DataDescription(typeof(string), "Key")};
        }

        public override string GetDescription()
        {
            return null;
        }
    }
}
