/*
 * Shared base for flow steps that work on an entity type named at run time. InputData declares a
 * "TypeName" string input, and subclasses implement OutcomeScenarios and Run, resolving that input
 * through GetEntityType.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [Writable]
    public abstract class AbstractImportStep : ISyncStep, TorveNor.Design.Flow.Mapping.IDataProducer, IFlowEntity, IDataConsumer
    {
        public abstract OutcomeScenarioData[] OutcomeScenarios
        {
            get;
        }

        public abstract ResultData Run(StepStartData data);

        public Type GetEntityType(StepStartData data)
        {
            // Looks the type up by the full name passed in the "TypeName" input of this run, not
            // by any configured property.
            return TypeUtilities.FindTypeByFullName(data["TypeName"] as string, true);
        }


        public virtual DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(typeof (string), "TypeName"),
                };
            }
        }


    }
}
