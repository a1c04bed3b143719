/*
 * Hosts a form grid component that shows rows of a chosen data type, backed by a report definition
 * it creates, copies and saves in configuration storage. At design time, Type, GridMode and the
 * data-name and outcome-scenario properties raise chained change notifications and decide which
 * input data, outcome scenarios, events and validation issues the component reports. At runtime,
 * rows arrive through ConsumeData or the ServerData setter, are cloned into listData under fresh
 * Guid ids, and SelectRows applies the requested selection and returns the server events to raise.
 * Client round trips carry selected ids, edit cells and select-all flags through ClientData,
 * GetValue builds the outputs for the current mode, and inline edits are validated on a clone
 * whose issues stay on that row.
 */
namespace Welnotec.Components
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NorbeTix.UI.Core.FormDesignerModel;
    using TorveNor;
    using TorveNor.ComponentData;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Form;
    using TorveNor.Design.Form.ComponentData;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service.Comunication;
    using static TorveNor.Design.Report.Service.DaltaBex;
    using TorveNor.Design.Report.Service.Utils;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using System;
    using TorveNor.Design.Flow;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using System.IO;
    using Microsoft.Win32;
    using Welnotec.Designers.Forms.Containers;
    using NorbeTix.UI.Forms;
    using Properties = TorveNor.Design.Properties;

    [Writable]
    public class SilverAdvancedDataGrid : ContentBase<object>,
        ISilverFormEventsProvider, IFormComponent, ISilverFormValidationSettingSource,
        ISilverFormDataConsumer, IDataConsumer, ISilverFormDataProducer, IDataProducer,
        IControlDataToClientDataConverter, IDynamicDataSourceProvider, IRuntimeValidationProvider, IReadComplete, IDisposable,
        INotifyControlValueChanged, IDataGrid, IStartUpEventProvider,
        IExportable, ICloneEntitiesOnCopy
    {
        /// <summary>
        /// Refilled from the form surface on every read of AddButtonsList, so its contents reflect
        /// the last read rather than a stored design choice.
        /// </summary>
        private List<IDataGridAddButton> dataGridAddButtonsList = new List<IDataGridAddButton>();
        /// <summary>
        /// Refilled from the form surface on every read of RemoveButtonsList, in the same way as
        /// the add-button list.
        /// </summary>
        private List<IDataGridRemoveButton> dataGridRemoveButtonsList = new List<IDataGridRemoveButton>();
        private PreviewDisplayMode previewMode = PreviewDisplayMode.None;
        /// <summary>
        /// Only consulted in SingleSelect mode; the AutoSelectFirstRow getter reports true in every
        /// other mode regardless of this value.
        /// </summary>
        private bool autoSelectFirstRow = true;
        private ReportViewContext reportViewContext;
        /// <summary>
        /// The same instance is handed to listData in the constructor, so setting its ColumnNames
        /// in ReadComplete affects how listData compares rows.
        /// </summary>
        private DynamicDataGridComparer comparer;
        /// <summary>
        /// Each row is a tuple of row id (Item1), validation issues (Item2) and the row object
        /// (Item3); ClientData, GetServerStateData and the row methods all rely on this layout.
        /// </summary>
        private ListData<ValidationIssue[]> listData;
        /// <summary>
        /// Built by ConsumeData when selecting rows produced events, and handed out later by
        /// GetEvent; it keeps its earlier value when a later ConsumeData produced none.
        /// </summary>
        private ControlValueChangedEventArgs startupEvent;
        /// <summary>
        /// Filled from the client's "_contextId" pair in the ClientData setter; Dispose uses it to
        /// remove the stored report view context.
        /// </summary>
        private string contextId;
        /// <summary>
        /// The last requested selection, set by ConsumeData or the ServerData setter and passed to
        /// SelectRows; it is kept between calls, so a call without new selection data applies the
        /// previous request again.
        /// </summary>
        private IEnumerable SelectedRows;
        /// <summary>
        /// Overwritten on each read of OutcomePathsWithOutcomeType, so it mirrors the three outcome
        /// lists rather than holding its own state.
        /// </summary>
        private OutcomeScenario[] outcomeScenarios;
        private string inputDataName;
        private string outputDataName;
        /// <summary>
        /// The persisted value of Type; the Type property itself carries no WritableValue
        /// attribute, and its setter also recreates the report and raises the dependent
        /// notifications.
        /// </summary>
        [WritableValue]
        private DecisionsType type;
        /// <summary>
        /// The persisted value of GridMode; SelectRows reads this field directly, which returns the
        /// same value as the property.
        /// </summary>
        [WritableValue]
        private AdvancedDataGridMode gridMode;
        private bool showActions;
        private bool selectedAll;
        private bool selectDefaultItem;
        private string selectedItemDataName;
        private bool outputSelectedItem;
        private string outputSelectedItemDataName;
        private string addButtonName;
        private string removeButtonName;
        /// <summary>
        /// Backing store for Paths, compared by length against the surface's outbound scenario
        /// names in FillOutcomePaths.
        /// </summary>
        private string[] paths;
        /// <summary>
        /// Last copy of the form surface's outbound scenario names, refreshed whenever OutcomePaths
        /// is read.
        /// </summary>
        private string[] outcomePaths;
        [WritableValue]
        private string[] requiredOnOutputs;
        [WritableValue]
        private string[] optionalOnOutputs;
        private string addButton;
        private string removeButton;

        /// <summary>
        /// The comparer is created first because listData takes it at construction and keeps using
        /// that instance.
        /// </summary>
        public SilverAdvancedDataGrid()
        {
            this.comparer = new DynamicDataGridComparer();
            this.listData = new ListData<ValidationIssue[]>(this.comparer);
        }

        /// <summary>
        /// Names the form data that supplies the grid rows; ConsumeData, the ServerData setter and
        /// ResetControlValues look rows up under this name.
        /// </summary>
        [WritableValue]
        [Properties.PropertyClassification(1, "Input Data Name", "Input")]
        [Properties.Attributes.FormDataPickerEditor(allowAdhoc: false)]
        public string InputDataName
        {
            get => this.inputDataName;
            set => this.ChangeProperty(ref this.inputDataName, value, nameof(this.InputDataName));
        }

        /// <summary>
        /// Names the form data the grid writes its value to; GetValue and OutcomeScenarios skip
        /// output entirely while it is empty.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [Properties.Attributes.FormDataPickerEditor(allowAdhoc: false)]
        [Properties.PropertyClassification(1, "Output Data Name", "Output")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        public string OutputDataName
        {
            get => this.outputDataName;
            set => this.ChangeProperty(ref this.outputDataName, value, nameof(this.OutputDataName));
        }

        [WritableValue]
        [ClientOption]
        [Properties.PropertyClassification(1, "Source Report", "Source")]
        [Properties.PropertyHiddenByValue(nameof(Type), null)]
        public string ReportId { get; set; }

        /// <summary>
        /// Setting Type also rebuilds the report data source and raises notifications for every
        /// property whose visibility or value depends on it. It does not go through ChangeProperty,
        /// so even assigning the same value rewrites the report.
        /// </summary>
        [Properties.RequiredProperty("Type is required.")]
        [Properties.PropertyClassification(1, "Type", "Common Properties")]
        public DecisionsType Type
        {
            get => this.type;
            set
            {
                this.type = value;
                // When ReportId is still empty this creates the report in the form's folder, which
                // reads Surface.RegistrationId, so a Surface must be attached at that point.
                this.CreateOrUpdateReport();
                this.OnPropertyChanged(nameof(this.SelectAll));
                this.OnPropertyChanged(nameof(this.SelectDefaultItems));
                this.OnPropertyChanged("OutputDta");
                this.OnPropertyChanged(nameof(this.ShowSelectedDataName));
                this.OnPropertyChanged(nameof(this.ShowPreviewProperty));
                this.OnPropertyChanged(nameof(this.Type));

                OnPropertyChanged(nameof(CanShowActions));
                OnPropertyChanged(nameof(ShowActions));
            }
        }
        /// <summary>
        /// Keeps the stored report in step with GridMode: the first AdvancedDataGridDataSource
        /// filter and the report itself become editable only for InlineEdit. Without a ReportId or
        /// such a filter nothing is loaded or saved.
        /// </summary>
        private void UpdateEditInfoOfDataSource()
        {
            if (string.IsNullOrEmpty(this.ReportId))
            {
                return;
            }

            ReportDefinition reportDefinition = ReportHelper.LoadReport(UserContextHolder.GetCurrent(), this.ReportId);
            var existingDataSource = reportDefinition.ReportFilters.OfType<AdvancedDataGridDataSource>().FirstOrDefault();
            if (existingDataSource != null)
            {
                existingDataSource.Editable = GridMode == AdvancedDataGridMode.InlineEdit;
                reportDefinition.IsEditable = GridMode == AdvancedDataGridMode.InlineEdit;
                reportDefinition.SaveReport();
            }
        }

        [ClientOption]
        [Properties.PropertyClassification(1, "Grid Mode", "Common Properties")]
        public AdvancedDataGridMode GridMode
        {
            get => this.gridMode;
            set
            {
                // ChangeProperty raises notifications for the mode-dependent properties listed
                // here; the report is updated afterwards so its Editable flag follows the new
                // mode.
                this.ChangeProperty(ref this.gridMode, value, nameof(this.GridMode)
                , nameof(this.SelectAll)
                , nameof(this.OutcomeScenarios)
                , nameof(this.InputData)
                , nameof(this.ShowSelectedDataName)
                , nameof(this.SelectDefaultItems)
                , nameof(this.CanSelectDefaultItems)
                , nameof(this.OutputSelectedItem));
                UpdateEditInfoOfDataSource();
            }
        }

        /// <summary>
        /// Recomputed from Type in ReadComplete and CreateOrUpdateReport: true only when Type's
        /// native type implements IPlatformEntity. ShowActions is masked by it.
        /// </summary>
        [WritableValue]
        [Properties.PropertyHidden]
        public bool CanShowActions { get; set; }

        [WritableValue]
        [Properties.PropertyClassification(1, "Show Actions", "Common Properties")]
        [Properties.PropertyHiddenByValue(nameof(CanShowActions), false)]
        [ClientOption]
        public bool ShowActions 
        { 
            // The stored flag survives while CanShowActions is false; for example, switching Type
            // to a non-entity type and back brings the previous ShowActions choice back.
            get => CanShowActions && showActions; 
            set => showActions = value; 
        }

        [WritableValue]
        [ClientOption]
        [Properties.PropertyHidden]
        public string FolderId { get; set; }

        [ClientOption]
        [WritableValue]
        [Properties.PropertyClassification(10, "Select All Items", "Input Data")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.MultipleSelect, false)]
        public bool SelectAll
        {
            // Only true in MultipleSelect; the stored flag survives mode changes, so returning to
            // MultipleSelect restores it.
            get => this.GridMode == AdvancedDataGridMode.MultipleSelect && this.selectedAll;
            set => this.ChangeProperty(ref this.selectedAll, value, nameof(this.SelectAll), nameof(this.SelectDefaultItems), "OutputDta", nameof(this.ShowSelectedDataName), nameof(CanSelectDefaultItems));
        }

        /// <summary>
        /// True in SingleSelect and OutputAll, and in MultipleSelect only while SelectAll is off;
        /// for example InlineEdit or MultipleSelect with SelectAll on both give false.
        /// </summary>
        [Properties.PropertyHidden]
        public bool CanSelectDefaultItems => (this.GridMode == AdvancedDataGridMode.MultipleSelect && !this.SelectAll) || this.GridMode == AdvancedDataGridMode.SingleSelect || this.GridMode == AdvancedDataGridMode.OutputAll;

        [ClientOption]
        [WritableValue]
        [Properties.PropertyClassification(10, "Select Default Item(s)", "Input Data")]
        [Properties.PropertyHiddenByValue(nameof(CanSelectDefaultItems), false)]
        public bool SelectDefaultItems
        {
            get => this.selectDefaultItem;
            set => this.ChangeProperty(ref this.selectDefaultItem, value, nameof(this.SelectDefaultItems)
                , nameof(this.SelectedItemDataName)
                , "ShowSelectAll"
                , nameof(this.SelectAll)
                , nameof(this.ShowSelectedDataName));
        }

        /// <summary>
        /// Default selection data is only offered when the mode allows it and the designer turned
        /// it on; ServerData and ConsumeData use the same CanSelectDefaultItems check before
        /// reading selection data.
        /// </summary>
        [Properties.PropertyHidden]
        public bool ShowSelectedDataName => this.CanSelectDefaultItems && this.SelectDefaultItems;

        [ClientOption]
        [Properties.Attributes.FormDataPickerEditor(allowAdhoc: false)]
        [Properties.PropertyClassification(11, "Selected Item(s) Data Name", "Input Data")]
        [Properties.PropertyHiddenByValue(nameof(ShowSelectedDataName), false)]
        [WritableValue]
        public string SelectedItemDataName
        {
            get => this.selectedItemDataName;
            // Also refreshes InputData and OutcomeScenarios because this name becomes the second
            // input entry when default selection is active.
            set => this.ChangeProperty(ref this.selectedItemDataName, value, nameof(this.SelectedItemDataName), "InputData", "OutcomeScenarios");
        }

        [Properties.PropertyClassification(11, "Output Selected Item", "Output")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.OutputAll, false)]
        [WritableValue]
        public bool OutputSelectedItem
        {
            // Only true in OutputAll; the stored flag survives changes to other modes.
            get => this.GridMode == AdvancedDataGridMode.OutputAll && this.outputSelectedItem;
            set => this.ChangeProperty(ref this.outputSelectedItem, value, "OutputSelectedItem", "InputData", "OutputSelectedItemDataName");
        }

        [ClientOption]
        [Properties.Attributes.FormDataPickerEditor(allowAdhoc: false)]
        [Properties.PropertyClassification(11, "Output Selected Item(s) Data Name", "Output")]
        [Properties.PropertyHiddenByValue(nameof(OutputSelectedItem), false)]
        [WritableValue]
        public string OutputSelectedItemDataName
        {
            get => this.outputSelectedItemDataName;
            // Only used when OutputSelectedItem is on: GetValue then writes the first selected row
            // under this name, and OutcomeScenarios appends it to every scenario's outputs.
            set => this.ChangeProperty(ref this.outputSelectedItemDataName, value, nameof(OutputSelectedItemDataName));
        }
        /// <summary>
        /// Mirrored from AddButton's setter so the selected button name also reaches the client.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [Properties.PropertyHidden]
        public string AddButtonName
        {
            get => this.addButtonName;
            set => this.ChangeProperty(ref this.addButtonName, value, nameof(AddButtonName));
        }
        /// <summary>
        /// Mirrored from RemoveButton's setter so the selected button name also reaches the client.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [Properties.PropertyHidden]
        public string RemoveButtonName
        {
            get => this.removeButtonName;
            set => this.ChangeProperty(ref this.removeButtonName, value, nameof(RemoveButtonName));
        }
        /// <summary>
        /// Preview is only offered for a QuameVex Type in None or SingleSelect mode;
        /// GetValidationIssues separately rejects any preview mode when the type does not implement
        /// IPlatformEntity.
        /// </summary>
        [ClientOption]
        [Properties.PropertyHidden]
        public bool ShowPreviewProperty => this.Type != null && this.Type is QuameVex && (this.GridMode == AdvancedDataGridMode.None || this.GridMode == AdvancedDataGridMode.SingleSelect);
        [ClientOption]
        [WritableValue]
        [Properties.PropertyClassification(20, "Preview Display Mode", "Preview & Actions")]
        [Properties.PropertyHiddenByValue(nameof(ShowPreviewProperty), false)]
        public PreviewDisplayMode PreviewMode
        {
            get => this.previewMode;
            set => this.ChangeProperty(ref this.previewMode, value, nameof(this.PreviewMode));
        }

        [ClientOption]
        [WritableValue]
        [Properties.PropertyClassification(1, "Auto Select FirstRow", "Output Data")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.SingleSelect, false)]
        public bool AutoSelectFirstRow 
        { 
            // In every mode other than SingleSelect this reads true; in SingleSelect it returns
            // the stored flag, which SelectRows uses to decide whether an empty request still goes
            // to listData.
            get => GridMode != AdvancedDataGridMode.SingleSelect || autoSelectFirstRow;
            set => ChangeProperty(ref autoSelectFirstRow, value, nameof(AutoSelectFirstRow)); 
        }

        [Properties.PropertyHidden]
        public string[] Paths
        {
            // Never returns null, so length comparisons in FillOutcomePaths and RefreshOutcomePath
            // can read Length directly.
            get => this.paths ?? new string[0];
            set
            {
                this.paths = value;
                this.OnPropertyChanged(nameof(this.Paths));
            }
        }

        /// <summary>
        /// Copies the form surface's outbound scenario names into outcomePaths and compares only
        /// their count with Paths. When the counts differ, RefreshOutcomePath runs first, then
        /// paths is replaced through the field without raising a Paths notification, and an
        /// OutcomePaths notification is raised. Example: Paths holds 3 names and the surface now
        /// has 2, so the refresh helper runs; with 2 stored and 3 on the surface it is skipped but
        /// paths is still replaced. Without a FormSurface nothing changes.
        /// </summary>
        private void FillOutcomePaths()
        {
            if (this.Surface != null)
            {
                if (this.Surface is FormSurface formSurface)
                {
                    this.outcomePaths = formSurface.OutboundScenarioNames;
                    var IsEqual = true;
                    if(this.Paths.Length != formSurface.OutboundScenarioNames.Length)
                    {
                        // Called before paths is replaced, so RefreshOutcomePath compares the old
                        // Paths against the new outcomePaths.
                        RefreshOutcomePath();
                        IsEqual = false;
                        paths = formSurface.OutboundScenarioNames;
                    }
                    if (this.outcomePaths.Length >= 0 && !IsEqual )
                    {
                        this.OnPropertyChanged(nameof(this.OutcomePaths));
                    }
                }
            }
        }

        /// <summary>
        /// Reading this re-syncs from the form surface each time; the setter discards its value.
        /// Without a FormSurface it returns the last stored names, which start as null.
        /// </summary>
        [Properties.PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                FillOutcomePaths();
                return this.outcomePaths;
            }
            set { }
        }

        [Properties.PropertyHidden]
        [Properties.PropertyClassification(3, "Required Outcome Scenarios", "Output Data")]
        [Properties.Attributes.StringList(nameof(OutcomePaths), "no outcome paths")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        public string[] RequiredOnOutputs
        {
            get => this.requiredOnOutputs;
            set
            {
                // The equality check stops the mutual updates between this setter and
                // OptionalOnOutputs from repeating once the lists stop changing.
                if (ArrayUtilities.AreEqual(this.requiredOnOutputs, value))
                {
                    return;
                }

                this.requiredOnOutputs = value;
                this.OnPropertyChanged(nameof(this.RequiredOnOutputs));
                // Removes the newly required names from the optional list. Example: optional [A,
                // B], required set to [B] gives optional [A]; the OptionalOnOutputs setter then
                // finds no overlap and leaves required unchanged.
                var optOutcomes = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (var r in this.requiredOnOutputs ?? new string[0])
                {
                    if (optOutcomes.Contains(r))
                    {
                        optOutcomes.Remove(r);
                    }
                }

                if ((this.optionalOnOutputs ?? new string[0]).Length != optOutcomes.Count)
                {
                    this.OptionalOnOutputs = optOutcomes.ToArray();
                }

                this.OnPropertyChanged(nameof(this.NotUsedOnOutputs));
                this.OnPropertyChanged(nameof(this.OutcomeScenarios));
            }
        }

        [Properties.PropertyHidden]
        [Properties.PropertyClassification(4, "Optional Outcome Scenarios", "Output Data")]
        [Properties.Attributes.StringList(nameof(OutcomePaths), "no outcome paths")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        public string[] OptionalOnOutputs
        {
            get => this.optionalOnOutputs;
            set
            {
                if(ArrayUtilities.AreEqual(this.optionalOnOutputs, value))
                {
                    return;
                }

                this.optionalOnOutputs = value;
                this.OnPropertyChanged(nameof(this.OptionalOnOutputs));
                this.OnPropertyChanged("UseAdditionalOutputProperties");
                // Removes the newly optional names from the required list, so a name moved from
                // required to optional leaves the required list.
                var reqOutcomes = new List<string>(this.requiredOnOutputs ?? new string[0]);
                foreach (var o in this.optionalOnOutputs ?? new string[0])
                {
                    if (reqOutcomes.Contains(o))
                    {
                        reqOutcomes.Remove(o);
                    }
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != reqOutcomes.Count)
                {
                    this.RequiredOnOutputs = reqOutcomes.ToArray();
                }
                this.OnPropertyChanged(nameof(this.NotUsedOnOutputs));
                this.OnPropertyChanged(nameof(this.OutcomeScenarios));
            }
        }

        [Properties.PropertyHidden]
        [Properties.PropertyClassification(5, "Not Used Outcome Scenarios", "Output Data")]
        [Properties.Attributes.StringList(nameof(OutcomePaths), "no outcome paths")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        public string[] NotUsedOnOutputs
        {
            get
            {
                var usedPaths = (this.optionalOnOutputs ?? new string[0]).Concat(this.requiredOnOutputs ?? new string[0]).ToArray();

                return (this.OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Marking names as not used removes them from both lists; each list is reassigned
                // only when its count changed, which avoids needless notifications.
                var reqOutcomes = new List<string>(this.requiredOnOutputs ?? new string[0]);
                var optOutcomes = new List<string>(this.optionalOnOutputs ?? new string[0]);
                foreach (var v in value ?? new string[0])
                {
                    if (reqOutcomes.Contains(v))
                    {
                        reqOutcomes.Remove(v);
                    }
                    if (optOutcomes.Contains(v))
                    {
                        optOutcomes.Remove(v);
                    }
                }
                if ((this.requiredOnOutputs ?? new string[0]).Length != reqOutcomes.Count)
                {
                    this.RequiredOnOutputs = reqOutcomes.ToArray();
                }
                if ((this.optionalOnOutputs ?? new string[0]).Length != optOutcomes.Count)
                {
                    this.OptionalOnOutputs = optOutcomes.ToArray();
                }
                this.OnPropertyChanged(nameof(this.NotUsedOnOutputs));
                this.OnPropertyChanged(nameof(this.OutcomeScenarios));
            }
        }

        [Properties.PropertyClassification(106, "Outcome Scenarios", "Outcome Scenarios")]
        [Properties.Attributes.OutcomeScenariosEditor]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            // The getter also refreshes the outcomeScenarios cache and, through OutcomePaths,
            // re-syncs from the form surface.
            get => this.outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, this.RequiredOnOutputs, this.OptionalOnOutputs);
            set
            {
                this.outcomeScenarios = value;
                this.RequiredOnOutputs = this.outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                this.OptionalOnOutputs = this.outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                this.NotUsedOnOutputs = this.outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();
                this.OnPropertyChanged(nameof(this.RequiredOnOutputs));
                this.OnPropertyChanged(nameof(this.NotUsedOnOutputs));
                this.OnPropertyChanged(nameof(this.OutcomePathsWithOutcomeType));
            }
        }

        /// <summary>
        /// At most two entries: the rows under InputDataName, then the default selection under
        /// SelectedItemDataName when SelectAll is off and SelectDefaultItems is on. Both need a
        /// Type.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();
                if (this.Type != null && !string.IsNullOrWhiteSpace(this.InputDataName))
                {
                    result.Add(new DataDescription(this.Type, this.InputDataName, true));
                }

                if (this.Type != null && !this.SelectAll && this.SelectDefaultItems && !string.IsNullOrWhiteSpace(this.SelectedItemDataName))
                {
                    // The flag passed as true for the rows above is set here only in
                    // MultipleSelect, where the selection data holds several rows.
                    result.Add(new DataDescription(this.Type, this.SelectedItemDataName, this.GridMode == AdvancedDataGridMode.MultipleSelect));
                }
                
                return result.ToArray();
            }
        }

        /// <summary>
        /// Builds one scenario per outcome path that carries the grid output. Returns null in None
        /// mode or when the output name or Type is missing.
        /// </summary>
        [Properties.PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (this.GridMode == AdvancedDataGridMode.None || string.IsNullOrWhiteSpace(this.OutputDataName) || this.Type == null)
                {
                    return null;
                }
                // Despite its name, this flag is false only in SingleSelect and true in every
                // other mode.
                var singleValue = this.GridMode != AdvancedDataGridMode.SingleSelect;
                var output = new DataDescription(this.Type, this.OutputDataName, singleValue, false);
                List<OutcomeScenarioData> osd = new List<OutcomeScenarioData>();
                // Required paths get a description whose last flag is false; optional paths get a
                // second description with true. Example: required [Done], optional [Done, Cancel]
                // gives Done with false and Cancel with true, since Except skips names already
                // required.
                foreach (var r in this.RequiredOnOutputs ?? new string[0])
                {
                    osd.Add(new OutcomeScenarioData(r, output));
                }
                output = new DataDescription(this.Type, this.OutputDataName, singleValue, true);
                foreach (var o in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                {
                    osd.Add(new OutcomeScenarioData(o, output));
                }
                // In OutputAll with the selected-item output turned on, every scenario also gets
                // the selected-item data name as an extra output.
                if (this.GridMode == AdvancedDataGridMode.OutputAll && this.OutputSelectedItem && !string.IsNullOrEmpty(this.OutputSelectedItemDataName))
                {
                    foreach (var out_Scenario in osd)
                    {
                        out_Scenario.OutputData = (out_Scenario.OutputData ?? new DataDescription[0]).Concat(new DataDescription[]{
                            new DataDescription(this.Type, this.OutputSelectedItemDataName, false, false)
                        }).ToArray();
                    }
                }

                return osd.ToArray();
            }
        }

        /// <summary>
        /// None mode provides no events; every other mode provides SelectionChanged, and InlineEdit
        /// adds ValueChanged.
        /// </summary>
        public FormTriggerType[] ProvidedEvents
        {
            get
            {
                var list = new List<FormTriggerType>();
                if (this.GridMode != AdvancedDataGridMode.None)
                {
                    list.Add(FormTriggerType.SelectionChanged);
                    if (this.GridMode == AdvancedDataGridMode.InlineEdit)
                    {
                        list.Add(FormTriggerType.ValueChanged);
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Collects the configured data names in the order selected item, input, output, then the
        /// selected-item output; empty names are skipped except for the last, which is added
        /// whenever OutputAll and OutputSelectedItem hold.
        /// </summary>
        public override string[] GetDataNames()
        {
            var dataNames = new List<string>();

            if (!string.IsNullOrEmpty(this.SelectedItemDataName))
            {
                dataNames.Add(this.SelectedItemDataName);
            }

            if (!string.IsNullOrEmpty(this.InputDataName))
            {
                dataNames.Add(this.InputDataName);
            }

            if (!string.IsNullOrEmpty(this.OutputDataName))
            {
                dataNames.Add(this.OutputDataName);
            }

            if (this.GridMode == AdvancedDataGridMode.OutputAll && this.OutputSelectedItem)
            {
                dataNames.Add(this.outputSelectedItemDataName);
            }

            return dataNames.ToArray();
        }

        [Properties.PropertyHidden]
        [ClientOption]
        public string[] OutcomeDataNames
        {
            // Flattens the output names of every scenario and removes duplicates; returns null
            // when OutcomeScenarios is null.
            get
            {
                var os = this.OutcomeScenarios;
                return os?.Select(s => s.OutputData.Select(d => d.Name)).ExpandLists().Distinct().ToArray();
            }
        }

        /// <summary>
        /// After the base resets the id, the grid copies its report registration into the same
        /// folder and points its data source filter at the new ComponentId, so this instance no
        /// longer uses the report of the component it came from.
        /// </summary>
        public override void ResetComponentId()
        {
            base.ResetComponentId();

            // If DataGrid has special data source table, it will also need to be finagled with.
            if (!string.IsNullOrEmpty(this.ReportId))
            {
                var userContext = UserContextHolder.GetCurrent();
                var entity = ConfigurationStorageService.GetInternal(userContext, this.ReportId, true);
                this.FolderId = entity?.EntityFolderID;
                // When the report's folder cannot be found, ReportId is left unchanged.
                if (!string.IsNullOrEmpty(this.FolderId))
                {
                    var newExternalDataRegId =
                        ElementRegistrationUtils.Copy(this.ReportId
                        , this.FolderId
                        , $"{this.ComponentName} Report");
                    this.ReportId = newExternalDataRegId?.ComponentRegistrationId;

                    var report = ReportHelper.LoadReport(userContext, this.ReportId);

                    var source = report.Filters.OfType<AdvancedDataGridDataSource>().FirstOrDefault();
                    if (source != null)
                    {
                        source.ComponentId = ComponentId.ToString();
                        report.SaveReport();
                    }
                }
            }
        }

        /// <summary>
        /// Raised from the ServerData setter, only when a handler is attached and selecting or
        /// loading rows produced server events.
        /// </summary>
        public event ControlValueChangedEventHandler ValueChanged;

        [Properties.PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            // Reading ServerData returns the current output pairs for the grid mode, as built by
            // GetValue.
            get => this.GetValue().ToDictionary();

            set
            {
                // Mirrors ConsumeData, but records whether the row set changed and raises
                // ValueChanged immediately instead of storing a startup event.
                var hasChanged = false;
                if (!string.IsNullOrEmpty(this.inputDataName) && value.ContainsKey(this.inputDataName))
                {
                    var rows = value[this.inputDataName] as IEnumerable;
                    // The row set is replaced only when the input name is present in the incoming
                    // data; otherwise the existing rows stay.
                    hasChanged = this.CloneAndSetItemSource(rows);
                }

                if (this.CanSelectDefaultItems && !string.IsNullOrEmpty(this.SelectedItemDataName) && value.ContainsKey(this.SelectedItemDataName))
                {
                    // MultipleSelect expects a collection under the selected-item name; other
                    // modes wrap the single value in a one-element array.
                    if (this.GridMode == AdvancedDataGridMode.MultipleSelect)
                    {
                        this.SelectedRows = value[this.SelectedItemDataName] as IEnumerable;
                    }
                    else
                    {
                        this.SelectedRows = new[] { value[this.SelectedItemDataName] };
                    }
                }
                
                // SelectAll overrides any default selection read above by selecting every loaded
                // row object.
                if (this.SelectAll)
                {
                    this.SelectedRows = listData.ItemsSource.Select(t => t.Item3);
                }

                // When the row set changed, a data-changed event is added after the selection
                // events, so the list can hold two data-changed events.
                var list = this.SelectRows(this.SelectedRows).ToList();
                if (hasChanged)
                {
                    list.Add(new DataChangedServerEvent(this.GetValue()));
                }

                if(list.Any() && this.ValueChanged != null)
                {
                    this.ValueChanged(this, new ControlValueChangedEventArgs(this, list.ToArray()));
                }
            }
        }

        /// <summary>
        /// The client only receives row ids, never row objects: the getter sends the selected ids
        /// and all ids under keys built from ComponentId.
        /// </summary>
        [Properties.PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                return new[]
                {
                    new DataPair(this.ComponentId + "_selected", this.listData.SelectedItems.Select(t => t.Item1).ToArray()),
                    new DataPair(this.ComponentId + "_items", this.listData.ItemsSource.Select(t => t.Item1).ToArray())
                };
            }
            set
            {
                // Selection is applied first, so inline edits sent in the same payload are
                // validated against the newly selected row.
                var selectedData = value.FirstOrDefault(t => t.Name == this.ComponentId + "_selected");
                if (selectedData != null)
                {
                    // The selected value must be an object array of strings; a null array becomes
                    // an empty id list.
                    var ids = ((object[])selectedData.OutputValue)?.Cast<string>()?.ToArray();

                    this.listData.SetSelectedByKey(ids ?? new string[0]);
                }

                var contextIdData = value.FirstOrDefault(t => t.Name == this.ComponentId + "_contextId");

                if (contextIdData != null)
                {
                    this.contextId = contextIdData.OutputValue as string;
                }

                // Inline edits are only handled in InlineEdit mode and are applied to the first
                // selected row through ValidateRowAndSave, which saves them only when validation
                // finds no issues.
                if (this.GridMode == AdvancedDataGridMode.InlineEdit)
                {
                    var editCellData = value.FirstOrDefault(t => t.Name == this.ComponentId + "_edit_cells");
                    
                    if (editCellData != null)
                    {
                        var editCells = (editCellData.OutputValue as object[])?.Cast<DataPair>()?.ToArray();
                        if (editCells.Length > 0)
                        {
                            this.ValidateRowAndSave(this.listData.SelectedItems.Select(t => t.Item1).FirstOrDefault(), editCells);
                        }
                    }
                }

                if (this.GridMode == AdvancedDataGridMode.MultipleSelect)
                {
                    var selectAllData = value.FirstOrDefault(t => t.Name == this.ComponentId + "_select_all");
                    // A missing or unparsable "_select_all" value parses as false, so the current
                    // selection is left as is.
                    bool.TryParse(selectAllData?.OutputValue?.ToString(), out var selectAll);
                    if (selectAll)
                    {
                        this.listData.SelectAll();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the selected row objects as an array of Type's native type, or null when nothing
        /// is selected.
        /// </summary>
        public Array GetSelectedItems()
        {
            var selected = this.listData.SelectedItems?.Select(s => s.Item3).ToList();
            return this.GetConvertedValues(selected);
        }

        public Array GetItemsSource()
        {
            return this.GetConvertedValues(this.listData.ItemsSource.Select(s => s.Item3).ToList());
        }

        /// <summary>
        /// Builds a typed array so consumers receive an array of the data type rather than objects;
        /// null or empty input gives null, not an empty array. Array.Copy throws when an element
        /// cannot be stored in that element type.
        /// </summary>
        private Array GetConvertedValues(List<object> data)
        {
            if (data != null && data.Count > 0)
            {
                Array convertedData = Array.CreateInstance(this.Type.GetNativeType(), data.ToArray().Length);
                Array.Copy(data.ToArray(), convertedData, data.ToArray().Length);

                return convertedData;
            }

            return null;
        }

        /// <summary>
        /// Clears the rows when the input name is among the reset names and clears the selection
        /// when the selected-item name is; the events SelectRows returns here are discarded.
        /// </summary>
        public override void ResetControlValues(string[] dataNames)
        {
            if (dataNames.Any(dn => dn == this.InputDataName))
            {
                this.CloneAndSetItemSource(new object[0]);
            }

            if (dataNames.Any(dn => dn == this.SelectedItemDataName))
            {
                this.SelectRows(new object[0]);
            }
        }

        /// <summary>
        /// Builds the grid's output by mode: SingleSelect gives the first selected row or null,
        /// MultipleSelect the typed selection array, InlineEdit and OutputAll all rows. Any other
        /// mode, such as None or InfoOnly, yields no pairs.
        /// </summary>
        private DataPair[] GetValue()
        {
            var result = new List<DataPair>();
            var selectedItems = this.GetSelectedItems();
            
            switch (this.GridMode)
            {
                case AdvancedDataGridMode.SingleSelect:
                    if (!string.IsNullOrEmpty(this.OutputDataName))
                    {
                        result.Add(new DataPair(this.OutputDataName, selectedItems != null && selectedItems.Length > 0 ? selectedItems.GetValue(0) : null));
                    }
                    break;
                case AdvancedDataGridMode.MultipleSelect:
                    if (!string.IsNullOrEmpty(this.OutputDataName))
                    {
                        result.Add(new DataPair(this.OutputDataName, selectedItems));
                    }
                    break;
                case AdvancedDataGridMode.InlineEdit:
                    if (!string.IsNullOrEmpty(this.OutputDataName))
                    {
                        result.Add(new DataPair(this.OutputDataName, this.GetItemsSource()));
                    }
                    break;
                case AdvancedDataGridMode.OutputAll:
                    this.GetSelectedItems();
                    if (!string.IsNullOrEmpty(this.OutputDataName))
                    {
                        result.Add(new DataPair(this.OutputDataName, this.GetItemsSource()));
                    }
                    // OutputAll can also emit the first selected row under its own name, next to
                    // the full row list.
                    if (this.OutputSelectedItem && !string.IsNullOrEmpty(this.OutputSelectedItemDataName))
                    {
                        result.Add(new DataPair(this.OutputSelectedItemDataName, selectedItems != null && selectedItems.Length > 0 ? selectedItems.GetValue(0) : null));
                    }
                    break;
            }

            return result.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Loads startup data: replaces rows from the input name, reads default selection, applies
        /// SelectAll, then selects rows. Any resulting events are kept as startupEvent for GetEvent
        /// instead of being raised.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!string.IsNullOrEmpty(this.inputDataName) && data.ContainsKey(this.inputDataName))
            {
                var rows = data[this.inputDataName] as IEnumerable;
                this.CloneAndSetItemSource(rows);
            }

            if (this.CanSelectDefaultItems && !string.IsNullOrEmpty(this.SelectedItemDataName) && data.ContainsKey(this.SelectedItemDataName))
            {
                if (this.GridMode == AdvancedDataGridMode.MultipleSelect)
                {
                    this.SelectedRows = data[this.SelectedItemDataName] as IEnumerable;
                }
                else
                {
                    this.SelectedRows = new[] { data[this.SelectedItemDataName] };
                }
            }
            if (this.SelectAll)
            {
                this.SelectedRows = listData.ItemsSource.Select(t => t.Item3);
            }

            var list = this.SelectRows(this.SelectedRows).ToList();

            if (list.Any())
            {
                this.startupEvent = new ControlValueChangedEventArgs(this, list.ToArray());
            }
        }

        /// <summary>
        /// Applies a selection request and returns the server events it caused; an empty array
        /// means listData reported no change.
        /// </summary>
        private IDecisionsControlServerEvent[] SelectRows(IEnumerable selectedRowsData)
        {
            // With no request but loaded rows, SingleSelect with AutoSelectFirstRow and every mode
            // other than SingleSelect, MultipleSelect and None pass an empty set, so
            // listData.SetSelected still runs. In MultipleSelect, None, or SingleSelect with
            // auto-select off, nothing is applied and no events result.
            if(selectedRowsData == null && listData.ItemsSource.Count > 0)
            {
                if((gridMode == AdvancedDataGridMode.SingleSelect && AutoSelectFirstRow) ||
                    (gridMode != AdvancedDataGridMode.SingleSelect && gridMode != AdvancedDataGridMode.MultipleSelect &&
                        gridMode != AdvancedDataGridMode.None))
                    selectedRowsData = new object[0];
            }
            var list = new List<IDecisionsControlServerEvent>();
            if (selectedRowsData != null)
            {
                if (this.listData.SetSelected(selectedRowsData))
                {
                    // InlineEdit skips the data-changed event because its output is the full row
                    // list, which selection does not change; a selection-changed event follows in
                    // every case.
                    if (this.gridMode != AdvancedDataGridMode.InlineEdit)
                    {
                        list.Add(new DataChangedServerEvent(this.GetValue()));
                    }
                    list.Add(new SelectionChangedServerEvent());
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Replaces the rows with clones of the incoming objects, each under a new Guid id with no
        /// issues, and returns whether listData reports a change. Because ids are new on every
        /// call, ids sent to the client before a reload no longer match. Nothing happens when Type
        /// is missing or not writable.
        /// </summary>
        private bool CloneAndSetItemSource(IEnumerable rows)
        {
            if (this.Type != null && WritableHelper.IsWritable(this.Type.GetNativeType()))
            {
                var clonedRows = new List<object>();
                foreach (var row in rows ?? new object[0])
                {
                    clonedRows.Add(WritableHelper.Clone<object>(row, false));
                }

                return this.listData.SetItems(clonedRows.Select(t => new Tuple<string, ValidationIssue[], object>(Guid.NewGuid().ToString(), new ValidationIssue[0], t)).ToArray());
            }
            return false;
        }

        /// <summary>
        /// Pairs each row id with its row object, in listData order.
        /// </summary>
        public DataPair[] GetData()
        {
            return this.listData.ItemsSource.Select(t => new DataPair(t.Item1, t.Item3)).ToArray();
        }

        /// <summary>
        /// The outcome path is not used, so every path produces the same output dictionary.
        /// </summary>
        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            return GetValue().ToDictionary();
        }

        /// <summary>
        /// Runs after the component is read: CanShowActions is recomputed from Type, and the
        /// comparer learns the report's column names. When the stored report no longer exists,
        /// ReportId is cleared so CreateOrUpdateReport creates a fresh report.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            this.CanShowActions = this.Type != null && typeof(IPlatformEntity).IsAssignableFrom(this.Type.GetNativeType());

            if (!string.IsNullOrEmpty(this.ReportId))
            {
                var userContext = UserContextHolder.GetCurrent();

                if (ConfigSerivce.Exists(userContext, this.ReportId))
                {
                    var reportDefinition = ReportHelper.LoadReport(userContext, this.ReportId);
                    this.comparer.ColumnNames = reportDefinition?.Columns?.Select(t => t.FieldData.FieldName)?.ToArray() ?? new string[0];
                }
                else
                {
                    this.ReportId = null;
                    this.CreateOrUpdateReport();
                }
            }
        }

        /// <summary>
        /// Only asks the helper to refresh when Paths holds more names than the surface now
        /// reports, that is when outbound scenarios were removed.
        /// </summary>
        private void RefreshOutcomePath()
        {
            if (this.Paths.Length <= this.outcomePaths.Length)
            {
                return;
            }

            FormDataProducerHelpers.RefreshOutcomePath(this);
        }

        /// <summary>
        /// Creates the grid's report in the form's folder when ReportId is empty, then, when Type
        /// is set, rebuilds it from scratch: filters and columns are cleared and a single data
        /// source for Type and this ComponentId is added, editable only in InlineEdit.
        /// </summary>
        private void CreateOrUpdateReport()
        {
            CanShowActions = Type != null && typeof(IPlatformEntity).IsAssignableFrom(this.Type.GetNativeType());

            var userContext = UserContextHolder.GetCurrent();
            if (string.IsNullOrEmpty(this.ReportId))
            {
                // Needs an attached Surface whose registration exists in configuration storage,
                // since both are dereferenced here.
                this.FolderId = ConfigurationStorageService.GetInternal(userContext, this.Surface.RegistrationId, false).EntityFolderID;
                this.ReportId = ElementRegistrationUtils.Create(this.FolderId, $"{this.ComponentName} Report", ElementType.Report);
                var report = ReportHelper.LoadReport(userContext, this.ReportId);
                report.SetReportBehavior(typeof(AdvancedDataGridReportBehavior));
            }

            if (this.Type != null)
            {
                var report = ReportHelper.LoadReport(userContext, this.ReportId);
                report.ReportFilters.Clear();
                report.Columns = new ReportColumn[0];
                report.HideIsEditableProperty = true;
                report.ReportFilters.Add(new AdvancedDataGridDataSource(this.Type, this.ComponentId.ToString()) { Editable = this.GridMode == AdvancedDataGridMode.InlineEdit });
                report.SaveReport();
            }
        }

        /// <summary>
        /// Writes values straight into the stored row object without validation or cloning; an
        /// unknown id is ignored. ValidateRowAndSave is the validating path.
        /// </summary>
        public void UpdateRow(string rowId, DataPair[] values)
        {
            Tuple<string, ValidationIssue[], object> current = this.GetItemById(rowId);
            if (current?.Item3 != null)
            {
                this.SetValues(current.Item3, values);
            }
        }

        internal Tuple<string, ValidationIssue[], object> GetItemById(string id)
        {
            return this.listData.ItemsSource.FirstOrDefault(t => t.Item1 == id);
        }

        /// <summary>
        /// Each pair name must match a readable member description of Type; an unknown name makes
        /// FirstOrDefault return null and the chained access throw. Values for enum members are
        /// converted from their string form by calling EnumUtility.GetValue for that enum type
        /// through reflection, and the converted value replaces OutputValue on the pair itself.
        /// </summary>
        internal void SetValues(object entity, DataPair[] dataPairs)
        {
            foreach (var dataPair in dataPairs)
            {
                var type = DataUtilities.GetDataDescriptionsForType(this.Type, DataDescriptionType.Read)
                                        .FirstOrDefault(s => s.Name == dataPair.Name)
                                        .Type
                                        .Descriptor
                                        .FindTypeByFullName(true);

                if (type.IsEnum)
                {
                    dataPair.OutputValue = typeof(EnumUtility).GetMethod("GetValue").MakeGenericMethod(type).Invoke(null, new object[] { dataPair.OutputValue as string });
                }

                DataUtilities.SetValue(entity, dataPair.Name, dataPair.OutputValue);
            }
        }

        /// <summary>
        /// Applies the edits to a clone and runs validation on it. When saving, the row is replaced
        /// by the clone only when there are no issues. Otherwise the old object is kept, with the
        /// issues attached, for GetRuntimeValidationIssues. A rowId that is not found gives index -1
        /// and indexing throws.
        /// </summary>
        internal ValidationIssue[] ValidateRowAndSave(string rowId, DataPair[] values, bool save = true)
        {
            int currentIndex = this.listData.ItemsSource.FindIndex(t => t.Item1 == rowId);
            Tuple<string, ValidationIssue[], object> current = this.listData.ItemsSource[currentIndex];

            // Edits go to a clone so the stored row stays untouched when validation fails or save
            // is false.
            object entity = WritableHelper.Clone<object>(current.Item3, false);
            this.SetValues(entity, values);

            var validationIssues = ValidationEngine.RunRulesOnObject(entity);

            // Each issue carries the row id so it can be traced back to its row.
            foreach (var validationIssue in validationIssues)
            {
                validationIssue.SourceInfo = rowId;
            }

            // The row keeps its id and always receives the new issues; the object is swapped for
            // the clone only when save is true and no issues were found.
            this.listData.ItemsSource[currentIndex] = new Tuple<string, ValidationIssue[], object>(current.Item1, validationIssues, save && validationIssues.Length == 0 ? entity : current.Item3);

            return validationIssues;
        }

        /// <summary>
        /// Combines the base component issues with every row's stored issues; it calls the base
        /// method, so the designer checks in this class's GetValidationIssues are not included.
        /// </summary>
        public ValidationIssue[] GetRuntimeValidationIssues()
        {
            var result = new List<ValidationIssue>(base.GetValidationIssues());
            foreach(var row in this.listData.ItemsSource)
            {
                if(row.Item2.Length > 0)
                    result.AddRange(row.Item2);
            }
            return result.ToArray();
        }

        public void Dispose()
        {
            // Only a context id received from the client is removed; without one there is nothing
            // to release.
            if (!string.IsNullOrEmpty(this.contextId))
            {
                ReportViewContextStorage.Remove(this.contextId, true);
            }
        }

        /// <summary>
        /// Removes every row whose id matches and returns true when at least one row was removed;
        /// unknown ids are skipped.
        /// </summary>
        public bool DeleteRow(string[] rowIds)
        {
            var success = false;
            foreach (var rowId in rowIds)
            {
                var current = this.listData.ItemsSource.FirstOrDefault(t => t.Item1 == rowId);
                if (current != null)
                {
                    this.listData.ItemsSource.Remove(current);
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Returns an editing context for an existing row, or for a new instance of Type when the
        /// id is unknown, which switches to add mode. After a saved edit the row is added under a
        /// new Guid or replaced in place with its issues kept, and the client is sent the refreshed
        /// ClientData.
        /// </summary>
        public IContextProvider GetAddEditRowContext(string formSessionInfoId, string rowId)
        {
            var row = this.listData.GetObjectById(rowId);
            var isAddMode = false;
            if (row == null)
            {
                // Add mode needs a type with a parameterless constructor, since
                // Activator.CreateInstance is called without arguments.
                row = Activator.CreateInstance(this.Type.GetTypeName().FindTypeByFullName(true));
                isAddMode = true;
            }

            var provider = this.GetContextProviderForReportRow(row);

            provider.AfterEditComplete += (IContextProvider sender, ContextProviderEditCompleteEventArgs args) =>
            {
                if (args.Result == EditCompleteType.Saved)
                {
                    Tuple<string, ValidationIssue[], object> addedRow;
                    // The cast assumes the wrapped provider is a reflection provider. For
                    // DynamicObject rows it is not, so the edited row object is used directly.
                    var entity = ((sender as FilteredContextProvider).WrappedContext as ReflectionContextProvider)?.Target ?? row;

                    if (isAddMode)
                    {
                        addedRow = new Tuple<string, ValidationIssue[], object>(Guid.NewGuid().ToString(), new ValidationIssue[0], entity);
                        this.listData.ItemsSource.Add(addedRow);
                    }
                    else
                    {
                        // Edit mode keeps the row's id and existing issues and only swaps the
                        // object, so the client keeps the same row key.
                        var index = this.listData.ItemsSource.FindIndex(s => s.Item1 == rowId);
                        var item = this.listData.ItemsSource.FirstOrDefault(s => s.Item1 == rowId);
                        addedRow = new Tuple<string, ValidationIssue[], object>(item.Item1, item.Item2, entity);
                        this.listData.ItemsSource[index] = addedRow;
                    }

                    var updateEvent = new NewFormDataEvent { Data = this.ClientData };
                    
                    // Pushes the new id lists to the form session so the client grid can reload
                    // without a round trip.
                    ClientEventsService.SendEvent(formSessionInfoId, new DranoFenControlEventsHolder(formSessionInfoId, updateEvent));
                }
            };

            return provider;
        }

        /// <summary>
        /// DynamicObject rows get a dynamic provider and other rows a reflection provider; the
        /// filter accepts every path, so all members stay editable.
        /// </summary>
        private FilteredContextProvider GetContextProviderForReportRow(object obj)
        {
            IContextProvider provider = obj is DynamicObject ? new DynamicObjectContextProvider((DynamicObject)obj) : (IContextProvider)new ReflectionContextProvider(obj);
            return new FilteredContextProvider((pro, path) => { return true; },
                                                provider, true);
        }

        /// <summary>
        /// Design-time checks: output name set and free of backslashes unless mode is None, input
        /// name always required and free of backslashes, Type complex, preview only for
        /// IPlatformEntity types, and at least one required or optional outcome path whenever
        /// outcome paths exist.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (GridMode != AdvancedDataGridMode.None && String.IsNullOrEmpty(this.OutputDataName))
            {
                issues.Add(new ValidationIssue(this, "DataName must be specified", "", BreakLevel.Fatal, "OutputDataName"));
            }
            if (GridMode != AdvancedDataGridMode.None && !String.IsNullOrEmpty(this.OutputDataName) && this.OutputDataName.Contains("\\"))
            {
                issues.Add(new ValidationIssue(this, "DataName should not contain '\\'", "", BreakLevel.Fatal, "OutputDataName"));
            }

            if (String.IsNullOrEmpty(this.InputDataName))
            {
                issues.Add(new ValidationIssue(this, "Input Data Name must be specified", "", BreakLevel.Fatal, "InputDataName"));
            }

            if (!String.IsNullOrEmpty(this.InputDataName) && this.InputDataName.Contains("\\"))
            {
                issues.Add(new ValidationIssue(this, "Input Data Name should not contain '\\'", "", BreakLevel.Fatal, "InputDataName"));
            }

            if (this.Type != null && this.Type.GetNativeType().IsSimpleType())
            {
                issues.Add(new ValidationIssue(this, "Data Grid Control can only be used for Complex Types.", "",
                    BreakLevel.Fatal, "Type"));
            }

            if (this.PreviewMode != PreviewDisplayMode.None && Type != null && !typeof(IPlatformEntity).IsAssignableFrom(Type.GetNativeType()))
            {
                issues.Add(new ValidationIssue(this, "'" + this.Type.GetSimpleTypeName() + "' type does not support preview.", "",
                    BreakLevel.Fatal, "PreviewMode"));
            }

            if (this.GridMode != AdvancedDataGridMode.None)
            {
                // An empty path list is reported on its own; the required-or-optional check runs
                // only when paths exist.
                if (this.OutcomePaths.IsEmpty())
                {
                    issues.Add(new ValidationIssue(this.OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, nameof(this.OutcomePathsWithOutcomeType)));
                }
                else if (this.RequiredOnOutputs.IsEmpty() && this.OptionalOnOutputs.IsEmpty())
                {
                    issues.Add(new ValidationIssue(this.RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, nameof(this.OutcomePathsWithOutcomeType)));
                }
            }

            return issues.ToArray();
        }






        [Properties.PropertyHidden]

        public List<IDataGridAddButton> DataGridAddButtonsList

        {

            // Recreated on demand, so the getter never returns null even after the setter stored
            // null.
            get => dataGridAddButtonsList ?? (dataGridAddButtonsList = new List<IDataGridAddButton>());

            set => dataGridAddButtonsList = value;

        }

        [WritableValue]
        [Properties.PropertyClassification(0, "Add Button", "Input Data")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        [Properties.SelectStringEditor(nameof(AddButtonsList), SelectStringEditorType.DropdownList)]
        public string AddButton
        {
            // The setter also copies the value into AddButtonName, which is the name marked for
            // the client.
            get => this.addButton;
            set
            {
                this.addButton = value;
                this.AddButtonName = value;
                this.OnPropertyChanged(nameof(AddButton));
            }
            
        }
        /// <summary>
        /// Clears the list and refills it with every add-button child on the form surface,
        /// returning their component names; without a Surface the result is empty.
        /// </summary>
        private string[] GetAllAddButtons()
        {
            if(DataGridAddButtonsList != null)
            {
                DataGridAddButtonsList.Clear();

                if (this.Surface != null)
                {
                    DataGridAddButtonsList.AddRange(FormSurfaceExtenders.FilterChildren<IDataGridAddButton>(Surface));
                }

                return DataGridAddButtonsList.Select(d => d.ComponentName).ToArray();
            }

            return null;
        }        
        
        /// <summary>
        /// Supplies the dropdown choices for the AddButton editor and refreshes the button list on
        /// each read.
        /// </summary>
        [Properties.PropertyHidden(true)]
        public string[] AddButtonsList
        {
            get
            {
                return GetAllAddButtons();
            }
        }

        [Properties.PropertyHidden]

        public List<IDataGridRemoveButton> DataGridRemoveButtonsList

        {

            // Recreated on demand, so the getter never returns null even after the setter stored
            // null.
            get => dataGridRemoveButtonsList ?? (dataGridRemoveButtonsList = new List<IDataGridRemoveButton>());

            set => dataGridRemoveButtonsList = value;

        }

        [WritableValue]
        [Properties.PropertyClassification(0, "Remove Button", "Input Data")]
        [Properties.PropertyHiddenByValue(nameof(GridMode), AdvancedDataGridMode.InfoOnly)]
        [Properties.SelectStringEditor(nameof(RemoveButtonsList), SelectStringEditorType.DropdownList)]
        public string RemoveButton
        {
            // The setter also copies the value into RemoveButtonName, which is the name marked for
            // the client.
            get => this.removeButton;
            set
            {
                this.removeButton = value;
                this.RemoveButtonName = value;
                this.OnPropertyChanged(nameof(RemoveButton));
            }
        }
        /// <summary>
        /// Clears the list and refills it with every remove-button child on the form surface,
        /// returning their component names; without a Surface the result is empty.
        /// </summary>
        private string[] GetAllRemoveButtons()
        {
            if (this.DataGridRemoveButtonsList != null)
            {
                this.DataGridRemoveButtonsList.Clear();

                if (this.Surface != null)
                {
                    DataGridRemoveButtonsList.AddRange(FormSurfaceExtenders.FilterChildren<IDataGridRemoveButton>(Surface));
                }

                return DataGridRemoveButtonsList.Select(d => d.ComponentName).ToArray();
            }

            return null;
        }        
        
        /// <summary>
        /// Returns the event stored by the last ConsumeData call that produced events, or null when
        /// none did.
        /// </summary>
        public ControlValueChangedEventArgs GetEvent()
        {
            return this.startupEvent;
        }

        /// <summary>
        /// Supplies the dropdown choices for the RemoveButton editor and refreshes the button list
        /// on each read.
        /// </summary>
        [Properties.PropertyHidden(true)]
        public string[] RemoveButtonsList
        {
            get
            {
                return GetAllRemoveButtons();
            }
        }

        /// <summary>
        /// The passed entities are not used; export includes only the grid's report registration.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return GetEntitiesToExportOrCopy();
        }

        /// <summary>
        /// Returns the report's ElementRegistration fetched by ReportId, or an empty array when
        /// there is no report.
        /// </summary>
        private IORMEntity[] GetEntitiesToExportOrCopy()
        {
            List<IORMEntity> list = new List<IORMEntity>();
            if(!String.IsNullOrEmpty(ReportId))
            {
                DynamicORM orm = new DynamicORM();
                var externalRegEntity = orm.Fetch(typeof(ElementRegistration), this.ReportId, false, false);
                list.Add(externalRegEntity);
            }

            return list.ToArray();

        }

        /// <summary>
        /// Copying clones the same report registration that export includes.
        /// </summary>
        public IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            return GetEntitiesToExportOrCopy();
        }







        /// <summary>
        /// Matches the "_selected" key used by ClientData, so server state and client data name the
        /// selection alike.
        /// </summary>
        [Properties.PropertyHidden]
        protected string SelectedItemKey => this.ComponentId + "_selected";




        #region ControlValidationSetting
        private ControlValidationSetting formValidationSetting;
        [ClientOption]
        [WritableValue]
        [Properties.PropertyClassification(9, "Control Validation Settings", "View", "Validations")]
        public NorbeTix.UI.Core.FormDesignerModel.ControlValidationSetting FormValidationSetting
        {
            get => formValidationSetting;
            set
            {
                formValidationSetting = value;
                OnPropertyChanged(nameof(FormValidationSetting));
            }
        }
        #endregion

        #region ServerStateData

        /// <summary>
        /// Unlike ClientData, this keeps the row objects alongside their ids, so the grid can be
        /// rebuilt with the same ids and the selected ids still match.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new[]
            {
                new DataPair(this.ComponentId, this.listData.ItemsSource.Select(t => new DataPair(t.Item1, t.Item3)).ToArray()),
                new DataPair(this.SelectedItemKey, this.listData.SelectedItems.Select(t => t.Item1).ToArray())
            };
        }

        /// <summary>
        /// Rows are restored before the selected keys, so the keys refer to the restored row ids;
        /// restored rows start with no validation issues.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                var dataArray = serverStateData[this.ComponentId] as DataPair[];
                this.listData.SetItems(dataArray.Select(itemSrc => new Tuple<string, ValidationIssue[], object>(itemSrc.Name, new ValidationIssue[0], itemSrc.OutputValue)).ToArray());
            }
            if (serverStateData.ContainsKey(this.SelectedItemKey))
            {
                var ids = serverStateData[this.SelectedItemKey] as string[];
                this.listData.SetSelectedByKey(ids);
            }
        }
        #endregion

        #region ServerData

        /// <summary>
        /// Routes through the ServerData setter, so loading may raise ValueChanged; it reports true
        /// in every case.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        /// <summary>
        /// Returns the output pairs for the current mode, as built by GetValue.
        /// </summary>
        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        } 
        #endregion
    }
}
