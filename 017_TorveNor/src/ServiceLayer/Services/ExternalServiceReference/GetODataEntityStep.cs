/*
 * Defines a flow step that reads one entity from an OData service: either a singleton, or an entry
 * of an entity set picked by key values taken from the step's input data. The persisted settings
 * control whether navigation properties are expanded. The design-time members reflect over the
 * entity type from the inherited lookup, and most of them turn failures into empty arrays. Run
 * loads the service's generated assembly and creates a DataServiceContext. It narrows to the
 * entity, applies any expansion, then calls GetValue to execute the request and returns the entity
 * under one "Success" outcome.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference {
    [Writable]
    public class GetODataEntityStep : BaseODataStep, ISyncStep, IDataConsumer, IValidationSource {
        /// <summary>
        /// Master switch for expansion: while false, Run ignores the two fields below.
        /// </summary>
        [WritableValue]
        private bool includeRelatedEntities = false;
        /// <summary>
        /// When true (and includeRelatedEntities is true), every navigation property is expanded
        /// and navPropertiesToExpand is ignored.
        /// </summary>
        [WritableValue]
        private bool includeAllRelatedEntities = false;
        [WritableValue]
        private string[] navPropertiesToExpand = null;

        /// <summary>
        /// Chooses between a singleton read and a keyed read, and changes the step name, the
        /// required inputs and the output data name.
        /// </summary>
        [WritableValue]
        private bool isSingleton = false;
        /// <summary>
        /// For example, with EntitySetName "People" a keyed step is named "Get By Key From People"
        /// and a singleton step "Get People".
        /// </summary>
        public override string StepName => isSingleton ? ("Get " + EntitySetName) : ("Get By Key From " + EntitySetName);

        public GetODataEntityStep() {
        }

        /// <summary>
        /// Sets isSingleton, which the parameterless constructor leaves false.
        /// </summary>
        public GetODataEntityStep(string serviceRefId, string entitySetName, bool isSingleton) : base(serviceRefId, entitySetName) {
            this.isSingleton = isSingleton;
        }

        [PropertyClassification(0, "Include Related Entities", new string[] { "Settings" })]
        public bool IncludeRelatedEntities {
            get {
                return includeRelatedEntities;
            }
            set {
                includeRelatedEntities = value;
                OnPropertyChanged("IncludeRelatedEntities");
            }
        }

        /// <summary>
        /// Shown in the editor only while IncludeRelatedEntities is true.
        /// </summary>
        [PropertyClassification(1, "Include All Related Entities", new string[] { "Settings" })]
        [BooleanPropertyHidden(nameof(IncludeRelatedEntities), false)]
        public bool IncludeAllRelatedEntities {
            get {
                return includeAllRelatedEntities;
            }
            set {
                includeAllRelatedEntities = value;
                OnPropertyChanged("IncludeAllRelatedEntities");
            }
        }

        /// <summary>
        /// Shown only when related entities are included but not all of them; the checkbox choices
        /// come from AllNavProperties.
        /// </summary>
        [PropertyClassification(2, "Related Entities to Include", new string[] { "Settings" })]
        [BooleanPropertyHidden(nameof(IncludeRelatedEntities), false)]
        [BooleanPropertyHidden(nameof(IncludeAllRelatedEntities), true)]
        [CheckboxListEditor(nameof(AllNavProperties))]
        public string[] NavPropertiesToExpand {
            get {
                return navPropertiesToExpand;
            }
            set {
                navPropertiesToExpand = value;
                OnPropertyChanged("NavPropertiesToExpand");
            }
        }

        [PropertyHidden]
        public string[] AllNavProperties {
            get {
                // Any failure during reflection yields an empty list, so the editor still renders.
                try {
                    Type entityType = FindEntityType();
                    if (entityType == null) {
                        return new string[0];
                    }

                    return ODataUtility.FindNavPropertiesOnType(entityType).Select(x => x.Property.Name).ToArray();
                } catch {
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// Declares one input per key property, with the key's name and type; a singleton needs no
        /// input.
        /// </summary>
        public DataDescription[] InputData {
            get {
                try {
                    if (isSingleton) {
                        return new DataDescription[0];
                    }

                    Type entityType = FindEntityType();
                    if (entityType == null) {
                        return new DataDescription[0];
                    }

                    // For example, a composite key OrderId (int) and LineNo (int) produces two
                    // inputs named OrderId and LineNo.
                    return ODataUtility.FindKeysOfEntityType(entityType).Select(k => new DataDescription(k.PropertyType, k.Name)).ToArray();
                } catch {
                    return new DataDescription[0];
                }
            }
        }

        /// <summary>
        /// Unlike InputData and AllNavProperties, this getter has no try/catch around the type
        /// lookup.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios {
            get {
                Type entityType = FindEntityType();
                if (entityType == null) {
                    return new OutcomeScenarioData[0];
                }

                // Must produce the same name Run uses for its output: the singleton's name, or the
                // entity type's name for a keyed read.
                string dataName = isSingleton ? this.EntitySetName : entityType.Name;
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Success", new DataDescription(entityType, dataName, false))
                };
            }
        }

        private string SetOrSingleton {
            get {
                if (!isSingleton) {
                    return "entity set";
                }

                return "singleton";
            }
        }

        public ResultData Run(StepStartData data) {
            // find the assembly of the service
            Assembly assembly = this.ServiceRef.GetAssembly();

            // find the entity set info: type T for collection of type T
            ODataEntitySetInfo entitySetInfo = ODataUtility.FindEntitySetInAssembly(assembly, this.EntitySetName);
            // The null-conditional lets a missing set or singleton reach the LoggedException
            // below.
            Type entityType = entitySetInfo?.GetEntityType();
            if (entityType == null) {
                throw new LoggedException($"No {this.SetOrSingleton} named '{this.EntitySetName}' found on {this.ServiceRef.EntityName}");
            }

            // find the context of the service
            Type containerType = ODataUtility.FindContainerType(assembly, true);

            // create the context of the service
            DataServiceContext service = CreateContainer(containerType);
            // OverwriteChanges makes values loaded from the server replace any copies the context
            // already tracks.
            service.MergeOption = MergeOption.OverwriteChanges;

            object queryOrEntity;
            if (this.isSingleton) {
                queryOrEntity = entitySetInfo.Property.GetValue(service);
            } else {
                PropertyInfo[] keys = ODataUtility.FindKeysOfEntityType(entityType);
                if (keys.Length == 0) {
                    throw new LoggedException($"No keys found on entity type {entityType.FullName}");
                }

                // find all required keys that were not specified and return their missing key names in the error message
                PropertyInfo[] missingRequiredKeys = keys.Where(k => !data.Data.ContainsKey(k.Name) || data.Data[k.Name] == null).ToArray();
                if (missingRequiredKeys.Length > 0) {
                    throw new LoggedException($"The following required key values were not found: {string.Join(", ", missingRequiredKeys.Select(k => k.Name))}");
                }

                object queryObj = entitySetInfo.Property.GetValue(service);
                // The keyed path needs the property's value to be a DataServiceQuery, because the
                // ByKey overload is applied to it.
                if (!(queryObj is DataServiceQuery query)) {
                    throw new LoggedException($"Couldn't find entity set '{this.EntitySetName}' on type {containerType.FullName}");
                }

                // get the generated "ByKey" extension method that filters the query by a dictionary of key names and values
                MethodInfo byKeyMethod = assembly.GetTypes().First(x => x.Name == "ExtensionMethods").GetMethod("ByKey", new Type[] { entitySetInfo.Property.PropertyType, typeof(Dictionary<string, object>) });
                if (byKeyMethod == null) {
                    throw new LoggedException($"Couldn't filter by key for {this.EntitySetName}");
                }

                // For example, keys OrderId and LineNo with inputs 5 and 2 give the filter
                // {OrderId: 5, LineNo: 2}.
                Dictionary<string, object> filters = new Dictionary<string, object>();
                foreach (PropertyInfo keyInfo in keys) {
                    filters[keyInfo.Name] = data.Data[keyInfo.Name];
                }

                queryOrEntity = byKeyMethod.Invoke(null, new object[] { query, filters });
            }

            // Either branch can yield null: the singleton property value, or the ByKey result.
            if (queryOrEntity == null) {
                throw new LoggedException($"Couldn't find {this.SetOrSingleton} '{this.EntitySetName}' on type {containerType.FullName}");
            }

            // When including all, a null list is passed; with a specific selection, a null or
            // empty list means no expansion at all (validation warns about this).
            if (this.includeRelatedEntities) {
                if (this.includeAllRelatedEntities) {
                    queryOrEntity = ODataUtility.ExpandNavigationPropertiesOnQuery(queryOrEntity, this.EntitySetName, entityType, null);
                } else if (this.navPropertiesToExpand != null && this.navPropertiesToExpand.Length > 0) {
                    queryOrEntity = ODataUtility.ExpandNavigationPropertiesOnQuery(queryOrEntity, this.EntitySetName, entityType, this.navPropertiesToExpand);
                }
            }

            // GetValue is found by reflection because the query's concrete type depends on the
            // entity type; this call is what executes the request.
            object entity = queryOrEntity.GetType().GetMethod("GetValue").Invoke(queryOrEntity, null);
            string outputDataName = this.isSingleton ? this.EntitySetName : entityType.Name;
            return new ResultData("Success", new DataPair[] { new DataPair(outputDataName, entity) });
        }

        /// <summary>
        /// A missing entity type is fatal; choosing specific related entities without selecting any
        /// is only a warning tied to NavPropertiesToExpand.
        /// </summary>
        public ValidationIssue[] GetValidationIssues() {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (this.FindEntityType() == null) {
                issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
            }

            if (this.IncludeRelatedEntities) {
                if (!this.IncludeAllRelatedEntities) {
                    if (this.NavPropertiesToExpand == null || this.NavPropertiesToExpand.Length == 0) {
                        issues.Add(new ValidationIssue(this, "No related entities chosen", "", BreakLevel.Warning, nameof(NavPropertiesToExpand)));
                    }
                }
            }

            return issues.ToArray();
        }
    }
}
