/*
 * Builds and maintains the editors under an input mapping category. These are a child category for
 * each writable child data item, a selector that limits which children appear, and property
 * editors for a select-from-flow path and for merged plain or HTML text. CreateGenerators reads
 * the writable, non-read-only child descriptions and adds a selector when there are 35 or more.
 * UpdateMappings then adds a child category for each selected description and removes children
 * that are no longer selected. When the selector's edit completes, UpdateGenerators reruns that
 * reconciliation from the stored BuildProperties, and UpdateMapping gathers each child's final
 * mapping back into BuildSubMappings.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    internal static class InputObjectBuilder
    {
        /// <summary>
        /// Returns without adding children when the parent has no writable child descriptions;
        /// GetDataDescriptions yields an empty array rather than null in that case.
        /// </summary>
        internal static void CreateGenerators(InputMappingCategory parent)
        {
            DataDescription[] childData = GetDataDescriptions(parent);
            if (childData == null)
                return;
            if (childData.Length == 0)
                return;

            IInputMapping[] mappings = parent.BuildSubMappings ?? new IInputMapping[] { };
            List<string> selectedProperties = null;
            // Below 35 descriptions selectedProperties stays null, so every description gets a
            // child; at 35 or more only the selected entries do.
            if (childData.Length >= 35)
            {
                selectedProperties = new List<string>(parent.BuildProperties ?? new string[] { });
                // Seeds the selection only when none is stored, using mappings that are not ignore
                // mappings. If none of them match a description, BuildProperties is left as it was
                // and no children are added until the user picks some.
                if (selectedProperties.Count == 0)
                {
                    foreach(IInputMapping mapping in mappings.Where(m=>!(m is IgnoreInputMapping)))
                    {
                        // Mappings are matched to descriptions by Name, but the stored selection
                        // uses the key built by FindNonEmpty from DisplayName and Name.
                        DataDescription data = childData.FirstOrDefault(d => d != null && d.Name == mapping.InputDataName);
                        if (data != null)
                            selectedProperties.Add(StringUtils.FindNonEmpty(data.DisplayName, data.Name));
                    }
                    if(selectedProperties.Count>0)
                        parent.BuildProperties = selectedProperties.ToArray();
                }
                // Checks for an existing selector so that repeated calls add no second one.
                if(parent.Children.OfType<InputObjectBuilderSelectorProperty>().Count()==0)
                    parent.AddGenerator(new InputObjectBuilderSelectorProperty(parent));
            }
            UpdateMappings(parent, childData, mappings, selectedProperties);
        }
        private static void UpdateMappings(InputMappingCategory parent)
        {
            // Passes a non-null list even when BuildProperties is null, so on this path every
            // child is filtered by the stored selection, whatever the number of descriptions.
            UpdateMappings(parent, GetDataDescriptions(parent), parent.BuildSubMappings, (parent.BuildProperties ?? new string[] { }).ToList());
        }
        private static void UpdateMappings(InputMappingCategory parent, DataDescription[] childData, IInputMapping[] mappings, List<string> selectedProperties)
        {
            // The index i also sets each new child's SortKey, which keeps children in description
            // order.
            for (int i = 0; i < childData.Length; i++)
            {
                DataDescription currentData = childData[i];
                if (currentData == null)
                    continue;
                // A null selection includes everything; otherwise the key must equal an entry, in
                // the same form as the selector's Available list.
                var hasProperty = selectedProperties == null || selectedProperties.Contains(StringUtils.FindNonEmpty(currentData.DisplayName, currentData.Name));
                // An existing child is found by Data equality with the description.
                var property = parent.Children.OfType<InputMappingCategory>().Where(child => child.Data.Equals(currentData)).FirstOrDefault();
                // Only adds or removes children; a child that is still selected is left in place,
                // so edits to its mapping survive.
                if (!hasProperty && property != null)
                    parent.RemoveGenerator(property);
                else if (hasProperty && property == null)
                {
                    // Reuses the stored sub-mapping whose InputDataName equals the description's
                    // Name; if there is none, an IgnoreInputMapping for that name is created.
                    IInputMapping mapping = mappings!=null?mappings.FirstOrDefault(m => m != null && m.InputDataName == currentData.Name):null;
                    if (mapping == null)
                        mapping = new IgnoreInputMapping() { InputDataName = currentData.Name };
                    // SortKey example: the description at index 2 gets 202, so it sorts after the
                    // one at index 1 (201).
                    parent.AddGenerator(new InputMappingCategory(parent, currentData, mapping,null) { OwnerMappingType="Build Data",SortKey=200+i });
                }
            }
        }

        internal static DataDescription[] GetDataDescriptions(InputMappingCategory parent)
        {
            DataDescription data = parent.Data;
			// Returns an empty array rather than null, so callers can iterate without a null
			// check.
			if (!data.HasWritableSubElements)
				return new DataDescription[] { };

			var childData = DataUtilities.GetDataDescriptions(data, DataDescriptionType.Write, true, -1);

            if (childData == null || childData.Length == 0)
                return new DataDescription[] { };
            // Drops null and read-only descriptions, so only writable children reach the builders
            // and the selector.
            childData = childData.Where(d => d != null && !d.IsReadOnly).ToArray();
            return childData;
        }

        internal static void UpdateMapping(InputMappingCategory parent, IGenerator[] generators)
        {
            // Only InputMappingCategory generators contribute, so the selector itself never adds
            // an entry; null generators give an empty BuildSubMappings.
            parent.BuildSubMappings = (generators ?? new IGenerator[] { }).OfType<InputMappingCategory>().Select(c => c.GetFinalMapping()).ToArray();
        }

        internal static void UpdateGenerators(InputMappingCategory parent)
        {
            UpdateMappings(parent);
        }
    }
    /// <summary>
    /// Selector whose editor opens a sub-context over a BuildDataPropertySelection. The setter of
    /// Value does nothing, because changes arrive through that sub-context and
    /// SubContextEditCompleted.
    /// </summary>
    internal sealed class InputObjectBuilderSelectorProperty : MappingPropertyGeneratorWithContextGenerator<InputMappingCategory, IInputMapping>
    {
        public InputObjectBuilderSelectorProperty.BuildDataPropertySelection ActualValue
        {
            get
            {
                // Created on first access and reused afterwards, so every context built by
                // CreateContextInternal edits the same selection object.
                if (this.actualValue == null)
                    this.actualValue = new InputObjectBuilderSelectorProperty.BuildDataPropertySelection(this.parent.TestCurrentMapping<BuildDataInputMapping>("Build Data", false, true), this.parent);
                return this.actualValue;
            }
        }

        public override string EditorClassName => this.attribute.ClassName;

        public override string MvcViewName => this.attribute.MvcViewName;

        public override Object Value
        {
            get
            {
                // Counts BuildProperties entries, for example three stored names give "[3
                // properties selected]".
                return string.Format("[{0} properties selected]", (this.parent.BuildProperties ?? new string[] { }).Length);
            }
            set
            {
            }
        }

        /// <summary>
        /// Editor data is built from the ActualValue property's member information, found by
        /// reflection.
        /// </summary>
        public override IDictionary<string, object> EditorData => this.attribute.GetEditorData(this, new MemberInformation(this.GetType().GetProperty("ActualValue")));

        internal InputObjectBuilderSelectorProperty(InputMappingCategory parent) : base(parent, 200, "_properties", "Properties", "Build Data")
        {
        }

        protected override IContextProvider CreateContextInternal(IContextProvider parent)
        {
            // Wraps the selection object so the editor can reach SelectedProperties and Available.
            return new ReflectionContextProvider(this.ActualValue);
        }

        protected override void SubContextEditCompleted(IInputMapping[] mappings)
        {
            // Raises the change first and then rebuilds the child categories from the stored
            // selection.
            this.OnValueChanged();
            InputObjectBuilder.UpdateGenerators(this.parent);
        }

        private InputObjectBuilderSelectorProperty.BuildDataPropertySelection actualValue;
        private ComplexTypeEditorAttribute attribute = new ComplexTypeEditorAttribute(ObjectSelectionOptions.Define, false);

        /// <summary>
        /// Adapter that passes SelectedProperties through to the Build Data mapping. The checkbox
        /// list attribute names Available, the hidden property below.
        /// </summary>
        public class BuildDataPropertySelection
        {
            [PropertyClassification("Properties", 1)]
            [CheckboxListEditor("Available", 600.0)]
            public string[] SelectedProperties
            {
                get
                {
                    return this.mapping.SelectedProperties;
                }
                set
                {
                    this.mapping.SelectedProperties = value;
                }
            }

            [PropertyHidden()]
            public string[] Available
            {
                get
                {
                    // Uses the same FindNonEmpty key as UpdateMappings, so each checked entry
                    // matches one child description.
                    return (from d in (InputObjectBuilder.GetDataDescriptions(this.mappingCategory) ?? new DataDescription[] { })
                            where d != null
                            select StringUtils.FindNonEmpty(d.DisplayName, d.Name)).ToArray();
                }
            }

            internal BuildDataPropertySelection(BuildDataInputMapping mapping, InputMappingCategory mappingCategory)
            {
                this.mapping = mapping;
                this.mappingCategory = mappingCategory;
            }

            private BuildDataInputMapping mapping;

            private InputMappingCategory mappingCategory;
	}

    }
    /// <summary>
    /// Path editor for the Select From Flow mapping, converting between a path string and a
    /// SelectValuePiece on the parent.
    /// </summary>
    internal sealed class InputSelectValueProperty : MappingPropertyGeneratorBase<InputMappingCategory, IInputMapping>
    {
        public override string EditorClassName
        {
            get
            {
                return "Welnotec.Designers.Common.Mapping.Editors.DataDescriptionPathEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public override string MvcViewName
        {
            get
            {
                return "DataDescriptionPathEditor";
            }

        }

        public override IDictionary<string, Object> EditorData
        {
            get
            {
                // Packs the mapping's input name, path, display text, root and string-edit flag
                // with the parent's Data under the keys declared at the end of the class.
                SelectValueInputMapping m = this.GetMappingObject() as SelectValueInputMapping;
                var retVal = new Dictionary<string, object>();
                retVal[TYPE] = "input";
                // Whether the editor offers to add input data depends on the owning step's
                // behavior, through CanAddInputData.
                retVal[CAN_ADD_INPUT] = this.CanAddInputData();
                retVal[INPUT_NAME_KEY] = m.InputDataName;
                retVal[PATH_KEY] = m.GetPathAsString();
                retVal[DISPLAY_TEXT_KEY] = m.ToString();
                retVal[PIECE_DATA_KEY] = m.Root;
                retVal[IS_EDITABLE_AS_STRING_KEY] = m.IsEditableAsString;
                retVal[DATA_DESCRIPTION_KEY] = this.parent.Data;
                return retVal;
            }
        }

        public override Object Value
        {
            get
            {
                // Returns an empty string both when no sequence is selected and when ToPath gives
                // null.
                var p = this.parent.SelectedSequence;
                if (p == null)
                    return "";
                return p.ToPath() ?? "";
            }
            set
            {
                // A string is parsed against the step's readable descriptions; any other value is
                // cast to a piece, so a non-piece value clears the selection.
                String path = value as String;
                if (path != null)
                {
                    DataDescription[] descriptions = this.GetDataDescriptions();
                    parent.SelectedSequence = SelectValueHelper.ConvertPathToPiece(descriptions, path);
                }
                else
                {
                    parent.SelectedSequence = value as SelectValuePiece;
                }
                this.OnValueChanged();
            }
        }

        protected override Object GetMappingObject()
        {
            // Looks up the current mapping as a Select From Flow mapping, the same category name
            // passed to the constructor.
            return this.parent.TestCurrentMapping<SelectValueInputMapping>("Select From Flow", false, false);
        }

        internal static void CreateGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputSelectValueProperty(parent));
        }

        private bool CanAddInputData()
        {
            bool canAdd = false;
            // A flow step uses its flow behavior's ShowFlowInputData; a rule step uses
            // AllowUserToEditRuleInputs; any other step, or a null flow or rule, gives false.
            TorveNor.Design.Flow.FlowStep claimedStep = this.GetFlowStep()?.InnerStep as TorveNor.Design.Flow.FlowStep;
            if (claimedStep != null)
            {
                bool? visible = claimedStep?.Flow?.GetFlowBehavior().ShowFlowInputData(claimedStep.Flow);
                canAdd = visible.GetValueOrDefault();
            }
            else
            {
                RuleStep ruleStep = this.GetFlowStep()?.InnerStep as RuleStep;
                if (ruleStep != null)
                {
                    bool? allowEditInputs = ruleStep?.Rule?.GetRuleBehavior().AllowUserToEditRuleInputs(ruleStep.Rule);
                    canAdd = allowEditInputs.GetValueOrDefault();
                }
            }
            return canAdd;
        }

        /// <summary>
        /// Constructs a new <see cref="InputSelectValueProperty" />.
        /// </summary>
        /// <param name="parent">The category which owns this property.</param>
        internal InputSelectValueProperty(InputMappingCategory parent) : base(parent, 200, "_path", "Path", "Select From Flow")
        {
        }

        /// <summary>
        /// Retrieves the variables from flow over which the user may choose.
        /// </summary>
        /// <returns>Returns a description of the data available for selection.</returns>
        private DataDescription[] GetDataDescriptions()
        {
            // Readable descriptions for the owning step are the choices used to resolve typed
            // paths.
            return this.GetFlowStep().GetDataDescriptionsForStep(DataDescriptionType.Read);
        }

        /// <summary>
        /// The key which is the id of the source of data for the editor.
        /// </summary>
        public const string PIECE_DATA_KEY = "piece";
        /// <summary>
        /// The key which says if this mapping can be also edited as a string value.
        /// </summary>
        public const string IS_EDITABLE_AS_STRING_KEY = "IsEditableAsString";
        /// <summary>
        /// The key which is the value of the text block shown for this property editor.
        /// </summary>
        public const string DISPLAY_TEXT_KEY = "DisplayText";
        /// <summary>
        /// The key which is basis for the path value.
        /// </summary>
        public const string PATH_KEY = "Path";
        /// <summary>
        /// The key that carries the mapping's InputDataName to the editor.
        /// </summary>
        public const string INPUT_NAME_KEY = "inputDataName";
        /// <summary>
        /// Used to determine if the option to add input data should be visible or not.
        /// </summary>
        public const string CAN_ADD_INPUT = "canAddInput";
        /// <summary>
        /// The key that carries the editor kind, set to "input" by EditorData.
        /// </summary>
        public const string TYPE = "type";
        /// <summary>
        /// The key that carries the parent category's Data description.
        /// </summary>
        public const string DATA_DESCRIPTION_KEY = "dataDescription";
    }
    /// <summary>
    /// Editor for merged plain text, stored in the parent's MergedPlainText; the attribute is built
    /// with false.
    /// </summary>
    internal sealed class InputTextMergePlainMappingProperty : MappingPropertyGeneratorBase<InputMappingCategory, IInputMapping>
    {
        private FlowTextMergeEditorAttribute attribute = new FlowTextMergeEditorAttribute(false);

        internal InputTextMergePlainMappingProperty(InputMappingCategory parent) : base(parent, 200, "_mergedPlain", "Merged text", "Merge Plain Text")
        {
        }

        public override string EditorClassName => this.attribute.ClassName;

        public override string MvcViewName => this.attribute.MvcViewName;

        /// <summary>
        /// Editor data is built from a null owner and string member information, so it does not
        /// depend on this instance.
        /// </summary>
        public override IDictionary<string, Object> EditorData => this.attribute.GetEditorData(null, new MemberInformation(typeof(string)));

        public override Object Value
        {
            get
            {
                return parent.MergedPlainText;
            }
            set
            {
                // The cast accepts null, but any non-string value throws InvalidCastException
                // before OnValueChanged runs.
                parent.MergedPlainText = (String)value;
                this.OnValueChanged();
            }
        }

        internal static void CreateGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputTextMergePlainMappingProperty(parent));
        }

        protected override Object GetMappingObject()
        {
            return this.parent.TestCurrentMapping<MergeStringInputMapping>("Merge Plain Text", false, false);
        }
    }

    /// <summary>
    /// HTML counterpart of the plain-text editor; the only differences are the attribute flag true,
    /// MergedHtmlText and the Merge HTML Text category.
    /// </summary>
    internal sealed class InputTextMergeHtmlMappingProperty : MappingPropertyGeneratorBase<InputMappingCategory, IInputMapping>
    {
        private FlowTextMergeEditorAttribute attribute = new FlowTextMergeEditorAttribute(true);

        internal InputTextMergeHtmlMappingProperty(InputMappingCategory parent) : base(parent, 200, "_mergedHtml", "Merged text", "Merge HTML Text")
        {
        }

        public override string EditorClassName => this.attribute.ClassName;

        public override string MvcViewName => this.attribute.MvcViewName;

        public override IDictionary<string, Object> EditorData => this.attribute.GetEditorData(null, new MemberInformation(typeof(string)));

        public override Object Value
        {
            get
            {
                return parent.MergedHtmlText;
            }
            set
            {
                // As in the plain-text editor, a non-string value throws before the change is
                // raised.
                parent.MergedHtmlText = (String)value;
                this.OnValueChanged();
            }
        }

        internal static void CreateGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputTextMergeHtmlMappingProperty(parent));
        }

        protected override Object GetMappingObject()
        {
            // Tests for a MergeStringInputMapping under the Merge HTML Text category, so the plain
            // and HTML editors share a mapping type but differ in category name.
            return this.parent.TestCurrentMapping<MergeStringInputMapping>("Merge HTML Text", false, false);
        }
    }
}
