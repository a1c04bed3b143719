/*
 * Repeats a chosen template form once per item of a list input and turns the rows back into list
 * outputs. ConsumeData clones the template root from UserDataCache for each new item, gives every
 * component a fresh GUID id while GeneratedIds records new-to-original ids, and feeds each row its
 * item under Form Data. AddComponent and RemoveComponent change the rows one at a time at runtime.
 * ProduceData runs every row's producers for Completed and gathers their values into arrays with
 * one element per row, plus the selected item and its line number, while ConvertEvents maps
 * generated ids in event names back to template ids. These calls share the row map rootComponents
 * and ValueObject, which holds the selected row's root id, and the chosen form's registration and
 * row type are cached until FormId changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using System.Reflection;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;


using System.Web.UI;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using NorbeTix.UI.Core;
using Newtonsoft.Json;
using TorveNor;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.MiscControls;
using TorveNor.Design.Properties.Interfaces;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;


namespace Welnotec.Components
{
    /// <summary>
    /// A control representing a linear collection of components.
    /// </summary>
    [Writable]
    public class DataRepeater : UserDefinedControlBase
        , ISilverFormDataName
        , ISilverFormDataProducer
        , ISilverFormDataConsumer
        , ISilverFormEventsProvider
        , IElementLinkProvider
        , IReadComplete
        , IFormContainer
        , IRuntimeValidationProvider
        , IChildrenRuntimeValidationProvider

    {

        public const string BEHAVIOR_TYPE_NAME = "TorveNor.ComponentData.DataRepeaterFormBehavior";

        // ===================================================
        // PROPERTIES
        // ===================================================


        [WritableValue]
        private ShortcutInfo moveUpShortcutKey = new ShortcutInfo();

        [WritableValue]
        private ShortcutInfo moveDownShortcutKey = new ShortcutInfo();

        /// <summary>
        /// Copied from ValueObject near the end of ConsumeData and serialized as ComponentItemId in
        /// ConsumeDataReturnValue; ProduceData reads ValueObject directly instead of this field.
        /// </summary>
        public string selectedComponentId = null;
        /// <summary>
        /// Last input dictionary given to ConsumeData; it is replaced on every call, even when that
        /// call returns early.
        /// </summary>
        FormDataDictionary initialData = null;
        /// <summary>
        /// Maps a row root's ComponentId to a map from each generated GUID id to the component's
        /// original template id; ConvertEvents reads it to rename events back. Nothing here removes
        /// entries, including when RemoveComponent drops a row.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GeneratedIds = new Dictionary<string, Dictionary<string, string>>();


        private String formId;
        /// <summary>
        /// After a change, OutcomeScenarios stays empty until SourceInputType or InputData is read
        /// again, because only GetFormSourceInputDataDescription refills the cached row type.
        /// </summary>
        [PropertyClassification(1, "Source", new string[] { "Common Properties" })]
        [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(
            new[] { TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Form },
            DefaultName = "Data Repeater",
            BehaviorTypeName = BEHAVIOR_TYPE_NAME)]
        [WritableValue]
        public override string FormId
        {
            get
            {
                return this.formId;
            }
            set
            {
                this.formId = value;
                // A new source form drops the cached row type and registration.
                this.formSourceInputType = null;
                this.formSourceRegistration = null;
                OnPropertyChanged("FormId");
            }
        }
        [PropertyHiddenAttribute]
        public string ContentDataName { get; set; }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(102, "Override Required Message", "Common Properties")]
        public bool OverrideRequiredMessage
        {
            get
            {
                return this.overrideRequiredMessage;
            }
            set
            {
                this.overrideRequiredMessage = value;
                this.OnPropertyChanged("OverrideRequiredMessage");
            }
        }
        private bool overrideRequiredMessage;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(103, "Required Message", "Common Properties")]
        [PropertyHiddenByValue("OverrideRequiredMessage", true)]
        public string RequiredMessage
        {
            get
            {
                return this.requiredMessage;
            }
            set
            {
                this.requiredMessage = value;
                this.OnPropertyChanged("RequiredMessage");
            }
        }
        private string requiredMessage;
        /// <summary>
        /// When no name is stored the getter derives one from DataName: with DataName "Orders" it
        /// returns "selected Orders". Setting null or an empty string returns to that derived name.
        /// The extra names handed to ChangeProperty are InputData and OutcomeScenarios, both of
        /// which embed this name.
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(1, "Selected Item Data Name", "Output Data")]
        [EmptyStringRule("You must fill in the data name.", TorveNor.BreakLevel.Critical)]
        public string SelectedItemDataName
        {
            get
            {
                if (string.IsNullOrEmpty(this.selectedItemDataName))
                    return "selected " + this.DataName;
                return this.selectedItemDataName;
            }
            set
            {
                this.ChangeProperty(ref this.selectedItemDataName, value, "SelectedItemDataName", "InputData", "OutcomeScenarios");
            }
        }
        private string selectedItemDataName;
        /// <summary>
        /// Same fallback as SelectedItemDataName: DataName "Orders" gives "selected Orders Line
        /// Number". ProduceData writes a 1-based row number under this name, and ConsumeData reads
        /// one back from its input to pick the selected row.
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(1, "Selected Item Line Number Data Name", "Output Data")]
        [EmptyStringRule("You must fill in the data name For Line Number.", TorveNor.BreakLevel.Critical)]
        public string SelectedItemLineNumberDataName
        {
            get
            {
                if (string.IsNullOrEmpty(this.selectedItemLineNumberDataName))
                    return string.Format("selected {0} Line Number", this.DataName);
                return this.selectedItemLineNumberDataName;
            }
            set
            {
                this.ChangeProperty(ref this.selectedItemLineNumberDataName, value, "SelectedItemLineNumberDataName", "InputData", "OutcomeScenarios");
            }
        }
        private string selectedItemLineNumberDataName;

        [WritableValue]
        [PropertyClassification(10, "Auto Add New Row", "Common Properties")]
        [ClientOptionAttribute]
        public bool AutoAddNewRow
        {
            get { return this.autoAddNewRow; }
            set
            {
                this.autoAddNewRow = value;
                OnPropertyChanged("AutoAddNewRow");
            }
        }

        private bool autoAddNewRow;

        [WritableValue]
        [ClientOption]
        [PropertyHidden]
        public string ComponentIdToInsertNewRowOnTabOut
        {
            get
            {
                return this.componentIdToInsertNewRowOnTabOut;
            }
            set
            {
                this.componentIdToInsertNewRowOnTabOut = value;
                OnPropertyChanged("ComponentIdToInsertNewRowOnTabOut");
            }
        }
        private string componentIdToInsertNewRowOnTabOut;
        [WritableValue]
        [ClientOption]
        [PropertyHidden]
        public string AddButtonComponentId
        {
            get
            {
                return this.addButtonComponentId;
            }
            set
            {
                this.addButtonComponentId = value;
                OnPropertyChanged("AddButtonComponentId");
            }
        }
        private string addButtonComponentId;


        [WritableValue]
        [ClientOption]
        [PropertyHidden]
        public string RemoveButtonComponentId
        {
            get
            {
                return this.removeButtonComponentId;
            }
            set
            {
                this.removeButtonComponentId = value;
                OnPropertyChanged("RemoveButtonComponentId");
            }
        }
        private string removeButtonComponentId;


        /// <summary>
        /// Values of zero or below are ignored and the previous column count stays.
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyHidden]
        public int Columns
        {
            get
            {
                return this.columns;
            }
            set
            {
                if (value > 0)
                {
                    this.ChangeProperty(ref this.columns, value, "Column");
                }
            }
        }
        private int columns;

        [WritableValue]
        [PropertyClassification(3, "Selection Type", "Common Properties")]
        public SelectionIndicatorType SelectionIndicatorType
        {
            get { return this.selectionIndicatorType; }
            set
            {
                this.ChangeProperty(ref this.selectionIndicatorType, value, "SelectionIndicatorType");
            }
        }

        SelectionIndicatorType selectionIndicatorType;

        /// <summary>
        /// Negative widths are ignored. LineIndicatorWidth returns this value only when
        /// SelectionIndicatorType is Line.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Line Indicator Width", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.Line)]
        [ClientOption]
        public int DefaultLineIndicatorWidth
        {
            get { return this.defaultLineIndicatorWidth; }
            set
            {
                if (value >= 0)
                {
                    this.ChangeProperty(ref this.defaultLineIndicatorWidth, value, "DefaultLineIndicatorWidth");
                }
            }
        }
        int defaultLineIndicatorWidth;

        /// <summary>
        /// Negative widths are ignored. LineIndicatorWidth returns this value only when
        /// SelectionIndicatorType is LineNumber.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Line Indicator Width", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.LineNumber)]
        public int NumberLineIndicatorWidth
        {
            get { return this.numberLineIndicatorWidth; }
            set
            {
                if (value >= 0)
                {
                    this.ChangeProperty(ref this.numberLineIndicatorWidth, value, "NumberLineIndicatorWidth");
                }
            }
        }
        int numberLineIndicatorWidth;

        /// <summary>
        /// When nothing is stored the getter builds a new solid white color on every read; that
        /// fallback is not written back into the field.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Line Indicator Color", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.None, true)]
        public DesignerColor DefaultBackgroundColor
        {
            get { return this.defaultBackgroundColor ?? new DesignerColor() { Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Color, ColorName = "#FFFFFF" }; }
            set { this.ChangeProperty(ref this.defaultBackgroundColor, value, "DefaultBackgroundColor"); }
        }
        DesignerColor defaultBackgroundColor;

        /// <summary>
        /// Same pattern as DefaultBackgroundColor with its own fixed default; the result feeds
        /// LineNumberSelectedBackgroundStyle.
        /// </summary>
        [WritableValue]
        [PropertyClassification(7, "Line Indicator Selected Color", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.None, true)]
        public DesignerColor SelectionBackgroundColor
        {
            get { return this.selectionBackgroundColor ?? new DesignerColor() { Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Color, ColorName = "#DBF1FF" }; }
            set { this.ChangeProperty(ref this.selectionBackgroundColor, value, "SelectionBackgroundColor"); }
        }
        DesignerColor selectionBackgroundColor;


        [WritableValue]
        [PropertyClassification(8, "Use Form Font For Line Numbers", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.None, true)]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set { this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "Attributes"); }
        }
        bool useFormFont;

        [ClientOption]
        [PropertyClassification(1, "Move Up Shortcut Key", "Common Properties", "Shortcut Keys")]
        public ShortcutInfo MoveUpShortcutKey
        {
            get { return moveUpShortcutKey; }
            set { moveUpShortcutKey = value; }
        }

        [ClientOption]
        [PropertyClassification(2, "Move Down Shortcut Key", "Common Properties", "Shortcut Keys")]
        public ShortcutInfo MoveDownShortcutKey
        {
            get { return moveDownShortcutKey; }
            set { moveDownShortcutKey = value; }
        }

        /// <summary>
        /// A null assignment is replaced by a new LabelAttributes, so the backing field is non-null
        /// after any set. Reads go through GetLabelAttributes together with the UseFormFont flag.
        /// </summary>
        [WritableValue]
        [PropertyClassification(9, "Line Number Label Attributes", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.LineNumber)]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes Attributes
        {
            get { return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes); }
            set
            {
                if (value == null)
                    this.labelAttributes = new LabelAttributes();
                else
                    this.labelAttributes = value;
                this.OnPropertyChanged("Attributes");
            }
        }
        LabelAttributes labelAttributes;

        /// <summary>
        /// An unset field holds the enum's zero value, which the getter reports as Left. The client
        /// receives the name in lower case through NumberLabelTextAlign.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Line Number Alignment", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.LineNumber)]
        public LabelAlignment LabelAlignment
        {
            get { return this.alignment == 0 ? LabelAlignment.Left : alignment; }
            set
            {
                this.alignment = value;
                this.OnPropertyChanged("LabelAlignment");
            }
        }
        LabelAlignment alignment;

        /// <summary>
        /// The zero value of an unset field reads as Middle and reaches the client in lower case
        /// through NumberLabelVerticalAlign.
        /// </summary>
        [WritableValue]
        [PropertyClassification(11, "Line Number Vertical Alignment", "Common Properties")]
        [PropertyHiddenByValue("SelectionIndicatorType", SelectionIndicatorType.LineNumber)]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get { return this.labelVerticalAlignment == 0 ? LabelVerticalAlignment.Middle : labelVerticalAlignment; }
            set
            {
                this.labelVerticalAlignment = value;
                this.OnPropertyChanged("LabelVerticalAlignment");
            }
        }
        LabelVerticalAlignment labelVerticalAlignment;

        public SilverFormEvent[] ProvidedEvents => new[] { SilverFormEvents.SelectionChanged, SilverFormEvents.ValueChanged, SilverFormEvents.RowAdded, SilverFormEvents.RowRemoved };

        public bool IsDataNameRequired => true;

        /// <summary>
        /// The getter appends Completed when the stored list lacks it: base ["Cancel"] reads as
        /// ["Cancel","Completed"], and null reads as ["Completed"]. The setter stores the list
        /// unchanged, so the append is redone on each read. Completed is also the outcome
        /// ProduceData asks of every row's producers.
        /// </summary>
        [PropertyClassification(4, "Optional Outcome Scenarios", "Output Data")]
        [StringList("OutcomePaths", "no outcome paths")]
        public override string[] OptionalOnOutputs
        {
            get
            {
                string[] options = base.OptionalOnOutputs;
                if (!(options ?? new string[0]).Contains("Completed"))
                {
                    List<string> temp = (options ?? new string[0]).ToList();
                    temp.Add("Completed");
                    options = temp.ToArray();
                }
                return options;
            }
            set => base.OptionalOnOutputs = value;
        }

        /// <summary>
        /// Reports one usage of the chosen form with role Data Repeater; with no FormId it returns
        /// null rather than an empty array.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(this.FormId))
            {
                return new ElementUsageData[]{
                    new ElementUsageData()
                    {
                        ToEntityId = this.FormId,
                        Role = "Data Repeater"
                    }
                };
            }
            return null;
        }
        /// <summary>
        /// Collects the distinct output names across the outcome scenarios for the client.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            get
            {
                return this.OutcomeScenarios?.SelectMany(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
            }
        }
        /// <summary>
        /// Built only from the cached formSourceInputType, so it is empty until
        /// GetFormSourceInputDataDescription fills that cache or the value is loaded with the
        /// control. Each required and each optional outcome adds three outputs: the whole list
        /// under the data name, the selected item, and the int line number. Optional ones differ
        /// only in the fourth argument of the list and selected-item descriptions. With one
        /// required outcome and optional ["X","Completed"], the array holds nine entries.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
                if (this.formSourceInputType != null)
                {
                    var dataType = this.formSourceInputType.Type;
                    foreach (string scenario in this.RequiredOnOutputs ?? new string[0])
                    {
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(dataType, this.dataName, true, false, false)));
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(dataType, this.SelectedItemDataName, false, false, false)));
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(new QuameVex(typeof(int)), this.SelectedItemLineNumberDataName, false, false, false)));
                    }
                    foreach (string scenario in this.OptionalOnOutputs ?? new string[0])
                    {
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(dataType, this.dataName, true, true, false)));
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(dataType, this.SelectedItemDataName, false, true, false)));
                        scenarios.Add(new OutcomeScenarioData(scenario, new DataDescription(new QuameVex(typeof(int)), this.SelectedItemLineNumberDataName, false, false, false)));
                    }
                }
                return scenarios.ToArray();
            }
        }

        /// <summary>
        /// Returns the selected-item name, the list name and the line-number name, in that order;
        /// the two selected names fall back to values derived from DataName.
        /// </summary>
        public override string[] GetDataNames()
        {
            List<string> dataNames = new List<string>();
            dataNames.Add(this.SelectedItemDataName);
            dataNames.Add(this.DataName);
            dataNames.Add(this.SelectedItemLineNumberDataName);
            return dataNames.ToArray();
        }

        [PropertyHiddenAttribute]
        public DataDescription SourceInputType
        {
            get
            {
                return this.GetFormSourceInputDataDescription();
            }
        }

        /// <summary>
        /// When the row type is known, the first two inputs are the list under the data name and
        /// the int line number. The form's own inputs follow, minus the one named Form Data, which
        /// each row receives from its list item instead. Without a registration the result has only
        /// those first two entries, or none.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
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

        [WritableValue]
        private DataDescription formSourceInputType;

        protected KeyValuePair<IFormComponent, object> selectedComponent;

        public object ConsumeDataReturnValue { get; set; }
        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration formSourceRegistration;

        /// <summary>
        /// The explicit Children property always returns an empty array; rows are reached through
        /// rootComponents instead.
        /// </summary>
        IFormComponent[] IFormContainer.Children
        {
            get { return new IFormComponent[0]; }
        }

        /// <summary>
        /// Width requested by the template root loaded in ReadComplete; it is 0 when no root is
        /// loaded or the root is not a container.
        /// </summary>
        public double DataRepeaterItemWidth
        {
            get
            {
                var formContainer = ContentRoot is IFormContainer ? ContentRoot as IFormContainer : null;
                return formContainer?.RequestedWidth ?? 0;
            }
        }

        /// <summary>
        /// Example: with Line selected and DefaultLineIndicatorWidth 12 the result is 12; with None
        /// it is 0. AddComponent subtracts this value from the repeater width when sizing a new
        /// row.
        /// </summary>
        [ClientOption]
        public double LineIndicatorWidth
        {
            get
            {
                if (this.SelectionIndicatorType == SelectionIndicatorType.Line)
                {
                    return this.DefaultLineIndicatorWidth;
                }
                else if (this.SelectionIndicatorType == SelectionIndicatorType.LineNumber)
                {
                    return this.NumberLineIndicatorWidth;
                }
                else
                    return 0;
            }
        }

        [ClientOption]
        public bool ShowLineNumber
        {
            get
            {
                return this.SelectionIndicatorType == SelectionIndicatorType.LineNumber;
            }
        }

        /// <summary>
        /// Joins the underline state and the helper's font style for the line-number label into one
        /// inline CSS string.
        /// </summary>
        [ClientOption]
        public string NumberLabelStyle => $"text-decoration:{(this.Attributes.IsUnderlined ? "underline" : "normal")}; {HtmlHelperExtensions.GetFontStyleFromLabelAttribute(this.Attributes)};";

        [ClientOption]
        public string NumberLabelTextAlign => this.LabelAlignment.ToString().ToLower();

        [ClientOption]
        public string NumberLabelVerticalAlign => this.LabelVerticalAlignment.ToString().ToLower();

        [ClientOption]
        public string LineNumberSelectedBackgroundStyle => GenerateBackgroundStyle(this.SelectionBackgroundColor);

        [ClientOption]
        public string LineNumberDefaultBackgroundStyle => GenerateBackgroundStyle(this.DefaultBackgroundColor);

        /// <summary>
        /// A solid color becomes a background-color declaration with its opacity applied, and a
        /// linear gradient is handed to the gradient style helper. Null, or any other gradient
        /// type, yields an empty string, so the client gets no background rule.
        /// </summary>
        static string GenerateBackgroundStyle(DesignerColor designerColor)
        {
            if (designerColor != null)
            {
                if (designerColor.Type == TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.Color)
                {
                    return $"background-color:{HtmlHelperExtensions.GetRGBAColor(null, designerColor.ColorName, designerColor.Opacity)}";
                }
                else if (designerColor.Type == TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.LinearGradient)
                {
                    return ZalvoVia.Mvc.Host.Helpers.Helpers.GetStyleForLinearGradientColor(designerColor.GradientDefinition, designerColor.GradientDirection);
                }
            }
            return "";
        }

        /// <summary>
        /// Fetches the cached page model of the chosen form, keeps its root as ContentRoot and,
        /// when the form declares inputs, records the first input's name as ContentDataName.
        /// Nothing changes when FormId is null.
        /// </summary>
        public void ReadComplete()
        {
            if (this.FormId != null)
            {
                SilverlightPageViewModel model = UserDataCache.GetModelValue(this.FormId);
                ContentRoot = model.Root;
                if (model.InputData != null && model.InputData.Length > 0)
                {
                    ContentDataName = model.InputData[0].Name;
                }
            }
        }
        /// <summary>
        /// Renames events raised inside one row back to template ids, so they match the names
        /// defined on the template. Example: if the row's map holds new id "n1" for original "o1",
        /// the event "n1:Click" becomes "o1:Click". Names without a colon, or with an empty or
        /// unknown prefix, pass through unchanged. The input is returned as is when it is empty or
        /// the row has no map.
        /// </summary>
        public override NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent[] ConvertEvents(NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent[] events, string controllerComponentItemId)
        {
            if (events == null || events.Length == 0)
                return events;
            if (!GeneratedIds.ContainsKey(controllerComponentItemId))
                return events;

            Dictionary<string, string> origIds = GeneratedIds[controllerComponentItemId];

            var result = events.Select(
                s =>
                {
                    if (s.Name.Contains(":"))
                    {
                        string componentId = s.Name.Split(new[] { ":" }, StringSplitOptions.None).FirstOrDefault();
                        if (!string.IsNullOrEmpty(componentId))
                        {
                            if (origIds.ContainsKey(componentId))
                            {
                                // Replace swaps every occurrence of the id in the name, not only
                                // the prefix before the colon.
                                return new NorbeTix.UI.Core.FormDesignerModel.SilverFormEvent(s.Name.Replace(componentId, origIds[componentId]), s.ValueChanged);
                            }
                        }
                    }
                    return s;
                });

            return result.ToArray();
        }
        /// <summary>
        /// Builds or refreshes one row per element of the list found under DataName, then pushes
        /// each row its item. If DataName is empty or absent from the input, only initialData
        /// changes and ConsumeDataReturnValue keeps its previous value.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> rawData)
        {
            this.initialData = new FormDataDictionary(rawData);

            if (string.IsNullOrEmpty(DataName))
                return;

            if (!initialData.ContainsKey(DataName))
                return;

            // A value that is not an array leaves data null, so the rows stay as they were and
            // only the return value is rebuilt below.
            Array data = initialData[DataName] as Array;

            var otherData = initialData.Where(i => i.Key != this.DataName);

            // Works on a copy of the current rows, which replaces rootComponents after the loop,
            // so the old dictionary is not changed in place.
            Dictionary<IFormComponent, object> tempList = new Dictionary<IFormComponent, object>(this.rootComponents);


            if (data != null)
            {
                // Shrinking is not done row by row. With three rows and two items, every row and
                // its child surface is dropped and two new rows are built. Growing keeps the
                // existing rows, updates their items by position and appends new rows for the
                // extra items.
                if (data.Length < tempList.Count)
                {
                    // Items were removed, clear out old surfaces.
                    if (BaseFormRunSurface.CurrentSurface != null)
                    {
                        foreach (var d in tempList)
                        {
                            FormController.RemoveChildFormSurface(BaseFormRunSurface.CurrentSurface, d.Key.ComponentId);
                        }
                    }

                    tempList.Clear();
                }

                for (int i = 0; i < data.Length; i++)
                {
                    object item = data.GetValue(i);
                    // Position i is matched by dictionary enumeration order; a missing position
                    // means a new row has to be built.
                    if (tempList.Keys.ElementAtOrDefault(i) == null)
                    {
                        // Each new row starts from the template root the cache returns for FormId.
                        IFormComponent form = UserDataCache.GetModelValue(FormId).Root;

                        tempList.Add(form, item);

                        // fix child form ids
                        foreach (NorbeTix.UI.Forms.SilverFormComponentBase component in form.GetChildrenAndSelf<NorbeTix.UI.Forms.SilverFormComponentBase>())
                        {
                            // ComponentId is set through reflection on the runtime type. Every
                            // component in the row, the root included, gets a fresh GUID, keeps
                            // its template id in OriginalComponentId, is bound to PageViewModel
                            // and gets its own validation model.
                            var propertyInfo = component.GetType().GetProperty("ComponentId");

                            object originalId = propertyInfo.GetValue(component);
                            Guid newId = Guid.NewGuid();
                            component.OriginalComponentId = originalId.ToString();
                            propertyInfo.SetValue(component, newId.ToString());
                            component.Surface = PageViewModel;

                            component.ControlValidationModel = new FormControlValidationModel(component);

                            // save off an association between original id and new ids.
                            if (!this.GeneratedIds.ContainsKey(form.ComponentId))
                            {
                                this.GeneratedIds.Add(form.ComponentId, new Dictionary<string, string>());
                            }
                            this.GeneratedIds[form.ComponentId].Add(newId.ToString(), originalId.ToString());
                        }
                        this.AddChildFormSurface(form.ComponentId);
                    }
                    else
                    {
                        var kvp = tempList.ElementAtOrDefault(i);
                        tempList[kvp.Key] = item;
                    }
                }

                rootComponents = tempList;

                // A line number in the input picks the selected row. Example: "3" selects the
                // third row in enumeration order. Text that fails to parse leaves lineNumber at 0
                // because TryParse overwrites the initial 1, and neither 0 nor a number past the
                // last row changes the selection.
                if (initialData.ContainsKey(this.SelectedItemLineNumberDataName) && initialData[this.SelectedItemLineNumberDataName] != null)
                {
                    int lineNumber = 1;
                    int.TryParse(initialData[this.SelectedItemLineNumberDataName].ToString(), out lineNumber);
                    if (lineNumber > 0)
                    {
                        int index = lineNumber - 1;

                        var kvp = this.rootComponents.ElementAtOrDefault(index);
                        if (kvp.Key != null)
                        {
                            // set selectedComponentId for when data query extension loads
                            this.ValueObject = kvp.Key.ComponentId;
                        }
                    }
                }

                // need to get cached value in cases where not changing item but other components are updated.
                this.selectedComponentId = this.ValueObject as string;

                // Every row, old or new, has its surface registered again and receives all inputs
                // except the list, plus its own item under Form Data. Every consumer in that row,
                // the root included, is fed the same dictionary.
                foreach (var o in this.rootComponents)
                {
                    AddChildFormSurface(o.Key.ComponentId);

                    FormDataDictionary externalInputs = new FormDataDictionary(new Dictionary<string, object>(otherData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)));
                    externalInputs.Add("Form Data", o.Value);

                    foreach (ISilverFormDataConsumer consumer in o.Key.GetChildrenAndSelf<ISilverFormDataConsumer>())
                    {
                        consumer.ConsumeData(externalInputs);
                    }
                }
            }
            // The return value is a JSON object holding the selected row id, then every row's root
            // id and every row's item, in the same row order.
            if (this.rootComponents != null)
                this.ConsumeDataReturnValue = JsonConvert.SerializeObject(new { ComponentItemId = this.selectedComponentId, Children = this.rootComponents.Select(t => t.Key.ComponentId).ToArray(), Datas = this.rootComponents.Select(t => t.Value).ToArray() });

        }
        /// <summary>
        /// Turns the rows back into outputs. Each row's producers are run for Completed, and their
        /// values are gathered per name into arrays with one element per row; the row item itself
        /// is collected under DataName. The selected item and its 1-based line number are then
        /// added, followed by the fixed keys CURRENT ITEM, ALL ITEMS LIST and CURRENT ITEM INDEX.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            string selectedComponentId = this.ValueObject as string;
            Dictionary<string, object> data = new Dictionary<string, object>();

            // The field descriptions of the row type are used below to build default values for
            // producers that return nothing.
            var dataDescriptions = DataUtilities.GetDataDescriptionsForType(this.SourceInputType.Type, DataDescriptionType.Data);

            // Rows are read only when DataName is set, at least one row exists and outcomePath is
            // among the required or optional outcomes; otherwise only the fixed keys below are
            // filled.
            if (!string.IsNullOrWhiteSpace(this.DataName) && rootComponents != null && rootComponents.Count > 0 &&
                (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1 ||
                OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
            {

                foreach (var kvp in this.rootComponents)
                {
                    // Rows with a null item add nothing, so the arrays can end up shorter than the
                    // row count.
                    if (kvp.Value == null)
                        continue;

                    FormDataDictionary formData = new FormDataDictionary(new Dictionary<string, object> { { "Form Data", kvp.Value } });

                    foreach (ISilverFormDataProducer dataProducer in kvp.Key.GetChildrenAndSelf<ISilverFormDataProducer>())
                    {
                        if (dataProducer == null)
                            continue;
                        // When the run surface holds a posted value under the producer's
                        // ComponentId, that value is copied into ValueObject first, so the
                        // producer reports the posted value.
                        if (BaseFormRunSurface.CurrentSurface != null && dataProducer is SilverFormComponentBase
                            && BaseFormRunSurface.CurrentSurface.FormCollection.AllKeys.Contains((dataProducer as SilverFormComponentBase).ComponentId))
                        {
                            (dataProducer as SilverFormComponentBase).ValueObject = BaseFormRunSurface.CurrentSurface.FormCollection[(dataProducer as SilverFormComponentBase).ComponentId];
                        }
                        // Within one row, a later producer overwrites an earlier one that uses the
                        // same key.
                        var innerData = dataProducer.ProduceData("Completed");

                        if (innerData != null && innerData.Count > 0)
                        {
                            foreach (var childData in innerData)
                            {
                                object valueToAdd = childData.Value;
                                if (!formData.ContainsKey(childData.Key))
                                    formData.Add(childData.Key, valueToAdd);
                                else
                                    formData[childData.Key] = valueToAdd;
                            }
                        }
                        else
                        {
                            // donno how else to determine the value other than by name... also donno how to get the default value here.
                            if (dataProducer is ISilverFormDataName && !string.IsNullOrEmpty((dataProducer as ISilverFormDataName).DataName))
                            {
                                string dataName = (dataProducer as ISilverFormDataName).DataName;
                                // The data name is split on FORM_DATA_NAME, and the part after the
                                // first separator is looked up as a field of the row type. The
                                // default is null for a nullable field; otherwise it is a new
                                // instance, or a new list when IsList is set.
                                var parts = dataName.Split(new[] { FORM_DATA_NAME }, StringSplitOptions.None);
                                if (parts != null && parts.Length > 1)
                                {
                                    string name = parts[1] as string;
                                    DataDescription dd = DataUtilities.GetDataDescription(dataDescriptions, name, DataDescriptionType.Data);
                                    object defaultValue = null;
                                    if (!dd.CanBeNull)
                                    {
                                        defaultValue = DataUtilities.CreateInstance(dd.Type, dd.IsList);
                                    }
                                    if (!formData.ContainsKey(dataName))
                                        formData.Add(dataName, defaultValue);
                                    else
                                        formData[dataName] = defaultValue;
                                }
                            }
                        }
                    }

                    foreach (var kvpData in formData)
                    {
                        string dataName = kvpData.Key;
                        // The row item stored under Form Data is renamed to DataName, so DataName
                        // collects the list of row items.
                        if (dataName == "Form Data")
                        {
                            dataName = this.DataName ?? dataName;
                        }
                        if (data.ContainsKey(dataName))
                        {
                            // Each array grows by one element for each row, so building the
                            // outputs is quadratic in the row count. The element type is kept
                            // from the existing array, or widened to object when the value does not fit.
                            Array groupedData = (Array)data[dataName];
                            Type elementType = groupedData.GetType().GetElementType();
                            if (kvpData.Value != null && !elementType.IsInstanceOfType(kvpData.Value))
                                elementType = typeof(object);
                            // Example: data holds string[] {"a","b"} and the next row yields 5; an
                            // int is not a string, so the new array is object[] {"a","b",5}.
                            Array newData = Array.CreateInstance(elementType, groupedData.Length + 1);
                            groupedData.CopyTo(newData, 0);
                            newData.SetValue(kvpData.Value, newData.Length - 1);

                            data[dataName] = newData;
                        }
                        else
                        {
                            // For the first value of a name, the element type is the row item's
                            // runtime type when the value is null or an instance of that type;
                            // otherwise it is object.
                            Type elementType = kvpData.Value == null || kvp.Value.GetType().IsInstanceOfType(kvpData.Value) ? kvp.Value.GetType() : typeof(object);
                            Array newData = Array.CreateInstance(elementType, 1);
                            newData.SetValue(kvpData.Value, 0);
                            data.Add(dataName, newData);
                        }
                    }

                }

                // Selection comes from ValueObject as read at the start. The selected item's key
                // is added first with null, then filled with the item and its line number when a
                // row with that id exists. Example: selecting the second row gives index 1 and a
                // line number of 2.
                if (!string.IsNullOrEmpty(selectedComponentId))
                {
                    data.Add(this.SelectedItemDataName, null);
                    if (!string.IsNullOrEmpty(this.SelectedItemDataName))
                    {
                        this.selectedComponent = this.rootComponents.FirstOrDefault(s => s.Key.ComponentId == selectedComponentId);
                        if (this.selectedComponent.Key != null)
                        {
                            data[this.SelectedItemDataName] = this.selectedComponent.Value;
                            int lineNumber = Array.IndexOf(this.rootComponents.ToArray(), selectedComponent);
                            data[this.SelectedItemLineNumberDataName] = lineNumber + 1;
                        }
                    }
                }
            }

            // selectedComponent is a field, so when this call does not look it up, the row found
            // by an earlier call is reported as CURRENT ITEM.
            if (this.selectedComponent.Key != null)
            {
                data.Add("CURRENT ITEM", this.selectedComponent.Value);
            }
            if (rootComponents.Count > 0)
            {
                // The array's element type comes from the first non-null row item, so every item has to
                // be assignable to that type.
                var type = rootComponents.Values.FirstOrDefault(v => v != null)?.GetType() ?? typeof(object);
                var currList = Array.CreateInstance(type, rootComponents.Count);
                Array.Copy(rootComponents.Values.ToArray(), currList, rootComponents.Count);
                data.Add("ALL ITEMS LIST", currList);
            }
            else
            {
                // With no rows, the list outputs become null rather than empty arrays.
                data.Add("ALL ITEMS LIST", null);
                data.Add(this.DataName, null);
            }

            // CURRENT ITEM INDEX mirrors the 1-based line number and is present only when a
            // selected row was found.
            if (data.ContainsKey(this.SelectedItemLineNumberDataName))
                data.Add("CURRENT ITEM INDEX", data[this.SelectedItemLineNumberDataName]);
            return data;
        }
        /// <summary>
        /// The repeater itself reports no runtime issues; issues of the components in its rows are
        /// returned through GetChildrenRuntimeValidationIssues.
        /// </summary>
        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            return new ValidationIssue[0];
        }
        /// <summary>
        /// The two Check methods append to these lists, and GetChildrenRuntimeValidationIssues
        /// reads both of them.
        /// </summary>
        List<ValidationIssue> formDataValidationIssues = new List<ValidationIssue>();
        List<ValidationIssue> formRuntimeValidationIssues = new List<ValidationIssue>();

        /// <summary>
        /// Adds one row at runtime for the given item. It clones the template, feeds every consumer
        /// in it the item under Form Data, widens the row to fill the repeater minus the indicator,
        /// and registers its child surface. Example: a repeater 500 wide with a 40 indicator raises
        /// a 300-wide row to 460, while a 480-wide row stays. A pair with a null key is returned
        /// when the form's page model is not in the cache.
        /// </summary>
        public KeyValuePair<IFormComponent, object> AddComponent(object data)
        {
            SilverlightPageViewModel model = UserDataCache.GetModelValue(this.FormId);
            if (model != null)
            {
                IFormComponent form = this.CreateNewFormComponent();


                FormDataDictionary externalInputs = new FormDataDictionary(new Dictionary<string, object> { { "Form Data", data } });

                foreach (ISilverFormDataConsumer consumer in form.GetChildrenAndSelf<ISilverFormDataConsumer>())
                {
                    consumer.ConsumeData(externalInputs);
                }

                if (form.RequestedWidth < this.RequestedWidth - this.LineIndicatorWidth)
                {
                    form.RequestedWidth = this.RequestedWidth - this.LineIndicatorWidth;
                }
                // rootComponents is replaced by a copy holding the new row instead of being
                // changed in place.
                if (this.rootComponents == null)
                    this.rootComponents = new Dictionary<IFormComponent, object>();
                else
                    this.rootComponents = new Dictionary<IFormComponent, object>(this.rootComponents);
                this.rootComponents.Add(form, data);
                this.AddChildFormSurface(form.ComponentId);
                return new KeyValuePair<IFormComponent, object>(form, data);
            }
            return default(KeyValuePair<IFormComponent, object>);
        }
        /// <summary>
        /// Finds the row whose root has the given id, removes it and its child surface, and returns
        /// the ids of the root and all its descendant components. An unknown id changes nothing and
        /// returns an empty array.
        /// </summary>
        public string[] RemoveComponent(string componentId)
        {
            List<string> components = new List<string>();
            int index = -1;
            for (int i = 0; i < rootComponents.Count; i++)
            {
                if (rootComponents.ElementAt(i).Key.ComponentId == componentId)
                {
                    index = i;
                    break;
                }
            }
            if (index > -1)
            {
                var currForm = rootComponents.ElementAt(index).Key;
                foreach (SilverFormComponentBase component in currForm.GetChildrenAndSelf<SilverFormComponentBase>())
                {
                    components.Add(component.ComponentId);
                }
                // Unlike AddComponent, this changes the current dictionary in place.
                rootComponents.Remove(currForm);

                if (BaseFormRunSurface.CurrentSurface != null)
                {
                    FormController.RemoveChildFormSurface(BaseFormRunSurface.CurrentSurface, currForm.ComponentId);
                }

            }
            return components.ToArray();
        }
        /// <summary>
        /// Applies the same id renaming as ConsumeData, but the components are not bound to
        /// PageViewModel and get no new validation model here.
        /// </summary>
        private IFormComponent CreateNewFormComponent()
        {
            IFormComponent form = UserDataCache.GetModelValue(this.FormId).Root;

            // fix child form ids
            foreach (NorbeTix.UI.Forms.SilverFormComponentBase component in form.GetChildrenAndSelf<NorbeTix.UI.Forms.SilverFormComponentBase>())
            {
                var propertyInfo = component.GetType().GetProperty("ComponentId");

                object originalId = propertyInfo.GetValue(component);
                Guid newId = Guid.NewGuid();
                component.OriginalComponentId = originalId.ToString();
                propertyInfo.SetValue(component, newId.ToString());

                // save off an association between original id and new ids.
                if (!this.GeneratedIds.ContainsKey(form.ComponentId))
                {
                    this.GeneratedIds.Add(form.ComponentId, new Dictionary<string, string>());
                }
                this.GeneratedIds[form.ComponentId].Add(newId.ToString(), originalId.ToString());
            }

            return form;
        }
        /// <summary>
        /// Adds an issue for each output of the producer's Completed scenario that cannot be null
        /// yet is missing or null in data. Example: if Completed declares a non-nullable Name and
        /// data lacks it, the message is the translated template filled with Name.
        /// </summary>
        void CheckDataValidationIssues(ISilverFormDataProducer producer, Dictionary<string, object> data)
        {
            // this  form produces the Output so no concern to check data issues for it.
            var completedScenario = (producer.OutcomeScenarios ?? new OutcomeScenarioData[0]).FirstOrDefault(item => item.ExitPointName == "Completed");
            if (completedScenario != null)
            {
                foreach (var outData in completedScenario.OutputData)
                {
                    if (!outData.CanBeNull && !(data.ContainsKey(outData.Name) && data[outData.Name] != null))
                    {
                        string issueMessage = string.Format(TranslationHelper.GetTranslation("'{0}' must be specified"), outData.Name ?? "");
                        formDataValidationIssues.Add(new ValidationIssue(producer, issueMessage, ""));
                    }
                }
            }
        }
        /// <summary>
        /// Collects the producer's own runtime issues when it implements IRuntimeValidationProvider
        /// and reports any.
        /// </summary>
        void CheckRuntimeValidationIssues(ISilverFormDataProducer producer)
        {
            if (producer != null && producer is IRuntimeValidationProvider)
            {
                var result = (producer as IRuntimeValidationProvider).GetRuntimeValidationIssues();
                if (result.IsNotEmpty())
                {
                    formRuntimeValidationIssues.AddRange(result);
                }
            }
        }
        /// <summary>
        /// Groups the collected issues by source component, keeping only components that are
        /// visible together with their parents on the surface. Each producer component in each row
        /// then gets an entry, an empty array if it has no issues, so the result also lists
        /// components with nothing to report.
        /// </summary>
        Dictionary<SilverFormComponentBase, ValidationIssue[]> IChildrenRuntimeValidationProvider.GetChildrenRuntimeValidationIssues(BaseFormRunSurface surface)
        {
            var dict = new Dictionary<SilverFormComponentBase, TorveNor.ValidationIssue[]>();


            foreach (var sourceResult in formDataValidationIssues.Concat(formRuntimeValidationIssues))
            {
                if (sourceResult.Source is SilverFormComponentBase && BaseFormRunSurface.IsFormComponentAndParentVisible(sourceResult.Source as IFormComponent, surface.FormCollection) == true)
                {
                    SilverFormComponentBase culpritComponent = sourceResult.Source as SilverFormComponentBase;
                    if (!dict.ContainsKey(culpritComponent))
                    {
                        dict[culpritComponent] = new ValidationIssue[0];
                    }
                    // Concat builds a new array for each issue added to a component.
                    dict[culpritComponent] = dict[culpritComponent].Concat(new[] { sourceResult }).ToArray();
                }
            }

            if (this.rootComponents != null)
            {
                foreach (var kvp in this.rootComponents)
                {
                    foreach (ISilverFormDataProducer innerDataProducer in kvp.Key.GetChildrenAndSelf<ISilverFormDataProducer>())
                    {

                        var comp = innerDataProducer as SilverFormComponentBase;

                        if (comp != null)
                        {

                            if (!dict.ContainsKey(comp))
                            {
                                dict[comp] = new ValidationIssue[0];
                            }
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Resolves and caches the row type. It prefers the registered input whose name, type
        /// descriptor and list flag match the first input of PageViewModel, and otherwise takes the
        /// first registered input. Only a valid description is cached; a null or invalid one comes
        /// back as null and is looked up again on the next call.
        /// </summary>
        DataDescription GetFormSourceInputDataDescription()
        {
            if (this.formSourceInputType == null)
            {
                TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration formRegistration = this.GetFormElementRegistration();
                if (formRegistration != null)
                {
                    if (formRegistration.InputData.IsNotEmpty())
                    {
                        FormInputDataDescription inputType = this.PageViewModel.InputData.FirstOrDefault();
                        DataDescription dataDescription;
                        if (inputType != null)
                        {
                            dataDescription = formRegistration.InputData.FirstOrDefault(s => s.Name == inputType.Name && s.Type.Descriptor == inputType.TypeId && s.IsList == inputType.IsList);
                        }
                        else
                        {
                            dataDescription = formRegistration.InputData[0];
                        }

                        if (dataDescription != null && dataDescription.IsValid())
                        {
                            this.formSourceInputType = dataDescription;
                        }
                    }
                }
            }
            return this.formSourceInputType;
        }
        /// <summary>
        /// The registration is looked up by FormId once and then cached until FormId changes.
        /// </summary>
        TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration GetFormElementRegistration()
        {
            // An empty formId skips the service call, and a null result is not cached, so a
            // missing registration is requested again on each call.
            if (this.formSourceRegistration == null)
            {
                // cannot get using Surface because this value is cached and represents only one form.
                if (!string.IsNullOrEmpty(formId))
                {
                    this.formSourceRegistration = ServiceHolder.ConfigurationStorageService.GetByID(ZalvoVia.Security.ContextHolder.GetCurrentUserContext(), FormId); // cached in the getter.
                }
            }
            return this.formSourceRegistration;
        }
        /// <summary>
        /// Returns a new single-entry array naming DataName on each read; subclasses may override
        /// it.
        /// </summary>
        public virtual string[] DataProviderProperties { get { return new string[] { "DataName" }; } }
    }
}
