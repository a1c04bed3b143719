/*
 * Flow step that validates an external entity. It takes an 'entity' input typed as its stored
 * entity type and passes it to the fetcher's Validate. It branches to 'Valid' when no issues come
 * back, or to 'Invalid' with the issues as its output.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
    [Writable]
    public class ValidateExternalEntityStep : BaseExternalStep, IDataConsumer
    {
        public ValidateExternalEntityStep(Type type) : base(type)
        {
        }

        public ValidateExternalEntityStep() : base()
        {
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Invalid", new DataDescription[] { new DataDescription(typeof(ValidationIssue), "Issues", true) }),
                    new OutcomeScenarioData("Valid")
                };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // An input that does not implement IExternalPlatformEntity reaches Validate as null
            // through the as cast.
            ValidationIssue[] issues = GetFetcher().Validate(GetEntityType(), data["entity"] as IExternalPlatformEntity);
            // A null issues array counts as valid, the same as an empty one.
            if (issues == null || issues.Length == 0)
                return new ResultData("Valid");
            return new ResultData("Invalid",
                new System.Collections.Generic.KeyValuePair<string, object>("Issues", issues));
        }

        public DataDescription[] InputData
        {
            get 
            {
                // The input description depends on GetEntityType, so it throws a LoggedException
                // when the stored type cannot be found.
                return new DataDescription[] { new DataDescription(GetEntityType(), "entity") };
            }
        }
    }
}
