/*
 * Shows a label whose text and styling come from running a flow, and defines the input bindings
 * that feed that flow. Load, or a form data change on a bound path, calls PerformFlowSearch. That
 * method builds one named input per SilverLabelInputData from the form data and runs the flow
 * synchronously for the current user. DisplayFlowResult then takes the first result value. When
 * that value is a TileReturn, it copies text, font, colour and alignment onto the label and puts
 * entity details into FormDataChangedParameter. At design time, FlowId drives the element usage
 * link and a fatal validation issue when it is empty.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;

namespace Welnotec.Components {
    /// <summary>
    /// The label's content is not set directly. It is replaced on each flow run whose first result
    /// is a TileReturn.
    /// </summary>
    public class SilverTileLabel : SilverTextBlock, IElementLinkProvider, IValidationSource
    {

        #region Flow Config

        private String flowId;
        /// <summary>
        /// The flow named here is run by PerformFlowSearch, reported as a usage by GetElementUsages
        /// and required by the validation check.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow })]
        public string FlowId
        {
            set
            {
                this.flowId = value;
                this.OnPropertyChanged("FlowId");
            }
            get { return this.flowId; }
        }

        private SilverLabelInputData[] flowInputData = null;
        [WritableValue]
        [PropertyClassification(2, "Flow Input Data", new string[] { "Input Data" })]
        [LinkArrayEditor(true)]
        public SilverLabelInputData[] FlowInputData
        {
            set { this.flowInputData = value; this.OnPropertyChanged("FlowInputData"); }
            // The getter never returns null, because an unset array reads as empty, so the loops
            // over inputs need no null check.
            get { return flowInputData ?? new SilverLabelInputData[] { }; }
        }

        private String cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
            get { return this.cssClass; }
        }

        /// <summary>
        /// With FlowId "abc" this returns one usage of role Flow pointing at "abc". A null, empty
        /// or whitespace FlowId returns null rather than an empty array.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(FlowId))
                return new ElementUsageData[] { new ElementUsageData() { ToEntityId = FlowId, Role = ElementUsageRole.Flow } };
            return null;
        }

        #endregion
       
        ValidationIssue[] IValidationSource.GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            // The backing field is tested with IsNullOrEmpty, so only a null or empty id raises
            // the issue, and a whitespace-only id passes.
            if (String.IsNullOrEmpty(this.flowId))
            {
                issues.Add(new ValidationIssue(this.FlowId, "You must specify a flow id.", "A flow is used to get a value for the Tile Label.  Please select a flow.", BreakLevel.Fatal, "FlowId"));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Holds the last TileReturn received. It keeps its previous value when a run fails or
        /// yields anything else.
        /// </summary>
        public TileReturn Result;        

        public void Load()
        {
            Dictionary<string, object> CurrentFormData = new Dictionary<string, object>();
            Dictionary<string, object> FormData = new Dictionary<string, object>();
            // Without Data, both maps stay empty, so every input resolves to null and the flow
            // still runs once.
            if (this.Data != null)
            {
                CurrentFormData = ((IDataDependentComponent)this).Data.CurrentFormData;
                FormData = ((IDataDependentComponent)this).Data.FormData;
            }

            PerformFlowSearch("", CurrentFormData, FormData);

        }

        public void FormDataChanged(string[] dataPaths, FormCollection formcollection)
        {
            // The flag is set before any path is checked, so it is raised even when no bound input
            // matches and no flow runs.
            this.RunFormDataChanged = true;            
            dataPaths = dataPaths ?? new string[0];
            // The flow reruns only when a changed path equals some input's FormDataName. The break
            // keeps it to one run: with inputs bound to "A" and "B" and dataPaths {"B","A"}, the
            // flow runs once.
            foreach (SilverLabelInputData input in (FlowInputData ?? new SilverLabelInputData[0]))
            {
                if (dataPaths.Contains(input.FormDataName))
                {
                    // This reads Data without a null test, so Data must be assigned before this
                    // overload is called.
                    this.PerformFlowSearch("", ((IDataDependentComponent)this).Data.CurrentFormData, ((IDataDependentComponent)this).Data.FormData);
                    break;
                }
            }
        }

        private bool runFormDataChanged { get; set; }
        public bool RunFormDataChanged
        {
            get
            {
                return this.runFormDataChanged;
            }
            set
            {
                this.runFormDataChanged = value;
            }
        }

        /// <summary>
        /// Holds either the entity dictionary built by DisplayFlowResult or the raw paths array
        /// from the single-argument FormDataChanged.
        /// </summary>
        public Object FormDataChangedParameter { get; set; }
        public DataDependentComponentHelper Data
        {
            get;
            set;
        }

        private void PerformFlowSearch(string text, Dictionary<string, object> CurrentFormData, Dictionary<string, object> FormData)
        {            
            Exception error = null;
            FlowCompletedInstruction output = null;
            var formData = FormData;
            // Any exception from building inputs or running the flow leaves output null. The label
            // then goes to DisplayFlowResult(null), which changes nothing.
            try
            {                
                FlowExecutionServiceClient Export = ServiceHolder.FlowExecutionService;                                
                List<DataPair> inputs = new List<DataPair>();
                foreach (SilverLabelInputData input in this.FlowInputData ?? new SilverLabelInputData[0])
                {                    
                    // Each input is named by InputName, so an input whose DataName is blank is
                    // sent under "[not set]".
                    inputs.Add(new DataPair() { Name = input.InputName, OutputValue = input.GetValue(CurrentFormData, formData, text) });
                }                
                // The call blocks until the flow completes and runs under the current user's
                // context.
                output = Export.RunSyncFlowWithData(ContextHolder.GetCurrentUserContext(), this.FlowId, inputs.ToArray());
            }
            catch (Exception e) { error = e; }

            // Only the first result value is displayed. An empty ResultData array is treated
            // as no result.
            if (output != null && output.ResultData != null && output.ResultData.Any())
                this.DisplayFlowResult(output.ResultData[0].OutputValue);
            else
                this.DisplayFlowResult(null);

        }


        /// <summary>
        /// Only a TileReturn changes anything. Null or any other type leaves Text, styling, Result
        /// and FormDataChangedParameter as they were.
        /// </summary>
        private void DisplayFlowResult(object obj)
        {
            if (obj is TileReturn)
            {
                this.Result = obj as TileReturn;

                // The dictionary gets EntityId and EntityTypeName for every TileReturn, and
                // LabelText only when the details are a TileLabel.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (this.Result != null)
                {
                    dict.Add("EntityId",this.Result.EntityId);
                    dict.Add("EntityTypeName", this.Result.EntityTypeName);
                }

                // Details of another type leave the label's text and style untouched, but the
                // entity keys are still published.
                if (this.Result.TileDetails is TileLabel)
                {
                    TileLabel details = this.Result.TileDetails as TileLabel;
                    dict.Add("LabelText", details.Text);

                    this.Text = details.Text;
                    this.Attributes.FontSize = details.FontSize;
                    this.Attributes.FontFamily = details.FontFamily;
                    this.Attributes.LabelColor = details.FontColor;
                    // Each alignment enum is mapped case by case. A value outside the listed cases
                    // leaves the current alignment unchanged.
                    switch (details.VerticalAlign)
                    {
                        case TileVerticalAlign.Bottom:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Bottom;
                            break;
                        case TileVerticalAlign.Middle:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Middle;
                            break;
                        case TileVerticalAlign.Top:
                            this.LabelVerticalAlignment = LabelVerticalAlignment.Top;
                            break;
                    }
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
                this.FormDataChangedParameter = dict;
            }
        }

        /// <summary>
        /// This overload never runs the flow. It only raises the flag and passes the changed paths
        /// on as the parameter.
        /// </summary>
        public void FormDataChanged(String[] dataPaths)
        {
            this.RunFormDataChanged = true;
            this.FormDataChangedParameter = dataPaths;
        }

        [PropertyHidden()]
        public string FormSessionInfoID { get;set;}
    }

    /// <summary>
    /// Binds one flow input, described by the stored type, name and flags, to a form data name that
    /// supplies its value.
    /// </summary>
    [Writable]
    public class SilverLabelInputData : INotifyPropertyChanged
    {
        public SilverLabelInputData() { }

        [WritableValue]
        [PropertyHidden]
        public DecisionsType DataType { get; set; }

        [WritableValue]
        [PropertyHidden]
        public string DataName { get; set; }

        [WritableValue]
        [PropertyHidden]
        public bool DataIsList { get; set; }

        [WritableValue]
        [PropertyHidden]
        public bool DataCanBeNull { get; set; }

        [PropertyHidden]
        public DataDescription Data
        {
            get
            {
                // The description is rebuilt from the four stored fields on each read. It is null
                // whenever DataType is unset, whatever the other fields hold.
                return DataType == null ? null : new DataDescription(DataType, DataName, DataIsList, DataCanBeNull);
            }
            set
            {
                // Assigning null clears all four fields: type and name become null and both flags
                // become false.
                DataType = value == null ? null : value.Type;
                DataName = value == null ? null : value.Name;
                DataIsList = (value != null && value.IsList);
                DataCanBeNull = (value != null && value.CanBeNull);
                // InputName is derived from DataName, so its change is announced here even though
                // InputName itself is never assigned.
                this.OnPropertyChanged("InputName");
            }
        }

        [ReadonlyEditor]
        [PropertyClassification(1, "Flow Input Name", "Flow Input")]
        public string InputName { get { return String.IsNullOrWhiteSpace(DataName) ? "[not set]" : DataName; } set { ; } }

        [ReadonlyEditor]
        [PropertyClassification(2, "Is List", "Flow Input")]
        public bool InputIsList { get { return DataIsList; } set { ; } }

        private string formDataName;
        [WritableValue]
        [PropertyClassification(3, "Form Data", "Source")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string FormDataName
        {
            set
            {
                // Assigning the same name again returns early and raises no change notification.
                if (this.formDataName == value)
                    return;
                this.formDataName = value;
                this.OnPropertyChanged("FormDataName");
            }
            get
            {
                return this.formDataName;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The text matches InputName, so an unbound input shows as "[not set]".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}", this.InputName);
        }

        public Object GetValue(Dictionary<string, object> CurrentFormData, Dictionary<string, object> FormData, string currentTypedInText)
        {
            // The value is taken only from FormData under formDataName. A null map, a blank name
            // or a missing key yields null.
            if (FormData != null && !string.IsNullOrWhiteSpace(this.formDataName) && FormData.ContainsKey(this.formDataName))
                return FormData[this.formDataName];            
            return null;
        }
    }
}
