/*
 * Builds the design-time editor node for one flow-step input: it offers the ways the input can be
 * filled, keeps the chosen mapping object, and creates the child editors each way needs. The
 * constructor registers three tables keyed by mapping-type name: generator factories that build
 * child editors, save factories that write child edits back into the mapping, and named actions.
 * The set of names depends on the input's data: whether it is a list, whether it has writable
 * sub-elements, and whether its native type is DateTime or string. Converter flows whose single
 * output matches the data each add an extra "Run Converter" entry. While "Select From Flow" is
 * active, converters whose input matches the selected value are offered as suggestions and removed
 * again when the selection changes. CreateMapping and GetMappingType translate between the plain
 * type names and mapping classes, and GetFinalMapping runs the save factory before the mapping is
 * handed out.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Contexts.Common;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    internal sealed class InputMappingCategory : MappingCategoryBase<IInputMapping>, ICategoryGeneratorWithConverter<IInputMapping>
    {
        /// <summary>
        /// Cache from a converter behavior's type name to its Category text. It is static, so one
        /// instantiation per behavior type serves every node built later.
        /// </summary>
        private static Dictionary<string, string> converterFlowBehaviorCategoryList = new Dictionary<string, string>();
        /// <summary>
        /// Cache from a "typeName-IsList" key to the converter flows whose output fits that data.
        /// GetConvertersToData creates its dictionary on first use.
        /// </summary>
        private static ThreadVariable<Dictionary<string, ElementRegistration[]>> convertersForData = new("ConvertersForData");
        /// <summary>
        /// Mapping-type name to the action that adds that type's child editors to this node. The
        /// keys are also the list returned by GetMappingTypes, so an entry here is what makes a
        /// type selectable.
        /// </summary>
        private Dictionary<string, Action<InputMappingCategory>> generatorFactories = new Dictionary<string, Action<InputMappingCategory>>();
        /// <summary>
        /// Mapping-type name to the action that writes child editor values back into the mapping.
        /// Only types whose children hold part of the mapping have an entry; GetFinalMapping skips
        /// the others.
        /// </summary>
        private Dictionary<string, Action<InputMappingCategory, IGenerator[]>> saveFactories = new Dictionary<string, Action<InputMappingCategory, IGenerator[]>>();
        /// <summary>
        /// Two-level table: mapping-type name, then action name, then the handler.
        /// ExecuteMappingAction uses it, and it only finds handlers registered under the current
        /// mapping type.
        /// </summary>
        private Dictionary<string, Dictionary<string, Action<InputMappingCategory>>> actionFactories = new Dictionary<string, Dictionary<string, Action<InputMappingCategory>>>();

        /// <summary>
        /// Optional extra data description passed in by the creator. The only place this class
        /// reads it is the AnchorData property.
        /// </summary>
        private DataDescription anchorData;
        /// <summary>
        /// True only while the constructor's first OnMappingTypeChanged call runs. That call is
        /// made with an empty old type.
        /// </summary>
        private readonly bool initialLoad;
        /// <summary>
        /// Uses the data's DisplayName as the label, or its Name when DisplayName is null, empty or
        /// whitespace.
        /// </summary>
        internal InputMappingCategory(ICategoryGenerator parent, DataDescription data, IInputMapping mapping, DataDescription anchorData = null)
            : this(parent, data, mapping, (string.IsNullOrWhiteSpace(data.DisplayName) ? data.Name : data.DisplayName), anchorData)
        {
        }

        internal InputMappingCategory(ICategoryGenerator parent, DataDescription data, IInputMapping mapping, string label, DataDescription anchorData = null)
            : base(parent, data, mapping, label)
        {
            this.anchorData = anchorData;


            // A plain constant held for a DateTime input is swapped for a DateInputMapping, so the
            // node opens under the "Constant Date" type that such inputs offer instead of
            // "Constant".
            if (mapping != null && mapping is ConstantInputMapping && data.Type is QuameVex && DataUtilities.GetNativeType(data) == typeof(DateTime))
            {
                object value = ((ConstantInputMapping)mapping).Value;
                // A boxed DateTime keeps its value. A null or non-date value falls through to
                // DateTime.MinValue on the next line, so a constant of null becomes a date mapping
                // of DateTime.MinValue.
                if (value is DateTime?)
                    value = (((DateTime?)value).HasValue ? ((DateTime?)value).Value : DateTime.MinValue);
                mapping = new DateInputMapping { InputDataName = mapping.InputDataName, InputDataTypeName = mapping.InputDataTypeName, Value = value is DateTime ? (DateTime)value : DateTime.MinValue };
                SetMapping(mapping);
            }

            // If the data's type has no native type, or resolving it throws, construction stops
            // here. No factory is then registered, no child editor is built and GetMappingTypes
            // returns an empty array.
            try
            {
                if (data.Type is QuameVex && ((QuameVex)data.Type).ToNativeType() == null)
                {
                    return;
                }
            }
            catch { return; }

            // "Unknown", "Null", "Ignore" and "Current Date Time" register empty actions, because
            // these types need no child editors.
            generatorFactories.Add("Unknown", x =>
            {

            });

            // Only single (non-list) DateTime inputs get the two date-picker constants; every
            // other input gets the generic "Constant".
            if (!data.IsList && data.Type is QuameVex && ((QuameVex)data.Type).ToNativeType() == typeof(DateTime))
            {
                generatorFactories.Add("Constant Date", InputDateProperty.CreateDateGenerator);
                generatorFactories.Add("Constant Date and Time", InputDateProperty.CreateDateTimeGenerator);
            }
            else
            {
                generatorFactories.Add("Constant", InputConstantValueProperty.CreateGenerator);
            }

            generatorFactories.Add("Select From Flow", InputSelectValueProperty.CreateGenerator);

            // Build Data needs both a creator for the per-property editors and a save step that
            // folds their values back into the mapping.
            if (!data.IsList && data.HasWritableSubElements)
            {
                generatorFactories.Add("Build Data", InputObjectBuilder.CreateGenerators);
                saveFactories.Add("Build Data", InputObjectBuilder.UpdateMapping);
            }
            generatorFactories.Add("Null", x =>
            {

            });
            generatorFactories.Add("Ignore", x =>
            {

            });

            // List inputs get array building and array joining, each with "add", "clear" and "no
            // default" actions that work on the list items.
            if (data.IsList)
            {
                generatorFactories.Add("Build Array", InputArrayBuilder.CreateGenerators);
                saveFactories.Add("Build Array", InputArrayBuilder.UpdateMapping);
                actionFactories.Add("Build Array", new Dictionary<string, Action<InputMappingCategory>>
                {
                    { "add", InputArrayBuilder.AddListItem},
                    { "clear", InputArrayBuilder.RemoveAllListItems},
                    { "no default", InputArrayBuilder.SetMappingNoDefault}
                });

                generatorFactories.Add("Join Arrays", InputArrayConcatenator.CreateGenerators);
                saveFactories.Add("Join Arrays", InputArrayConcatenator.UpdateMapping);
                actionFactories.Add("Join Arrays", new Dictionary<string, Action<InputMappingCategory>>
                {
                    { "add", InputArrayConcatenator.AddListItem},
                    { "clear", InputArrayConcatenator.RemoveAllListItems},
                    { "no default", InputArrayConcatenator.SetMappingNoDefault}
                });
            }

            generatorFactories.Add("Run Converter", RunConverterBuilder.CreateGenerators);
            saveFactories.Add("Run Converter", RunConverterBuilder.UpdateMapping);

            // Text merging is offered only for single string inputs.
            if (!data.IsList && data.Type is QuameVex && ((QuameVex)data.Type).ToNativeType() == typeof(string))
            {
                generatorFactories.Add("Merge HTML Text", InputTextMergeHtmlMappingProperty.CreateGenerator);
                generatorFactories.Add("Merge Plain Text", InputTextMergePlainMappingProperty.CreateGenerator);
            }

            // Both DateTime and nullable DateTime single inputs can use Compute Date and Current
            // Date Time.
            if (!data.IsList && data.Type is QuameVex && (
                ((QuameVex)data.Type).ToNativeType() == typeof(DateTime) ||
                ((QuameVex)data.Type).ToNativeType() == typeof(DateTime?)))
            {
                generatorFactories.Add("Compute Date", InputComputeDateTypeProperty.CreateGenerators);
                saveFactories.Add("Compute Date", InputComputeDateTypeProperty.UpdateMapping);

                generatorFactories.Add("Current Date Time", x =>
                {

                });
            }

            // Converters are sorted by Name before the duplicate check below, so that order
            // decides which of two same-named flows is kept.
            var compatibleConvertersToThisData = GetConvertersToData(data).OrderBy(item => item.Name).ToArray();
            var actionHelpers = new Dictionary<string, Action<InputMappingCategory>>();
            foreach (var converterFlow in compatibleConvertersToThisData ?? new ElementRegistration[0])
            {
                // Helpers are keyed by EntityName. Skipping a repeat keeps only the first one in
                // Name order, and it also stops generatorFactories.Add from throwing on a
                // duplicate key.
                if (actionHelpers.ContainsKey(converterFlow.EntityName))
                {
                    new Log("Flow Engine").Warn("There are two converter flows for this type with the same name.  Only one will be shown");
                    continue;
                }

                string behaviorCategory = null;
                // The category is read once per behavior type name and then reused from the static
                // cache by every later node and converter.
                if (converterFlowBehaviorCategoryList.ContainsKey(converterFlow.BehaviorType))
                {
                    behaviorCategory = converterFlowBehaviorCategoryList[converterFlow.BehaviorType];
                }
                else
                {
                    // Resolves the behavior type by its full name and creates an instance only to
                    // read its Category.
                    var behaviorTypeInstance = (ConverterFlowBehavior)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(converterFlow.BehaviorType, true));
                    behaviorCategory = behaviorTypeInstance.Category;
                    converterFlowBehaviorCategoryList[converterFlow.BehaviorType] = behaviorCategory;
                }

                // The action, keyed by the flow's EntityName, switches this node to Run Converter
                // with that flow chosen.
                actionHelpers.Add(converterFlow.EntityName, new ConverterFlowHelper()
                {
                    FlowId = converterFlow.ComponentRegistrationId
                }.Set);

                // The key joins the category, the "|~|" separator, "Run Converter+" and the flow
                // name. For example, category "Text" and flow "ParseDate" give "Text|~|Run
                // Converter+ParseDate".
                var factoryName = behaviorCategory + "|~|Run Converter+" + converterFlow.EntityName;
                generatorFactories.Add(factoryName, RunConverterBuilder.CreateGenerators);
            }

            // Registered even when empty, so ExecuteMappingAction under "Run Converter" finds a
            // table, with the converter flow names as its action names.
            actionFactories.Add("Run Converter", actionHelpers);

            // Builds the current type's child editors. This has to come after every factory above
            // is registered, otherwise the lookup for the current type would miss.
            AddMappingGenerator(MappingType);
            try
            {
                // Runs the type-change logic once for the initial mapping. An empty array gets a
                // first item, and a select-value mapping gets its suggestions computed.
                initialLoad = true;
                OnMappingTypeChanged(String.Empty);
            }
            finally
            {
                initialLoad = false;
            }
        }
        /// <summary>
        /// Returns every registration whose BehaviorType is exactly ConverterFlowBehavior's full
        /// name. The cache named "AllConverterFlows" is given the same rule as an in-memory
        /// predicate and as a "behavior_type" where condition.
        /// </summary>
        internal static ElementRegistration[] GetConverterFlows()
        {
            return EntityCache<ElementRegistration>.GetCache("AllConverterFlows", er => er.BehaviorType == typeof(ConverterFlowBehavior).FullName, new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(ConverterFlowBehavior).FullName)).AllEntities;
        }
        /// <summary>
        /// Finds converter flows that produce a value of this data's type and list-ness, and caches
        /// the answer per type.
        /// </summary>
        private ElementRegistration[] GetConvertersToData(DataDescription data)
        {
            var converters = GetConverterFlows();
            // Data with no type matches nothing, and the result is not cached.
            if (data.Type == null)
            {
                return new ElementRegistration[0];
            }

            // For example, a non-list type named "String" gives the key "String-False" and a list
            // of it gives "String-True".
            var typeCacheKey = data.Type.GetTypeName() + "-" + data.IsList.ToString();
            if (convertersForData.Value == null)
            {
                convertersForData.Value = new Dictionary<string, ElementRegistration[]>();
            }

            if (convertersForData.Value.ContainsKey(typeCacheKey))
            {
                return convertersForData.Value[typeCacheKey];
            }

            // A flow qualifies only if it has exactly one outcome with exactly one output and
            // AreTypesEqual accepts that output against the data. Null entries at any level
            // exclude the flow.
            var result = converters.Where(r => r != null && r.OutcomeData != null && r.OutcomeData.Length == 1 && r.OutcomeData[0] != null && r.OutcomeData[0].OutputData != null && r.OutcomeData[0].OutputData.Length == 1 && AreTypesEqual(data, r.OutcomeData[0].OutputData[0])).ToArray();

            convertersForData.Value[typeCacheKey] = result;
            return result;
        }
        internal DataDescription AnchorData
        {
            get { return anchorData; }
        }
        /// <summary>
        /// The list includes the compound converter keys and any current suggestions, not only the
        /// plain type names.
        /// </summary>
        internal override string[] GetMappingTypes()
        {
            return generatorFactories.Keys.ToArray();
        }

        /// <summary>
        /// Holds a converter flow id, and optionally a selected flow value, so that a stored action
        /// can later set up a Run Converter mapping.
        /// </summary>
        class ConverterFlowHelper
        {
            internal string FlowId { get; set; }
            internal TorveNor.Design.Flow.Mapping.SelectValue.SelectValuePiece SelectedSequence { get; set; }

            /// <summary>
            /// Order matters here. The type is switched first so that the converter's child editors
            /// exist before they are looked up.
            /// </summary>
            internal void Set(InputMappingCategory node)
            {
                node.MappingType = "Run Converter";

                // When the selector editor exists, the id is set through it. Otherwise it is set
                // directly on the node and ChangedFlowId is called with the same flag as a
                // follow-up.
                var typeOptionsChildren = node.Children.OfType<RunConverterSelectorProperty<IInputMapping>>().FirstOrDefault();
                if (typeOptionsChildren != null)
                {
                    typeOptionsChildren.Value = FlowId;
                }
                else
                {
                    node.RunFlowId = FlowId;
                    RunConverterBuilder.ChangedFlowId(node, true);
                }

                // Only suggestions made under "Select From Flow" carry a sequence. The sequence is
                // moved into the converter's first nested input, so the value the user picked
                // becomes the converter's argument.
                if (SelectedSequence != null)
                {
                    var innerNode = node.Children.OfType<InputMappingCategory>().FirstOrDefault();

                    if (innerNode != null)
                    {
                        innerNode.MappingType = "Select From Flow";

                        var sequencePropNode = innerNode.Children.OfType<InputSelectValueProperty>().FirstOrDefault();
                        if (sequencePropNode != null)
                        {
                            sequencePropNode.Value = SelectedSequence;
                        }
                        else
                        {
                            innerNode.SelectedSequence = SelectedSequence;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the registered child-editor factory for the type. An unknown name or a null
        /// factory adds nothing.
        /// </summary>
        protected override void AddMappingGenerator(string mappingType)
        {
            if (generatorFactories.ContainsKey(mappingType))
            {
                var generatorFactory = generatorFactories[mappingType];
                if (generatorFactory != null)
                {
                    generatorFactory.Invoke(this);
                }
            }
        }

        protected override void OnMappingTypeChanged(string oldMappingType)
        {
            // Suggestions belong to Select From Flow, so they are dropped before the base class
            // switches away from it.
            if (oldMappingType == "Select From Flow")
            {
                ClearSelectValueConverters();
            }
            base.OnMappingTypeChanged(oldMappingType);
            var mapping = GetMapping();

            // A new Build Array or Join Arrays mapping with no items gets one item added, so the
            // editor never opens empty.
            if (mapping is ArrayInputMapping)
            {
                var arrayMappings = ((ArrayInputMapping)mapping).SubMappings;
                if (arrayMappings == null || arrayMappings.Length == 0)
                {
                    InputArrayBuilder.AddListItem(this);
                }
            }
            else if (mapping is ConcatArraysInputMapping)
            {
                var arrayMappings = ((ConcatArraysInputMapping)mapping).SubMappings;
                if (arrayMappings == null || arrayMappings.Length == 0)
                {
                    InputArrayConcatenator.AddListItem(this);
                }
            }
            else if (mapping is SelectValueInputMapping)
            {
                // Entering Select From Flow recomputes the converter suggestions for the current
                // selection.
                UpdateSelectValueConverters();
            }
        }


        /// <summary>
        /// Maps a plain mapping-type name to a new mapping object and stamps it with this input's
        /// name, type name and list flag. Compound converter keys and suggestion keys have no
        /// branch here.
        /// </summary>
        protected override IInputMapping CreateMapping(String mappingType)
        {
            IInputMapping value = null;
            if (mappingType == "Build Data")
            {
                value = new BuildDataInputMapping();
            }
            else if (mappingType == "Constant")
            {
                value = new ConstantInputMapping();
            }
            else if (mappingType == "Constant Date")
            {
                value = new DateInputMapping();
            }
            else if (mappingType == "Constant Date and Time")
            {
                value = new DateTimeInputMapping();
            }
            else if (mappingType == "Null")
            {
                value = new NullInputMapping();
            }
            else if (mappingType == "Ignore")
            {
                value = new IgnoreInputMapping();
            }
            else if (mappingType == "Run Converter")
            {
                value = new RunConverterInputMapping() { };
            }
            else if (mappingType == "Select From Flow")
            {
                value = new SelectValueInputMapping() { };
            }

            else if (mappingType == "Build Array")
            {
                value = new ArrayInputMapping();
            }
            else if (mappingType == "Join Arrays")
            {
                value = new ConcatArraysInputMapping();
            }
            else if (mappingType == "Merge Plain Text")
            {
                value = new MergeStringInputMapping() { MergeResultType = MergeDataType.PlainText };
            }
            else if (mappingType == "Merge HTML Text")
            {
                value = new MergeStringInputMapping() { MergeResultType = MergeDataType.Html };
            }
            else if (mappingType == "Current Date Time")
            {
                value = new CurrentDateInputMapping();
            }
            else if (mappingType == "Compute Date")
            {
                value = new ComputeDateInputMapping();
            }
            else
            {
                // Names without a branch throw instead of returning null.
                throw new InvalidOperationException("Unknown or invalid input mapping type.");
            }
            value.InputDataName = this.Data.Name;
            // The type name is left empty when the data has no type.
            value.InputDataTypeName = this.Data.Type != null ? this.Data.Type.Name : String.Empty;
            value.InputDataIsList = this.Data.IsList;
            return value;
        }

        /// <summary>
        /// Reverse of CreateMapping. The class of the mapping decides the name, and an unmatched
        /// class throws.
        /// </summary>
        protected override string GetMappingType(IInputMapping mapping)
        {
            if (mapping is BuildDataInputMapping)
            {
                return "Build Data";
            }
            else if (mapping is ConstantInputMapping)
            {
                return "Constant";
            }
            else if (mapping is DateInputMapping)
            {
                return "Constant Date";
            }
            else if (mapping is DateTimeInputMapping)
            {
                return "Constant Date and Time";
            }
            else if (mapping is NullInputMapping)
            {
                return "Null";
            }
            else if (mapping is IgnoreInputMapping)
            {
                return "Ignore";
            }
            else if (mapping is RunConverterInputMapping)
            {
                return "Run Converter";
            }
            else if (mapping is SelectValueInputMapping)
            {
                return "Select From Flow";
            }
            else if (mapping is ArrayInputMapping)
            {
                return "Build Array";
            }
            else if (mapping is ConcatArraysInputMapping)
            {
                return "Join Arrays";
            }
            else if (mapping is MergeStringInputMapping)
            {
                // Both merge types share one class, so MergeResultType splits them. Any value
                // other than Html is reported as plain text.
                if (((MergeStringInputMapping)mapping).MergeResultType == MergeDataType.Html)
                {
                    return "Merge HTML Text";
                }
                else
                {
                    return "Merge Plain Text";
                }
            }
            else if (mapping is CurrentDateInputMapping)
            {
                return "Current Date Time";
            }
            else if (mapping is ComputeDateInputMapping)
            {
                return "Compute Date";
            }

            throw new InvalidOperationException("Unknown input mapping type.");
        }

        /// <summary>
        /// The value is converted between client form and server form in both directions, with
        /// ChangeToServerValue when read and ChangeToClientValue when written.
        /// </summary>
        internal object ConstantValue
        {
            get
            {
                var result = TestCurrentMapping<ConstantInputMapping>("Constant", false);
                return ContextProviderCheckAndChangeValueHelper.ChangeToServerValue(result.Value);
            }
            set
            {
                // Like the other setters below, this throws InvalidOperationException unless the
                // current mapping already has the matching class. It does not switch the type.
                var mapping = GetMapping();
                if (!(mapping is ConstantInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((ConstantInputMapping)mapping).Value = ContextProviderCheckAndChangeValueHelper.ChangeToClientValue(value);
            }
        }

        internal DateTime DateValue
        {
            get
            {
                var result = TestCurrentMapping<DateInputMapping>("Constant Date", false);
                return result.Value;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is DateInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((DateInputMapping)mapping).Value = value;
            }
        }

        internal DateTime DateTimeValue
        {
            get
            {
                var result = TestCurrentMapping<DateTimeInputMapping>("Constant Date and Time", false);
                return result.Value;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is DateTimeInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((DateTimeInputMapping)mapping).Value = value;
            }
        }

        /// <summary>
        /// The name the step input is exposed under, for an "Expose Input" mapping.
        /// </summary>
        internal string ExposeAs
        {
            get
            {
                var result = TestCurrentMapping<ExposeInputMapping>("Expose Input", false);
                return result.ExposeAsName;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is ExposeInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((ExposeInputMapping)mapping).ExposeAsName = value;
            }
        }

        /// <summary>
        /// Holds the Root that the SelectedSequence setter replaced last.
        /// </summary>
        internal TorveNor.Design.Flow.Mapping.SelectValue.SelectValuePiece LastSelectedSequence { get; set; }
        internal TorveNor.Design.Flow.Mapping.SelectValue.SelectValuePiece SelectedSequence
        {
            get
            {
                var result = TestCurrentMapping<SelectValueInputMapping>("Select From Flow", false);
                return result.Root;
            }
            // Root must be replaced before UpdateSelectValueConverters runs, because that method
            // reads the new selection's last piece to find the value's type.
            set
            {
                var mapping = GetMapping() as SelectValueInputMapping;
                if (mapping == null)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                LastSelectedSequence = mapping.Root;
                mapping.Root = value;
                OnPropertyChanged("SelectedSequence");
                // No matching issue, or not a select mapping, means no suggestions, so any old
                // ones are cleared.
                if (!UpdateSelectValueConverters())
                {
                    ClearSelectValueConverters();
                }
            }
        }

        /// <summary>
        /// Rebuilds the "Suggested Converters" entries when the select mapping reports a validation
        /// issue with code 42. It returns true whenever that issue exists, even if nothing could be
        /// suggested.
        /// </summary>
        private bool UpdateSelectValueConverters()
        {
            if (!(GetMapping() is SelectValueInputMapping mapping))
            {
                return false;
            }
            // A null issue list is treated as empty.
            var typeMismatchIssue = (mapping.GetValidationIssues(this.GetFlowStep(), this.Data) ?? new ValidationIssue[0]).FirstOrDefault(i => i != null && i.ValidationCode == 42);
            if (typeMismatchIssue != null)
            {
                ClearSelectValueConverters();
                DataDescription lastType = null;
                try
                {
                    this.GetFlowStep().GetDataDescriptionsForStep(DataDescriptionType.Read); // We need to force the model to load for the select value piece type to get updated if we are currently on a branch step.
                    // The type of the selected value is the ResultDataDescription of the last
                    // piece in the sequence. Any exception here leaves it null, so no suggestions
                    // are added.
                    lastType = SelectedSequence.AsEnumerable().Last().ResultDataDescription;
                }
                catch { }

                if (lastType != null)
                {
                    var typeWeNeed = this.Data;
                    var compatibleConvertersToThisData = GetConvertersToData(typeWeNeed);

                    foreach (var converterFlow in compatibleConvertersToThisData ?? new ElementRegistration[0])
                    {
                        // Keeps converters that produce this input's data and take exactly one
                        // input whose type equals the selected value's type with the same
                        // list-ness.
                        if (converterFlow.InputData != null && converterFlow.InputData.Length == 1 && converterFlow.InputData[0] != null && converterFlow.InputData[0].Type != null && converterFlow.InputData[0].Type.Equals(lastType.Type) && converterFlow.InputData[0].IsList == lastType.IsList)
                        {
                            // For example, a flow named "ParseDate" gets the key "Suggested
                            // Converters|~|Select From Flow+ParseDate". ClearSelectValueConverters
                            // rebuilds the same key from the action name to remove it.
                            var factoryName = "Suggested Converters|~|Select From Flow+" + converterFlow.EntityName;
                            if (!generatorFactories.ContainsKey(factoryName))
                            {
                                generatorFactories.Add(factoryName, RunConverterBuilder.CreateGenerators);
                                if (!actionFactories.ContainsKey("Select From Flow"))
                                {
                                    actionFactories["Select From Flow"] = new Dictionary<string, Action<InputMappingCategory>>();
                                }
                                // Captures the current selection so that Set can move it into the
                                // converter's input.
                                actionFactories["Select From Flow"][converterFlow.EntityName] = new ConverterFlowHelper()
                                {
                                    FlowId = converterFlow.ComponentRegistrationId,
                                    SelectedSequence = SelectedSequence
                                }.Set;
                            }
                        }
                    }
                }

                // Notifies through propertyMapping only when it is set.
                if (propertyMapping != null)
                {
                    OnPropertyValueChanged(propertyMapping);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes every suggestion key built from the names under "Select From Flow", then drops
        /// that action table. It does nothing when no table exists.
        /// </summary>
        private void ClearSelectValueConverters()
        {
            if (actionFactories.ContainsKey("Select From Flow"))
            {
                var dic = actionFactories["Select From Flow"];
                if (dic != null && dic.Count > 0)
                {
                    foreach (var item in dic.Keys)
                    {
                        // The generator key is rebuilt from the action name, so the two tables
                        // stay in step.
                        var factoryName = "Suggested Converters|~|Select From Flow+" + item;
                        if (generatorFactories.ContainsKey(factoryName))
                        {
                            generatorFactories.Remove(factoryName);
                        }
                    }
                }
                actionFactories.Remove("Select From Flow");
                if (propertyMapping != null)
                {
                    OnPropertyValueChanged(propertyMapping);
                }
            }
        }

        internal IInputMapping[] BuildSubMappings
        {
            get
            {
                var result = TestCurrentMapping<BuildDataInputMapping>("Build Data", false);
                return result.SubMappings;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is BuildDataInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }

                ((BuildDataInputMapping)mapping).SubMappings = value;
            }
        }

        internal string[] BuildProperties
        {
            get
            {
                var result = TestCurrentMapping<BuildDataInputMapping>("Build Data", false);
                return result.SelectedProperties;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is BuildDataInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }

                ((BuildDataInputMapping)mapping).SelectedProperties = value;
            }
        }

        internal IInputMapping[] ArraySubMappings
        {
            get
            {
                var result = TestCurrentMapping<ArrayInputMapping>("Build Array", false);
                return result.SubMappings;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is ArrayInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }

                ((ArrayInputMapping)mapping).SubMappings = value;
            }
        }
        internal IInputMapping[] ConcatArraysSubMappings
        {
            get
            {
                var result = TestCurrentMapping<ConcatArraysInputMapping>("Join Arrays", false);
                return result.SubMappings;
            }
            set
            {
                var mapping = GetMapping();
                if (!(mapping is ConcatArraysInputMapping))
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }

                ((ConcatArraysInputMapping)mapping).SubMappings = value;
            }
        }
        /// <summary>
        /// Reads return an empty string when no converter flow id is set.
        /// </summary>
        public override string RunFlowId
        {
            get
            {
                var result = TestCurrentMapping<RunConverterInputMapping>("Run Converter", false);
                return result.ConverterFlowId ?? String.Empty;
            }
            set
            {
                // Writing an id switches the node to Run Converter first. The cast below relies on
                // the type switch leaving a RunConverterInputMapping in place; otherwise it throws
                // InvalidCastException.
                if (!(GetMapping() is RunConverterInputMapping))
                {
                    MappingType = "Run Converter";
                }
                ((RunConverterInputMapping)GetMapping()).ConverterFlowId = value;
                CurrentMappingPropertiesChanged();
                OnPropertyValueChanged(propertyMapping);
            }
        }

        /// <summary>
        /// Reads return an empty array instead of null. Writing switches the type the same way
        /// RunFlowId does.
        /// </summary>
        public override IInputMapping[] RunFlowMappings
        {
            get
            {
                var result = TestCurrentMapping<RunConverterInputMapping>("Run Converter", false);
                return result.ConverterFlowMappings ?? new IInputMapping[0];
            }
            set
            {
                if (!(GetMapping() is RunConverterInputMapping))
                {
                    MappingType = "Run Converter";
                }
                ((RunConverterInputMapping)GetMapping()).ConverterFlowMappings = value;
                CurrentMappingPropertiesChanged();
            }
        }

        public override bool IsInRunConverterMode
        {
            get { return MappingType == "Run Converter"; }
        }

        public override IInputMapping ConverterMapping
        {
            get
            {
                var result = TestCurrentMapping<RunConverterInputMapping>("Run Converter", false, false);
                return result;
            }
        }


        /* Selectors for Input Mapping Types */
        public String MergedHtmlText
        {
            get
            {
                var mapping = TestCurrentMapping<MergeStringInputMapping>("Merge HTML Text", false);
                return mapping.MergeString ?? String.Empty;
            }
            // Both merge types share one class, so the setter also checks the type name to keep
            // Plain text from being written through the HTML property.
            set
            {
                var mapping = GetMapping();
                if ((mapping is MergeStringInputMapping) == false || MappingType != "Merge HTML Text")
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((MergeStringInputMapping)mapping).MergeString = value;
            }
        }

        public String MergedPlainText
        {
            get
            {
                var mapping = TestCurrentMapping<MergeStringInputMapping>("Merge Plain Text", false);
                return mapping.MergeString ?? String.Empty;
            }
            // Rejects a plain-text write while the mapping class matches but the current type is
            // "Merge HTML Text".
            set
            {
                var mapping = GetMapping();
                if ((mapping is MergeStringInputMapping) == false || MappingType != "Merge Plain Text")
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((MergeStringInputMapping)mapping).MergeString = value;
            }
        }

        public ComputeDateType ComputeDateType
        {
            get
            {
                var mapping = TestCurrentMapping<ComputeDateInputMapping>("Compute Date", false);
                return mapping.ComputeType;
            }
            // Compute Date has one mapping class, so these setters check only the class.
            set
            {
                var mapping = GetMapping();
                if ((mapping is ComputeDateInputMapping) == false)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((ComputeDateInputMapping)mapping).ComputeType = value;
            }
        }

        public IInputMapping ComputeDateStartMapping
        {
            get
            {
                var mapping = TestCurrentMapping<ComputeDateInputMapping>("Compute Date", false);
                return mapping.DateTimeMapping;
            }
            set
            {
                var mapping = GetMapping();
                if ((mapping is ComputeDateInputMapping) == false)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((ComputeDateInputMapping)mapping).DateTimeMapping = value;
            }
        }

        public IInputMapping ComputeDateOffsetMapping
        {
            get
            {
                var mapping = TestCurrentMapping<ComputeDateInputMapping>("Compute Date", false);
                return mapping.OffsetMapping;
            }
            set
            {
                var mapping = GetMapping();
                if ((mapping is ComputeDateInputMapping) == false)
                {
                    throw new InvalidOperationException("Invalid mapping type.");
                }
                ((ComputeDateInputMapping)mapping).OffsetMapping = value;
            }
        }

        /* Input Mapping Type Specific Logic */

        internal override IInputMapping GetFinalMapping()
        {
            var mappingType = MappingType;
            // Before the base mapping is returned, the current type's save factory folds in its
            // child editors' edits. Only children whose OwnerMappingType equals the current type
            // are passed, so editors left over from another type are ignored. Types without a save
            // factory return the base result unchanged.
            if (saveFactories.ContainsKey(mappingType))
            {
                var saveFactory = saveFactories[mappingType];
                if (saveFactory != null)
                {
                    var saveFactory1 = saveFactory;
                    var saveFactory2 = this;
                    var saveFactory3 = Children.OfType<IMappingGenerator>().Where(mg => mg.OwnerMappingType == mappingType).ToArray();
                    saveFactory1.Invoke(saveFactory2, saveFactory3);
                }
            }
            return base.GetFinalMapping();
        }

        /// <summary>
        /// Looks up the handler by current mapping type, then by action name; a miss at either
        /// level does nothing. For example, type "Build Array" with action "add" calls
        /// InputArrayBuilder.AddListItem(this).
        /// </summary>
        internal override void ExecuteMappingAction(string action)
        {
            var currentMappingType = this.MappingType;
            var currentActions = this.actionFactories;
            if (!currentActions.ContainsKey(currentMappingType))
            {
                return;
            }
            var subActions = currentActions[currentMappingType];
            if (subActions == null || !subActions.ContainsKey(action))
            {
                return;
            }
            subActions[action].Invoke(this);
        }

        /// <summary>
        /// Only "remove" is handled. The node removes itself from whichever array editor, the
        /// builder or the concatenator, reports it as one of its items. Other actions are ignored.
        /// </summary>
        internal override void ExecuteAction(string action)
        {
            if (action == "remove")
            {
                if (InputArrayBuilder.GetArrayItemInfo(this) != null)
                {
                    InputArrayBuilder.RemoveListItem(this);
                }
                else if (InputArrayConcatenator.GetArrayItemInfo(this) != null)
                {
                    InputArrayConcatenator.RemoveListItem(this);
                }
                return;
            }
        }

        /// <summary>
        /// With a converter flow chosen, the text is the type name followed by the mapping's
        /// ToString() in square brackets. Otherwise it is only the type name.
        /// </summary>
        public override string GetMappingValueString()
        {
            if (GetMapping() is RunConverterInputMapping runConverter && !String.IsNullOrEmpty(runConverter.ConverterFlowId))
            {
                return MappingType + " [" + runConverter.ToString() + "]";
            }
            return MappingType;
        }


    }
}
