/*
 * A flow step that fetches every record of the defined type and hands them to the flow as
 * "Results". Two persisted switches shape the fetch: FastFetch is inverted into the last argument
 * of DynamicORM.Fetch, and EditCopy replaces each fetched entity with its GetEditCopy result.
 * OutcomeScenarios declares "Results", typed from the definition's CLR type. It falls back to a
 * bare "Done" path when that type cannot be resolved, and to no outcomes at all when the
 * definition is missing.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.DataStructure;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    public class GetAllDefinedEntitiesStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep where T : DefinedDataStructure
    {        
        /// <summary>
        /// This is persisted with the step and exposed through FastFetch.
        /// </summary>
        [WritableValue]
        private bool fastFetch;
        /// <summary>
        /// This is persisted with the step and exposed through EditCopy.
        /// </summary>
        [WritableValue]
        private bool editCopy;

        public GetAllDefinedEntitiesStep(string definitionId) : base(definitionId)
        {

        }

        public GetAllDefinedEntitiesStep()
        {
        }

        [PropertyClassification(70, "Fast Fetch", "Entity Fetch Definition")]
        public bool FastFetch
        {
            get => fastFetch;
            set => fastFetch = value;
        }


        [PropertyClassification(71, "Fetch Edit Copy Of Entity", "Entity Fetch Definition")]
        public bool EditCopy
        {
            get => editCopy;
            set => editCopy = value;
        }                              

        public ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);

            Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, true);

            DynamicORM orm = new DynamicORM();
            // FastFetch is negated before being passed, so FastFetch on passes false and FastFetch
            // off passes true.
            IORMEntity[] results = orm.Fetch(type, false, !FastFetch);
            // Null results skip the copy loop and are returned to the flow as null.
            if (EditCopy && results != null)
            {
                for(int i = 0; i < results.Length; i++)
                {
                    // Entries are replaced in place, so the returned array holds the edit copies
                    // rather than the fetched instances.
                    results[i] = results[i].GetEditCopy();
                }
            }

            Dictionary<string, object> values = new Dictionary<string, object>();
            values["Results"] = results;
            

            return new ResultData(RESULT_PATH, values);
        }

        public override string StepName 
        {
            get
            {
                var dataTypeName = GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName;
                return string.Format("Get All {0}", dataTypeName);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (DataStructure != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
                    if(type == null)
                    {
                        // The type could not be resolved, so the "Done" path is kept but declares
                        // no typed output.
                        return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH) };
                    }
                    return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData(RESULT_PATH, new DataDescription[] { new DataDescription(new QuameVex(type), "Results", true, true, false) })
                    };
                }
                
                // With no definition the step declares no outcome paths, unlike the base class's
                // single "Done" scenario.
                return new OutcomeScenarioData[0];
            }
        }
    }
}
