/*
 * Holds the designer settings for a button behavior that leaves the form along a named outcome
 * path. An optional confirmation step can show a message and yes/no labels, each taken from fixed
 * text or from a form data item. Renaming the outcome raises OutcomePathChanged with the old and
 * new names. Data-driven texts are declared in InputData, filled from run-time data by
 * ConsumeData, published by ControlValues and restored by SetControlValue. GetValidationIssues
 * checks the required data names, an empty outcome name, and outcome names that other components
 * on the attached Surface can also produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Mapping;
using System.Text.Json.Serialization;
using Welnotec.Components;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// Simple Behaviour for an action to be sent to a Flow.
    /// </summary>
    [ClientOptionProvider]
    public class OutcomeBehaviorProvider : BaseBehaviorProvider, 
        IOutcomeBasedBehaviorProvider, 
        IDataConsumer,
        ISilverFormDataConsumer, 
        ISurfaceAware,
        IControlValueProvider,
        IComponentQuickEdit,
        IComponentReplacement
    {
        public const string NAME = "Outcome";

        /// <summary>
        /// Leaves Surface null, so the duplicate-outcome check in GetValidationIssues is skipped
        /// until a surface is assigned.
        /// </summary>
        public OutcomeBehaviorProvider()
        {
        }

        /// <summary>
        /// Assigns through the Surface property so that a change notification is raised.
        /// </summary>
        public OutcomeBehaviorProvider(IFormSurface formSurface)
        {
            this.Surface = formSurface;
        }

        private string outcomeName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Outcome Name", "Behavior")]
        [OutcomePathNameValidation]
        public string OutcomeName
        {
            // Reads as "Button" while the field is null, so Outcomes and validation see that
            // default while the field itself stays null.
            get { return this.outcomeName ?? "Button"; }
            set
            {
                // There is no equality check, so every assignment raises both the property
                // notification and OutcomePathChanged. The event receives the raw old field value,
                // so the first rename from the default reports null to "Save", not "Button" to
                // "Save".
                var oldValue = this.outcomeName;
                this.outcomeName = value;
                this.OnPropertyChanged(nameof(this.OutcomeName));

                this.OnOutcomePathChanged(oldValue, outcomeName);
            }
        }

        private bool needsConfirmation;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", "Behavior")]
        public bool NeedsConfirmation
        {
            get { return this.needsConfirmation; }
            set
            {
                if (this.needsConfirmation == value) return;
                this.needsConfirmation = value;
                this.OnPropertyChanged(nameof(this.NeedsConfirmation));
            }
        }

        /// <summary>
        /// Defaults: confirmation is off, all three texts are static, and the message and yes/no
        /// labels are empty.
        /// </summary>
        private bool isStaticMessage = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Static Confirmation Message", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        public bool IsStaticMessage
        {
            get { return this.isStaticMessage; }
            set
            {
                if (this.isStaticMessage == value) return;
                this.isStaticMessage = value;
                this.OnPropertyChanged(nameof(this.IsStaticMessage));
            }
        }

        private string confirmMessage = String.Empty;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(12, "Confirmation Message", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticMessage", true, false)]
        public string ConfirmationMessage
        {
            get { return this.confirmMessage; }
            set
            {
                if (this.confirmMessage == value) return;
                this.confirmMessage = value;
                this.OnPropertyChanged(nameof(this.ConfirmationMessage));
            }
        }

        /// <summary>
        /// Holds the key of a form data item whose value replaces ConfirmationMessage when
        /// ConsumeData runs with a non-static message.
        /// </summary>
        private string confirmationMessageDataName = String.Empty;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(12, "Confirmation Message Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticMessage", false, false)]
        [FormDataPickerEditor(false)]
        public string ConfirmationMessageDataName
        {
            get { return this.confirmationMessageDataName; }
            set
            {
                if (this.confirmationMessageDataName == value) return;
                this.confirmationMessageDataName = value;
                this.OnPropertyChanged(nameof(this.ConfirmationMessageDataName));
            }
        }

        /// <summary>
        /// The yes and no labels follow the same pattern as the message. A flag picks the source,
        /// one property holds the text, and another holds the data name.
        /// </summary>
        private bool isStaticYesActionName = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "Static Yes Action Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        public bool IsStaticYesActionName
        {
            get { return this.isStaticYesActionName; }
            set
            {
                if (this.isStaticYesActionName == value) return;
                this.isStaticYesActionName = value;
                this.OnPropertyChanged(nameof(this.IsStaticYesActionName));
            }
        }

        private string yesActionName = String.Empty;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(14, "Yes Action Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticYesActionName", true, false)]
        public string YesActionName
        {
            get { return this.yesActionName; }
            set
            {
                if (this.yesActionName == value) return;
                this.yesActionName = value;
                this.OnPropertyChanged(nameof(this.YesActionName));
            }
        }

        private string yesActionNameDataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(14, "Yes Action Name Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticYesActionName", false, false)]
        [FormDataPickerEditor(false)]
        public string YesActionNameDataName
        {
            get { return this.yesActionNameDataName; }
            set
            {
                if (this.yesActionNameDataName == value) return;
                this.yesActionNameDataName = value;
                this.OnPropertyChanged(nameof(this.YesActionNameDataName));
            }
        }

        private bool isStaticNoActionName = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(15, "Static No Action Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        public bool IsStaticNoActionName
        {
            get { return this.isStaticNoActionName; }
            set
            {
                if (this.isStaticNoActionName == value) return;
                this.isStaticNoActionName = value;
                this.OnPropertyChanged(nameof(this.IsStaticNoActionName));
            }
        }

        private string noActionName = string.Empty;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(16, "No Action Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticNoActionName", true, false)]
        public string NoActionName
        {
            get { return this.noActionName; }
            set
            {
                if (this.noActionName == value) return;
                this.noActionName = value;
                this.OnPropertyChanged(nameof(this.NoActionName));
            }
        }

        private string noActionNameDataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(16, "No Action Name Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirmation", false, true)]
        [PropertyHiddenByValue("IsStaticNoActionName", false, false)]
        [FormDataPickerEditor(false)]
        public string NoActionNameDataName
        {
            get { return this.noActionNameDataName; }
            set
            {
                if (this.noActionNameDataName == value) return;
                this.noActionNameDataName = value;
                this.OnPropertyChanged(nameof(this.NoActionNameDataName));
            }
        }
        #region DataConsumer stuff

        public DataDescription[] InputData
        {
            get
            {
                var dataNameProps = new List<DataDescription>();
                var stringType = typeof(string);

                // Nothing is declared while confirmation is off. Entries come in the order
                // message, no, yes. A data name may still be empty at this point;
                // GetValidationIssues reports that case.
                if (NeedsConfirmation)
                {
                    if (!this.IsStaticMessage)
                    {
                        dataNameProps.Add(new DataDescription(new QuameVex(stringType), this.ConfirmationMessageDataName, false, false, true));
                    }
                    if (!this.IsStaticNoActionName)
                    {
                        dataNameProps.Add(new DataDescription(new QuameVex(stringType), this.NoActionNameDataName, false, false, true));
                    }
                    if (!this.IsStaticYesActionName)
                    {
                        dataNameProps.Add(new DataDescription(new QuameVex(stringType), this.YesActionNameDataName, false, false, true));
                    }
                }

                return dataNameProps.ToArray();
            }
        }
        #endregion

        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base provider's issues and appends this behavior's checks after
            // them.
            var validationIssues = new List<ValidationIssue>(base.GetValidationIssues());

            // Each non-static text without a data name produces its own fatal issue, so up to
            // three can be added here.
            if (this.NeedsConfirmation)
            {
                if (!this.IsStaticMessage && String.IsNullOrEmpty(this.ConfirmationMessageDataName))
                {
                    validationIssues.Add(new ValidationIssue(this.ConfirmationMessageDataName, "Confirmation Message Data Name must be specified", null, BreakLevel.Fatal, "ConfirmationMessageDataName"));
                }
                if (!this.IsStaticYesActionName && String.IsNullOrEmpty(this.YesActionNameDataName))
                {
                    validationIssues.Add(new ValidationIssue(this.YesActionNameDataName, "Yes Action Name Data Name must be specified", null, BreakLevel.Fatal, "YesActionNameDataName"));
                }
                if (!this.IsStaticNoActionName && String.IsNullOrEmpty(this.NoActionNameDataName))
                {
                    validationIssues.Add(new ValidationIssue(this.NoActionNameDataName, "No Action Name Data Name must be specified", null, BreakLevel.Fatal, "NoActionNameDataName"));
                }
            }

            // Only an explicitly assigned empty string reaches this branch, because a null field
            // reads as "Button".
            if (String.IsNullOrEmpty(this.OutcomeName))
            {
                validationIssues.Add(new ValidationIssue(this.OutcomeName, "No outcome path specified.", string.Empty, BreakLevel.Fatal, "OutcomeName"));
            }

            // The duplicate check runs only with a surface attached. It stops at the first clash
            // and adds a single warning. Example: two buttons both named "Submit" produce one
            // Warning on OutcomeName.
            if (this.Surface != null)
            {
                // FilterChildren keeps only outcome-path providers, which matches the cast in the
                // foreach.
                var descendants = Surface.FilterChildren(x => x is ISilverFormOutcomePathProvider);
                foreach (ISilverFormOutcomePathProvider component in descendants)
                {
                    // Don't bother checking against ourselves
                    var provider = component as IBehaviorBasedControl;
                    // Skips the control whose selected behavior is this very instance, compared by
                    // reference. Components that are not behavior-based controls are always
                    // compared.
                    if (provider == null || !object.ReferenceEquals(provider.SelectedBehavior, this))
                    {
                        if (component.PossibleOutcomeNames != null)
                        {
                            // Outcomes holds only OutcomeName, so this asks whether another
                            // component can lead to the same outcome name.
                            if (component.PossibleOutcomeNames.Any(p => this.Outcomes.Contains(p)))
                            {
                                // Reported as a Warning, unlike the Fatal checks above.
                                validationIssues.Add(new ValidationIssue(this.OutcomeName, "Duplicate outcome path", String.Empty, BreakLevel.Warning, "OutcomeName"));
                                break;
                            }
                        }
                    }
                }
            }

            return validationIssues.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Runs only with confirmation on. Each data-driven text is replaced when its data name
            // is set and present in data. Assignments go through the setters, so change
            // notifications are raised.
            if (this.NeedsConfirmation)
            {
                if (!this.IsStaticMessage)
                {
                    if (!String.IsNullOrEmpty(this.ConfirmationMessageDataName) && data.ContainsKey(this.ConfirmationMessageDataName))
                    {
                        var dataValue = data[this.ConfirmationMessageDataName];
                        // A null data value becomes an empty string. Example:
                        // ConfirmationMessageDataName "msg" with data {"msg": null} sets
                        // ConfirmationMessage to "".
                        this.ConfirmationMessage = (dataValue ?? String.Empty).ToString();
                    }
                }
                if (!this.IsStaticYesActionName)
                {
                    if (!String.IsNullOrEmpty(this.YesActionNameDataName) && data.ContainsKey(this.YesActionNameDataName))
                    {
                        var dataValue = data[this.YesActionNameDataName];
                        this.YesActionName = (dataValue ?? String.Empty).ToString();
                    }
                }
                if (!this.IsStaticNoActionName)
                {
                    if (!String.IsNullOrEmpty(this.NoActionNameDataName) && data.ContainsKey(this.NoActionNameDataName))
                    {
                        var dataValue = data[this.NoActionNameDataName];
                        this.NoActionName = (dataValue ?? String.Empty).ToString();
                    }
                }
            }
        }


        #region Implementation of IOutcomeBasedBehaviorProvider

        public string[] Outcomes
        {
            // Returns a new single-element array on every read. It never contains null, because
            // the getter falls back to "Button".
            get { return new string[] { this.OutcomeName }; }
        }

        //Notify of property changes that require updating outcome paths
        public event OutcomePathChangedEventHandler OutcomePathChanged;
        private void OnOutcomePathChanged(string oldOutcomeName, string NewOutcomeName)
        {
            // Raised only when listeners are attached, with this provider as the sender.
            if (this.OutcomePathChanged != null)
            {
                this.OutcomePathChanged(this, new OutcomePathChangedEventArgs(oldOutcomeName, NewOutcomeName));
            }
        }

        /// <summary>
        /// JsonIgnore keeps the surface out of serialization, so after deserialization it stays
        /// null until assigned and the duplicate-outcome check is skipped until then.
        /// </summary>
        private IFormSurface surface;
        [JsonIgnore]
        [PropertyHidden]
        public IFormSurface Surface
        {
            get { return this.surface; }
            set
            {
                this.surface = value;
                this.OnPropertyChanged("Surface");
            }
        }

        #endregion
        #region IControlValueProvider implementations

        [PropertyHidden]
        public DataPair[] ControlValues
        {
            get
            {
                var list = new List<DataPair>();

                // NeedsConfirmation is not consulted here, unlike in InputData. Any non-static
                // text with a data name yields a pair, and a null text is sent as an empty string.
                if (!this.IsStaticMessage && !string.IsNullOrEmpty(this.ConfirmationMessageDataName))
                {
                    list.Add(new DataPair(this.ConfirmationMessageDataName, this.ConfirmationMessage ?? String.Empty));
                }

                if (!this.IsStaticYesActionName && !string.IsNullOrEmpty(this.YesActionNameDataName))
                {
                    list.Add(new DataPair(this.YesActionNameDataName, this.YesActionName ?? String.Empty));
                }
                if (!this.IsStaticNoActionName && !string.IsNullOrEmpty(this.NoActionNameDataName))
                {
                    list.Add(new DataPair(this.NoActionNameDataName, this.NoActionName ?? String.Empty));
                }

                if (list.Count > 0)
                {
                    return list.ToArray();
                }
                // Returns an empty array rather than null when no pair applies.
                return new DataPair[0];
            }
        }

        public void SetControlValue(FormDataDictionary dataDictionary)
        {
            // A null or empty dictionary leaves every text unchanged.
            if (dataDictionary == null || dataDictionary.Count == 0)
            {
                return;
            }
            // The static flags are not consulted here. Each text with a data name and a non-null
            // value is overwritten through its backing field, so no change notification is raised.
            if (!string.IsNullOrEmpty(this.ConfirmationMessageDataName))
            {
                var value = dataDictionary[this.ConfirmationMessageDataName];
                if (value != null)
                {
                    this.confirmMessage = value != null ? value.ToString() : null;
                }
            }

            if (!string.IsNullOrEmpty(this.YesActionNameDataName))
            {
                var value = dataDictionary[this.YesActionNameDataName];
                if (value != null)
                {
                    this.yesActionName = value != null ? value.ToString() : null;
                }
            }
            if (!string.IsNullOrEmpty(this.NoActionNameDataName))
            {
                var value = dataDictionary[this.NoActionNameDataName];
                if (value != null)
                {
                    this.noActionName = value != null ? value.ToString() : null;
                }
            }
        }

        #endregion

        #region IComponentQuickEdit Impl
        public bool CanGenerateLabel
        {
            get
            {
                // This behavior never offers to generate a label.
                return false;
            }
        }
        public string EditorWatermark
        {
            get { return "Outcome Name"; }
        }
        /// <summary>
        /// Goes through OutcomeName, so a quick edit also raises OutcomePathChanged.
        /// </summary>
        public void SetQuickEditValue(string value)
        {
            this.OutcomeName = value;
        }
        #endregion

        #region IComponentReplacement Impl
        public string[] GetMergeProperties()
        {
            // No properties are carried over when this component is replaced.
            return new string[] { };
        }
        #endregion
    }
}
