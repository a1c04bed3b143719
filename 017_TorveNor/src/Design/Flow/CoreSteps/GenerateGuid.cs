/*
 * Defines a synchronous data-producing step with a single "done" outcome that outputs a fresh GUID
 * string. OutcomeScenarios declares the output's type and name so that other steps can map it, and
 * Run returns a matching dictionary.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [AutoRegisterStep("Generate Guid", "Data", "Generator")]
    public class GenerateGuid : BaseFlowAwareStep, ISyncStep, IDataProducer
    {
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData
                        (
                            "done",
                            new DataDescription(typeof(string), "Guid")
                        )
                    };
            }
        }

        public ResultData Run(StepStartData data)
        {
            var dict = new Dictionary<string, object>();
            // The key must equal the "Guid" name declared in OutcomeScenarios. ToString gives the
            // default 36-character hyphenated form, and each call creates a new value.
            dict.Add("Guid", Guid.NewGuid().ToString());
       
            return new ResultData("done", dict);
        }
    }
}
