/*
 * A flow step that validates a new entity of the defined type, stores it and returns its key.
 * InputData declares one input named "Item to Create", typed from the definition's
 * DataTypeFullName. Run reads that name from the step data, applies the base ValidateEntity,
 * stores through DynamicORM and emits the primary key as "EntityId" on the "Done" path. This
 * matches the single string output declared in OutcomeScenarios.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;


namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class CreateDefinedEntityStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer where T : DefinedDataStructure
    {
        public CreateDefinedEntityStep(string definitionId) : base(definitionId)
        {
        }

        public CreateDefinedEntityStep()
        {
        }

        public override string StepName
        {
            get 
            {
                var dataTypeName = GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName;
                return string.Format("Create {0}", dataTypeName); 
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();

                // A missing definition or a blank type name yields no inputs, so the type lookup
                // only runs when there is a name to resolve.
                if (DataStructure != null && !string.IsNullOrWhiteSpace(DataStructure.DataTypeFullName))
                {
                    Type t = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, true);
                    data.Add(new DataDescription(new QuameVex(t), "Item to Create"));
                }
                return data.ToArray();
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);

            IORMEntity entity = data.Data["Item to Create"] as IORMEntity;

            // Validation runs before Store, so an entity with fatal issues is never written.
            ValidateEntity(entity);

            DynamicORM orm = new DynamicORM();
            orm.Store(entity);

            Dictionary<string, object> values = new Dictionary<string, object>();
            // The key is read from the entity after it has been stored and returned under the same
            // "EntityId" name that OutcomeScenarios declares.
            values["EntityId"] = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);

            return new ResultData(RESULT_PATH, values);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(RESULT_PATH, new DataDescription[] { new DataDescription(new QuameVex(typeof(string)), "EntityId") })                    
                };
            }
        }
    }
}
