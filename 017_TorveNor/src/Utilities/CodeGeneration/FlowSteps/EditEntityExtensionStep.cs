/*
 * Updates an existing entity extension from a flow. The "Item to Edit" wrapper is validated as a
 * whole, its extension data is attached to its entity, and the entity is stored through
 * DynamicORM. The flow matches the create step, except for the input name and a result path that
 * carries no output data.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;
using System.Collections.Generic;


namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class EditEntityExtensionStep: BaseDefinedDataStructureStep<EntityExtensionDataStructure>, ISyncStep, IDataConsumer
    {
        public EditEntityExtensionStep(string definitionId) : base( definitionId) { }

        public EditEntityExtensionStep() { }

        public override string StepName
        {
            get
            {
                EntityExtensionDataStructure ds = GetDataStructure(false);
                // With no definition found, the name becomes "Edit not found " followed by the
                // definition id.
                return string.Format("Edit {0}", ds == null ? "not found " + _definitionID : ds.WrapperTypeNameShortName);
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                var results = new List<DataDescription>();
                if (this.DataStructure != null && !string.IsNullOrWhiteSpace(this.DataStructure.DataTypeFullName))
                {
                    // The input type is the wrapper type, resolved only when the definition names
                    // a data type.
                    Type entityExtensionType = TypeUtilities.FindTypeByFullName(this.DataStructure.WrapperTypeFullName);
                    results.Add(new DataDescription(new QuameVex(entityExtensionType), "Item to Edit"));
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
            // This key must match the "Item to Edit" name declared in InputData.
            var entityExtension = data.Data["Item to Edit"] as IEntityExtensionWrapper;

            // have to validate it here as the mechanism to set it as base entity is the custom bit which we can't be sure that it was done before calling this step
            var issues = ValidationEngine.RunRulesOnObject(entityExtension.Entity).ToList();
            issues.AddRange(ValidationEngine.RunRulesOnObject(entityExtension.EntityExtensionData));
            // Only Fatal issues stop the edit; their reasons are joined with a comma and newline
            // into one BusinessRuleException.
            if (issues.Any(w => w.Level == BreakLevel.Fatal))
            {   
                throw new BusinessRuleException(string.Join("," + Environment.NewLine, issues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray()));
            }
            
            // Setting the extension data first lets the single Store call save both the entity and
            // its extension.
            entityExtension.Entity.ExtensionData = entityExtension.EntityExtensionData;
            (new DynamicORM()).Store(entityExtension.Entity);

            return new ResultData(RESULT_PATH);
        }
    }
}
