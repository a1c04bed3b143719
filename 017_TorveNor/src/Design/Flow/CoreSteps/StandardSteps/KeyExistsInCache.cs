/*
 * A cache step that reports, through its "Result" outcome, a boolean "Exists" telling whether the
 * cache holds a value for the step's key.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|system.svg")]
    [AutoRegisterStep("Key Exists In Cache", "System", "Caching")]
    public class KeyExistsInCache : AbstractCacheStep
    {
        public override OutcomeScenarioData[] OutcomeScenarios =>
            new OutcomeScenarioData[]
            {
                new OutcomeScenarioData(
                    "Result",
                    new DataDescription(new QuameVex(typeof (bool)), "Exists")
                )
            };

        public override ResultData Run(StepStartData data)
        {
            // Existence is judged by a non-null lookup, so a key whose stored value reads back as
            // null reports false.
            bool keyExists = GetCache(data).Get(GetKey(data)) != null;
            
            return new ResultData(
                "Result",
                new Dictionary<string, object> { { "Exists", keyExists } }
            );
        }
    }
}
