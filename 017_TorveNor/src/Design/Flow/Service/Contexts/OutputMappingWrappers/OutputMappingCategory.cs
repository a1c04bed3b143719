/*
 * Holds the editor state for one output data item of a flow step and offers the ways its value can
 * be mapped out. The constructor fills three tables keyed by mapping-type string.
 * generatorFactories builds the child generators for a type, and its keys are the list of types
 * offered. saveFactories folds those children back into the mapping in GetFinalMapping.
 * actionFactories holds named shortcuts for each type, which ExecuteMappingAction runs. Converter
 * flows that take this data as their only input become categorized "Run Converter Flow" entries
 * and shortcuts. While "Change Value" is selected and validation reports code 42, converters whose
 * output fits the target path are added as suggestions, and they are removed again when that type
 * is left.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts.Common;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal sealed class OutputMappingCategory : MappingCategoryBase<IOutputMapping>, ICategoryGeneratorWithConverter<IOutputMapping>
    {
        private static Log LOG = new Log("FlowEdit");
        /// <summary>
        /// Static cache shared by every instance: it maps a converter behavior type name to the
        /// Category of that behavior. This way each behavior type is instantiated only on its first
        /// lookup. The shown code never clears it.
        /// </summary>
        private static Dictionary<string, string> converterFlowBehaviorCategoryList = new Dictionary<string, string>();

        /// <summary>
        /// Mapping-type key to the action that adds child generators for that type.
        /// AddMappingGenerator looks up this table, and GetMappingTypes lists its keys.
        /// </summary>
        private Dictionary<string, Action<OutputMappingCategory>> generatorFactories;
        /// <summary>
        /// Mapping-type key to the action that writes the child generators back into the mapping.
        /// Only types with child state have an entry here.
        /// </summary>
        private Dictionary<string, Action<OutputMappingCategory, IGenerator[]>> saveFactories;
        /// <summary>
        /// Mapping type to a table of named shortcuts. Only the table of the current mapping type
        /// is reachable from ExecuteMappingAction.
        /// </summary>
        private Dictionary<string, Dictionary<string, Action<OutputMappingCategory>>> actionFactories;

        /// <summary>
        /// The label falls back to data.Name when DisplayName is null, empty or whitespace.
        /// </summary>
        internal OutputMappingCategory(ICategoryGenerator parent, DataDescription data, IOutputMapping mapping) : this(parent, data, mapping, string.IsNullOrWhiteSpace(data.DisplayName) ? data.Name : data.DisplayName) { }
        
        internal OutputMappingCategory(ICategoryGenerator parent, DataDescription data, IOutputMapping mapping, string label) : base(parent, data, mapping, label)
        {
            this.generatorFactories = new Dictionary<string, Action<OutputMappingCategory>>();
            this.saveFactories = new Dictionary<string, Action<OutputMappingCategory, IGenerator[]>>();
            this.actionFactories = new Dictionary<string, Dictionary<string, Action<OutputMappingCategory>>>();

            this.generatorFactories.Add("Change Value", OutputChangeValueProperty.CreateGenerator);

            // "Expose Properties" is offered only for a single value (not a list) that has
            // readable sub-elements, because its generators create one child per sub-element.
            if (!data.IsList && data.HasReadableSubElements)
            {
                this.generatorFactories.Add("Expose Properties", OutputObjectBuilder.CreateGenerators);
                this.saveFactories.Add("Expose Properties", OutputObjectBuilder.UpdateMapping);
            }

            this.generatorFactories.Add("Rename", OutputRenameProperty.CreateGenerator);
            this.generatorFactories.Add("Reference", OutputReferenceProperty.CreateGenerator);
            // "Ignore" and "Pass Through" get no-op actions, so they still appear as keys and
            // AddMappingGenerator finds them, but they produce no child editors.
            this.generatorFactories.Add("Ignore", x => { });
            this.generatorFactories.Add("Pass Through", x => { });
            this.generatorFactories.Add("Run Converter Flow", RunConverterBuilder.CreateGenerators<IOutputMapping>);

            this.saveFactories.Add("Run Converter Flow", RunConverterBuilder.UpdateMapping<IOutputMapping>);

            // The array types are offered only when the data is a list.
            if (data.IsList)
            {
                this.generatorFactories.Add("Array - First Item", OutputFirstArrayItemProperty.CreateGenerators);
                this.saveFactories.Add("Array - First Item", OutputFirstArrayItemProperty.UpdateMapping);
                this.generatorFactories.Add("Array - Last Item", OutputLastArrayItemProperty.CreateGenerators);
                this.saveFactories.Add("Array - Last Item", OutputLastArrayItemProperty.UpdateMapping);
            }

            var converters = this.GetConvertersFromData(data);
            var flowShortcuts = new Dictionary<string, Action<OutputMappingCategory>>();

            if (converters == null)
            {
                // There are no converter flows.
                converters = new ElementRegistration[0];
            }
            foreach (ElementRegistration registration in converters)
            {
                string categoryName = null;
                // On a cache hit the behavior type is not resolved or instantiated again.
                if (converterFlowBehaviorCategoryList.ContainsKey(registration.BehaviorType))
                {
                    categoryName = converterFlowBehaviorCategoryList[registration.BehaviorType];
                }
                else
                {
                    // The behavior type is resolved by full name and created through its
                    // parameterless constructor only to read its Category. A failure to create or
                    // cast it propagates out of the constructor.
                    var flowBehavior = (ConverterFlowBehavior)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(registration.BehaviorType, true));
                    categoryName = flowBehavior.Category;
                    converterFlowBehaviorCategoryList[registration.BehaviorType] = categoryName;
                }
                // Example: category "Dates" and entity "ToIso" give the key "Dates|~|Run Converter
                // Flow+ToIso". The "|~|" and "+" separators are part of the key.
                string key = $"{categoryName}|~|Run Converter Flow+{registration.EntityName}";
                // Extra check because there can be multiple converters the have the same name.
                if (this.generatorFactories.ContainsKey(key))
                {
                    LOG.Warn("You have two converter flows with the same name in your system, so you may be using the wrong one.  {0}", registration.EntityName);
                    continue;
                }
                var helper = new ConverterFlowHelper()
                {
                    FlowId = registration.ComponentRegistrationId,
                };

                // Categorized keys use the same generator as the plain "Run Converter Flow" type.
                // The chosen flow itself is applied through the shortcut below.
                this.generatorFactories[key] = RunConverterBuilder.CreateGenerators<IOutputMapping>;
                // The shortcut is keyed by entity name alone, and its helper has an empty
                // DefaultPath, so running it only selects the flow.
                flowShortcuts[registration.EntityName] = helper.Set;
            }

            // The converter shortcuts sit under "Run Converter Flow", so ExecuteMappingAction
            // reaches them only while that type is current.
            this.actionFactories.Add("Run Converter Flow", flowShortcuts);

            // Builds the child generators for the initial mapping type. Passing an empty old type
            // then runs the base change handling without clearing anything, and computes
            // suggestions when the mapping is already Change Value.
            this.AddMappingGenerator(this.MappingType);
            this.OnMappingTypeChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the converter registrations that are non-null, have exactly one input, and whose
        /// single input matches data according to AreTypesEqual. The result is an array, possibly
        /// empty.
        /// </summary>
        private ElementRegistration[] GetConvertersFromData(DataDescription data)
        {
            return ConverterFlowBehavior.GetConverterFlows().Where(r =>
            {
                return r != null
                       && r.InputData != null && r.InputData.Length == 1
                       && AreTypesEqual(data, r.InputData[0]);
            }).ToArray();
        }

        /// <summary>
        /// Runs a shortcut from the current mapping type's table. An unknown type, a missing table
        /// or an unknown action name returns without doing anything.
        /// </summary>
        internal override void ExecuteMappingAction(string action)
        {
            string mType = this.MappingType;

            if (!this.actionFactories.ContainsKey(mType))
            {
                return;
            }
            var dict = this.actionFactories[mType];
            if (dict == null || !dict.ContainsKey(action))
            {
                return;
            }
            dict[action](this);
        }

        /// <summary>
        /// Old suggestions are cleared before the base handles the change. New ones are computed
        /// after it, only if the new mapping is a ChangeValueOutputMapping, so suggestions never
        /// carry over from an earlier selection.
        /// </summary>
        protected override void OnMappingTypeChanged(string oldMappingType)
        {
            if (oldMappingType == "Change Value")
            {
                this.ClearChangeValueConverters();
            }
            base.OnMappingTypeChanged(oldMappingType);
            if (this.GetMapping() as ChangeValueOutputMapping != null)
            {
                this.UpdateChangeValueConverters();
            }
        }

        /// <summary>
        /// Returns true only when validation reports an issue with code 42, whether or not any
        /// suggestion was found. It returns false when the mapping is not Change Value or no such
        /// issue exists.
        /// </summary>
        private Boolean UpdateChangeValueConverters()
        {
            var mapping = this.GetMapping() as ChangeValueOutputMapping;
            if (mapping == null)
            {
                return false;
            }
            var issues = mapping.GetValidationIssues(this.GetFlowStep(), this.Data);
            // A null issue list is treated as empty.
            issues = issues ?? new ValidationIssue[0];

            if (issues.FirstOrDefault(i => i != null && i.ValidationCode == 42) != null)
            {
                // find data type; kind of a hack, but it should work fine.
                DataDescription desc = null;
                try
                {
                    // Looks up the write-side data description at the current Change Value path.
                    // Any exception is swallowed and leaves desc null, in which case no
                    // suggestions are added, but the method still refreshes and returns true.
                    desc = this.GetFlowStep().GetDataDescriptionsForStep(DataDescriptionType.Write).GetDataDescription(this.ChangeValuePath, DataDescriptionType.Write, true);
                }
                catch { }

                if (desc != null)
                {
                    var expectedInput = this.Data;
                    // Suggestions are drawn from converters whose input matches this item's own
                    // data.
                    var converters = this.GetConvertersFromData(expectedInput);

                    foreach (var converter in converters ?? new ElementRegistration[0])
                    {
                        // A converter qualifies only with exactly one non-null outcome that
                        // carries exactly one non-null output. Anything else is skipped.
                        if (converter.OutcomeData == null || converter.OutcomeData.Length != 1)
                        {
                            continue;
                        }
                        if (converter.OutcomeData[0] == null)
                        {
                            // not sure how, but this has happened.
                            continue;
                        }
                        if (converter.OutcomeData[0].OutputData == null || converter.OutcomeData[0].OutputData.Length != 1)
                        {
                            continue;
                        }
                        if (converter.OutcomeData[0].OutputData[0] == null)
                        {
                            // same, not sure how this could be null, but it is.
                            continue;
                        }
                        // The converter's single output must match the data at the target path.
                        if (AreTypesEqual(converter.OutcomeData[0].OutputData[0], desc))
                        {
                            // Example: a converter "ToIso" yields the key "Suggested
                            // Converters|~|Change Value+ToIso". ClearChangeValueConverters
                            // rebuilds the same key from the action name to remove it.
                            string key = $"Suggested Converters|~|Change Value+{converter.EntityName}";
                            // Suggestions that already exist are kept as they are, so they are
                            // not duplicated.
                            if (!this.generatorFactories.ContainsKey(key))
                            {
                                this.generatorFactories.Add(key, RunConverterBuilder.CreateGenerators<IOutputMapping>);
                                // The Change Value action table is created on demand, because
                                // ClearChangeValueConverters removes it entirely.
                                if (!this.actionFactories.ContainsKey("Change Value") || this.actionFactories["Change Value"] == null)
                                {
                                    this.actionFactories["Change Value"] = new Dictionary<string, Action<OutputMappingCategory>>();
                                }
                                // DefaultPath makes the shortcut also set the converter's nested
                                // output to Change Value at the current path.
                                var helper = new ConverterFlowHelper()
                                {
                                    FlowId = converter.ComponentRegistrationId,
                                    DefaultPath = this.ChangeValuePath,
                                };

                                this.actionFactories["Change Value"][converter.EntityName] = helper.Set;
                            }
                        }
                    }
                }

                // Re-raises a change on the mapping property after the type list may have changed.
                if (this.propertyMapping != null)
                {
                    this.OnPropertyValueChanged(this.propertyMapping);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every suggestion key paired with an action name in the Change Value table. It
        /// then drops that table and re-raises the mapping property change.
        /// </summary>
        private void ClearChangeValueConverters()
        {
            if (this.actionFactories.ContainsKey("Change Value") == false)
            {
                return;
            }
            var dict = this.actionFactories["Change Value"];
            if (dict != null && dict.Count > 0)
            {
                foreach (string key in dict.Keys)
                {
                    string catKey = "Suggested Converters|~|Change Value+" + key;
                    if (this.generatorFactories.ContainsKey(catKey))
                    {
                        this.generatorFactories.Remove(catKey);
                    }
                }
            }
            this.actionFactories.Remove("Change Value");

            if (this.propertyMapping != null)
            {
                this.OnPropertyValueChanged(this.propertyMapping);
            }
        }

        internal override string[] GetMappingTypes()
        {
            return this.generatorFactories.Keys.ToArray();
        }

        /// <summary>
        /// Types without a factory, and null factories, add no generators.
        /// </summary>
        protected override void AddMappingGenerator(string mappingType)
        {
            if (this.generatorFactories.ContainsKey(mappingType))
            {
                var action = this.generatorFactories[mappingType];
                action?.Invoke(this);
            }
        }

        /// <summary>
        /// Converts a concrete mapping class back to its type string, and must stay the inverse of
        /// CreateMapping. Categorized converter keys are never returned, so a
        /// RunStepOrFlowOutputMapping always reads as "Run Converter Flow". Any other class throws.
        /// </summary>
        protected override string GetMappingType(IOutputMapping mapping)
        {
            if (mapping as ChangeValueOutputMapping != null)
            {
                return "Change Value";
            }
            if (mapping as IgnoreOutputMapping != null)
            {
                return "Ignore";
            }
            if (mapping as PassThroughOutputMapping != null)
            {
                return "Pass Through";
            }
            if (mapping as PropertiesOutputMapping != null)
            {
                return "Expose Properties";
            }
            if (mapping as RenameOutputMapping != null)
            {
                return "Rename";
            }
            if (mapping as ReferenceOutputMapping != null)
            {
                return "Reference";
            }
            if (mapping as RunStepOrFlowOutputMapping != null)
            {
                return "Run Converter Flow";
            }
            if (mapping as ArrayFirstItemOutputMapping != null)
            {
                return "Array - First Item";
            }
            if (mapping is ArrayLastItemOutputMapping)
            {
                return "Array - Last Item";
            }
            throw new InvalidOperationException("Unknown output mapping type.");
        }

        protected override IOutputMapping CreateMapping(string mappingType)
        {
            // The scenario name is the parent's label only when the parent is an
            // OutcomeScenarioCategory. Otherwise it is empty.
            var outScenarioName = this.Parent is OutcomeScenarioCategory ? ((OutcomeScenarioCategory)this.Parent).Label : String.Empty;
            var outDataName = this.Data.Name;

            // Sets a static flag on OutputMappingBase that is shared by all mappings, not just
            // this one.
            OutputMappingBase.ReRunFlowValidation = true;
            IOutputMapping map = null;
            if (mappingType == "Change Value")
            {
                map = new ChangeValueOutputMapping(this.Data);
            }
            else if (mappingType == "Ignore")
            {
                map = new IgnoreOutputMapping();
            }
            else if (mappingType == "Pass Through")
            {
                map = new PassThroughOutputMapping(this.Data);
            }
            else if (mappingType == "Expose Properties")
            {
                map = new PropertiesOutputMapping();
            }
            else if (mappingType == "Rename")
            {
                map = new RenameOutputMapping(this.Data);
            }
            else if (mappingType == "Reference")
            {
                map = new ReferenceOutputMapping(this.Data);
            }
            else if (mappingType == "Run Converter Flow")
            {
                map = new RunStepOrFlowOutputMapping();
            }
            else if (mappingType == "Array - First Item")
            {
                map = new ArrayFirstItemOutputMapping(this.Data);
            }
            else if (mappingType == "Array - Last Item")
            {
                map = new ArrayLastItemOutputMapping(this.Data);
            }
            // Any type string not listed above throws instead of returning null.
            if (map == null)
            {
                throw new InvalidOperationException("Unknown or invalid output mapping type.");
            }
            // Every new mapping is stamped with the scenario, the data name, the type name (empty
            // when Data.Type is null) and the list flag.
            map.OutputScenarioName = outScenarioName;
            map.OutputDataName = outDataName;
            map.OutputDataTypeName = this.Data.Type != null ? this.Data.Type.Name : String.Empty;
            map.OutputDataIsList = this.Data.IsList;
            return map;
        }

        internal override IOutputMapping GetFinalMapping()
        {
            string mappingType = this.MappingType;
            if (this.saveFactories.ContainsKey(mappingType))
            {
                // Only children tagged with the current type are passed on, so generators owned by
                // another type are not saved into this mapping.
                this.saveFactories[mappingType]?.Invoke(this, this.Children.OfType<IMappingGenerator>().Where(mg => mg.OwnerMappingType == mappingType).ToArray());
            }
            return base.GetFinalMapping();
        }

        internal String ChangeValuePath
        {
            get
            {
                // The getter reads through TestCurrentMapping, while the setter requires the
                // current mapping to already be a ChangeValueOutputMapping and throws otherwise.
                var map = TestCurrentMapping<ChangeValueOutputMapping>("Change Value", false, true);
                return map.DataPath;
            }
            set
            {
                var mapping = this.GetMapping();
                var convMapping = mapping as ChangeValueOutputMapping;
                if (convMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                convMapping.DataPath = value;
                // After a new path is set, suggestions are rebuilt for it. If no code-42 issue
                // remains, the table is cleared again.
                this.ClearChangeValueConverters();
                if (this.UpdateChangeValueConverters() == false)
                {
                    this.ClearChangeValueConverters();
                }
            }
        }

        /// <summary>
        /// OutputObjectBuilder reads these sub-mappings to seed child categories and writes them
        /// back on save.
        /// </summary>
        internal IOutputMapping[] ExposedData
        {
            get
            {
                var map = TestCurrentMapping<PropertiesOutputMapping>("Expose Properties", false, true);
                return map.SubMappings;
            }
            set
            {
                var mapping = this.GetMapping();
                var notSMapping = mapping as PropertiesOutputMapping;
                if (notSMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                notSMapping.SubMappings = value;
            }
        }

        internal String NewName
        {
            get
            {
                var map = TestCurrentMapping<RenameOutputMapping>("Rename", false, true);
                return map.DataName;
            }
            set
            {
                var mapping = this.GetMapping();
                var newMapping = mapping as RenameOutputMapping;
                if (newMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                newMapping.DataName = value;
            }
        }

        /// <summary>
        /// Stored in the DataName of the ReferenceOutputMapping. OutputReferenceProperty reads and
        /// writes it.
        /// </summary>
        internal String ReferenceName
        {
            get
            {
                var map = TestCurrentMapping<ReferenceOutputMapping>("Reference", false, true);
                return map.DataName;
            }
            set
            {
                var mapping = this.GetMapping();
                var newMapping = mapping as ReferenceOutputMapping;
                if (newMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                newMapping.DataName = value;
            }
        }

        /// <summary>
        /// The setter replaces the single sub-mapping of the first-item mapping and throws if
        /// another mapping type is current.
        /// </summary>
        internal IOutputMapping ArrayFirstMapping
        {
            get
            {
                var map = TestCurrentMapping<ArrayFirstItemOutputMapping>("Array - First Item", false, true);
                return map.SubMapping;
            }
            set
            {
                var mapping = this.GetMapping();
                var findex = mapping as ArrayFirstItemOutputMapping;
                if (findex == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                findex.SubMapping = value;
            }
        }


        internal IOutputMapping ArrayLastMapping
        {
            get
            {
                var map = TestCurrentMapping<ArrayLastItemOutputMapping>("Array - Last Item", false, true);
                return map.SubMapping;
            }
            set
            {
                var mapping = this.GetMapping();
                var findex = mapping as ArrayLastItemOutputMapping;
                if (findex == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                findex.SubMapping = value;
            }
        }

        /// <summary>
        /// True only for the plain "Run Converter Flow" key, not for categorized converter keys.
        /// </summary>
        public override bool IsInRunConverterMode
        {
            get { return this.MappingType == "Run Converter Flow"; }
        }

        public override String RunFlowId
        {
            // Unlike the NewName and ReferenceName setters, this setter reports the change through
            // CurrentMappingPropertiesChanged.
            get { return TestCurrentMapping<RunStepOrFlowOutputMapping>("Run Converter Flow", false, true).TargetId; }
            set
            {
                var mapping = this.GetMapping();
                var radrMapping = mapping as RunStepOrFlowOutputMapping;
                if (radrMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                radrMapping.TargetId = value;
                this.CurrentMappingPropertiesChanged();
            }
        }

        /// <summary>
        /// The mappings of the items of an "Array - Items" mapping, one per item index.
        /// </summary>
        internal IOutputMapping[] ArrayItemsMappings
        {
            get { return TestCurrentMapping<ArrayOutputMapping>("Array - Items", false, true).SubMappings; }
            set
            {
                var arrayMapping = this.GetMapping() as ArrayOutputMapping;
                if (arrayMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                arrayMapping.SubMappings = value;
                this.CurrentMappingPropertiesChanged();
            }
        }

        public override IOutputMapping[] RunFlowMappings
        {
            // A null target mapping list is returned as an empty array.
            get { return TestCurrentMapping<RunStepOrFlowOutputMapping>("Run Converter Flow", false, true).TargetOutputMappings ?? new IOutputMapping[0]; }
            set
            {
                var mapping = this.GetMapping();
                var radrMapping = mapping as RunStepOrFlowOutputMapping;
                if (radrMapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                radrMapping.TargetOutputMappings = value;
                this.CurrentMappingPropertiesChanged();
            }
        }

        public override IOutputMapping ConverterMapping
        {
            get
            {
                return this.TestCurrentMapping<RunStepOrFlowOutputMapping>("Run Converter Flow", false, false);
            }
        }

        /// <summary>
        /// Holds a converter flow id, and optionally a path, for a shortcut. Its Set method is the
        /// action stored in actionFactories.
        /// </summary>
        private sealed class ConverterFlowHelper
        {
            public ConverterFlowHelper()
            {
                this.DefaultPath = string.Empty;
            }

            internal string FlowId { get; set; }
            internal string DefaultPath { get; set; }

            internal void Set(OutputMappingCategory node)
            {
                // The node is switched to "Run Converter Flow" before its children are searched
                // for the selector.
                node.MappingType = "Run Converter Flow";
                var cat = node.Children.OfType<RunConverterSelectorProperty<IOutputMapping>>().FirstOrDefault();

                // When a selector child exists, the flow is set through it. Otherwise RunFlowId is
                // set directly and RunConverterBuilder is told the flow id changed.
                if (cat != null)
                {
                    cat.Value = this.FlowId;
                }
                else
                {
                    node.RunFlowId = this.FlowId;
                    RunConverterBuilder.ChangedFlowId<IOutputMapping>(node, true);
                }

                // Only suggestions carry a DefaultPath. For them, the first nested
                // OutputMappingCategory below the node (excluding the node itself) is switched to
                // Change Value and given that path.
                if (!string.IsNullOrWhiteSpace(this.DefaultPath))
                {
                    var theNode = node.Descendants<OutputMappingCategory>().FirstOrDefault(n => n != node);

                    if (theNode != null)
                    {
                        theNode.MappingType = "Change Value";

                        // The path goes through the Change Value property child when present,
                        // which also raises its value change. Otherwise it is set on
                        // ChangeValuePath directly.
                        var changeValueProperty = theNode.Children.OfType<OutputChangeValueProperty>().FirstOrDefault();

                        if (changeValueProperty != null)
                        {
                            changeValueProperty.Value = this.DefaultPath;
                        }
                        else
                        {
                            theNode.ChangeValuePath = this.DefaultPath;
                        }
                    }
                }
            }
        }
    }
}
