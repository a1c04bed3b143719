/*
 * Fetches stored entities of the step's configured type through DynamicORM and sends the flow down
 * one of several named outcome paths with the fetched data as outputs. The designer-set fields
 * (sort field, order, limit, fast fetch, edit copy, single-result path) are persisted, and Run
 * reads them to extend the criteria-based select statement supplied by the base class.
 * OutcomeScenarios declares the outcome names and output keys that Run fills: "No Results", an
 * optional "Result", and "Results". Extension outputs appear only when an extension type is set,
 * so any change to one member must be matched in the other.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [StepImplementations.ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Fetch Entities", "Database")]
    [Writable]
    public class FetchEntitiesStep : AbstractFetchStep
    {
        /// <summary>
        /// When true, exactly one hit takes the "Result" path with single-entity outputs instead of
        /// the "Results" path with arrays.
        /// </summary>
        [WritableValue]
        private bool showPathForOneResult;

        /// <summary>
        /// Null leaves the select statement's result size untouched; any value is copied into
        /// MaxResultSetSize.
        /// </summary>
        [WritableValue]
        private int? limitResults;

        /// <summary>
        /// Holds the designer-facing field name, which Run maps through GetFieldName; null, empty
        /// or whitespace means no ordering is added.
        /// </summary>
        [WritableValue]
        private string sortField;

        [WritableValue]
        private ORMResultOrder order;

        /// <summary>
        /// When set, Run outputs edit copies of the entities and their extension data instead of
        /// the fetched objects.
        /// </summary>
        [WritableValue]
        private bool editCopy;

        /// <summary>
        /// Clears the sort field before the base handling runs, so a field name picked under the
        /// previous entity type is not carried over to the new one.
        /// </summary>
        protected override void OnTypeChanged()
        {
            this.SortField = null;
            base.OnTypeChanged();
        }


        [PropertyClassification(2, "Show Path For One Result", new string[] { "Entity Fetch Definition" })]
        public virtual bool ShowPathForOneResult
        {
            get
            {
                return this.showPathForOneResult;
            }
            set
            {
                // Besides its own name, the setter also signals InputData and OutcomeScenarios,
                // because this flag decides whether the "Result" path exists.
                this.showPathForOneResult = value;
                this.OnPropertyChange("ShowPathForOneResult");
                this.OnPropertyChange("InputData");
                this.OnPropertyChange("OutcomeScenarios");
            }
        }

        [PropertyClassification(60, "Limit Results", new string[] { "Entity Fetch Definition" })]
        public int? LimitResults
        {
            get
            {
                return this.limitResults;
            }
            set
            {
                this.limitResults = value;
                this.OnPropertyChange("LimitResults");
            }
        }

        [PropertyClassification(61, "Sort Field", new string[] { "Entity Fetch Definition" })]
        [SelectStringEditor("FieldNames", SelectStringEditorType.DropdownList, true)]
        public string SortField
        {
            get
            {
                return this.sortField;
            }
            set
            {
                this.sortField = value;
                this.OnPropertyChange("SortField");
            }
        }

        [PropertyClassification(62, "Sort Order Field", new string[] { "Entity Fetch Definition" })]
        public ORMResultOrder Order
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
                this.OnPropertyChange("Order");
            }
        }

        /// <summary>
        /// Three inputs give six shapes: whether an entity type is set, whether an extension type
        /// is set, and the single-result flag. With no entity type, the outcomes carry no data
        /// descriptions at all. For example, with an entity type, an extension type and the flag
        /// on, there are three outcomes, and "Result" carries EntityResult plus
        /// EntityExtensionResult. The first boolean of each DataDescription is true for the plural
        /// outputs, and the last is true only in the extension branches.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (GetEntityType() == null)
                {
                    if (this.ShowPathForOneResult)
                    {
                        return new OutcomeScenarioData[]
                        {
                        new OutcomeScenarioData("No Results"),
                        new OutcomeScenarioData("Result"),
                        new OutcomeScenarioData("Results")
                        };
                    }
                    return new OutcomeScenarioData[]
                    {
                    new OutcomeScenarioData("No Results"),
                    new OutcomeScenarioData("Results")
                    };
                }
                else
                {
                    if (GetExtensionType() == null)
                    {
                        if (this.ShowPathForOneResult)
                        {
                            return new OutcomeScenarioData[]
                            {
                            new OutcomeScenarioData("No Results"),
                            new OutcomeScenarioData("Result", new TorveNor.Design.Flow.Mapping.DataDescription[]
                            {
                                new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResult", false, false, false)
                            }),
                            new OutcomeScenarioData("Results", new TorveNor.Design.Flow.Mapping.DataDescription[]
                            {
                                new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResults", true, false, false)
                            })
                            };
                        }
                        return new OutcomeScenarioData[]
                        {
                        new OutcomeScenarioData("No Results"),
                        new OutcomeScenarioData("Results", new TorveNor.Design.Flow.Mapping.DataDescription[]
                        {
                            new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResults", true, false, false)
                        })
                        };
                    }
                    if (this.ShowPathForOneResult)
                    {
                        return new OutcomeScenarioData[]
                        {
                                new OutcomeScenarioData("No Results"),
                                new OutcomeScenarioData("Result", new TorveNor.Design.Flow.Mapping.DataDescription[]
                                {
                                    new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResult", false, false, true),
                            new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetExtensionType()), "EntityExtensionResult", false, false, true)
                                }),
                                new OutcomeScenarioData("Results", new TorveNor.Design.Flow.Mapping.DataDescription[]
                                {
                                    new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResults", true, false, true),
                            new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetExtensionType()), "EntityExtensionResults", true, false, true)
                                })
                        };
                    }
                    return new OutcomeScenarioData[]
                    {
                            new OutcomeScenarioData("No Results"),
                            new OutcomeScenarioData("Results", new TorveNor.Design.Flow.Mapping.DataDescription[]
                            {
                                new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetEntityType()), "EntityResults", true, false, true),
                            new TorveNor.Design.Flow.Mapping.DataDescription(new QuameVex(GetExtensionType()), "EntityExtensionResults", true, false, true)
                            })
                    };
                }
            }
        }

        /// <summary>
        /// Defaults to true; Run passes its negation as the last Fetch argument.
        /// </summary>
        [WritableValue]
        private bool fastFetch = true;
        [PropertyClassification(70, "Fast Fetch", new string[] { "Entity Fetch Definition" })]
        public bool FastFetch
        {
            get
            {
                return this.fastFetch;
            }
            set
            {
                this.fastFetch = value;
            }
        }

        [PropertyClassification(71, "Fetch Edit Copy Of Entity", new string[] { "Entity Fetch Definition" })]
        public bool EditCopy
        {
            get
            {
                return this.editCopy;
            }
            set
            {
                this.editCopy = value;
            }
        }

        /// <summary>
        /// Builds and runs the query, then picks the outcome from the hit count and the
        /// single-result flag, writing the same output keys that OutcomeScenarios declares for that
        /// path.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            DynamicORM dynamicORM = new DynamicORM();
            // Starts from the select statement the base class builds from the step's criteria and
            // input data; sorting and the limit are layered on top of it.
            CompositeSelectStatement selectStatementForCriteria = base.GetSelectStatementForCriteria(data);
            if (!string.IsNullOrWhiteSpace(this.sortField))
            {
                string fieldName = base.GetFieldName(this.sortField);
                // OrderBy is indexed by the mapped field name, so the assignment replaces any
                // order already set for that field rather than adding a second one.
                selectStatementForCriteria.OrderBy[fieldName] = this.order;
            }
            if (this.limitResults != null)
            {
                selectStatementForCriteria.MaxResultSetSize = this.limitResults.Value;
            }
            // With fastFetch at its default of true, the last argument is false.
            IORMEntity[] results = dynamicORM.Fetch(this.GetEntityType(), selectStatementForCriteria, FetchDeletedEntities, !this.fastFetch);
            // A null and an empty result are treated alike: the "No Results" path is taken with no
            // outputs.
            if (results == null || results.Length == 0)
            {
                return new ResultData("No Results");
            }
            // Only when the flag is on does a single hit go here; with the flag off, one hit still
            // leaves through "Results" as a one-element array.
            if (this.ShowPathForOneResult && results.Length == 1)
            {
                Dictionary<string, object> singleResultOutputs = new Dictionary<string, object>();
                if (this.EditCopy)
                {
                    singleResultOutputs["EntityResult"] = results[0].GetEditCopy();
                }
                else
                {
                    singleResultOutputs["EntityResult"] = results[0];
                }
                if (this.GetExtensionType() != null)
                {
                    // The extension data lives on AbstractEntity, so a fetched object of any other
                    // type stops the step with a LoggedException naming that object.
                    if (!(results[0] is AbstractEntity))
                    {
                        throw new LoggedException(results[0]?.ToString() + " is not an entity type");
                    }
                    if (EditCopy)
                    {
                        singleResultOutputs["EntityExtensionResult"] = ((AbstractEntity)results[0]).ExtensionData.GetEditCopy();
                    }
                    else
                    {
                        singleResultOutputs["EntityExtensionResult"] = ((AbstractEntity)results[0]).ExtensionData;
                    }

                }
                return new ResultData("Result", singleResultOutputs);
            }
            // Reached for two or more hits, or for a single hit when the single-result flag is
            // off.
            Dictionary<string, object> resultsOutputs = new Dictionary<string, object>();
            if (EditCopy)
            {
                if (results != null)
                {
                    // Overwrites the fetched array in place, so EntityResults and the extension
                    // loop below both see the edit copies rather than the originals.
                    for (int i = 0; i < results.Length; i++)
                    {
                        results[i] = results[i].GetEditCopy();
                    }
                }
            }
            resultsOutputs["EntityResults"] = results;
            if (this.GetExtensionType() != null)
            {
                List<object> extensions = new List<object>();
                // Extensions are added in the same order as results, so index i of
                // EntityExtensionResults belongs to index i of EntityResults. Each entity is cast
                // to AbstractEntity to reach its ExtensionData.
                foreach (IORMEntity entity in results)
                {
                    if (EditCopy)
                    {
                        // The entity read here is already an edit copy when EditCopy is set, and
                        // its extension data is then copied again.
                        extensions.Add(((AbstractEntity)entity).ExtensionData.GetEditCopy());
                    }
                    else
                    {
                        extensions.Add(((AbstractEntity)entity).ExtensionData);
                    }
                }
                // Stored as an object array, matching the array form of EntityResults.
                resultsOutputs["EntityExtensionResults"] = extensions.ToArray();
            }
            return new ResultData("Results", resultsOutputs);
        }
    }
}
