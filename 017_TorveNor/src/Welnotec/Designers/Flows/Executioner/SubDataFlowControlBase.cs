/*
 * Designer-side base for a form control that runs a sub flow, with two modes chosen by UseLegacy,
 * which is true by default. In legacy mode the user picks an existing flow through FlowId. Each
 * FlowId change, or each nonzero UpdateFlowDataTrigger, calls UpdateFlowData, which hands the
 * GetFlow event to SubDataFlowHelper and then announces new inputs and outputs. With UseLegacy
 * off, reading FormFlowId lazily creates, saves and remembers a hidden rule flow owned by this
 * control. Separately, when TextFromDataName is on, the control declares TextDataName as string
 * input, copies incoming values for it into DisplayText, and reports them back through
 * ControlValues.
 */
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.Design;

namespace Welnotec.Designers.Flows.Executioner
{
    public class SubDataFlowControlBase : ContentBase<object>, ISubDataFlowControl, INotifyPropertyChanged, IElementLinkProvider, ITranslate, ISilverFormDataConsumer, IDataConsumer, ISilverFormEventsProvider, IFormComponent
    {
        /// <summary>
        /// Used to store flow id.
        /// </summary>
        protected string fon;

        private FormCustomRuleInput[] inputs;
        private FormDataFlowOutput[] outputs;
        private bool textFromDataName;
        private string textDataName;
        private bool translate;

        /// <summary>
        /// This field is persisted with the control, so a rule flow created once is reused after
        /// reload instead of being created again.
        /// </summary>
        [WritableValue]
        private string formFlowId;

        private string cssClass;
        private bool setFocusonPreviousControl;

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
                // FlowId and FormFlowId are named as well because this flag decides, through their
                // BooleanPropertyHidden attributes, which of the two pickers is hidden.
                ChangeProperty(ref useLegacy, value, "UseLegacy", "FlowId", "FormFlowId");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, BehaviorTypeName = "TorveNor.Design.Flow.SubDialogDataFlowBehaviour"),
        BooleanPropertyHidden("UseLegacy", false)]
        public string FlowId
        {
            get
            {
                return this.fon;
            }
            set
            {
                // The id is stored before UpdateFlowData runs because GetFlow handlers read FlowId
                // to find the registration.
                this.fon = value;
                OnPropertyChanged("FlowId");
                OnPropertyChanged("IsFlowPicked");
                // Every assignment refreshes, even when the same id is set again or the id is
                // cleared.
                UpdateFlowData();
            }
        }

        [PropertyClassification(1, "Flow ID", new string[] { "Input Data" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(TorveNor.ComponentData.FormRuleFlowBehavior), PickerActions.Edit)]
        [BooleanPropertyHidden("UseLegacy", true)]
        public string FormFlowId
        {
            get
            {
                // Reading this property can write to storage. On the first read with UseLegacy off
                // and no id yet, CreateFormFlow saves a new flow.
                CreateFormFlow();
                return formFlowId;
            }
            set
            {
                // No change notification is raised and nothing is created here. Assigning null
                // lets the next read create a new flow.
                formFlowId = value;
            }
        }

        private void CreateFormFlow()
        {
            // Creation is skipped once an id exists or while legacy mode is on, which limits each
            // control to one generated flow.
            if (!(formFlowId == null) || UseLegacy) return;
            var surface = Surface as FormSurface;
            // If Surface is not a FormSurface, the null name concatenates as empty, giving "
            // Subdialog Rule Flow".
            string name = surface?.Name + " Subdialog Rule Flow";
            Flow flow = new Flow(name);
            flow.SetFlowBehaviorType(typeof(FormRuleFlowBehavior));
            // The new flow holds only a start step at (100,100) and an end step at (300,300).
            flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.StartStep()) { X = 100, Y = 100 });
            flow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep()) { X = 300, Y = 300});
            var reg = new ElementRegistration();
            reg.EntityFolderID = surface?.FolderId ?? "MY__DESIGNS__FOLDER__ID";
            reg.Name = name;
            // This id ties the flow to the control. For example, surface registration R1 and
            // component id C1 give R1.C1.subdialogruleflow, and with no surface the result is
            // .C1.subdialogruleflow.
            reg.ComponentRegistrationId = Surface?.RegistrationId + "." + ComponentId + ".subdialogruleflow";
            reg.ElementAttribute = new[] { ElementType.Flow };
            reg.Hidden = true;
            ConfigurationStorageService.Instance.SaveWithConfigurationData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), reg, WritableHelper.Write(flow));
            // The id is set only after the save call returns, so if saving throws, the next read
            // tries again.
            formFlowId = reg.ComponentRegistrationId;
        }

        [WritableValue]
        [PropertyClassification(30, "Flow Inputs", new string[] { "Flow Data" })]
        [LinkArrayEditor(true, true)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        [BooleanPropertyHidden("UseLegacy", false)]
        public FormCustomRuleInput[] FlowInputs
        {
            get
            {
                // A new array is returned each time, so replacing its slots does not change the
                // stored inputs, but changes to the items themselves do.
                return this.GetFormCustomRuleInputs();
            }
            set
            {
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }


        [PropertyClassification(35, "Update Inputs", new string[] { "Flow Data" })]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "UpdateRuleDataTriggerEditor")]
        [BooleanPropertyHidden("UseLegacy", false)]
        public int UpdateFlowDataTrigger
        {
            get
            {
                // This always reads 0. Only a nonzero write acts, by running UpdateFlowData, and
                // writing 0 is ignored.
                return 0;
            }
            set
            {
                if (value != 0)
                    this.UpdateFlowData();
            }
        }
        public event Action<Action<ElementRegistration>> GetFlow;

        protected void UpdateFlowData()
        {
            // The event's delegate is passed as it stands, null when nothing is subscribed. The
            // two notifications that follow make editors reread both arrays after the helper has
            // run.
            SubDataFlowHelper.UpdateFlowData(this, GetFlow);
            OnPropertyChanged("FlowOutputs");
            OnPropertyChanged("FlowInputs");
        }

        [WritableValue]
        [PropertyClassification(40, "Flow Outputs", new string[] { "Flow Data" })]
        [LinkArrayEditor(true, true)]
        [PropertyHiddenByValue("IsFlowPicked", false, true)]
        [BooleanPropertyHidden("UseLegacy", false)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get
            {
                // A null store reads as a fresh empty array, so callers such as OutcomeDataNames
                // get an array rather than null.
                return outputs ?? new FormDataFlowOutput[] { };
            }
            set
            {
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [TranslateValue]
        [PropertyHiddenByValue("TextFromDataName", true, true)]
        [HtmlEncodeValue]
        [EmptyStringRule(BreakLevel.Fatal)]
        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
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
                // Setting the same value returns early, without a change notification.
                if (textFromDataName == value)
                    return;

                textFromDataName = value;
                OnPropertyChanged("TextFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Text Data Name", new string[] { "Data" })]
        [FormDataPickerEditor(false), PropertyHiddenByValue("TextFromDataName", true, false)]
        public virtual string TextDataName
        {
            get
            {
                return textDataName ?? string.Empty;
            }
            set
            {
                if (textDataName == value)
                    return;

                textDataName = value ?? string.Empty;
                OnPropertyChanged("TextDataName");
            }
        }

        public bool IsFlowPicked
        {
            get
            {
                // Ids that are null, empty or whitespace only count as not picked. This value
                // drives the PropertyHiddenByValue attributes on the flow data properties.
                return !string.IsNullOrWhiteSpace(FlowId);
            }
        }

        [ClientOption]
        [PropertyClassification(-5, "Css Class", new string[] { "View" }),
        WritableValue,
        SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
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

        [PropertyHidden]
        public override bool IsDataNameRequired
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc />
        public ElementUsageData[] GetElementUsages()
        {
            // Only the legacy FlowId is reported; the generated FormFlowId is not listed. With no
            // flow the method returns null, not an empty array.
            if (!string.IsNullOrWhiteSpace(this.FlowId))
            {
                return new[]
                {
          new ElementUsageData()
          {
            ToEntityId = this.FlowId,
            Role = TorveNor.Design.ElementUsageRole.Flow
          }
        };
            }

            return null;
        }

        /// <summary>
        /// Holds the last string received for TextDataName, which ControlValues reads back.
        /// </summary>
        [PropertyHidden]
        public string DisplayText;

        /// <summary>
        /// Sets the control value with the provided data dictionary.
        /// </summary>
        /// <param name="dataDictionary">The provided data dictionary.</param>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Designer-set values and consumed data go through the same SetValue, so both follow
            // the same matching rules.
            SetValue(dataDictionary);
        }

        [PropertyClassification(40, "Run At Startup", new string[] { "Data" })]
        [WritableValue]
        [SubDataFlowRunAtStartupValidation]
        [ClientOption]
        public bool RunatStartup
        {
            get
            {
                return this.runatStartup;
            }
            set
            {
                this.runatStartup = value;
                OnPropertyChanged("RunatStartup");
            }
        }

        /// <summary>
        /// Legacy mode is the default, so FormFlowId creates nothing until UseLegacy is turned off.
        /// </summary>
        [WritableValue]
        private bool useLegacy = true;
        private bool runatStartup;
        /// <summary>
        /// This is the default caption. The EmptyStringRule on Text marks an empty value as fatal.
        /// </summary>
        private string text = "Sub Dialog Button";

        [ClientOption]
        [PropertyHidden()]

        public string[] InputDataNames
        {
            get
            {
                // Form inputs contribute their FormDataName and InputData inputs their
                // FormInputName, with all Form ones first, and inputs of any other type are left
                // out. For example, a Form input bound to Customer and an InputData input named Id
                // give [Customer, Id].
                var parameters = this.FlowInputs?.Where(fi => fi.InputType == FormCustomRuleInputType.Form).Select(fi => fi.FormDataName).Concat(this.FlowInputs?.Where(fi => fi.InputType == FormCustomRuleInputType.InputData).Select(fi => fi.FormInputName));
                return parameters?.ToArray();
            }
        }

        [ClientOption]
        [PropertyHidden]
        public string[] OutcomeDataNames
        {
            get
            {
                var parameters = this.FlowOutputs?.Select(s => s.OutputName);
                return parameters?.ToArray();
            }
        }

        private FormCustomRuleInput[] GetFormCustomRuleInputs()
        {
            List<FormCustomRuleInput> values = new List<FormCustomRuleInput>();

            foreach (var input in inputs ?? new FormCustomRuleInput[0])
            {
                // This sets the flag on the stored input objects themselves, so it stays set after
                // the call.
                input.HideRunOnValueChanged = true;
                values.Add(input);
            }

            return values.ToArray();
        }

        /// <summary>
        /// Collects the picked input.
        /// </summary>
        /// <returns>DataDescription</returns>
        public DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();

                // TextDataName is declared as a single string input only when text comes from a
                // data name. Otherwise the control asks for no data.
                if (TextFromDataName && !string.IsNullOrEmpty(TextDataName))
                {
                    result.Add(new DataDescription(typeof(string), TextDataName));
                }

                return result.ToArray();
            }
        }


        /// <summary>
        /// Consume User Data
        /// </summary>
        /// <param name="data"></param>
        public void ConsumeData(IDictionary<string, object> data)
        {
            SetValue(data);
        }

        private void SetValue(IDictionary<string, object> data)
        {
            // Nothing changes unless the mode is on, a name is set and the key is present. A
            // missing key keeps the previous DisplayText.
            if (TextFromDataName && !string.IsNullOrEmpty(TextDataName) && data.ContainsKey(TextDataName))
            {
                // A value that is not a string becomes null through the as cast.
                DisplayText = data[TextDataName] as string;
            }
        }

        /// <summary>
        /// Returns the collected data as name value pairs.
        /// </summary>
        /// <returns>Collection of key/value pairs.</returns>
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                List<TorveNor.ServiceLayer.Services.ContextData.DataPair> result =
                    new List<TorveNor.ServiceLayer.Services.ContextData.DataPair>();

                if (TextFromDataName && !string.IsNullOrEmpty(TextDataName))
                {
                    // DisplayText is echoed back under the same name, and it is null if no string
                    // has arrived yet.
                    result.Add(new TorveNor.ServiceLayer.Services.ContextData.DataPair(TextDataName, DisplayText));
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
                // This is a one-element array whose only entry is the default FormTriggerType
                // value.
                return new FormTriggerType[1];
            }
        }

        /// <summary>
        /// Gets validation issues.
        /// </summary>
        /// <returns>An array of validation issues</returns>
        public override TorveNor.ValidationIssue[] GetValidationIssues()
        {
            // The method starts from the base issues, so the check below adds to them rather than
            // replacing them.
            List<TorveNor.ValidationIssue> result = new List<TorveNor.ValidationIssue>(base.GetValidationIssues());

            // TextDataName never reads as null, so this catches an empty name while the mode is on
            // and raises a fatal issue tied to that property.
            if (TextFromDataName && string.IsNullOrEmpty(TextDataName))
            {
                result.Add(new TorveNor.ValidationIssue(this, "Please enter data name.", "Please enter data name.", TorveNor.BreakLevel.Fatal, "TextDataName"));
            }
            return result.ToArray();
        }
    }
}
