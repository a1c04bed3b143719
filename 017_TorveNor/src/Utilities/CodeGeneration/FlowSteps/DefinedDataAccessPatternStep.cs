/*
 * Queries stored entities of a defined data structure by the fields listed in a defined data
 * access pattern. It returns them as a "Results" array or takes the not-found path. Design time
 * and run time share one list of input descriptions. GetAccessFields builds a value input and a
 * match-type input for every matching property, FieldNeededAsStepInput caches that list, InputData
 * exposes it, and Run walks it to build an AND of field conditions. The pattern record is loaded
 * lazily by id and kept for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class DefinedDataAccessPatternStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer
        where T : DefinedDataStructure
    {
        /// <summary>
        /// When true, Run swaps each fetched entity for its edit copy before returning it.
        /// </summary>
        [WritableValue]
        private bool editCopy = false;

        [WritableValue]
        private string definedAccessPatternId;

        /// <summary>
        /// Holds the pattern loaded by GetDefinedAccessPattern; unlike its id it is not marked
        /// WritableValue, so it is fetched again from definedAccessPatternId when null.
        /// </summary>
        private DefinedDataAccessPattern pattern = null;

        /// <summary>
        /// Fallback match type for any field whose own match-type input is absent or null at run
        /// time.
        /// </summary>
        [WritableValue]
        private QueryMatchType queryType;

        /// <summary>
        /// Appended to a field's relationship name to name its match-type input, so "Status" gives
        /// "Status Match Type"; Run uses the same suffix to tell the two kinds of input apart.
        /// </summary>
        private const string MATCH_TYPE_INPUT_SUFFIX = " Match Type";

        /// <summary>
        /// An empty array counts as not yet built, so the FieldNeededAsStepInput getter regenerates
        /// it.
        /// </summary>
        [WritableValue]
        private DataDescription[] fieldNeededAsStepInput = new DataDescription[0];

        public DefinedDataAccessPatternStep(string definedAccessPatternId, string definitionId) : base(definitionId)
        {
            this.definedAccessPatternId = definedAccessPatternId;
        }
        public DefinedDataAccessPatternStep() {}

        public override string StepName 
        {
            get
            {
                // Reading the name triggers the pattern fetch on first use.
                return GetDefinedAccessPattern().AccessStepName;
            }
        }

        [PropertyClassification(71, "Fetch Edit Copy Of Entity", new string[] {"Entity Fetch Definition"})]
        public bool EditCopy
        {
            get
            {
                return editCopy;
            }
            set
            {
                this.editCopy = value;
            }
        }

        private DefinedDataAccessPattern GetDefinedAccessPattern() 
        {
            // The first call fetches by definedAccessPatternId; later calls return the cached
            // instance without going back to storage.
            if (pattern == null) 
            {
                pattern = new ORM<DefinedDataAccessPattern>().Fetch(definedAccessPatternId);
            }
            return pattern;
        }

        [PropertyClassification("Advanced")]
        public QueryMatchType QueryType
        {
            get
            {
                return queryType;
            }
            set
            {
                queryType = value;
            }
        }

        private DataDescription[] FieldNeededAsStepInput 
        {
            get 
            {
                // Rebuilds only while the cached list is empty, so a pattern that matches no
                // properties is recomputed on every read.
                if (ArrayUtilities.IsEmpty(fieldNeededAsStepInput)) 
                {
                    fieldNeededAsStepInput = GetAccessFields();
                }
                
                return fieldNeededAsStepInput;
            }

            set 
            {
                fieldNeededAsStepInput = value;
            }
        }


            /// <summary>
            /// For every data structure property whose Advanced.RelationshipName appears in the
            /// pattern's FieldNames, adds two inputs in order. The first is the value, typed from
            /// RelatedToDataType and nullable per AllowNull. The second is its match-type input,
            /// carrying an AccessPatternAttribute editor for that value type. Other properties are
            /// ignored, so the result has two entries per matched property.
            /// </summary>
            private DataDescription[] GetAccessFields() 
        {
            var results = new List<DataDescription>();
            string[] fieldNames = GetDefinedAccessPattern().FieldNames;

            foreach(var field in GetDataStructure(true).Properties)
            {
                if (fieldNames.Contains(field.Advanced.RelationshipName)) 
                {
                    QuameVex propType = new QuameVex(TypeUtilities.FindTypeByFullName(field.RelatedToDataType));
                    results.Add(new DataDescription(propType, field.RelationshipName, false, field.Advanced.AllowNull, false));
                    // special QueryMatchType
                    results.Add(new DataDescription(typeof(QueryMatchType), string.Format("{0}{1}", field.RelationshipName, MATCH_TYPE_INPUT_SUFFIX)) { EditorAttribute = new AccessPatternAttribute(propType.FullName) });
                }
            }

            return results.ToArray();
        }

        public DataDescription[] InputData
        {
            get
            {
                var dataInput = new List<DataDescription>();
                dataInput.AddRange(FieldNeededAsStepInput);
                return dataInput.ToArray();
            }
        }

        /// <summary>
        /// Requires the data structure; each value input adds one condition to a single
        /// AndWhereSet, so every listed field must match, and the entity type is resolved from
        /// DataTypeFullName.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
            {
                throw new LoggedException("Cannot find Entity DataStructure");
            }

            Type entityType = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName);
            DynamicORM orm = new DynamicORM();

            AndWhereSet wheres = new AndWhereSet();
            foreach (DataDescription field in FieldNeededAsStepInput)
            {
                object fieldValue = data.Data[field.Name];
                // Match-type entries sit in the same list, so they are skipped here and read
                // instead while their value field is handled.
                if (field.Name.EndsWith(MATCH_TYPE_INPUT_SUFFIX) && (fieldValue == null || fieldValue is QueryMatchType)) continue; // skip match type input

                string matchTypeProperty = string.Format("{0}{1}", field.Name, MATCH_TYPE_INPUT_SUFFIX);
                // A match type supplied per field overrides the step-level QueryType; "Status"
                // uses "Status Match Type" when that key is present and non-null.
                QueryMatchType queryMatchType = queryType;
                if (data.ContainsKey(matchTypeProperty))
                {
                    object matchTypeObject = data.Data[matchTypeProperty];
                    if (matchTypeObject != null)
                    {
                        queryMatchType = (QueryMatchType)matchTypeObject;
                    }
                }
                // The input name is matched back to a data structure property to find its column
                // settings; a name with no matching property stops the run.
                DefinedMemberEditor dmEditor = DataStructure.Properties.FirstOrDefault(p => p.RelationshipName == field.Name);
                if (dmEditor == null)
                {
                    throw new LoggedException(field.Name + " not found for Data Structure " + DataStructure.DataTypeFullName);
                }

                // The column name is derived from the property name unless the property enables a
                // non-empty override.
                string databaseField = StringUtils.GetDataBaseFieldNameFromPropertyName(field.Name);
                if (dmEditor.Advanced.IsOverrideDatabaseFieldName && !string.IsNullOrEmpty(dmEditor.Advanced.DatabaseFieldNameOverride))
                {
                    databaseField = dmEditor.Advanced.DatabaseFieldNameOverride;
                }
                // A null value with Equals or DoesNotEqual becomes an IsNull or IsNotNull
                // condition; any other match type keeps the null value as given.
                if (fieldValue == null && queryMatchType == QueryMatchType.Equals)
                {
                    wheres.WhereConditions.Add(new FieldWhereCondition(databaseField, QueryMatchType.IsNull, null));
                } 
                else if (fieldValue == null && queryMatchType == QueryMatchType.DoesNotEqual)
                {
                    wheres.WhereConditions.Add(new FieldWhereCondition(databaseField, QueryMatchType.IsNotNull, null));
                } 
                else
                {
                    wheres.WhereConditions.Add(new FieldWhereCondition(databaseField, queryMatchType, fieldValue));
                }
            }
            var possibleUserObjects = orm.Fetch(entityType, new WhereCondition[] { wheres}, false, false, false);

            // No rows, or a null result, takes the not-found path with no data.
            if (possibleUserObjects == null || possibleUserObjects.Length == 0)
            {
                return new ResultData(NOT_FOUND_PATH);
            }

            var dict = new Dictionary<string, object>();
            if (editCopy && possibleUserObjects != null)
            {
                for (int i = 0; i < possibleUserObjects.Length; i++)
                {
                    possibleUserObjects[i] = possibleUserObjects[i].GetEditCopy();
                }
            }
            dict["Results"] = possibleUserObjects;
            return new ResultData(RESULT_PATH, dict);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // With no data structure no outcomes are declared; when the entity type cannot be
                // resolved both paths are still offered, but without a typed "Results" output.
                if (DataStructure != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
                    if (type == null)
                    {
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData(RESULT_PATH),
                            new OutcomeScenarioData(NOT_FOUND_PATH),
                        };
                    }
                    else
                    {
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData(RESULT_PATH, new DataDescription[]
                            {
                                new DataDescription(new QuameVex(type), "Results", true)
                            }),
                            new OutcomeScenarioData(NOT_FOUND_PATH)
                        };
                    }
                }
                return new OutcomeScenarioData[0];
            }
        }
    }
}
