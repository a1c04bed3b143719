/*
 * Creates a new entity extension record from a flow. The designer sees one input typed as the
 * wrapper. At run time the wrapped entity and its extension data are validated together, joined,
 * stored through DynamicORM, and the new primary key is returned. The data structure is loaded by
 * the definition id given to the base class. When that lookup fails, the step name and input list
 * fall back to a "not found" name and an empty list, while Run throws.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class CreateEntityExtensionStep: BaseDefinedDataStructureStep<EntityExtensionDataStructure>, ISyncStep, IDataConsumer
    {
        public CreateEntityExtensionStep(string definitionId) : base( definitionId) { }

        public CreateEntityExtensionStep() { }

        public override string StepName
        {
            get
            {
                // Passing false to GetDataStructure lets the name render even when the definition
                // is missing; for id "X" the step shows "Create not found X".
                EntityExtensionDataStructure ds = GetDataStructure(false);
                return string.Format("Create {0}", ds == null ? "not found " + _definitionID : ds.WrapperTypeNameShortName);
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                var results = new List<DataDescription>();
                // The input is offered only when the definition names a data type, and its
                // declared type is the wrapper type rather than the entity type.
                if (this.DataStructure != null && !string.IsNullOrWhiteSpace(this.DataStructure.DataTypeFullName))
                {
                    Type entityExtensionType = TypeUtilities.FindTypeByFullName(this.DataStructure.WrapperTypeFullName);
                    results.Add(new DataDescription(new QuameVex(entityExtensionType), "Item to Create"));
                }
                return results.ToArray();
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            if (this.DataStructure == null)
            {
                throw new LoggedException("Cannot find Entity Extension DataStructure " + this._definitionID);
            }
            // This key must match the description name declared in InputData exactly, or the
            // lookup finds nothing for this step.
            var entityExtension = data.Data["Item to Create"] as IEntityExtensionWrapper;

            // have to validate it here as the mechanism to set it as base entity is the custom bit which we can't be sure that it was done before calling this step
            var issues = ValidationEngine.RunRulesOnObject(entityExtension.Entity).ToList();
            issues.AddRange(ValidationEngine.RunRulesOnObject(entityExtension.EntityExtensionData));
            // Only Fatal-level issues block the store; lower levels are collected and dropped. Two
            // fatal reasons "A" and "B" become the message "A," followed by a newline and "B".
            if (issues.Any(w => w.Level == BreakLevel.Fatal))
            {   
                throw new BusinessRuleException(string.Join("," + Environment.NewLine, issues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray()));
            }

            // Attaching the extension data to the entity before Store lets one Store call persist
            // both parts.
            entityExtension.Entity.ExtensionData = entityExtension.EntityExtensionData;

            (new DynamicORM()).Store(entityExtension.Entity);

            var results = new Dictionary<string, object>();
            // The key name matches the "EntityId" output declared in OutcomeScenarios, so later
            // steps can map it.
            results["EntityId"] = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entityExtension.Entity, true);
            return new ResultData(RESULT_PATH , results);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(RESULT_PATH ,
                        new DataDescription[]
                        {
                            new DataDescription(new QuameVex(typeof(string)), "EntityId")
                        })
                };
            }
        }
    }
}
