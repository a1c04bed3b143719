/*
 * Holds the design-time settings of a data flow attached to a form and checks them for problems.
 * SetParent records the form surface and fills the list of control triggers that the HTML portal
 * trigger editor offers, and GetValidationIssues checks the chosen flow's registration, the
 * configured inputs and the auto-run timer. Writing a non-zero value to UpdateRuleDataTrigger
 * re-reads the flow's registration and rebuilds FlowOutputs and FlowInputs, keeping existing
 * entries whose shape still matches. Property setters raise PropertyChanged so that bound editors
 * refresh. A separate rule attribute reports an error when more than one sub data flow control on
 * one surface runs at startup.
 */
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.AccessControl;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Stores data for a data flow that runs on a form
    /// </summary>

    [Welnotec.Components.ClientOptionProvider]
    [ValidationRules]
    [WritableAttribute]
    [CategoryClassification(0, "Flow Data")]
    [CategoryClassification(1, "Flow Excecution")]
    [CategoryClassification(3, "Advanced")]
    public class BaseFormDataFlow : IParentContextTargetAware, ISurfaceAware, IValidationSource, INotifyPropertyChanged, IBaseRuleInfo
    {
        private string flowName;
        private string flowId;
        private string[] triggers;
        private bool runAtStartup;
        private bool autoRun;
        private TimeSpan autoRunTime;
        /// <summary>
        /// Starts as true, so a new data flow blocks unless it is switched off.
        /// </summary>
        private bool isBlocking = true;
        private bool showLoadingIndicator;
        /// <summary>
        /// Gets a fresh GUID for each instance, so the fallback in the Id getter only applies after
        /// Id is set to null.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
        private string[] customTriggers;
        private bool outputDataToFormOutput;
        private FormCustomRuleInput[] inputs;
        private FormDataFlowOutput[] outputs;

        public virtual void SetParent(object parent)
        {
            // Any parent that is not an IFormSurface takes the else branch. There the trigger list
            // is replaced by a single placeholder string, which then becomes the only choice in
            // the checkbox editor bound to AllControlTriggers.
            var fParent = parent as IFormSurface;
            if (fParent != null)
            {
                this.Surface = fParent;
                AllControlTriggers = FormSurfaceHelpers.GetControlTriggersOnSurfaceAsString(fParent);
            }
            else
            {
                AllControlTriggers = new[] { "form context not found" };
            }
        }

        [IgnoreDataMember]
        [PropertyHidden]
        public IFormSurface Surface { get; set; }




        public virtual ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // The flow lookup runs only when a flow is chosen. Both flag checks below can fire
            // together, giving two fatal issues for one flow.
            if (!String.IsNullOrEmpty(FlowId))
            {
                ElementRegistration element = (ElementRegistration)TorveNor.Data.ORMapper.BaseORMEntity.Fetch<ElementRegistration>(FlowId);
                if (element == null)
                    issues.Add(new ValidationIssue(this, "Flow Not Found", "", TorveNor.BreakLevel.Fatal, "FlowId"));
                else
                {
                    if (element.ElementAttribute.Contains(ElementType.Async))
                        issues.Add(new ValidationIssue(this, "Data Flows can contain only Sync Steps.", "", TorveNor.BreakLevel.Fatal, "FlowId"));

                    if (element.ElementAttribute.Contains(ElementType.IsInvalid))
                        issues.Add(new ValidationIssue(this, "Selected Data Flow is invalid.", "", TorveNor.BreakLevel.Fatal, "FlowId"));
                }
            }

            // Maps each form input name to the first description seen for it, so that later inputs
            // with the same name are compared against that first one.
            var inputsDict = new Dictionary<string, DataDescription>();
            if (this.inputs != null)
                foreach (var input in this.inputs)
                {
                    if (!TorveNor.ValidationEngine.IsValid(input))
                        issues.Add(new ValidationIssue(this, "Input Not Valid: " + input.InputName, null, TorveNor.BreakLevel.Fatal, "Inputs"));

                    // Only form-type inputs with a form input name take part in the duplicate
                    // check. For example, two inputs both named "Customer", one a list and one
                    // not, produce a fatal issue on the second. Two with identical type, IsList
                    // and CanBeNull pass silently.
                    if (input.InputType == FormCustomRuleInputType.Form && input.FormInputName != null)
                    {
                        if (inputsDict.ContainsKey(input.FormInputName))
                        {
                            DataDescription new_ = input.InputDescription;
                            DataDescription existing_ = inputsDict[input.FormInputName];


                            if (new_.Type != existing_.Type || new_.IsList != existing_.IsList || new_.CanBeNull != existing_.CanBeNull)
                            {
                                issues.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + input.InputName, null, TorveNor.BreakLevel.Fatal, "Inputs"));
                            }
                        }
                        else
                        {
                            inputsDict[input.FormInputName] = input.InputDescription;
                        }
                    }

                }

            // A zero timer is fatal, any other value under ten seconds is only a warning, and ten
            // seconds or more passes. For example, 0s gives a fatal issue, 5s gives a warning and
            // 10s gives nothing. Negative values are also below ten seconds and non-zero, so they
            // give a warning.
            if (AutoRun)
                if (AutoRunTime < TimeSpan.FromSeconds(10))
                {
                    if (TimeSpan.FromSeconds(0) == autoRunTime)
                        issues.Add(new ValidationIssue(this, "Auto run time cannot be zero.", "Low timer can cause performance impact.",
                                                       BreakLevel.Fatal, nameof(AutoRunTime)));
                    else
                        issues.Add(new ValidationIssue(this, "The auto run time is too short. A short timer can impact performance", "Short timer can cause performance impact.",
                               BreakLevel.Warning, nameof(AutoRunTime)));
                }


            return issues.ToArray();
        }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            // Anything other than the Silverlight display type counts as the HTML portal. Triggers
            // and TriggersForHTMLPortal both refer to this flag with opposite third arguments, so
            // each trigger editor is tied to one of the two states.
            get { return UserContextHolder.GetRootUserContext().DisplayType != TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight; }
        }

        /// <summary>
        /// Refreshes the flow inputs and outputs when set to a non-zero value.
        /// </summary>
        [PropertyClassification(35, "Update Flow Data Trigger", "Flow Data")]
        [TorveNor.Design.Properties.Attributes.UpdateInputTriggered]
        public virtual int UpdateRuleDataTrigger
        {
            // Always reads back as zero and the value written is never stored. Setting the same
            // non-zero value again therefore runs the refresh again.
            get { return 0; }
            set
            {
                if (value != 0)
                    UpdateFormRuleData();
            }
        }

        /// <summary>
        /// Pull the data from the GUID.
        /// </summary>
        protected virtual void UpdateOutputs(string flowId)
        {
            // Unlike GetValidationIssues, this lookup goes through the configuration storage
            // service with the current user context.
            ElementRegistration element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);

            DataDescription[] outputs = null;

            if (element != null)
            {
                // Outputs are taken only when the flow has exactly one outcome. With no outcome,
                // several outcomes or a missing element, FlowOutputs becomes an empty array.
                if (element.OutcomeData != null && element.OutcomeData.Length == 1)
                    outputs = element.OutcomeData[0].OutputData;
            }

            var oldOutputs = FlowOutputs ?? new FormDataFlowOutput[0];
            // An existing output object is kept, with any settings made on it, when its name, type
            // descriptor, IsList and CanBeNull all match a new description. Otherwise a fresh
            // output is built. For example, renaming a flow output from "Total" to "Sum" drops the
            // old entry and creates a new one.
            this.FlowOutputs = (outputs ?? new DataDescription[0]).Select(dd => oldOutputs.FirstOrDefault(oi => oi.OutputName == dd.Name && oi.OutputType.Descriptor == dd.Type.Descriptor && oi.IsList == dd.IsList && oi.CanBeNull == dd.CanBeNull) ?? new FormDataFlowOutput(dd)).ToArray();
        }

        /// <summary>
        /// Update this object with the latest input and output specs found on its flow controller.
        /// </summary>
        public virtual void UpdateFormRuleData()
        {
            // Each update fetches the flow registration itself, so changing FlowId between the two
            // calls would mix two flows.
            this.UpdateOutputs(FlowId);
            this.UpdateInputs(FlowId);
        }

        /// <summary>
        /// Update the input params.
        /// </summary>
        protected virtual void UpdateInputs(string flowId)
        {
            ElementRegistration element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);

            DataDescription[] inputs = null;

            if (element != null)
                inputs = element.InputData;

            var oldInputs = FlowInputs ?? new FormCustomRuleInput[0];
            this.FlowInputs = (inputs ?? new DataDescription[0]).Select(dd =>
            {
                // Uses the same four-part match as UpdateOutputs, here on IName and IType, so
                // inputs whose shape is unchanged keep their configuration.
                FormCustomRuleInput existing = oldInputs.FirstOrDefault(oi => oi.IName == dd.Name && oi.IType.Descriptor == dd.Type.Descriptor && oi.IsList == dd.IsList && oi.CanBeNull == dd.CanBeNull);
                if (existing == null)
                {
                    // A new input only receives the flow's data description, and its other
                    // settings keep their defaults.
                    existing = new FormCustomRuleInput();
                    existing.InputDescription = dd;
                }
                return existing;

            }).ToArray();
        }

        [PropertyHidden]
        [WritableValue]
        [Welnotec.Components.ClientOption]
        public virtual string Id
        {
            // The fallback joins the name, the flow id and the runtime type. For example
            // "Lookup-42-" is followed by the full name of the actual subclass.
            get { return id ?? $"{flowName}-{flowId}-{GetType()}"; }
            set { id = value; }
        }

        [Welnotec.Components.ClientOption]
        public string RuleId { get { return FlowId; } }

        [WritableValueAttribute]
        [EmptyStringRule]
        [PropertyClassification(10, "Name", "Flow Data")]
        public string FlowName
        {
            get { return flowName; }
            set
            {
                // Assigning the current name raises no event, unlike FlowId, which raises
                // PropertyChanged on every set.
                if (flowName == value)
                    return;
                flowName = value;
                OnPropertyChanged("FlowName");
            }
        }


        [WritableValueAttribute]
        [TorveNor.Design.Properties.Attributes.FormDataFlowPickerEditor]
        [EmptyStringRule]
        [PropertyClassification(20, "Flow", "Flow Data")]
        public virtual string FlowId
        {
            get { return flowId; }
            set
            {
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        [WritableValueAttribute]
        [Welnotec.Components.ClientOption]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(10, "Triggers", "Advanced")]
        [PropertyHiddenByValue(nameof(IsHTMLPortal), true, true)]
        public virtual string[] Triggers
        {
            get { return triggers; }
            set
            {
                triggers = value;
                OnPropertyChanged("Triggers");
            }
        }

        [CheckboxListEditor(nameof(AllControlTriggers))]
        [PropertyClassification(10, "Triggers", "Advanced")]
        [PropertyHiddenByValue(nameof(IsHTMLPortal), true, false)]
        public virtual string[] TriggersForHTMLPortal
        {
            // Shares the triggers field with Triggers, so the setter announces both names to keep
            // editors bound to either one in step.
            get { return triggers; }
            set
            {
                triggers = value;
                OnPropertyChanged("TriggersForHTMLPortal");
                OnPropertyChanged("Triggers");
            }
        }

        [WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyHidden]
        public string[] CustomTriggers
        {
            get { return customTriggers; }
            set
            {
                customTriggers = value;
                OnPropertyChanged(nameof(CustomTriggers));
            }
        }

        /// <summary>
        /// Filled by SetParent and used as the list of choices for the TriggersForHTMLPortal
        /// checkbox editor.
        /// </summary>
        [PropertyHidden]
        public virtual string[] AllControlTriggers { get; set; }

        [WritableValue]
        [PropertyClassification(20, "Run at Startup", "Advanced")]
        public bool RunAtStartup
        {
            get { return runAtStartup; }
            set
            {
                if (runAtStartup == value)
                    return;
                runAtStartup = value;
                OnPropertyChanged("RunAtStartup");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Is Blocking", "Advanced")]
        public bool IsBlocking
        {
            get { return isBlocking; }
            set
            {
                if (isBlocking == value)
                    return;
                isBlocking = value;
                OnPropertyChanged("IsBlocking");
            }
        }

        [WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(31, "Show Loading Indicator", "Advanced")]
        [PropertyHiddenByValue(nameof(IsBlocking), true, false)]
        public bool ShowLoadingIndicator
        {
            // Its editor is hidden depending on the value of IsBlocking.
            get { return showLoadingIndicator; }
            set
            {
                showLoadingIndicator = value;
                OnPropertyChanged("ShowLoadingIndicator");
            }
        }



        [WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(32, "Auto Run", "Advanced")]
        public bool AutoRun
        {
            get { return autoRun; }
            set
            {
                autoRun = value;
                OnPropertyChanged("AutoRun");
            }
        }

        [WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(33, "Auto Run Time", "Advanced")]
        [PropertyHiddenByValue(nameof(AutoRun), true, false)]
        public TimeSpan AutoRunTime
        {
            get { return autoRunTime; }
            set
            {
                autoRunTime = value;
                OnPropertyChanged("AutoRunTime");
            }
        }




        [WritableValue]
        [PropertyClassification(36, "Make Output Data As Form's Output", "Advanced")]
        public bool OutputDataToFormOutput
        {
            get { return outputDataToFormOutput; }
            set
            {
                outputDataToFormOutput = value;
                OnPropertyChanged("OutputDataToFormOutput");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            // A null, empty or whitespace-only name falls back to the generic label.
            if (!String.IsNullOrWhiteSpace(flowName))
            {
                return flowName;
            }
            return "Data Flow";
        }


        /// <summary>
        /// Exposes FlowInputs to the client under a second name. The setter discards its value, so
        /// changes must go through FlowInputs.
        /// </summary>
        [PropertyHidden]
        [Welnotec.Components.ClientOption]
        public FormCustomRuleInput[] RuleInputs
        {
            get { return FlowInputs; }
            set { }
        }

        /// <summary>
        /// These are the inputs that GetValidationIssues checks and that UpdateInputs rebuilds from
        /// the flow registration.
        /// </summary>
        [WritableValue]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyClassification(30, "Flow Inputs", "Flow Data")]
        public virtual FormCustomRuleInput[] FlowInputs
        {
            get { return inputs; }
            set
            {
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }

        [WritableValue]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        [PropertyClassification(40, "Flow Outputs", "Flow Data")]
        public virtual FormDataFlowOutput[] FlowOutputs
        {
            get { return outputs; }
            set
            {
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }

    }

    /// <summary>
    /// A rule attribute that ignores the property name and value and looks only at the owning
    /// component's surface.
    /// </summary>
    public class SubDataFlowRunAtStartupValidationAttribute : RuleAttribute
    {
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Owners that are not form components, or that have no surface yet, get an empty
            // result.
            IFormComponent fc = owningObject as IFormComponent;
            if (fc != null && fc.Surface != null)
            {
                // Counts every sub data flow control on the surface that is set to run at startup.
                // Two or more give one fatal issue for the owning object. For example, counts of 0
                // or 1 pass and a count of 2 fails.
                if (fc.Surface.FilterChildren<Welnotec.Designers.Flows.Executioner.ISubDataFlowControl>().Count(s => s.RunatStartup) > 1)
                    return new ValidationIssue[] { new ValidationIssue(owningObject, "You cannot have more than one Sub Dialog flow at Startup", "", TorveNor.BreakLevel.Fatal) };
            }
            return new ValidationIssue[0];
        }
    }
}
