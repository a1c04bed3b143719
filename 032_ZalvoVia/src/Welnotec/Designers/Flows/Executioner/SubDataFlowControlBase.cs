/*
 * Shared logic for form controls that run a sub-dialog flow. The abstract base keeps the picked
 * flow ID and two arrays: one maps form data to the flow's inputs, the other maps the flow's
 * outputs back to form data. Setting the flow ID calls SubDataFlowHelper.UpdateFlowData, which
 * asks the GetFlow handler for the flow registration and rebuilds those arrays while keeping
 * existing mappings by name. After the flow finishes, ProcessResult pushes its outputs into the
 * form and sends the resulting events to the form session. With legacy mode off, the control
 * points at a hidden rule flow that is created and saved the first time its ID is read.
 */
using Welnotec.Components;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;
using System;
using System.ComponentModel;
using System.Linq;
using TorveNor.ComponentData;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Designers.Flows.Executioner
{
    public static class SubDataFlowHelper
    {
        /// <summary>
        /// A blank flow ID empties both arrays at once; otherwise nothing happens unless a getFlow
        /// handler exists, and that handler decides when the callback runs with the registration.
        /// </summary>
        public static void UpdateFlowData(ISubDataFlowControl subDataFlowControl, Action<Action<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>> getFlow)
        {
            if (string.IsNullOrWhiteSpace(subDataFlowControl.FlowId))
            {
                subDataFlowControl.FlowInputs = new FormCustomRuleInput[0];
                subDataFlowControl.FlowOutputs = new FormDataFlowOutput[0];
            }
            else
            {
                if (getFlow != null)
                {
                    getFlow(delegate(ElementRegistration registration)
                    {
                        DataDescription[] inputData = null;
                        DataDescription[] outputData = null;
                        // A null registration leaves both descriptions null, and below they become
                        // empty arrays, which drops every mapping.
                        if (registration != null)
                        {
                            inputData = registration.InputData;
                            // Outputs come only from the outcome whose exit point is named
                            // ChangeData, so a flow without that outcome gets no outputs.
                            var changeDataScenario = (registration.OutcomeData != null ? registration.OutcomeData.FirstOrDefault(s => s.ExitPointName == "ChangeData") : null);
                            if (changeDataScenario != null)
                                outputData = changeDataScenario.OutputData;
                        }

                        // The old arrays are read before they are replaced so that mappings
                        // already set can be carried over.
                        var oldInputs = subDataFlowControl.FlowInputs ?? new FormCustomRuleInput[0];
                        var oldOutputs = subDataFlowControl.FlowOutputs ?? new FormDataFlowOutput[0];
                        //generate new inputs/outputs, but preserve the formdataname settings from the old inputs and outputs

                        subDataFlowControl.FlowInputs = (inputData ?? new DataDescription[0]).Select(dd =>
                        {
                            // Inputs match on the description's string form and outputs on the
                            // name alone. A match keeps the whole old entry, so a changed type on
                            // the flow side is not copied into it, and entries the flow no longer
                            // has are dropped.
                            var curInput = oldInputs.FirstOrDefault(oi => oi.InputName == dd.ToString());
                            return curInput ?? new FormCustomRuleInput { InputDescription = dd };
                        }).ToArray();
                        subDataFlowControl.FlowOutputs = (outputData ?? new DataDescription[0]).Select(dd =>
                        {
                            var curOutput = oldOutputs.FirstOrDefault(oo => oo.OutputName == dd.Name);
                            // New outputs are not ignored and go to a form data name with a Flow
                            // prefix; for example, output Total maps to "Flow: Total".
                            return curOutput ?? new FormDataFlowOutput
                            {
                                OutputType = dd.Type,
                                OutputName = dd.Name,
                                IsList = dd.IsList,
                                CanBeNull = dd.CanBeNull,
                                Ignore = false,
                                FormDataName = string.Format("Flow: {0}", dd.Name)
                            };
                        }).ToArray();
                    });
                }
            }
        }

        /// <summary>
        /// Copies the outputs of a finished sub-dialog flow into the form through the control's
        /// output mappings, the way a form data flow does, and sends the resulting data events to
        /// the form session.
        /// </summary>
        public static void ProcessResult(ISubDataFlowControl subDataFlowControl, IFormSessionSurface surface, DataPair[] resultData, FormSessionInfo formSessionInfo)
        {
            // Every value change raised during mapping is added to the session's
            // ValueChangedEventCollection, and null events are filtered out so that only real
            // events are counted.
            DecisionsFormInfoServerEvent[] events = DataFlowHandler.ProcessFlowHandler(surface, subDataFlowControl.FlowOutputs, formSessionInfo, resultData, false, false,
                (sender, e) => formSessionInfo.ValueChangedEventCollection.Add(e)).Where(ev => ev != null).ToArray();
            // Nothing is sent when no events came back.
            if (events.Length > 0)
            {
                ClientEventsService.SendEvent(formSessionInfo.FormSessionInfoID, new DranoFenControlEventsHolder(formSessionInfo.FormSessionInfoID, events));
            }
        }
    }

    public abstract class SubDataFlowControlBase : Welnotec.Components.ContentBase<object>, ISubDataFlowControl, INotifyPropertyChanged, IElementLinkProvider, IProcessInputsForUserControls, ITranslate, NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataConsumer, TorveNor.Design.Flow.Mapping.IDataConsumer, NorbeTix.UI.Core.FormDesignerModel.ISilverFormEventsProvider
    {
        /// <summary>
        /// Backs FlowId, and derived classes return it from GetFlowId.
        /// </summary>
        protected string flowId;
        public abstract string GetFlowId();
        public abstract FormCustomRuleInput[] GetFlowInputs();
        public abstract FormDataFlowOutput[] GetFlowOutputs();

        /// <summary>
        /// Legacy mode is on by default, and while it is on CreateFormFlow does nothing.
        /// </summary>
        [WritableValue]
        private bool useLegacy = true;

        [WritableValue]
        private string formFlowId;

        [PropertyClassification(0, "Use Legacy", new string[] { "Input Data" })]
        [ClientOption]
        public bool UseLegacy
        {
            get
            {
                return useLegacy;
            }
            set
            {
                // FlowId and FormFlowId are raised as well because which of them applies depends
                // on this flag.
                ChangeProperty(ref useLegacy, value, "UseLegacy", "FlowId", "FormFlowId");
            }
        }

        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(FormRuleFlowBehavior), PickerActions.Edit)]
        [BooleanPropertyHidden("UseLegacy", true)]
        public string FormFlowId
        {
            get
            {
                // Reading the ID may create and save a new flow, so in non-legacy mode the first
                // read has a side effect.
                CreateFormFlow();
                return formFlowId;
            }
            set
            {
                formFlowId = value;
            }
        }

        private void CreateFormFlow()
        {
            // Runs only when no ID is stored and legacy mode is off; once formFlowId is set, later
            // reads return at once and do not save again.
            if (!(formFlowId == null) || UseLegacy) return;
            var surface = Surface as FormSurface;
            // When Surface is not a FormSurface the name starts with a space, as in " Subdialog
            // Rule Flow".
            string name = surface?.Name + " Subdialog Rule Flow";
            Flow flow = new Flow(name);
            flow.SetFlowBehaviorType(typeof(FormRuleFlowBehavior));
            // The new flow holds only a start step and an end step at fixed canvas positions.
            flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.StartStep()) { X = 100, Y = 100 });
            flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep()) { X = 300, Y = 300});
            var reg = new ElementRegistration();
            // With no form surface the folder falls back to a fixed ID string.
            reg.EntityFolderID = surface?.FolderId ?? "MY__DESIGNS__FOLDER__ID";
            reg.Name = name;
            // Built from the surface registration ID and the component ID: registration R1 and
            // component C1 give "R1.C1.subdialogruleflow"; with no surface the ID starts with a
            // dot.
            reg.ComponentRegistrationId = Surface?.RegistrationId + "." + ComponentId + ".subdialogruleflow";
            reg.ElementAttribute = new[] { ElementType.Flow };
            reg.Hidden = true;
            // The hidden registration is saved under the current thread's user, with the flow
            // written out as its configuration data.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), reg, WritableHelper.Write(flow));
            // Stored only after the save returns, so a save that throws leaves the ID null and the
            // next read tries again.
            formFlowId = reg.ComponentRegistrationId;
        }

        [WritableValue]
        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName = "TorveNor.Design.Flow.SubDialogDataFlowBehaviour")]
        [BooleanPropertyHidden("UseLegacy", false)]
        [EmptyStringRule]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                // IsFlowPicked depends on this value, so its change is raised too, before the
                // inputs and outputs are rebuilt.
                flowId = value;
                OnPropertyChanged("FlowId");
                OnPropertyChanged("IsFlowPicked");
                // Rebuilds on every set, even to the same ID, so picking the same flow again
                // refreshes the mappings.
                UpdateFlowData();
            }
        }


        private FormCustomRuleInput[] inputs;
        [WritableValue]
        [PropertyClassification(30, "Flow Inputs", new string[] { "Flow Data" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.None)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormCustomRuleInput[] FlowInputs
        {
            // This getter never returns null, because a null stored array reads as empty;
            // FlowOutputs below does the same.
            get { return inputs ?? new FormCustomRuleInput[0]; }
            set { inputs = value; OnPropertyChanged("FlowInputs"); }
        }

        [PropertyClassification(35, "Update Inputs", new string[] { "Flow Data" })]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "UpdateRuleDataTriggerEditor")]
        public int UpdateFlowDataTrigger
        {
            // Reads always give 0 and nothing is stored; writing any nonzero value reruns the
            // refresh from the flow registration.
            get { return 0; }
            set { if (value != 0) UpdateFlowData(); }
        }

        private FormDataFlowOutput[] outputs;
        [WritableValue]
        [PropertyClassification(40, "Flow Outputs", new string[] { "Flow Data" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.None)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get { return outputs ?? new FormDataFlowOutput[0]; }
            set { outputs = value; OnPropertyChanged("FlowOutputs"); }
        }


        private string text = "Sub Dialog Button";
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule(BreakLevel.Warning)]
        public virtual string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        public bool IsFlowPicked
        {
            // Whitespace-only IDs count as not picked, the same check the helper makes.
            get { return !String.IsNullOrWhiteSpace(FlowId); }
        }

        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        private bool translate;
        [PropertyClassification(40, "Translate Text", new string[] { "View" })]
        [WritableValue]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                ChangeProperty(ref translate, value, "Translate");
            }
        }

        private bool setFocusonPreviousControl;
        [WritableValue,
        PropertyClassification(100, "Set Focus On Previous Control", new string[] { "Behavior" })]
        [ClientOption]
        public bool SetFocusOnPreviousControl
        {
            get
            {
                return this.setFocusonPreviousControl;
            }

            set
            {
                this.setFocusonPreviousControl = value;
                this.OnPropertyChanged("SetFocusOnPreviousControl");
            }
        }

        public event Action<Action<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>> GetFlow;

        protected void UpdateFlowData()
        {
            // The FlowInputs and FlowOutputs setters already raise their own changes when the
            // helper assigns them; these calls also cover the cases where the helper assigns
            // nothing.
            SubDataFlowHelper.UpdateFlowData(this, GetFlow);
            OnPropertyChanged("FlowOutputs");
            OnPropertyChanged("FlowInputs");
        }

        [PropertyHidden]
        public override bool IsDataNameRequired
        {
            get
            {
                return false;
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null, not an empty array, when no flow is picked.
            if (!String.IsNullOrWhiteSpace(FlowId))
                return new[] { new ElementUsageData { ToEntityId = FlowId, Role = ElementUsageRole.Flow } };
            else
                return null;
        }


        bool runatStartup;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(40, "Run At Startup", new string[] { "Data" })]
        [SubDataFlowRunAtStartupValidation]
        public bool RunatStartup
        {
            get
            {
                return runatStartup;
            }
            set
            {
                runatStartup = value;
                this.OnPropertyChanged("RunatStartup");
            }
        }


        /// <summary>
        /// Form-type inputs give their form data name and InputData-type inputs their form input
        /// name, in that order, and other input types are left out; for example, a Form input on A
        /// and an InputData input on B give [A, B].
        /// </summary>
        [ClientOption, PropertyHidden]
        public string[] InputDataNames { get { return FlowInputs?.Where(fi => fi.InputType == FormCustomRuleInputType.Form).Select(fi => fi.FormDataName).Concat(FlowInputs?.Where(fi => fi.InputType == FormCustomRuleInputType.InputData).Select(fi => fi.FormInputName))?.ToArray(); } }

        /// <summary>
        /// Lists the flow's output names, not the form data names they map to.
        /// </summary>
        [ClientOption, PropertyHidden]
        public string[] OutcomeDataNames { get { return FlowOutputs?.Select(s => s.OutputName)?.ToArray(); } }

        [PropertyHidden]
        public string DisplayText;

        /// <summary>
        /// Used to store flow id.
        /// </summary>
        protected string fon;

        /// <summary>
        /// Consume User Data
        /// </summary>
        /// <param name="data"></param>
        public void ConsumeData(IDictionary<string, object> data)
        {
            SetValue(data);
        }

        [PropertyHidden]
        public object ConsumeDataReturnValue { get; set; }

        private void SetValue(IDictionary<string, object> data)
        {
            // Text is taken only when reading text from data is on, a data name is set and the
            // dictionary holds that key. A value that is not a string sets DisplayText to null,
            // and a missing key leaves DisplayText unchanged.
            if (TextFromDataName && !string.IsNullOrEmpty(TextDataName) && data.ContainsKey(TextDataName))
            {
                DisplayText = data[TextDataName] as string;
            }
        }

        /// <summary>
        /// Sets the control value with the provided data dictionary.
        /// </summary>
        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // Form data goes through the same SetValue path as ConsumeData.
            SetValue(dataDictionary);
        }

        /// <summary>
        /// The text read from data, under TextDataName, when the text comes from data.
        /// </summary>
        public override DataPair[] ControlValues
        {
            get
            {
                // With text not coming from data, or with no name set, no values are reported.
                if (TextFromDataName && !string.IsNullOrEmpty(TextDataName))
                    return new[] { new DataPair(TextDataName, DisplayText) };
                return new DataPair[0];
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Issues from the base are kept, and a null base result counts as none.
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (TextFromDataName && string.IsNullOrEmpty(TextDataName))
            {
                // Raised at fatal level and tied to the TextDataName property, the same condition
                // under which InputData declares nothing.
                result.Add(new ValidationIssue(this, "Please enter data name.", "Please enter data name.", BreakLevel.Fatal, "TextDataName"));
            }
            return result.ToArray();
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Text Data Name", new string[] { "Data" })]
        [FormDataPickerEditor(false), PropertyHiddenByValue("TextFromDataName", true, false)]
        public virtual string TextDataName
        {
            get
            {
                // Never returns null: a missing name reads as an empty string.
                return textDataName ?? string.Empty;
            }
            set
            {
                // Compares against the raw field. Setting null while the field is null returns
                // early, while setting null over a name stores an empty string and raises the
                // change.
                if (textDataName == value)
                    return;

                textDataName = value ?? string.Empty;
                OnPropertyChanged("TextDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Text from Data Name", new string[] { "Data" })]
        public virtual bool TextFromDataName
        {
            get
            {
                return textFromDataName;
            }
            set
            {
                // A set to the current value returns without raising a change.
                if (textFromDataName == value)
                    return;

                textFromDataName = value;
                OnPropertyChanged("TextFromDataName");
            }
        }

        private string textDataName;

        private bool textFromDataName;

        /// <summary>
        /// Collects the picked input.
        /// </summary>
        /// <returns>DataDescription</returns>
        public DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();

                // Declares TextDataName as a string input only while text comes from data, the
                // same condition the validation checks.
                if (TextFromDataName && !string.IsNullOrEmpty(TextDataName))
                {
                    result.Add(new DataDescription(typeof(string), TextDataName));
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns array of the form events that are provided by the implementing control.
        /// </summary>
        public FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[1];
            }
        }
    }
}
