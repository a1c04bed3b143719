/*
 * Loads every stored entity that carries a given extension definition and hands them to the flow
 * as wrapper objects. Run queries the extended entity type for rows whose extension_id_type column
 * equals the definition's data type full name. It then creates one wrapper per row holding the
 * entity and its ExtensionData. OutcomeScenarios declares the wrapper type for the "Results"
 * output.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using TorveNor.Data.ORMapper;

using TorveNor.Design.DataStructure;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class GetAllEntityExtensionsStep : BaseDefinedDataStructureStep<EntityExtensionDataStructure>, ISyncStep
    {
        /// <summary>
        /// Exposed in the designer as Fast Fetch; Run passes its negation as the fourth Fetch
        /// argument.
        /// </summary>
        [WritableValue]
        private bool fastFetch;

        public GetAllEntityExtensionsStep(string definitionId) : base( definitionId) { }

        public GetAllEntityExtensionsStep() { }

        [PropertyClassification(70, "Fast Fetch", new string[] {"Entity Fetch Definition"})]
        public bool FastFetch
        {
            get { return fastFetch; }
            set { this.fastFetch = value; }
        }

        public override string StepName
        {
            get
            {
                EntityExtensionDataStructure ds = GetDataStructure(false);
                return string.Format("Get All {0}", ds == null ? "not found " + _definitionID : ds.WrapperTypeNameShortName);
            }
        }

        public ResultData Run(StepStartData data)
        {
            if (this.DataStructure == null)
            {
                throw new LoggedException("Cannot find Extension Entity DataStructure " + this._definitionID);
            }
            // The query targets the type the extension is for, not the extension data type.
            Type entityExtensionType = TypeUtilities.FindTypeByFullName(this.DataStructure.ExtensionForType);
            DynamicORM orm = new DynamicORM();
            // Filtering on this definition's full name keeps entities extended by other
            // definitions out of the results.
            WhereCondition[] whereConditions = new WhereCondition[] { 
                new FieldWhereCondition("extension_id_type", QueryMatchType.Equals, this.DataStructure.DataTypeFullName)
            };
            var results = orm.Fetch(entityExtensionType ,whereConditions ,false , !fastFetch , false);
            var wrapped = new ArrayList();
            foreach(AbstractEntity extentedEntity in results) 
            {
                // A new wrapper instance is created per row from WrapperTypeFullName through
                // Activator, so the wrapper type needs a public parameterless constructor.
                var wrapper = System.Activator.CreateInstance(TypeUtilities.FindTypeByFullName(this.DataStructure.WrapperTypeFullName)) as IEntityExtensionWrapper;
                wrapper.Entity = extentedEntity;
                wrapper.EntityExtensionData = extentedEntity.ExtensionData;
                wrapped.Add(wrapper);
            }

            var dict = new Dictionary<string, object>();
            // An empty query result gives an empty "Results" array on the result path, since this
            // step has no not-found path.
            dict["Results"] = wrapped.ToArray();
            return new ResultData(RESULT_PATH, dict);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (DataStructure != null)
                {
                    // Without a resolvable wrapper type the result path is declared with no typed
                    // output; without a data structure no outcomes are declared.
                    Type type = TypeUtilities.FindTypeByFullName(DataStructure.WrapperTypeFullName, false);
                    if (type == null)
                    {
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData(RESULT_PATH),
                        };
                    }
                    else
                    {
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData(RESULT_PATH, new DataDescription[]
                            {
                                new DataDescription(new QuameVex(type), "Results", true, true)
                            })
                        };
                    }
                }
                return new OutcomeScenarioData[0];
            }
        }
    }

}
