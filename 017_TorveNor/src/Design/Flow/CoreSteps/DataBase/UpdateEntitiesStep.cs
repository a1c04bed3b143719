/*
 * Flow step that fetches the entities matched by the base AbstractFetchStep criteria, writes the
 * run's input values onto each one, then stores it. The entity type's writable members are offered
 * as extra inputs, and DefaultInputs gives every input an ignore mapping by default.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Update Entities",  new string[] { "Database" })]
    [Writable]
    public class UpdateEntitiesStep : AbstractFetchStep, IDefaultInputMappingStep
    {
        
        // Defaults to true, and Run passes its negation to Fetch, so fast fetch means the last
        // Fetch flag is false.
        [WritableValue]
        private bool fastFetch = true;
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
        }

        [PropertyClassification(70, "Fast Fetch", "Entity Fetch Definition")] 
        public bool FastFetch
        {
            get { return fastFetch; }
            set { fastFetch = value; }
        }

        // Passed as the last argument of orm.Store for each updated entity.
        [WritableValue]
        [PropertyClassification(72, "Call Before And After Save", "Entity Save Definition")]
        public bool CallBeforeAndAfterSave
        {
            get;
            set;
        }


        protected override DataDescription[] GetAdditionalInputs()
        {
            List<DataDescription> additionalInputs = new List<DataDescription>();
            Type entityType = GetEntityType();

            // The extra inputs are the type's write data descriptions, found through
            // SelveNo.GetDecisionsTypeByName; with no type chosen there are none.
            if (entityType != null)
            {
                // Add type of object as input
                DataDescription[] dataDescriptions = DataUtilities.GetDataDescriptionsForType(SelveNo.GetDecisionsTypeByName(entityType), DataDescriptionType.Write);
                additionalInputs.AddRange(dataDescriptions);
            }


            return additionalInputs.ToArray();
        }

        public override ResultData Run(StepStartData data)
        {
            DynamicORM orm = new DynamicORM();

            CompositeSelectStatement statement = GetSelectStatementForCriteria(data);
            
            IORMEntity[] entities = orm.Fetch(GetEntityType(), statement, FetchDeletedEntities, !FastFetch);

            Dictionary<string,object> returnData = new Dictionary<string, object>();

            // When nothing matched, the step returns Done at once with an empty result.
            if (entities == null || entities.Length == 0)
            {
                return new ResultData("Done", returnData);
            }

            // keys only gates the loop, so a run with no input values stores nothing at all.
            string[] keys = data.GetDataValues().Select(s => s.Key.ToString()).ToArray();
            if (keys != null && keys.Length > 0)
            {
                foreach (IORMEntity entity in entities)
                {
                    foreach (KeyValuePairDataStructure keyValuePair in data.GetDataValues())
                    {
                        // The folder id and every input aliased by a query parameter feed the
                        // criteria, so they are not written onto the entities.
                        if(keyValuePair.Key == INPUT_NAME_FOLDER_ID)
                        {
                            continue;
                        }
                        if (this.QueryParams != null && QueryParams.Any(qp => qp.Alias == keyValuePair.Key))
                        {
                            continue;
                        }
                        // keyvaluepair is name of property in entity, value is in the value, so apply to property.
                        object dataToSet = keyValuePair.Value;
                        // The input name is used as the member name passed to
                        // DataUtilities.SetValue.
                        DataUtilities.SetValue(entity, keyValuePair.Key, dataToSet);
                    }
                    // Each entity is stored on its own after all its values are set; returnData
                    // stays empty however many entities are updated.
                    orm.Store(entity, false, this.CallBeforeAndAfterSave);
                }
            }
            return new ResultData("Done", returnData);
        }

        // Gives each declared input an IgnoreInputMapping named after it as its default mapping.
        public IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> inputs = new List<IInputMapping>();
                foreach (DataDescription inputDataDescription in this.InputData)
                {
                    inputs.Add(new TorveNor.Design.Flow.Mapping.InputImpl.IgnoreInputMapping() { InputDataName = inputDataDescription.Name });
                }
                return inputs.ToArray();
            }
        }
    }
}
