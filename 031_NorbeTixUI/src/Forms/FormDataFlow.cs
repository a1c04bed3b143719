/*
 * Binds a form to a configured flow. FormDataFlow keeps the flow id, the flow's inputs and
 * outputs, and the execution options. FormDataFlowOutput wraps one flow output so it can be
 * renamed into form data or skipped. Outside a read, a change to FlowId is caught by the
 * instance's own PropertyChanged handler, which loads the flow's registration from the
 * configuration storage service and rebuilds both arrays, reusing entries whose names still match.
 * BeforeRead and ReadComplete bracket loading so that restoring a saved FlowId triggers no reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using TorveNor.Design.Properties;
using System.Windows;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.SL;
using NorbeTix.UI;
using System.Windows.Controls;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.RuleTypes;

namespace NorbeTix.UI.Forms
{
    [CategoryClassification(10, new string[] { "Information" })]
    [CategoryClassification(20, new string[] { "Behaviour" })]
    [Writable]
    public class FormDataFlowOutput : INotifyPropertyChanged
    {
        // Backing fields filled by the DataDescription constructor; of their properties only
        // Ignore and FormDataName raise PropertyChanged.
        DecisionsType type;
        string name;
        bool isList;
        bool canBeNull;
        bool ignore = false;
        string formDataName;

        public FormDataFlowOutput()
        {
        }

        [PropertyClassification(20, "Output Type", new string[] { "Information" })]
        [WritableValue]
        [ReadonlyEditor]
        public DecisionsType OutputType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }


        [ReadonlyEditor]
        [WritableValue]
        [PropertyClassification(10, "Output Name", new string[] { "Information" })]
        public string OutputName
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [WritableValue]
        [ReadonlyEditor]
        [PropertyClassification(30, "Is List", new string[] { "Information" })]
        public bool IsList
        {
            get
            {
                return isList;
            }

            set
            {
                isList = value;
            }
        }

        [PropertyHidden]
        [WritableValue]
        public bool CanBeNull
        {
            get
            {
                return canBeNull;
            }

            set
            {
                canBeNull = value;
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Ignore Output", new string[] { "Behaviour" })]
        public bool Ignore 
        {
            get { return ignore; }
            set
            {
                // Equality guard, so assigning the current value raises no PropertyChanged.
                if (ignore == value)
                    return;

                ignore = value;
                OnPropertyChanged("Ignore");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Form Data Name", new string[] { "Behaviour" })]
        [PropertyHiddenByValue("Ignore", true, true)]
        public string FormDataName
        {
            get { return formDataName; }
            set
            {
                // Equality guard, so assigning the current name raises no PropertyChanged.
                if (formDataName == value)
                    return;

                formDataName = value;
                OnPropertyChanged("FormDataName");
            }
        }

        // Copies the output's description and proposes a form data name from it, for example an
        // output named "Total" gets FormDataName "Flow: Total"; a null description throws
        // ArgumentNullException.
        public FormDataFlowOutput(DataDescription data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            type = data.Type;
            name = data.Name;
            isList = data.IsList;
            canBeNull = data.CanBeNull;
            ignore = false;
            FormDataName = string.Format("Flow: {0}", data.Name);
        }

        /// <summary>
        /// Gets the form data, or null if ignore is set or no form data name is given
        /// </summary>
        /// <returns></returns>
        public DataDescription GetDataDescription()
        {
            if (ignore || string.IsNullOrWhiteSpace(formDataName))
                return null;

            // The result is named by the form data name rather than the output name, keeping the
            // output's type, list and null flags.
            return new DataDescription(type, formDataName, isList, canBeNull, false);
            
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }
    }

    [CategoryClassification(0, new string[] { "Flow Data" })]
    [CategoryClassification(1, new string[] { "Flow Excecution"})]
    [CategoryClassification(3, new string[] { "Advanced" })]
    
    [Writable]
    [ValidationRules]
    public class FormDataFlow : INotifyPropertyChanged, IValidationSource,IFormRule, IBeforeRead, IReadComplete
    {
        // runAtStartup and isBlocking start true; isReading is true only between BeforeRead and
        // ReadComplete and suppresses the FlowId reload.
        string flowName;
        string flowId;
        bool runAtStartup = true;
        bool isBlocking = true;
        FormCustomRuleInput[] inputs;
        FormDataFlowOutput[] outputs;
        string[] triggers;
        bool isReading = false;

        public FormDataFlow()
        {
            // Every instance listens to its own change events so a FlowId change can reload inputs
            // and outputs.
            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FlowId triggers a reload; the FlowInputs and FlowOutputs events raised during
            // the reload fail the name check, so the reload does not recurse.
            if (!isReading && e.PropertyName == "FlowId")
            {
                UpdateFlowData(FlowId);
            }
        }

        void UpdateFlowData(string ruleId)
        {
            // A blank or whitespace id clears both arrays to empty arrays, not null.
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                FlowInputs = new FormCustomRuleInput[0];
                FlowOutputs = new FormDataFlowOutput[0];
            }
            else
            {
                // On the UI thread the same id is passed to SilverDispatcher.StartSafeThread,
                // which calls this method again; the service call below is reached only in a call
                // where IsOnUIThread is false.
                if (SilverDispatcher.IsOnUIThread)
                {
                    SilverDispatcher.StartSafeThread<string>(UpdateFlowData, ruleId);
                }
                else
                {
                    ConfigurationStorageServiceClient client = new ConfigurationStorageServiceClient();
                    // A null registration leaves both description arrays null, which the code
                    // below turns into empty input and output arrays.
                    ElementRegistration registration = client.GetByID(SilverServices.Context, ruleId);

                    DataDescription[] inputs = null;
                    DataDescription[] outputs = null;

                    if (registration != null)
                    {
                        inputs = registration.InputData;
                        // Outputs are taken only when the flow has exactly one outcome; with zero
                        // or several outcomes FlowOutputs becomes empty.
                        if (registration.OutcomeData != null && registration.OutcomeData.Length == 1)
                            outputs = registration.OutcomeData[0].OutputData;
                    }

                    // Current arrays, null treated as empty, are the source of entries to keep by
                    // name.
                    var oldInputs = FlowInputs ?? new FormCustomRuleInput[0];
                    var oldOutputs = FlowOutputs ?? new FormDataFlowOutput[0];

                    // Each input from the flow reuses the current input with the same InputName,
                    // returned as is, or gets a new one carrying its description; for example
                    // current inputs A and B against flow inputs A and C give the old A object, a
                    // new C, and drop B.
                    this.FlowInputs = (inputs ?? new DataDescription[0])
                        .Select(dd =>
                            {
                                FormCustomRuleInput input = oldInputs
                                    .FirstOrDefault(oi => oi.InputName == dd.Name);

                                return input ?? new FormCustomRuleInput() { InputDescription = dd };
                            }).ToArray();

                    // Outputs follow the same rule matched on OutputName, so an existing output
                    // keeps its Ignore and FormDataName settings.
                    this.FlowOutputs = (outputs ?? new DataDescription[0])
                        .Select(dd =>
                            {
                                FormDataFlowOutput output = oldOutputs
                                    .FirstOrDefault(oo => oo.OutputName == dd.Name);

                                return output ?? new FormDataFlowOutput(dd);
                            }).ToArray();
                }
            }
        }

        // Must be called before saved properties are restored, otherwise restoring FlowId would
        // reload and could replace the restored inputs and outputs.
        public void BeforeRead()
        {
            isReading = true;
        }

        // Re-enables the FlowId reload after restoring; until it is called, FlowId changes load
        // nothing.
        public void ReadComplete()
        {
            isReading = false;
        }

        string IFormRule.RuleId
        {
            get { return this.FlowId; }
        }

        FormCustomRuleInput[] IFormRule.RuleInputs 
        {
            get { return FlowInputs; }
        }

        [PropertyClassification(35, "Update Flow Data Trigger", new string[] { "Flow Data" })]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public int UpdateRuleDataTrigger
        {
            get { return 0; }
            set
            {
                if (value != 0)
                    UpdateFormRuleData();
            }
        }

        public void UpdateFormRuleData()
        {
            UpdateFlowData(FlowId);
        }

        [PropertyClassification(10, "Flow Name", new string[] { "Flow Data" })]
        [EmptyStringRule]
        [WritableValue]
        public string FlowName
        {
            get
            {
                return flowName;
            }
            set
            {
                // Equality guard, so assigning the current name raises no PropertyChanged.
                if(flowName == value)
                    return;

                flowName = value;
                OnPropertyChanged("FlowName");
            }
        }


        [WritableValue]
        [PropertyClassification(20, "Flow", new string[] { "Flow Data" })]
        [FormDataFlowPickerEditor]
        [EmptyStringRule]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                // Assigning the current id raises no event and therefore causes no reload.
                if (flowId == value)
                    return;

                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        [ArrayTypeEditor(true, true, false, true)]
        [PropertyClassification(30, "Flow Inputs", new string[] { "Flow Data" })]
        [WritableValue]
        public FormCustomRuleInput[] FlowInputs
        {
            get
            {
                return inputs;
            }
            set
            {
                // No equality guard, so every assignment, including those made by a reload, raises
                // FlowInputs.
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Flow Outputs", new string[] { "Flow Data" })]
        [ArrayTypeEditor(true, true, false, true)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get
            {
                return outputs;
            }
            set
            {
                // No equality guard, so every assignment, including those made by a reload, raises
                // FlowOutputs.
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }


        [PropertyClassification(10, "Triggers", new string[] { "Advanced" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [WritableValue]
        public string[] Triggers
        {
            get
            {
                return triggers;
            }
            set
            {
                // No equality guard, so every assignment raises Triggers.
                triggers = value;
                OnPropertyChanged("Triggers");
            }
        }



        [WritableValue]
        [PropertyClassification(20, "Run at Startup", new string[] { "Advanced" })]
        public bool RunAtStartup
        {
            get 
            { 
                return runAtStartup;
            }
            set
            {
                // Equality guard, so assigning the current value raises no PropertyChanged.
                if (runAtStartup == value)
                    return;

                runAtStartup = value;
                OnPropertyChanged("RunAtStartup");
            }
        }

        [PropertyClassification(30, "Is Blocking", new string[] { "Advanced" })]
        [WritableValue]
        public bool IsBlocking
        {
            get 
            { 
                return isBlocking;
            }
            set
            {
                // Equality guard, so assigning the current value raises no PropertyChanged.
                if (isBlocking == value)
                    return;

                isBlocking = value;
                OnPropertyChanged("IsBlocking");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }

        

        // Shows the flow name, or "Data Flow" when the name is null, empty or whitespace.
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(flowName))
                return flowName;

            return "Data Flow";
        }

        #region Implementation of IValidationSource

        // Outputs are not checked; with null or empty inputs the result is an empty array.
        public TorveNor.ValidationIssue[] GetValidationIssues()
        {
            List<TorveNor.ValidationIssue> issues = new List<TorveNor.ValidationIssue>();

            // Keeps the first description seen for each form data name; later inputs with that
            // name are compared against it.
            Dictionary<string, DataDescription> dataByName = new Dictionary<string, DataDescription>();

            if (inputs != null)
            {
                foreach (FormCustomRuleInput input in inputs)
                {
                    // Each invalid input adds one medium issue naming the input, and it is still
                    // checked for name conflicts below.
                    if (!TorveNor.ValidationEngine.IsValid(input))
                    {
                        issues.Add(new TorveNor.ValidationIssue(this, "Input Not Valid: " + input.InputName, null, TorveNor.BreakLevel.Medium, "Inputs"));
                    }
                    // ensure that any input used as a form data is not using the same name for different types.
                    if (input.InputType == FormCustomRuleInputType.FormData && input.FormInputName != null)
                    {
                        // For example, input X maps form data "Amount" as a single value and input
                        // Y maps "Amount" as a list, so Y gets an issue; a difference in Type,
                        // IsList or CanBeNull counts.
                        if (dataByName.ContainsKey(input.FormInputName))
                        {
                            DataDescription inDd = input.InputDescription;
                            DataDescription existing = dataByName[input.FormInputName];
                            if (inDd.Type != existing.Type || inDd.IsList != existing.IsList || inDd.CanBeNull != existing.CanBeNull)
                            {
                                issues.Add(new TorveNor.ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + input.InputName, null, TorveNor.BreakLevel.Medium, "Inputs"));
                            }
                        }
                        else
                        {
                            dataByName[input.FormInputName] = input.InputDescription;
                        }
                    }
                }
            }


            return issues.ToArray();
        }

        #endregion
    }
}
