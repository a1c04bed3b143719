/*
 * Flow step that passes only the configured entity type to a fresh DynamicORM's Delete, with no
 * condition attached, and then reports the single "Done" outcome.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Delete All of Type", new string[] { "Database" })]
    [Writable]
    public class DeleteAllOfType : AbstractTypeStep
    {
       
        public override bool ShowExtension
        {
            get { return false; }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
        }

        public override ResultData Run(StepStartData data)
        {
            DynamicORM orm = new DynamicORM();
            // The type comes from the step's own configuration through AbstractTypeStep, not from
            // the run data; the start data is not read.
            orm.Delete(this.GetEntityType());
            return new ResultData("Done");
        }
    }
}
