/*
 * Flow step that reports whether an external entity with a given ID exists. It reads the string
 * input 'id', calls the fetcher's Exists for its stored type, and always completes with outcome
 * 'Done' carrying a boolean 'Exists' output.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
    [Writable]
    public class ExternalEntityExistsStep : BaseExternalStep, IDataConsumer
    {
        public ExternalEntityExistsStep(Type type) : base(type)
        {
        }

        public ExternalEntityExistsStep() : base()
        {
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] { new DataDescription(typeof(string), "id") };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[] { new OutcomeScenarioData("Done",
                new DataDescription[] { new DataDescription(typeof(bool), "Exists") }) };

        public override ResultData Run(StepStartData data)
        {
            // An 'id' value that is not a string reaches Exists as null through the as cast.
            return new ResultData("Done",
                new System.Collections.Generic.KeyValuePair<string, object>("Exists", GetFetcher().Exists(GetEntityType(), data["id"] as string)));
        }
    }
}
