/*
 * Implements a form component that shows one copy of a chosen source form for each item of a list,
 * both as a designer element and at run time as a set of child row surfaces. The source form is
 * picked through FormId. Its registration, row input type and design surface are fetched from the
 * configuration storage service and cached on the instance, and a FormId change drops the cached
 * registration and row type. At run time each entry of Children holds one row's data instance and
 * form surface. AddRow and AddComponent create or refresh rows; ConsumeData, SetServerData and the
 * ClientData setter push values and the selection in; GetValue writes each row's control values
 * back into its instance and returns the typed list with the selected item and its one-based line
 * number. The selection is kept as a row id in selectedItemId, and the helpers at the end map data
 * names to rule labels and generated ids in event names back to their originals.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Xml;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    /// <summary>
    /// DataRepeater Component. This component takes a repeated form and a specific number of columns
    /// and will create controls on the fly to duplicate those controls
    /// </summary>
    [Writable]
    public class DataRepeater : UserDefinedControlBase, IFormBasedContainer, IConfigurableComponent, IFormContainer, IFormComponent, IDataConsumer, IDataFlowSurfaceValuesProvider, ISilverFormDataName, ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, ISilverFormEventsProvider, IElementLinkProvider, IFormRuleDataNameConverter, IRuntimeValidationProvider
    {
        /// <summary>
        /// Holds the same behavior type name that the FormId picker attribute below passes as its
        /// BehaviorTypeName.
        /// </summary>
        public const string BEHAVIOR_TYPE_NAME = "TorveNor.ComponentData.DataRepeaterFormBehavior";

        private string formId;
        private int columns;
        private string inputDataName;

        private SelectionIndicatorType selectionIndicatorType;
        private string addButtonComponentId;
        private string removeButtonComponentId;

        private DesignerColor selectionBackgroundColor;
        private DesignerColor defaultBackgroundColor;
        private int defaultLineIndicatorWidth;
        private int numberLineIndicatorWidth;
        private bool useFormFont;
        private LabelAttributes labelAttributes;
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;
        private string selectedItemDataName;
        private string selectedItemLineNumberDataName;
        private bool overrideRequiredMessage;
        private string requiredMessage;
        private bool autoAddNewRow;
        private string componentIdToInsertNewRowOnTabOut;

        /// <summary>
        /// Sets the designer defaults through the properties, so their guards and change
        /// notifications run: one column, line indicator widths of 11 for the visual marker and 24
        /// for line numbers, fresh label attributes, the form font, and centred, middle-aligned
        /// line numbers.
        /// </summary>
        public DataRepeater()
        {
            this.ComponentName = "Data Repeater";
            this.Columns = 1;
            this.DefaultLineIndicatorWidth = 11;
            this.NumberLineIndicatorWidth = 24;
            this.Attributes = new LabelAttributes();
            this.UseFormFont = true;
            this.LabelAlignment = LabelAlignment.Center;
            this.LabelVerticalAlignment = LabelVerticalAlignment.Middle;
        }


        /// <summary>
        /// Setting the source form raises a FormId change, which the OnPropertyChanged override
        /// uses to drop the cached registration and row type, so the next input lookup reads the
        /// newly chosen form.
        /// </summary>
        [ClientOption, WritableValue, PropertyClassification(1, "Source", new string[] { "Common Properties" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.UserControlRepeater }, BehaviorTypeName = "TorveNor.ComponentData.DataRepeaterFormBehavior", DefaultName = "Data Repeater")]
        public override string FormId
        {
            get { return formId; }
            set
            {
                formId = value;
                OnPropertyChanged("FormId");
            }
        }

        [PropertyHidden]
        public string ContentDataName { get; set; }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Override Required Message", new string[] { "Common Properties" })]
        public bool OverrideRequiredMessage
        {
            get { return this.overrideRequiredMessage; }
            set
            {
                this.overrideRequiredMessage = value;
                this.OnPropertyChanged("OverrideRequiredMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(103, "Required Message", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public string RequiredMessage
        {
            get { return this.requiredMessage; }
            set
            {
                this.requiredMessage = value;
                this.OnPropertyChanged("RequiredMessage");
            }
        }

        /// <summary>
        /// Never reads as empty. When no name is stored, the getter derives one from DataName, so
        /// DataName "Orders" gives "selected Orders". The setter also passes InputData and
        /// OutcomeScenarios to ChangeProperty, since both lists are built from this name.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [EmptyStringRule("You must fill in the data name.", BreakLevel.Fatal)]
        [PropertyClassification(1, "Selected Item Data Name", new string[] { "Output Data" })]
        public string SelectedItemDataName
        {
            get
            {
                if (String.IsNullOrEmpty(this.selectedItemDataName))
                    return "selected " + this.DataName;

                return this.selectedItemDataName;
            }
            set { this.ChangeProperty(ref this.selectedItemDataName, value, new string[] { "SelectedItemDataName", "InputData", "OutcomeScenarios" }); }
        }

        /// <summary>
        /// Falls back the same way, so DataName "Orders" gives "selected Orders Line Number". Like
        /// SelectedItemDataName, the setter names InputData and OutcomeScenarios along with itself,
        /// because both include this int entry.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [EmptyStringRule("You must fill in the data name For Line Number.", BreakLevel.Fatal)]
        [PropertyClassification(1, "Selected Item Line Number Data Name", new string[] { "Output Data" })]
        public virtual string SelectedItemLineNumberDataName
        {
            get
            {
                if (String.IsNullOrEmpty(this.selectedItemLineNumberDataName))
                    return string.Format("selected {0} Line Number", this.DataName);

                return this.selectedItemLineNumberDataName;
            }
            set { this.ChangeProperty(ref this.selectedItemLineNumberDataName, value, new string[] { "SelectedItemLineNumberDataName", "InputData", "OutcomeScenarios" }); }
        }

        /// <summary>
        /// The visibility of InsertNewRowOnTabOutFromControl in the property grid is keyed to this
        /// flag through that property's PropertyHiddenByValue attribute.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Auto Add New Row", new string[] { "Common Properties" })]
        public virtual bool AutoAddNewRow
        {
            get { return this.autoAddNewRow; }
            set
            {
                this.autoAddNewRow = value;
                this.OnPropertyChanged("AutoAddNewRow");
            }
        }

        /// <summary>
        /// Filled by the InsertNewRowOnTabOutFromControl setter with the chosen control's component
        /// id, or null when no control matched.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string ComponentIdToInsertNewRowOnTabOut
        {
            get { return this.componentIdToInsertNewRowOnTabOut; }
            set
            {
                this.componentIdToInsertNewRowOnTabOut = value;
                this.OnPropertyChanged("ComponentIdToInsertNewRowOnTabOut");
            }
        }

        /// <summary>
        /// Filled by the AddButton setter with the chosen button's component id, or null when the
        /// name matched no add button on the surface.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string AddButtonComponentId
        {
            get { return this.addButtonComponentId; }
            set
            {
                this.addButtonComponentId = value;
                this.OnPropertyChanged("AddButtonComponentId");
            }
        }

        /// <summary>
        /// Filled by the RemoveButton setter with the chosen button's component id, or null when
        /// the name matched no remove button on the surface.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string RemoveButtonComponentId
        {
            get { return this.removeButtonComponentId; }
            set
            {
                this.removeButtonComponentId = value;
                this.OnPropertyChanged("RemoveButtonComponentId");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public int Columns
        {
            get { return this.columns; }
            set
            {
                // Values of zero or below are dropped without notice, so assigning 0 keeps the
                // previous value, which is 1 right after construction.
                if (value <= 0)
                    return;

                this.ChangeProperty(ref this.columns, value, new string[] { "Column" });
            }
        }

        /// <summary>
        /// Selects which of the two width properties LineIndicatorWidth returns, and drives the
        /// visibility of the indicator, colour and line number settings below.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Selection Type", new string[] { "Common Properties" })]
        public virtual Welnotec.Components.SelectionIndicatorType SelectionIndicatorType
        {
            get { return this.selectionIndicatorType; }
            set { this.ChangeProperty(ref this.selectionIndicatorType, value, new string[] { "SelectionIndicatorType" }); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Line Indicator Width", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.VisualIndicator, false)]
        public int DefaultLineIndicatorWidth
        {
            get { return this.defaultLineIndicatorWidth; }
            set
            {
                // A negative width is rejected without any change notification; assigning -5 to a
                // fresh instance leaves 11 in place.
                if (value < 0)
                    return;

                this.ChangeProperty(ref this.defaultLineIndicatorWidth, value, new string[] { "DefaultLineIndicatorWidth" });
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Line Indicator Width", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.LineNumber, false)]
        public virtual int NumberLineIndicatorWidth
        {
            get { return this.numberLineIndicatorWidth; }
            set
            {
                // A negative width is rejected without any change notification; assigning -1 to a
                // fresh instance leaves 24 in place.
                if (value < 0)
                    return;

                this.ChangeProperty(ref this.numberLineIndicatorWidth, value, new string[] { "NumberLineIndicatorWidth" });
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Line Indicator Color", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.None, true)]
        public virtual DesignerColor DefaultBackgroundColor
        {
            get
            {
                // While nothing is stored, each read builds a new solid colour from the fixed hex
                // value. The fallback is not saved in the field, so edits made to the returned
                // object are lost on the next read.
                return defaultBackgroundColor ?? new DesignerColor()
                {
                    Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                    ColorName = "#FFFFFF"
                };
            }
            set { this.ChangeProperty(ref this.defaultBackgroundColor, value, new string[] { "DefaultBackgroundColor" }); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Line Indicator Selected Color", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.None, true)]
        public virtual DesignerColor SelectionBackgroundColor
        {
            get
            {
                // Same fallback pattern as DefaultBackgroundColor: a new solid colour from a fixed
                // hex value on every read until one is assigned.
                return selectionBackgroundColor ?? new DesignerColor()
                {
                    Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                    ColorName = "#DBF1FF"
                };
            }
            set { this.ChangeProperty(ref this.selectionBackgroundColor, value, new string[] { "SelectionBackgroundColor" }); }
        }

        [WritableValue]
        [PropertyClassification(8, "Use Form Font For Line Numbers", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.LineNumber, false)]
        public virtual bool UseFormFont
        {
            get { return this.useFormFont; }
            // Also reports Attributes as changed, since the Attributes getter passes this flag to
            // GetLabelAttributes.
            set { this.ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "Attributes" }); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Line Number Label Attributes", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.LineNumber, false)]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public virtual LabelAttributes Attributes
        {
            // Resolved through GetLabelAttributes with the UseFormFont flag and the stored
            // attributes passed by reference.
            get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
            set
            {
                // A null assignment is replaced by a new LabelAttributes instance, so this setter
                // never stores null.
                if (value == null)
                {
                    this.labelAttributes = new LabelAttributes();
                }
                else
                {
                    this.labelAttributes = value;
                }
                this.OnPropertyChanged("Attributes");
            }
        }

        /// <summary>
        /// Defaults to true through the property initializer and, unlike most options here, is an
        /// auto-property that raises no change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Show Separator", new string[] { "Common Properties" })]
        public virtual bool ShowSeparator
        {
            get;
            set;
        } = true;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Line Number Alignment", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.LineNumber, false)]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // A field still at the enum's default value reads as Left. The constructor stores
                // Center, so a new instance reads Center.
                return this.alignment == default ? LabelAlignment.Left : this.alignment;
            }
            set { this.alignment = value; this.OnPropertyChanged("LabelAlignment"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Line Number Vertical Alignment", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SelectionIndicatorType", Welnotec.Components.SelectionIndicatorType.LineNumber, false)]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // A field still at the enum's default value reads as Middle, which is also what
                // the constructor stores.
                return this.labelVerticalAlignment == default ? LabelVerticalAlignment.Middle : this.labelVerticalAlignment;
            }
            set { this.labelVerticalAlignment = value; this.OnPropertyChanged("LabelVerticalAlignment"); }
        }

        /// <summary>
        /// Here the backing field, not the property, carries WritableValue, and the property setter
        /// assigns without a change notification.
        /// </summary>
        [WritableValue]
        private ShortcutInfo moveUpShortcutKey = new ShortcutInfo();
        [ClientOption]
        [PropertyClassification(1, "Move Up Shortcut Key", new string[] { "Common Properties", "Shortcut Keys" })]
        public virtual ShortcutInfo MoveUpShortcutKey
        {
            get { return moveUpShortcutKey; }
            set { moveUpShortcutKey = value; }
        }

        [WritableValue]
        private ShortcutInfo moveDownShortcutKey = new ShortcutInfo();
        [ClientOption]
        [PropertyClassification(2, "Move Down Shortcut Key", new string[] { "Common Properties", "Shortcut Keys" })]
        public virtual ShortcutInfo MoveDownShortcutKey
        {
            get { return moveDownShortcutKey; }
            set { moveDownShortcutKey = value; }
        }

        /// <summary>
        /// Form Events provided
        /// </summary>
        public FormTriggerType[] ProvidedEvents
        {
            // Builds a new array of the four supported trigger types on every read.
            get
            {
                return new FormTriggerType[]
                {
                    FormTriggerType.SelectionChanged,
                    FormTriggerType.ValueChanged,
                    FormTriggerType.RowAdded,
                    FormTriggerType.RowRemoved
                };
            }
        }

        public bool IsDataNameRequired
        {
            get { return true; }
        }

        [PropertyClassification(4, "Optional Outcome Scenarios", new string[] { "Output Data" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public override string[] OptionalOnOutputs
        {
            get
            {
                // Guarantees that "Completed" is offered: if the base list lacks it, a copy with
                // it appended is returned. For example, ["Saved"] gives ["Saved", "Completed"] and
                // null gives ["Completed"]; the stored base list itself is left unchanged.
                if (base.OptionalOnOutputs?.Contains("Completed") != true)
                {
                    var outcomes = (base.OptionalOnOutputs ?? new String[0]).ToList();
                    outcomes.Add("Completed");
                    return outcomes.ToArray();
                }

                return base.OptionalOnOutputs;
            }
            // Stores the list exactly as given; "Completed" is added only when the list is read.
            set => base.OptionalOnOutputs = value;
        }

        /// <summary>
        /// Gets Element Usage for DataReporter; i.e. Uses line renderer form
        /// </summary>
        /// <returns>ElementUsageData</returns>
        public ElementUsageData[] GetElementUsages()
        {
            // Reports one DataRepeater usage pointing at the source form, or null when FormId is
            // empty or whitespace.
            if (!string.IsNullOrWhiteSpace(this.FormId))
            {
                return new ElementUsageData[]
                {
                    new ElementUsageData()
                    {
                        ToEntityId = FormId,
                        Role = ElementUsageRole.DataRepeater
                    }
                };
            }

            return null;
        }

        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                // Gathers the output data names of every scenario and removes duplicates. Since
                // every outcome repeats the same three names, the result holds at most those three
                // while the row type is known, and is empty otherwise.
                return this.OutcomeScenarios?
                    .Select(s => s.OutputData.Select(d => d.Name))
                    .ExpandLists().Distinct().ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Each outcome contributes three entries: the list under dataName, the selected
                // item under SelectedItemDataName, and an int line number. Required outcomes
                // declare the list and the item as non-nullable, while optional ones allow null.
                // Because OptionalOnOutputs always includes "Completed", a known row type with no
                // required outcomes still yields three entries.
                var outcomes = new List<OutcomeScenarioData>();
                // Reads the cached row type field directly, so nothing is produced until some
                // other call has run the input lookup, and this getter never triggers CheckInput
                // itself.
                if (formSourceInputType != null)
                {
                    var type = formSourceInputType.Type;

                    foreach (var requiredOutcome in RequiredOnOutputs ?? new string[0])
                    {
                        outcomes.Add(new OutcomeScenarioData(requiredOutcome, new DataDescription(type, dataName, isList: true)));
                        outcomes.Add(new OutcomeScenarioData(requiredOutcome, new DataDescription(type, SelectedItemDataName)));
                        outcomes.Add(new OutcomeScenarioData(requiredOutcome, new DataDescription(new QuameVex(typeof(int)), SelectedItemLineNumberDataName)));
                    }
                    foreach (var optionalOnOutputs in OptionalOnOutputs ?? new string[0])
                    {
                        outcomes.Add(new OutcomeScenarioData(optionalOnOutputs, new DataDescription(type, dataName, isList: true, canBeNull: true)));
                        outcomes.Add(new OutcomeScenarioData(optionalOnOutputs, new DataDescription(type, SelectedItemDataName, isList: false, canBeNull: true)));
                        outcomes.Add(new OutcomeScenarioData(optionalOnOutputs, new DataDescription(new QuameVex(typeof(int)), SelectedItemLineNumberDataName)));
                    }
                }
                return outcomes.ToArray();
            }
        }

        public override string[] GetDataNames()
        {
            // Returns the names in the order selected item, list, line number; the two selection
            // names are never empty because of their getter fallbacks.
            return new List<string>() { this.SelectedItemDataName, this.DataName, this.SelectedItemLineNumberDataName }.ToArray();
        }

        [ClientOption]
        [PropertyHidden]
        public double LineIndicatorWidth
        {
            get
            {
                // With the constructor defaults this is 11 for VisualIndicator, 24 for LineNumber
                // and 0 for any other selection type.
                if (SelectionIndicatorType == SelectionIndicatorType.VisualIndicator)
                {
                    return DefaultLineIndicatorWidth;
                }
                else if (SelectionIndicatorType == SelectionIndicatorType.LineNumber)
                {
                    return NumberLineIndicatorWidth;
                }
                return 0;
            }
        }

        internal override void OnFormSurfaceSave()
        {
            // Makes the next GetFormSourceInputDataDescription call run CheckInput again. The
            // cached registration and row type are not cleared, so CheckInput works from the same
            // registration.
            this.checkedInput = false;
        }

        /// <summary>
        /// Derived classes can return false to leave the line number entry out of the explicit
        /// IDataConsumer.InputData; the public InputData property does not consult it.
        /// </summary>
        protected virtual bool ShowSelectedItemLineNumberDataNameInput
        {
            get { return true; }
        }

        DataDescription[] IDataConsumer.InputData
        {
            get
            {
                // Lists the row list under dataName and, when enabled, a nullable read-only int
                // line number, but only once the row type is known. It then appends the source
                // form's own inputs except the one named FORM_DATA_NAME, because AddRow fills that
                // name with each row's item itself.
                var list = new List<DataDescription>();

                var formDataDescription = GetFormSourceInputDataDescription();

                if (formDataDescription != null)
                {
                    list.Add(new DataDescription(formDataDescription.Type, this.dataName, isList: true));

                    if (this.ShowSelectedItemLineNumberDataNameInput)
                        list.Add(new DataDescription(new QuameVex(typeof(int)), SelectedItemLineNumberDataName, isList: false, canBeNull: true, isReadOnly: true));
                }

                var elementRegistration = GetFormElementRegistration();
                if (elementRegistration != null)
                {
                    var inputData = elementRegistration.InputData?.Where(d => d.Name != FORM_DATA_NAME);
                    list.AddRange(inputData ?? new DataDescription[0]);
                }

                return list.ToArray();
            }
        }

        DataPair[] IFormBasedContainer.GetConfigurationData()
        {
            // Hands the designer the source form id together with a flag that marks this container
            // as a data repeater.
            return new DataPair[]
            {
                new DataPair("FormId", this.FormId),
                new DataPair("IsDataRepeater", true)
            };
        }

        void IConfigurableComponent.Configure(Dictionary<string, object> data)
        {
            // Reads the lower-case "formId" key. When the key is missing, FormId becomes null, and
            // that change also clears the cached registration and row type.
            this.FormId = (data.ContainsKey("formId")) ? (string)data["formId"] : null;
        }

        #region customized
        IFormComponent[] IFormContainer.Children
        {
            // Delegates to the content root's children when that root is a container, and
            // otherwise returns an empty array.
            get { return this.ContentRoot is IFormContainer container ? container.Children : new IFormComponent[0]; }
        }

        [PropertyHidden(true)]
        private string[] AddDataButtons
        {
            // Option source named by the SelectStringEditor on AddButton: the component names of
            // every add button on the current surface.
            get { return SurfaceAddDataButtons.Select(item => item.ComponentName).ToArray(); }
        }

        [PropertyHidden(true)]
        private string[] RemoveDataButtons
        {
            // Option source named by the SelectStringEditor on RemoveButton: the component names
            // of every remove button on the current surface.
            get { return SurfaceRemoveDataButtons.Select(item => item.ComponentName).ToArray(); }
        }

        private DataRepeaterAddButton[] SurfaceAddDataButtons
        {
            get
            {
                // Returns an empty array while the component has no surface, so the name lists and
                // the button setters work before the component is placed.
                if (this.Surface == null)
                {
                    return new DataRepeaterAddButton[] { };
                }
                return this.Surface.EnumerateChildren<DataRepeaterAddButton>().ToArray();
            }
        }

        private DataRepeaterRemoveButton[] SurfaceRemoveDataButtons
        {
            get
            {
                if (this.Surface == null)
                {
                    return new DataRepeaterRemoveButton[] { };
                }
                return this.Surface.EnumerateChildren<DataRepeaterRemoveButton>().ToArray();
            }
        }

        /// <summary>
        /// Exposes the same field that the AddButton setter resolves by name.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public DataRepeaterAddButton RepeaterAddButton
        {
            get { return repeaterAddButton; }
            set
            {
                repeaterAddButton = value;
                this.OnPropertyChanged("RepeaterAddButton");
            }
        }

        /// <summary>
        /// Exposes the same field that the RemoveButton setter resolves by name.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public DataRepeaterRemoveButton RepeaterRemoveButton
        {
            get { return repeaterRemoveButton; }
            set
            {
                repeaterRemoveButton = value;
                this.OnPropertyChanged("RepeaterRemoveButton");
            }
        }
        DataRepeaterAddButton repeaterAddButton;
        DataRepeaterRemoveButton repeaterRemoveButton;

        [PropertyClassification(0, "Add Button", new string[] { "Input Data" })]
        [SelectStringEditor("AddDataButtons", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public virtual string AddButton
        {
            get { return repeaterAddButton?.ComponentName; }
            set
            {
                // A name is looked up only when it is non-empty and the surface has add buttons.
                // An unknown name yields null through FirstOrDefault, so a stale name clears the
                // choice instead of keeping the old button; the resolved id is then copied into
                // AddButtonComponentId.
                if (!String.IsNullOrEmpty(value) && this.SurfaceAddDataButtons.IsNotEmpty())
                {
                    this.repeaterAddButton = this.SurfaceAddDataButtons.FirstOrDefault(n => n.ComponentName == value);
                }
                else
                {
                    this.repeaterAddButton = null;
                }
                AddButtonComponentId = this.repeaterAddButton?.ComponentId;
                this.OnPropertyChanged("AddButton");
            }
        }

        [PropertyClassification(1, "Remove Button", new string[] { "Input Data" })]
        [SelectStringEditor("RemoveDataButtons", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public virtual string RemoveButton
        {
            get { return repeaterRemoveButton?.ComponentName; }
            set
            {
                // Same resolution as AddButton: a non-empty name that matches no remove button on
                // the surface clears the choice, and RemoveButtonComponentId follows the result.
                if (!String.IsNullOrEmpty(value) && this.SurfaceRemoveDataButtons.IsNotEmpty())
                {
                    this.repeaterRemoveButton = this.SurfaceRemoveDataButtons.FirstOrDefault(n => n.ComponentName == value);
                }
                else
                {
                    this.repeaterRemoveButton = null;
                }
                RemoveButtonComponentId = this.repeaterRemoveButton?.ComponentId;
                this.OnPropertyChanged("RemoveButton");
            }
        }

        /// <summary>
        /// Exposes the same field that InsertNewRowOnTabOutFromControl resolves by name.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public SilverFormComponentBase InsertRowOnTabout
        {
            get => insertRowOnTabout;
            set
            {
                insertRowOnTabout = value;
                this.OnPropertyChanged("InsertRowOnTabout");
            }
        }

        [PropertyClassification(11, "Insert Row on FocusOut from", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("AutoAddNewRow", true, false)]
        [SelectStringEditor("AllControls", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string InsertNewRowOnTabOutFromControl
        {
            get
            {
                return this.insertRowOnTabout?.ComponentName;
            }
            set
            {
                // Runs even when the value is empty. If no source form is set, this surface is
                // null and the control is cleared.
                var designerForm = this.GetDataRepeaterFormSurface()?.EnumerateChildren<SilverFormComponentBase>();

                // Requires a non-empty name, a loaded source surface and at least one
                // tab-respecting control. The match is then taken from all SilverFormComponentBase
                // children of the source surface, not only from the names listed in AllControls.
                if (!String.IsNullOrEmpty(value) && designerForm != null && this.AllControls.IsNotEmpty())
                {
                    this.insertRowOnTabout = designerForm.Where(n => n.ComponentName == value).FirstOrDefault();
                }
                else
                {
                    this.insertRowOnTabout = null;
                }
                ComponentIdToInsertNewRowOnTabOut = this.insertRowOnTabout?.ComponentId;
                this.OnPropertyChanged("InsertNewRowOnTabOutFromControl");
            }
        }
        private SilverFormComponentBase insertRowOnTabout;

        private TorveNor.ComponentData.FormSurface dataRepeaterSurface;
        /// <summary>
        /// Loads the source form's object graph for the current user context and reads it into a
        /// surface on first use, then returns the cached surface. It returns null while formId is
        /// empty.
        /// </summary>
        private TorveNor.ComponentData.FormSurface GetDataRepeaterFormSurface()
        {
            if (dataRepeaterSurface == null && !string.IsNullOrEmpty(formId))
            {
                var formObjectGraph = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), formId);
                dataRepeaterSurface = FormSurfaceHelpers.ReadSurface(formObjectGraph, formId);
            }

            return dataRepeaterSurface;
        }

        private string[] allControls;
        [PropertyHidden]
        public string[] AllControls
        {
            get
            {
                // Names of the source surface's components whose RespectTabbing is true, computed
                // on first read and cached. The cache test is for null, so while no surface can be
                // loaded each read tries again.
                if (allControls == null)
                {
                    allControls = this.GetDataRepeaterFormSurface()?.EnumerateChildren<IFormComponent>()
                    .Where(s => s.RespectTabbing == true)?
                    .Select(c => c.ComponentName)?
                    .ToArray();
                }
                return allControls;
            }
        }

        #endregion customized

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            var data = new Dictionary<string, object>();
            // Returns an empty dictionary unless DataName is set, at least one row exists, and
            // outcomePath appears in the required or optional outcomes. Since OptionalOnOutputs
            // always contains "Completed", that path always qualifies; otherwise the result is
            // GetValue's full set of list, selection and helper entries.
            if (!String.IsNullOrWhiteSpace(this.DataName) && Children != null && 0 < Children.Count)
            {
                if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1) ||
                    (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
                {
                    data = this.GetValue();
                }
            }
            return data;
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Row data is applied only when the dictionary carries the list under DataName; the
            // selection is handled separately below.
            if (!string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                this.SetValue(data);
            }
            // To take care of input data having item selection
            if (!string.IsNullOrEmpty(this.SelectedItemDataName))
            {
                if (data.ContainsKey(SelectedItemLineNumberDataName))
                {
                    if (data[SelectedItemLineNumberDataName] != null)
                    {
                        // TryParse sets selectedIndex to 0 on failure, so a non-numeric value
                        // keeps the old selection. The value "3" maps to zero-based index 2 and
                        // the third row's id, while a number past the last row also leaves the
                        // selection as it was.
                        int selectedIndex = 1;
                        int.TryParse(data[SelectedItemLineNumberDataName].ToString(), out selectedIndex);
                        if (selectedIndex > 0)
                        {
                            int convertedIndex = selectedIndex - 1;
                            var runtimeChildSurface = Children.ElementAtOrDefault(convertedIndex);
                            if (runtimeChildSurface != null)
                            {
                                this.selectedItemId = runtimeChildSurface.Id;
                            }
                        }
                    }
                    else
                    {
                        // An explicit null line number clears the selection.
                        this.selectedItemId = null;
                    }
                }
            }

            // Marked initialized whether or not any key matched.
            isControlInitialized = true;
        }

        internal override Dictionary<string, object> GetValue()
        {
            // Works in two passes. First, every row's controls are written back into that row's
            // data instance: each data producer in the row's form, root included, is asked for its
            // "Completed" data, and each key goes through SetDataInstanceValue. Then the instances
            // are copied into an array of the source row type, and the selection is resolved to
            // its row item and one-based line number.
            var returnData = new Dictionary<string, object>();
            var formInputDescription = GetFormSourceInputDataDescription();
            var formProviderAttributes = DataUtilities.GetDataDescriptionsForType(formInputDescription.Type, DataDescriptionType.Read);

            foreach (var child in Children)
            {
                var formSurfaceChildren = child.FormSurface.RootContainer.EnumerateChildrenAndSelf();

                foreach (var childComponent in formSurfaceChildren.OfType<ISilverFormDataProducer>())
                {
                    if (childComponent != null)
                    {
                        var childData = childComponent.ProduceData("Completed");
                        foreach (var commitData in childData)
                        {
                            SetDataInstanceValue(child, commitData);
                        }
                    }
                }
                // Commit back back data to the underlying data
                if (child.DataInstance != null)
                {
                    // The clone is refreshed after the controls' values are applied, and the
                    // instance is also stored under FORM_DATA_NAME so the row's surface data holds
                    // the updated item.
                    child.SetDataInstanceClone();
                    child.SurfaceData[FORM_DATA_NAME] = child.DataInstance;
                }

            }
            var alldata = from ch in Children
                          select ch.DataInstance;
            // Array.CreateInstance gives an array of the native row type rather than object[], so
            // three rows give a length-3 typed array. Array.Copy throws if an instance does not
            // fit that element type.
            Array userArray = System.Array.CreateInstance(formInputDescription.Type.GetNativeType(), alldata.Count());
            System.Array.Copy(alldata.ToArray(), userArray, alldata.Count());
            returnData[this.DataName] = userArray;
            // Get the Text Value of the Label and the associated Data.
            returnData[this.SelectedItemDataName] = null;
            returnData[this.SelectedItemLineNumberDataName] = null;
            //while in design views these two would not be not filled in
            if (!String.IsNullOrEmpty(this.selectedItemId) && !String.IsNullOrEmpty(this.SelectedItemDataName))
            {
                // The stored id is matched against the current rows. If that row is gone, both
                // selection entries stay null.
                var selectedRuntimeSurface = Children.FirstOrDefault(s => s.Id == this.selectedItemId);
                if (selectedRuntimeSurface != null)
                {
                    var index = Array.IndexOf(Children.ToArray(), selectedRuntimeSurface);
                    returnData[SelectedItemLineNumberDataName] = (index + 1); // since 0 is considered null within expressions, added 1 to give correct line number.
                    returnData[SelectedItemDataName] = userArray.GetValue(index);
                }
            }
            // Dictionary.Add throws if a configured data name already equals one of these helper
            // keys. The line number key was set above, so the ContainsKey test always passes and
            // CURRENT ITEM INDEX mirrors the line number, or null.
            returnData.Add(CURRENT_INSTANCE_ITEM, returnData[SelectedItemDataName]);
            returnData.Add("ALL ITEMS LIST", userArray);
            if (returnData.ContainsKey(SelectedItemLineNumberDataName))
            {
                returnData.Add("CURRENT ITEM INDEX", returnData[SelectedItemLineNumberDataName]);
            }
            return returnData;
        }

        internal override bool AddRow(object row, IEnumerable<KeyValuePair<string, object>> additionalData, string rowId = null)
        {
            // A null row, or a component without a FormSurface, does nothing and reports true.
            var hasRowChange = true;
            if (row != null)
            {
                var rowData = row;
                if (this.FormSurface != null)
                {
                    // The row's surface data starts from additionalData, which must not be null
                    // because ToDictionary is called on it, plus the row under both FORM_DATA_NAME
                    // and CURRENT_INSTANCE_ITEM.
                    FormDataDictionary surfaceData = new FormDataDictionary(additionalData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
                    surfaceData.Add(FORM_DATA_NAME, rowData);
                    surfaceData.Add(CURRENT_INSTANCE_ITEM, rowData);
                    // When rowId names an existing child, its surface is reused, and false is
                    // returned if CheckIfValueChangedAndSetDataInstanceCopy returns true. With a
                    // null or unknown rowId, a fresh surface is deserialized from
                    // SerializedFormSurface and true is returned.
                    var childInfo = Children.FirstOrDefault(s => s.Id == rowId);
                    if (childInfo != null && childInfo.CheckIfValueChangedAndSetDataInstanceCopy(rowData))
                    {
                        hasRowChange = false;
                    }
                   var childSurface = (childInfo != null && childInfo.FormSurface != null)? childInfo.FormSurface: ObjectGraphSerializer.Deserialize<FormSurface>(SerializedFormSurface);
                    AddOrUpdateChildSurface(rowData, surfaceData, childSurface, childInfo);
                    return hasRowChange;
                }
            }

            return hasRowChange;
        }


        #region Property Overrides
        /// <summary>
        /// Client-side Data for a given task.
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                // Sends the rows under the component id (an empty name when that id is null) and
                // the selected row id under the component id plus "_selectedRowId".
                var clientData = new DataPair[]
                {
                   new DataPair(this.ComponentId ?? "", Children?.ToArray()),
                   new DataPair(this.ComponentId + "_selectedRowId", selectedItemId),
                };
                return clientData;
            }
            set
            {
                if (value == null)
                    return;

                // Expects a pair named DataName whose value is an object[] of DataPairs, one per
                // row. Each pair's name is a row surface id resolved through GetSurface, and its
                // value is an object[] of DataPairs for that row; rows with no value or no
                // matching surface are skipped.
                var repeaterCollection = value.FirstOrDefault(t => t.Name == this.DataName);

                if (repeaterCollection != null)
                {
                    var children = ((object[])repeaterCollection.OutputValue)?.Cast<DataPair>().ToArray() ?? new DataPair[0];
                    foreach (var child in children)
                    {
                        if (child.OutputValue == null)
                            continue;

                        var surfaceId = this.GetSurface(child.Name);
                        if (surfaceId == null)
                            continue;

                        var childComponents = surfaceId.FormSurface.RootContainer.EnumerateChildrenAndSelf();
                        foreach (var childComponent in childComponents)
                        {
                            // Every component of the row, root included, gets the same pairs.
                            // Converters take them as client data, and all other components
                            // receive them as a FormDataDictionary.
                            var childValues = ((object[])child.OutputValue)?.Cast<DataPair>().ToArray();
                            if (childComponent is IControlDataToClientDataConverter converter)
                            {
                                converter.ClientData = childValues;
                            }
                            else
                            {
                                childComponent.SetControlValue(new FormDataDictionary(childValues?.ToDictionary()));
                            }
                        }
                    }
                }
                // The selection arrives as a row id under SelectedItemDataName; a non-string value
                // sets it to null.
                var selectedId = value.FirstOrDefault(t => t.Name == this.SelectedItemDataName);
                if (selectedId != null)
                    this.selectedItemId = selectedId.OutputValue as string;
            }
        }

        /// <summary>
        /// Set the data that was fed from the Server either
        /// a) initially
        /// b) after a follow up event which needed a server interaction
        /// </summary>
        /// <param name="serverData"></param>
        /// <returns></returns>
        public override bool SetServerData(IDictionary<string, object> serverData)
        {
            bool baseDataChanged = base.SetServerData(serverData);
            bool selectionChanged = false;
            if (serverData.ContainsKey(this.SelectedItemLineNumberDataName))
            {
                object currentVal = serverData[this.SelectedItemLineNumberDataName];
                if (currentVal != null)
                {
                    int val;
                    if (int.TryParse(currentVal.ToString(), out val))
                    {
                        // Only a parsable line number from 1 to the row count selects a row; for
                        // example, 2 with three rows picks the second row's id. Zero, negative,
                        // out-of-range or non-numeric values leave the selection unchanged.
                        if (val > 0 && this.Children.Count > 0 && val <= this.Children.Count)
                        {
                            var id = Children.ElementAtOrDefault(val - 1)?.Id;
                            // SelectionChangedServerEvent is raised only when the selected row
                            // actually differs from the current one.
                            if (id != this.selectedItemId)
                            {
                                selectionChanged = true;
                                this.selectedItemId = id;
                                RaiseControlEvents(new SelectionChangedServerEvent());
                            }
                        }
                    }
                }
                else
                {
                    // A null value clears the selection and is reported as a change even if
                    // nothing was selected before.
                    selectionChanged = true;
                    this.selectedItemId = null;
                }
            }
            return baseDataChanged || selectionChanged;
        }

        private byte[] SerializeFormComponent(IFormComponent component)
        {
            return ObjectGraphSerializer.Serialize(component);
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Adds fatal issues for a missing source form and a missing DataName to the base
            // issues, then lets the surface filter the combined set when one is attached.
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if (string.IsNullOrEmpty(this.FormId))
            {
                validationIssues.Add(new ValidationIssue(this.FormId, "Source is not set", null, BreakLevel.Fatal, "FormId"));
            }

            if (string.IsNullOrEmpty(this.DataName))
            {
                validationIssues.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));
            }

            var issues = validationIssues.ToArray();
            if (this.Surface != null)
            {
                issues = this.Surface.FilterValidationIssues(issues);
            }

            return issues;
        }


        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "FormId")
            {
                // Changing the source form drops the cached row type and registration so they are
                // looked up again. The cached surfaces are not cleared here.
                this.formSourceInputType = null;
                this.formSourceRegistration = null;
            }
        }

        #endregion

        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration formSourceRegistration;
        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration GetFormElementRegistration()
        {
            // Fetched once from configuration storage for the current user context and cached. It
            // stays null while formId is empty, a null result is retried on the next call, and a
            // FormId change clears it.
            if (this.formSourceRegistration == null && !string.IsNullOrEmpty(this.formId))
            {
                this.formSourceRegistration = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.FormId, false);
            }

            return this.formSourceRegistration;
        }

        [WritableValue]
        private DataDescription formSourceInputType;
        private OutcomeScenarioData formSourceOutputType;
        /// <summary>
        /// Set by the first input lookup and reset by OnFormSurfaceSave.
        /// </summary>
        private bool checkedInput;
        /// <summary>
        /// Id of the selected row's child surface, or null; the line number is derived from that
        /// row's position in Children.
        /// </summary>
        protected string selectedItemId;
        /// <summary>
        /// Rule label that the conversion helpers below use for the line number name.
        /// </summary>
        private const string SELECTED_LINE_KEY = "Selected Line Number";

        private DataDescription GetFormSourceInputDataDescription()
        {
            // The first call runs CheckInput through the flag, and any call that still finds no
            // row type runs it again. While the source form has no valid input, every call repeats
            // the lookup, twice on the first call.
            if (!checkedInput)
            {
                this.checkedInput = true;
                CheckInput();
            }
            
            if (this.formSourceInputType == null)
            {
                CheckInput();
            };
            
            return this.formSourceInputType;
        }

        private void CheckInput()
        {
            // Prefers the source form input named FORM_DATA_NAME and otherwise takes the first
            // input. The result is stored only if IsValid passes, so an invalid input leaves any
            // earlier type in place.
            var formElementRegistration = GetFormElementRegistration();
            if (formElementRegistration != null && formElementRegistration.InputData.IsNotEmpty())
            {
                var inputData = formElementRegistration.InputData.FirstOrDefault(d => d.Name == FORM_DATA_NAME) ?? formElementRegistration.InputData[0]; // We will default to getting the first one
                if (inputData.IsValid())
                    this.formSourceInputType = inputData;
            }
        }

        /// <summary>
        /// This method adds another component on the fly
        /// and returns the newly added row.
        /// </summary>
        /// <param name="additionalData"></param>
        /// <returns></returns>
        public RuntimeChildrenProviderChildInfo AddComponent(IEnumerable<KeyValuePair<string, object>> additionalData)
        {
            // Create a new instance of the underlying data type
            var formInputDescription = GetFormSourceInputDataDescription();
            // Creates an empty instance of the row type and adds it with no row id, so AddRow
            // builds a new surface for it. The child returned is whichever child is last in
            // Children afterwards, and null is returned when no instance could be created.
            var instance = DataUtilities.CreateInstance(formInputDescription.Type  , false);
            if (instance != null)
            {
                this.AddRow(instance, additionalData);
                return this.Children.LastOrDefault();
            }
            return null;
        }

        /// <summary>
        /// This method removes a component from the page at run-time.
        /// </summary>
        /// <param name="id"></param>
        public void RemoveComponent(string id)
        {
            // An unknown id does nothing; otherwise Children is replaced by the result of
            // RemoveItem.
            var childToRemove = this.Children.FirstOrDefault(t => t.Id == id);
            if (childToRemove != null)
            {
                this.Children = this.Children.RemoveItem(childToRemove);
            }
        }

        public override void ProcessSurfaceData(IFormSessionSurface surface, FormDataDictionary formDataDictionary)
        {
            // Only row surfaces are handled: each submitted entry is applied to the row's instance
            // through SetDataInstanceValue, then the row's clone is refreshed. Any other surface
            // is ignored.
            if (surface is RuntimeChildrenProviderChildInfo)
            {
                RuntimeChildrenProviderChildInfo childElement = surface as RuntimeChildrenProviderChildInfo;
                foreach (KeyValuePair<string, object> formData in formDataDictionary)
                {
                    SetDataInstanceValue(childElement, formData);
                }
                childElement.SetDataInstanceClone();
            }
        }

        public override void UpdateSurfaceData(IDictionary<string, object> surfaceData)
        {
            if (Children != null)
            {
                // Shares the parent's surface data with every row except the list itself, then
                // points FORM_DATA_NAME at each row's own instance. For example, {DataName: list,
                // "Customer": c} gives each row {"Customer": c, FORM_DATA_NAME: its item}.
                var dataCopy = surfaceData
                    .Where(pair => pair.Key != DataName)
                    .ToDictionary(pair => pair.Key, pair => pair.Value);
                foreach (var childContainer in Children)
                {
                    // A separate dictionary is built for each row, so a key set in one row's
                    // surface data does not appear in the others.
                    var childContainerData = dataCopy.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                    childContainer.SurfaceData = new Dictionary<string, object>(childContainerData);
                    childContainer.SurfaceData[FORM_DATA_NAME] = childContainer.DataInstance;
                }
            }
        }

        private static void SetDataInstanceValue(RuntimeChildrenProviderChildInfo runtimeChildSurface, KeyValuePair<string, object> formData)
        {
            // Keys not starting with FORM_DATA_NAME are ignored. A key starting with
            // FORM_DATA_NAME_WITH_DOT sets the member path that follows that prefix on the row
            // instance, and is skipped while the instance is null; any other matching key replaces
            // the whole instance with its value.
            if (formData.Key.StartsWith(FORM_DATA_NAME))
            {
                if (formData.Key.StartsWith(FORM_DATA_NAME_WITH_DOT))
                {
                    if (runtimeChildSurface.DataInstance != null)
                    {
                        DataUtilities.SetValue(runtimeChildSurface.DataInstance, formData.Key.Split(new string[] { FORM_DATA_NAME_WITH_DOT }, StringSplitOptions.None)[1], formData.Value);
                    }
                }
                else
                {
                    runtimeChildSurface.DataInstance = formData.Value;
                }
            }
        }

        #region serverState handling
        [PropertyHidden]
        public string selectedItemIdKey
        {
            get
            {
                // Component id "rep1" gives "rep1_selectedRowId", the same name the ClientData
                // getter uses for the selection.
                return $"{this.ComponentId}_selectedRowId";
            }
        }

        public override FormSurface GetInitialFormSurface(object instance)
        {
            // Ignores the instance and deserializes a fresh copy of SerializedFormSurface on every
            // call.
            return ObjectGraphSerializer.Deserialize<FormSurface>(SerializedFormSurface);
        }

        public override DataPair[] GetServerStateData()
        {
            // Appends the selected row id to the base state under selectedItemIdKey, so
            // SetServerStateData can restore it.
            return new List<DataPair>(base.GetServerStateData())
                {
                    new DataPair(this.selectedItemIdKey, this.selectedItemId)
                }.ToArray();
        }

        public override void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            base.SetServerStateData(serverStateData);
            // The selection is restored only when the key is present; a non-string value becomes
            // null.
            if (serverStateData.ContainsKey(this.selectedItemIdKey))
            {
                this.selectedItemId = serverStateData[this.selectedItemIdKey] as string;
            }
        }
        #endregion

        #region web runtime

        /// <summary>
        /// Null while no FormSurface is attached.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public FormValidationSetting SurfaceFormValidationSetting => FormSurface?.FormValidationSetting;

        #endregion

        #region Tabular helpers

        public string ToFormRuleDataName(string dataName)
        {
            // Maps the three configured names to fixed labels and leaves any other name as it is.
            // The checks run in order, so if DataName equals SelectedItemDataName, the name
            // becomes "Item Source".
            if (dataName == DataName)
                return "Item Source";
            if(dataName == SelectedItemDataName)
                return "Selected Item";
            if (dataName == SelectedItemLineNumberDataName)
                return SELECTED_LINE_KEY;

            return dataName;
        }

        public string FromFormRuleDataName(string dataName)
        {
            // Inverse of ToFormRuleDataName. A real data name that is literally one of the labels
            // is mapped too, so a name "Selected Item" returns SelectedItemDataName.
            if (dataName == "Item Source")
                return DataName;
            if(dataName == "Selected Item")
                return SelectedItemDataName;
            if (dataName == SELECTED_LINE_KEY)
                return SelectedItemLineNumberDataName;

            return dataName;
        }

        #endregion

        /// <summary>
        /// Keyed by controller component item id; each inner map takes a generated component id to
        /// the id that ConvertEvents writes in its place.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GeneratedIds = new Dictionary<string, Dictionary<string, string>>();

        protected KeyValuePair<IFormComponent, object> selectedComponent;

        public string selectedComponentId = null;

        public override NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent[] ConvertEvents(NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent[] events, string controllerComponentItemId)
        {
            // Returns the events unchanged when there are none, or when no id map exists for the
            // controller.
            if (events == null || events.Length == 0)
                return events;
            if (!GeneratedIds.ContainsKey(controllerComponentItemId))
                return events;

            Dictionary<string, string> origIds = GeneratedIds[controllerComponentItemId];

            var result = events.Select(
                s =>
                {
                    // Names of the form "id:rest" have their id swapped through the map, so
                    // "gen7:Click" with {"gen7": "btn1"} becomes "btn1:Click". Names without a
                    // colon, or with an unmapped id, pass through unchanged.
                    if (s.Name.Contains(":"))
                    {
                        string componentId = s.Name.Split(new[] { ":" }, StringSplitOptions.None).FirstOrDefault();
                        if (!string.IsNullOrEmpty(componentId))
                        {
                            if (origIds.ContainsKey(componentId))
                            {
                                // String.Replace swaps every occurrence of the id in the name, not
                                // only the leading one, and the event's ValueChanged value is
                                // carried over.
                                return new NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent(s.Name.Replace(componentId, origIds[componentId]), s.ValueChanged);
                            }
                        }
                    }
                    return s;
                });

            return result.ToArray();
        }

        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Always empty; this component reports no run-time issues of its own.
            return new ValidationIssue[0];
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Lists DataName as the only property that supplies data.
        /// </summary>
        public virtual string[] DataProviderProperties { get { return new string[] { "DataName" }; } }

        public double DataRepeaterItemWidth
        {
            get
            {
                // Width requested by the content root when that root is a container, and 0
                // otherwise.
                var formContainer = ContentRoot is IFormContainer ? ContentRoot as IFormContainer : null;
                return formContainer?.RequestedWidth ?? 0;
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Builds the same kind of list as the explicit IDataConsumer.InputData, but always
                // includes the line number entry and filters the source inputs by the literal name
                // "Form Data".
                List<DataDescription> inputData = new List<DataDescription>();
                DataDescription sourceInputType = this.GetFormSourceInputDataDescription();
                if (sourceInputType != null)
                {
                    inputData.Add(new DataDescription(sourceInputType.Type, this.dataName, true, false, false));
                    inputData.Add(new DataDescription(new QuameVex(typeof(int)), this.SelectedItemLineNumberDataName, false, true, true));
                }
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration formRegistration = this.GetFormElementRegistration();
                IEnumerable<DataDescription> data = formRegistration?.InputData?.Where(d => d.Name != "Form Data");
                inputData.AddRange(data ?? new DataDescription[0]);
                return inputData.ToArray();
            }
        }

        /// <summary>
        /// Lower-cased enum name of LabelAlignment, so Center gives "center".
        /// </summary>
        [ClientOption]
        public string NumberLabelTextAlign => this.LabelAlignment.ToString().ToLower();

        /// <summary>
        /// Lower-cased enum name of LabelVerticalAlignment, so Middle gives "middle".
        /// </summary>
        [ClientOption]
        public string NumberLabelVerticalAlign => this.LabelVerticalAlignment.ToString().ToLower();

        /// <summary>
        /// True only for the LineNumber selection type.
        /// </summary>
        [ClientOption]
        public bool ShowLineNumber
        {
            get
            {
                return this.SelectionIndicatorType == SelectionIndicatorType.LineNumber;
            }
        }

        /// <summary>
        /// Exposes the cached row type lookup, so reading this property can trigger CheckInput.
        /// </summary>
        [PropertyHiddenAttribute]
        public DataDescription SourceInputType
        {
            get
            {
                return this.GetFormSourceInputDataDescription();
            }
        }
    }

}
