/*
 * SilverTileLabel is a text block that runs a selected flow and restyles itself from the result.
 * Load reads the form session named by FormSessionInfoID and passes its surface data to
 * PerformFlowSearch. PerformFlowSearch turns each SilverLabelInputData into a named flow input,
 * using the value GetValue finds under its FormDataName key. When the first result value is a
 * TileReturn, DisplayFlowResult stores it in Result and copies its text, font and alignment onto
 * the label. It also replaces FormDataChangedParameter with entity details, so that property holds
 * either the paths from FormDataChanged or this dictionary, depending on which ran last.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using NorbeTix.UI.Core;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Utilities;

namespace Welnotec.Components
{
    /// <summary>
    /// Reports the chosen flow as an element usage and validates that a flow id has been set.
    /// </summary>
    public class SilverTileLabel : SilverTextBlock, IDataDependentComponent, IFormSessionInfoConsumer, IElementLinkProvider, IValidationSource
    {
        private string flowId;
        [ClientOption()]
        [WritableValue]
        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        private SilverLabelInputData[] flowInputData;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Flow Input Data", new string[] { "Input Data" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        public SilverLabelInputData[] FlowInputData
        {
            get
            {
                // When nothing is set, each read returns a new empty array, so the input loop
                // never sees null; assigning null restores this behaviour.
                return flowInputData ?? new SilverLabelInputData[0];
            }
            set
            {
                flowInputData = value;
                this.OnPropertyChanged("FlowInputData");
            }
        }

        #region Form Data Changed

        /// <summary>
        /// This only records the changed paths and raises the flag; no flow is run here.
        /// </summary>
        public void FormDataChanged(String[] dataPaths)
        {
            this.RunFormDataChanged = true;
            this.FormDataChangedParameter = dataPaths;
        }

        /// <summary>
        /// A private auto-property backs RunFormDataChanged, and neither of them raises a property
        /// change.
        /// </summary>
        private Boolean runFormDataChanged { get; set; }
        [PropertyHidden()]
        public Boolean RunFormDataChanged
        {
            get
            {
                return runFormDataChanged;
            }
            set
            {
                runFormDataChanged = value;
            }
        }

        [PropertyHidden()]
        public object FormDataChangedParameter { get; set; }

        /// <summary>
        /// Load uses this id to look up the session; a blank id means no lookup is made and all
        /// inputs resolve to null.
        /// </summary>
        [PropertyHidden()]
        public string FormSessionInfoID { get;set;}
        #endregion


        private string cssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when FlowId is null, empty or whitespace.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!String.IsNullOrWhiteSpace(FlowId))
            {
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = FlowId, Role = ElementUsageRole.Flow } };
            }

            return null;
        }

        /// <summary>
        /// Yields one fatal issue tied to the FlowId property when the field is null or empty, and
        /// otherwise an empty array.
        /// </summary>
        TorveNor.ValidationIssue[] IValidationSource.GetValidationIssues()
        {
            List<TorveNor.ValidationIssue> validationIssues = new List<TorveNor.ValidationIssue>();
            if (string.IsNullOrEmpty(this.flowId))
            {
                validationIssues.Add(new TorveNor.ValidationIssue(this.FlowId, "You must specify a flow id.", "A flow is used to get a value for the Tile Label.  Please select a flow.", TorveNor.BreakLevel.Fatal, "FlowId"));
            }

            return validationIssues.ToArray();
        }

        /// <summary>
        /// Holds the last TileReturn received; a later run that fails or returns another type
        /// leaves it unchanged.
        /// </summary>
        public TileReturn Result;

        /// <summary>
        /// Runs the flow once with the data of this label's form session; with no session found
        /// the dictionaries are empty, so every input resolves to null.
        /// </summary>
        public void Load()
        {
            FormSessionInfo formSessionInfo = String.IsNullOrWhiteSpace(this.FormSessionInfoID) ? null : FormService.GetFormSessionInfo(this.FormSessionInfoID, false);
            // The copy means the inputs read a snapshot, and later changes to the session's own
            // dictionary do not reach this run.
            Dictionary<string, object> formData = (formSessionInfo != null && formSessionInfo.SurfaceData != null)
                ? new Dictionary<string, object>(formSessionInfo.SurfaceData)
                : new Dictionary<string, object>();

            // The same dictionary is passed as both current and form data, with empty typed text;
            // GetValue reads only the form data argument.
            PerformFlowSearch("", formData, formData);
        }

        private void PerformFlowSearch(string text, Dictionary<string, object> currentFormData, Dictionary<string, object> formData)
        {
            FlowCompletedInstruction output = null;
            try
            {
                List<DataPair> inputs = new List<DataPair>();
                // Inputs are added in array order; an input whose DataName is blank is sent under
                // the name "[not set]".
                foreach (SilverLabelInputData input in this.FlowInputData)
                {
                    inputs.Add(new DataPair() { Name = input.InputName, OutputValue = input.GetValue(currentFormData, formData, text) });
                }
                // The flow runs synchronously with the current user's context and the collected
                // inputs.
                output = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), this.FlowId, inputs.ToArray());
            }
            catch (Exception)
            {
                // Any exception, whether from reading inputs or running the flow, is treated the
                // same as an empty result.
                output = null;
            }

            // Only the first result value is displayed.
            if (output != null && output.ResultData != null && output.ResultData.Length > 0)
                this.DisplayFlowResult(output.ResultData[0].OutputValue);
            else
                this.DisplayFlowResult(null);
        }

        /// <summary>
        /// Values that are not a TileReturn, including null, change nothing, so the label keeps its
        /// previous text and styling.
        /// </summary>
        private void DisplayFlowResult(object obj)
        {
            if (obj is TileReturn)
            {
                this.Result = obj as TileReturn;

                // EntityId and EntityTypeName are always recorded; LabelText is added only when
                // the details are a TileLabel.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("EntityId", this.Result.EntityId);
                dict.Add("EntityTypeName", this.Result.EntityTypeName);

                // With details of any other type, only Result and the two entity entries change,
                // and the label's text and styling stay as they were.
                if (this.Result.TileDetails is TileLabel)
                {
                    TileLabel details = this.Result.TileDetails as TileLabel;
                    dict.Add("LabelText", details.Text);

                    this.Text = details.Text;
                    this.Attributes.FontSize = details.FontSize;
                    this.Attributes.FontFamily = details.FontFamily;
                    this.Attributes.LabelColor = details.FontColor;
                    // Center maps to Middle; any value outside these three cases leaves the
                    // vertical alignment unchanged.
                    switch (details.VerticalAlign)
                    {
                        case TileVerticalAlign.Bottom:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Bottom;
                            break;
                        case TileVerticalAlign.Center:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Middle;
                            break;
                        case TileVerticalAlign.Top:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Top;
                            break;
                    }
                    // Any horizontal value other than Left, Right or Center leaves LabelAlignment
                    // as it was.
                    switch (details.HorizontalAlign)
                    {
                        case TileHorizontalAlign.Left:
                            this.LabelAlignment = LabelAlignment.Left;
                            break;
                        case TileHorizontalAlign.Right:
                            this.LabelAlignment = LabelAlignment.Right;
                            break;
                        case TileHorizontalAlign.Center:
                            this.LabelAlignment = LabelAlignment.Center;
                            break;
                    }
                }
                // This overwrites whatever FormDataChanged stored, such as the array of changed
                // paths.
                this.FormDataChangedParameter = dict;
            }
        }
    }

    /// <summary>
    /// Describes one flow input and the form data key that supplies its value.
    /// </summary>
    [Writable]
    public class SilverLabelInputData : INotifyPropertyChanged
    {
        public SilverLabelInputData()
        {
        }

        /// <summary>
        /// The description is stored as four flat writable values, and Data rebuilds a
        /// DataDescription from them.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public DecisionsType DataType { get; set; }
        [WritableValue]
        [PropertyHidden]
        public String DataName { get; set; }
        [WritableValue]
        [PropertyHidden]
        public Boolean DataIsList { get; set; }
        [WritableValue]
        [PropertyHidden]
        public Boolean DataCanBeNull { get; set; }
        [PropertyHidden]
        public DataDescription Data
        {
            get
            {
                // Each read returns a new DataDescription, or null when no type is set; the other
                // three fields are ignored in that case.
                return this.DataType != null
                    ? new DataDescription(this.DataType, this.DataName, this.DataIsList, this.DataCanBeNull, false)
                    : null;
            }
            // Assigning null clears the type and name and sets both flags false. Only an InputName
            // change is raised, because that name is derived from DataName.
            set
            {
                this.DataType = (value == null) ? null : value.Type;
                this.DataName = (value == null) ? null : value.Name;
                this.DataIsList = (value != null && value.IsList);
                this.DataCanBeNull = (value != null && value.CanBeNull);
                this.OnPropertyChanged("InputName");
            }
        }

        /// <summary>
        /// This Exists so the data can be bound to the front end
        /// The Data parameter contains the data description
        /// </summary>
        [ClientOption]
        [ReadonlyEditor()]
        [PropertyClassification(1, "Flow Input Name", new String[] { "Flow Input" })]
        public String InputName
        {
            get
            {
                // The "[not set]" placeholder is also what PerformFlowSearch sends as the input
                // name.
                return !String.IsNullOrWhiteSpace(this.DataName)
                    ? this.DataName
                    : "[not set]";
            }
            // Assignments are ignored; the value always comes from DataName.
            set { }
        }

        /// <summary>
        /// This Exists so the data can be bound to the frontend
        /// The Data parameter contains the data description
        /// </summary>
        [ReadonlyEditor]
        [PropertyClassification(2, "Is List", new String[] { "Flow Input" })]
        public Boolean InputIsList
        {
            get
            {
                return this.DataIsList;
            }
            set { }
        }

        private String formDataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Form Data", new String[] { "Source" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public String FormDataName {
            get
            {
                return this.formDataName;
            }

            set
            {
                // Assigning the current value again raises no change.
                if (this.formDataName != value)
                {
                    this.formDataName = value;
                    this.OnPropertyChanged("FormDataName");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        public override string ToString()
        {
            // Shows the input name, so an unset input displays as "[not set]".
            return string.Format("{0}", this.InputName);
        }

        /// <summary>
        /// Returns null when the name is blank, FormData is null or the key is absent, so a missing
        /// value reaches the flow as null. CurrentFormData and the typed text are not read.
        /// </summary>
        public Object GetValue(Dictionary<string, object> CurrentFormData, Dictionary<string, object> FormData, string currentTypedInText)
        {
            // For example, with formDataName "Customer" and FormData holding "Customer" mapped to
            // 42, this returns 42; with no such key it returns null.
            if (FormData != null && !String.IsNullOrWhiteSpace(this.formDataName) && FormData.ContainsKey(this.formDataName))
            {
                return FormData[this.formDataName];
            }
            return null;
        }
    }
}
