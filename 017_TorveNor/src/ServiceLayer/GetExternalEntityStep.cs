/*
 * Flow step that fetches one external entity by ID. It takes the string input 'id', calls the
 * fetcher's FetchById for its stored type with includeDeleted false, and completes with outcome
 * 'Done', whose 'Entity' output is typed as that entity type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
    [Writable]
    public class GetExternalEntityStep : BaseExternalStep, IDataConsumer
    {
        public GetExternalEntityStep(Type type) : base(type)
        {
        }

        public GetExternalEntityStep() : base()
        {
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Describing the output calls GetEntityType, so this property throws a
                // LoggedException when the stored type cannot be resolved.
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done",
                        new DataDescription[] { new DataDescription(GetEntityType(), "Entity") }
                    )}; 
            }
        }
        
        public override ResultData Run(StepStartData data)
        {
            // There is no separate outcome for a missing entity. Whatever FetchById returns,
            // including null, goes out under 'Done'. A non-string 'id' is passed on as null.
            return new ResultData("Done",
                new System.Collections.Generic.KeyValuePair<string, object>("Entity", GetFetcher().FetchById(GetEntityType(), data["id"] as string, false)));
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] { new DataDescription(typeof(string), "id") };
            }
        }
    }
}
