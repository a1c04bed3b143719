/*
 * Implements a form component that holds rich merge text as a string, with designer properties for
 * border, CSS class, icon categories and the source of merge variables. The value lives in
 * ValueObject. GetValue reads it for every outgoing form: ServerData, ClientData and the
 * server-state pair. Incoming data arrives through SetValue, the ClientData setter, or
 * SetControlValue for ServerData. When client data arrives as HTML and OutputMergedText is on, the
 * text is merged first with the form session's surface data and then with the flow state data
 * before being stored. MergeVariablesSource decides, through IncludeFormInputs and
 * GetDataDescriptions, whether form inputs, stored data descriptions or both feed the merge
 * variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Core;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow;
using TorveNor.Utilities;

namespace Welnotec.Components
{
    public class MergeEditor : DataContentBase<object, string>, IControlDataToClientDataConverter, IDataDependentComponent, IFormSessionInfoConsumer, IFormComponentDataDescriptionsProvider
    {
        protected DesignerColor borderColor = new DesignerColor() {ColorName = "#C2C2C2"};
        protected double borderWidth = 1.0;
        protected string[] selectedCategories;
        protected bool outputMergedText = false;
        protected string cssClass;

        /// <summary>
        /// Defaults to AllFormInputs, so a new editor takes its variables from form inputs, and
        /// GetDataDescriptions returns an empty array until the source changes.
        /// </summary>
        protected MergeDataDescriptionsSourceEnum mergeVariablesSource = MergeDataDescriptionsSourceEnum.AllFormInputs;

        /// <summary>
        /// Names of the subfolders found at construction; stays null when none exist, which is why
        /// SelectedCategories guards against null.
        /// </summary>
        protected string[] IconCategories { get; set; }

        public MergeEditor()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each instance gets a fresh GUID, which also keys GetServerStateData and
            // SetServerStateData.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Merge Editor";
            RequestedWidth = 350;
            RequestedHeight = 150;

            RespectTabbing = false;

            // Looks up the subfolders of the shared images folder for the current user; categories
            // are filled only when at least one comes back, and all of them start out selected.
            var folderList = FolderService.Instance.GetSubFoldersForTree(UserContextHolder.GetCurrent(), "SHARED IMAGES FOLDER");
            if (folderList.Length > 0)
            {
                IconCategories = folderList.Select(x => x.FolderName).ToArray();
                selectedCategories = IconCategories;
            }
            // Set through the property so the change is announced; this replaces the field's false
            // default, so a new editor merges incoming HTML unless the designer turns it off.
            OutputMergedText = true;
        }

        #region Properties
        [WritableValue]
        [PropertyClassification(108, "Available Icon Categories", "Common Properties")]
        [StringListAttribute("IconCategories")]
        [ClientOption]
        public string[] SelectedCategories
        {
            // Null never escapes: both getter and setter turn null into an empty array, e.g. when
            // no image subfolders were found at construction.
            get { return selectedCategories ?? new string[0]; }
            set
            {
                selectedCategories = value ?? new string[0];
                OnPropertyChanged("SelectedCategories");
            }
        }

        [WritableValue]
        [PropertyClassification(107, "Output Merged Text", "Common Properties")]
        [ClientOption]
        public bool OutputMergedText
        {
            get { return outputMergedText; }
            set
            {
                outputMergedText = value;
                OnPropertyChanged("OutputMergedText");
            }
        }
        #endregion

        [WritableValue]
        [PropertyHidden()]
        [ClientOption]
        public override bool RespectTabbing
        {
            get => base.RespectTabbing;
            set => base.RespectTabbing = value;
        }

        [WritableValue]
        [PropertyClassification(102, "Static Input", "Common Properties")]
        [ClientOption]
        public override bool StaticInput
        {
            get => base.StaticInput;
            set => base.StaticInput = value;
        }

        [WritableValue]
        [PropertyClassification(103, "Default Merge Text", "Common Properties")]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [FormControlTextMergeEditor()]
        [ClientOption]
        public override string DefaultValue
        {
            get
            {
                // Without static input the default merge text reads as empty, but the setter still
                // stores it, so switching StaticInput back on shows the earlier text again.
                if (!this.StaticInput)
                {
                    return string.Empty;
                }

                return base.DefaultValue;
            }
            set => base.DefaultValue = value;
        }

        [WritableValue()]
        [PropertyClassification(150, "Border width", "View")]
        [ClientOption]
        public double BorderWidth
        {
            get { return borderWidth; }
            set
            {
                // The comparison uses the raw incoming value, before the clamp below.
                if (borderWidth == value)
                    return;
                // Invalid widths collapse to 0: -2, NaN or infinity all store 0, while 1.5 is kept
                // as is.
                borderWidth = (double.IsNaN(value) || double.IsInfinity(value) || value < 0) ? 0 : value;
                OnPropertyChanged("BorderWidth");
            }
        }

        [WritableValue()]
        [PropertyHiddenByValue("BorderWidth", (double)0, true)]
        [ColorPickerEditor(false, false)]
        [PropertyClassification(200, "Border color", "View")]
        [ClientOption]
        public DesignerColor BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                OnPropertyChanged("BorderColor");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        [ClientOption]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        protected override string GetValue()
        {
            // A plain cast: null gives null, while a non-string ValueObject would throw
            // InvalidCastException.
            return (string) ValueObject;
        }

        protected override bool SetValue(string data)
        {
            // Null input leaves the current value untouched and returns false, so the caller can
            // tell that nothing was set.
            if (data != null)
            {
                ValueObject = data;
                return true; // value set
            }

            return false; // value not set
        }

        #region IDataToClientDataConverter Members
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // Exposes the value as a one-entry dictionary keyed by DataName, rebuilt on every
                // read.
                return new Dictionary<string, object>()
                {
					{ DataName, GetValue() }
				};
            }
            set
            {
                if (value == null)
                    return;

                // A dictionary is applied only when it holds this component's non-empty DataName,
                // and then the whole dictionary is wrapped and passed on, not just that entry.
                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    SetControlValue(new FormDataDictionary(value));
            }
        }

        private string formSessionInfoId;
        [PropertyHidden()]
        public string FormSessionInfoID
        {
            get { return formSessionInfoId; }
            set
            {
                formSessionInfoId = value;
                OnPropertyChanged("FormSessionInfoID");
            }
        }

        public void FormDataChanged(string[] dataPaths)
        {
        }

        [PropertyHidden()]
        public DataPair[] ClientData
        {
            get
            {
                return new DataPair[]
                {
                    new DataPair(DataName, GetValue())
				};
            }
            set
            {
                // The value must not be null, since FirstOrDefault throws on a null sequence; when
                // no pair carries DataName, the stored value stays as it was.
                DataPair data = value.FirstOrDefault(t => t.Name == DataName);
                if (data != null)
                {
                    // OutputValue must be a string or null for this cast. The merge below runs
                    // only for non-null text that contains "<html>" exactly, case-sensitively, and
                    // only while OutputMergedText is true. Text containing only "<HTML>" is stored
                    // raw, as is anything else.
                    string rawValue = (string) data.OutputValue;

                    //independent of the merged text content, we need to get back a fully rendered (server-side)
                    //snapshot of the form data and the flow state data.
                    if (rawValue != null && rawValue.Contains("<html>") && OutputMergedText)
                    {
                        // merge with the data on this merge editor's formSessionInfo,
                        // then with the flow state data of its flow tracking
                        string mergedHtmlString = "";
                        // Looks up the session named by FormSessionInfoID; if none is found,
                        // mergedHtmlString keeps its empty start and the stored value becomes the
                        // empty string, not the raw text.
                        FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(FormSessionInfoID, true);
                        if (formSessionInfo != null)
                        {
                            // Flow state is taken from the flow tracking that the found session
                            // points at.
                            FlowStateData flowStateData = FlowEngine.GetFlowTrackingData(
                                formSessionInfo.FlowTrackingId).GetFlowStateData();
                            
                            // First pass merges against the form session's surface data, without
                            // additional data.
                            mergedHtmlString = MergeDataUtility.GetRawMergedString(rawValue,
                                formSessionInfo.SurfaceData,
                                true, // removeMergeOperators
                                null, // no transform function
                                false); // no additional data
                            
                            if (flowStateData != null)
                            {
                                // The second pass works on the output of the first, now with flow
                                // state data and additional data included; it is skipped when the
                                // flow has no state data.
                                mergedHtmlString = MergeDataUtility.GetRawMergedString(mergedHtmlString, flowStateData,
                                    true, // removeMergeOperators
                                    null, // no transform function
                                    true); // include additional data
                            }
                        }
                        this.ValueObject = mergedHtmlString;
                    }
                    else
                    {
                        this.ValueObject = rawValue;
                    }
                }
            }
        }
        #endregion

        [WritableValue]
        [ClientOption]
        [PropertyClassification(105, "Merge Variables Source", "Common Properties")]
        public MergeDataDescriptionsSourceEnum MergeVariablesSource
        {
            get
            {
                return mergeVariablesSource;
            }
            set
            {
                mergeVariablesSource = value;
                OnPropertyChanged("MergeVariablesSource");
            }
        }

        [PropertyHiddenByValue("MergeVariablesSource", MergeDataDescriptionsSourceEnum.AllFormInputs, true)]
        [DataDefinitionsEditor(EditInputsType.Additional)]
        [PropertyClassification(105, "Data Descriptions", "Common Properties")]
        public PlaceholderData[] DataDescriptions
        {
            get
            {
                // Stored descriptions are converted to PlaceholderData on each read, dropping null
                // entries; a null store reads as empty.
                return (dataDescriptions ?? new DataDescription[0])
                        .Where(dd => dd != null)
                        .Select(dd => PlaceholderData.Create(dd))
                        .ToArray();   
            }
            set
            {
                var ddValues =
                    (value ?? new PlaceholderData[0])
                    .Where(dd => dd != null)
                    .Select(dd => dd.ToDataDescription())
                    .ToArray();

                // Assigns and notifies only when the converted array differs entry by entry under
                // DataDescription.FullEqual, so setting an equal list raises no change.
                if (!ArrayUtilities.AreEqual(dataDescriptions,
                    ddValues, DataDescription.FullEqual))
                {
                    dataDescriptions = ddValues;
                    OnPropertyChanged("DataDescriptions");
                }
            }
        }
        /// <summary>
        /// True for AllFormInputs and AllFormInputsWithAdditionalData, false only for
        /// SpecificDataDefinitions. Together with GetDataDescriptions this gives three cases:
        /// inputs only, stored descriptions only, or both.
        /// </summary>
        public bool IncludeFormInputs()
        {
            var source = MergeVariablesSource;
            if (source == MergeDataDescriptionsSourceEnum.SpecificDataDefinitions)
                return false;
            return true;
        }
        /// <summary>
        /// Backing store for DataDescriptions, marked for writing directly; it may stay null, which
        /// every reader here treats as empty.
        /// </summary>
        [WritableValue]
        protected DataDescription[] dataDescriptions;

        public DataDescription[] GetDataDescriptions()
        {
            // With AllFormInputs any stored descriptions are ignored; the other two sources return
            // them, or an empty array when none are stored.
            if (MergeVariablesSource == MergeDataDescriptionsSourceEnum.AllFormInputs)
                return new DataDescription[0];
            return this.dataDescriptions ?? new DataDescription[0];
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Adds no checks of its own; the base issues are copied into a fresh array.
            List<ValidationIssue> issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            return issues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Starts from the base runtime issues, treating a null result as none.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            string value = this.GetValue();
            // A value counts as empty when it is null or empty, or when
            // StringUtils.GetBodyInnerHtml finds nothing inside its body, so an HTML shell with an
            // empty body fails the required check.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(StringUtils.GetBodyInnerHtml(value)))
            {
                // The issue is raised only when RequiredOnOutputs lists at least one output.
                if (!ArrayUtilities.IsEmpty(RequiredOnOutputs))
                {
                    if (this.OverrideRequiredMessage)
                    {
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(RequiredMessage, false)));
                    }
                    else
                    {
                        // Falls back to a translated generic message with DataName filled in, e.g.
                        // 'Notes' must be specified for a DataName of Notes.
                        issues.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must be specified", false), DataName)));
                    }
                }
            }
            return issues.ToArray();
        }

        public DataPair[] GetServerStateData()
        {
            // Server state is keyed by ComponentId, not DataName, so it stays tied to this
            // instance whatever data name is set.
            return new DataPair[] { new DataPair(ComponentId, GetValue()) };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                // The dictionary must not be null. A non-string entry becomes null through as,
                // which SetValue ignores, so the value is kept; a missing key also changes
                // nothing.
                this.SetValue(serverStateData[ComponentId] as string);
            }
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Reports true even when the ServerData setter skipped the dictionary because it was
            // null or lacked DataName.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        /// <summary>
        /// Display text for each choice comes from its Description attribute, and the numbers are
        /// set explicitly.
        /// </summary>
        public enum MergeDataDescriptionsSourceEnum
        {
            [Description("Specific Data Definitions")]
            SpecificDataDefinitions = 0,
            [Description("All Form Inputs")]
            AllFormInputs = 1,
            [Description("All Form Inputs with Additional Data")]
            AllFormInputsWithAdditionalData = 2
        }
    }
}
