/*
 * Holds the settings of a form rule that enables, disables, hides or shows controls, and keeps the
 * rule's input list in step with the rule it points to. The class listens to its own
 * PropertyChanged, so that setting RuleId outside a read reloads the inputs through
 * UpdateInputData. That method clears the inputs for a blank id, moves to a background thread when
 * called on the UI thread, and otherwise fetches the rule from configuration storage and rebuilds
 * RuleInputs, keeping existing inputs whose names still match. BeforeRead and ReadComplete bracket
 * a read so that property values set during it start no lookups, and UpdateRuleDataTrigger gives a
 * manual way to refresh.
 */
using System;
using System.Linq;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using NorbeTix.UI.Forms.Rules;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using System.Windows.Controls;
using NorbeTix.UI.Forms.FilterControls;
using NorbeTix.UI.Controls.Editors;
using System.Windows;
using NorbeTix.Forms.Rules;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Forms.Containers.RuleViews;
using TorveNor.Utilities.DataAccess.Queries;
using TorveNor.Data.DataTypes.Filters;
using TorveNor;
using TorveNor.SL;
using TorveNor.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls.Tabs;

namespace NorbeTix.UI.Forms
{
    [CategoryClassification(10, "Behavior")]
    [CategoryClassification(20, "Rule Data")]
    [WritableAttribute]
    public sealed class FormVisibilityRule : INotifyPropertyChanged, IFormRule, IReadComplete, IBeforeRead
    {
        #region IFormRule Interface Implementation
        /// <summary>
        /// The interface exposes the same array instance held by ControlsToWatch, so changes to
        /// either are seen through both.
        /// </summary>
        [PropertyHidden]
        string[] IFormRule.Triggers { get { return this.ControlsToWatch; } }
        #endregion

        #region Rule Data

        private string ruleName;
        [PropertyClassification(10, "Rule Name", "Rule Data")]
        [EmptyStringRule]
        [WritableValue]
        public string RuleName
        {
            get { return ruleName; }
            set
            {
                if (ruleName == value)
                    return;

                ruleName = value;

                OnPropertyChanged("RuleName");
            }
        }

        private string ruleId;
        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(20, "Rule", "Rule Data")]
        [FormRulePickerEditor]
        public string RuleId
        {
            get { return ruleId; }
            set
            {
                // Assigning the id already held raises no event and so reloads nothing; use
                // UpdateFormRuleData to force a refresh.
                if (ruleId == value)
                    return;

                ruleId = value;

                OnPropertyChanged("RuleId");
            }
        }


        /// <summary>
        /// A new rule starts as EnableDisable with the Disable evaluation and, further down, Hides
        /// for the hide/show mode.
        /// </summary>
        private FormVisibilityRuleType behavior = FormVisibilityRuleType.EnableDisable;
        [WritableValue]
        [PropertyClassification(10, "Behavior", "Behavior")]
        public FormVisibilityRuleType Behavior
        {
            get { return behavior; }
            set
            {
                if (behavior == value)
                    return;

                behavior = value;

                OnPropertyChanged("Behavior");
            }
        }


        private FormEnableDisableBehavior enableDisableBehavior = FormEnableDisableBehavior.Disable;
        [WritableValue]
        [PropertyHiddenByValue("Behavior", FormVisibilityRuleType.HideShow, false)]
        [PropertyClassification(15, "Evaluation", "Behavior")]
        public FormEnableDisableBehavior EnableDisableBehavior
        {
            get { return enableDisableBehavior; }
            set
            {
                if (enableDisableBehavior == value)
                    return;

                enableDisableBehavior = value;

                OnPropertyChanged("EnableDisableBehavior");
            }
        }

        private FormHideShowBehavior hideShowBehavior = FormHideShowBehavior.Hides;
        [PropertyHiddenByValue("Behavior", FormVisibilityRuleType.EnableDisable, false)]
        [WritableValue]
        [PropertyClassification(15, "Evaluation", "Behavior")]
        public FormHideShowBehavior HideShowBehavior
        {
            get { return hideShowBehavior; }
            set
            {
                if (hideShowBehavior == value)
                    return;

                hideShowBehavior = value;

                OnPropertyChanged("HideShowBehavior");
            }
        }

        private bool runAtStartup = true;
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

        private string[] controlsToWatch;
        [WritableValue]
        [PropertyClassification(20, "Triggers", "Behavior")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string[] ControlsToWatch
        {
            get
            {
                return controlsToWatch;
            }
            set
            {
                // Unlike the scalar setters, the array setters have no equality check and raise
                // PropertyChanged on every assignment, even of the same array.
                controlsToWatch = value;

                OnPropertyChanged("ControlsToWatch");
            }
        }

        string[] applyToControls;
        [WritableValue]
        [FormRuleControlsChecklistEditor(ShowOnlyDataProviders = false)]
        [PropertyClassification(30, "Apply to Controls", "Behavior")]
        public string[] ApplyToControls
        {
            get { return applyToControls; }
            set
            {
                applyToControls = value;
                OnPropertyChanged("ApplyToControls");
            }
        }


        FormCustomRuleInput[] ruleInputs;
        [ArrayTypeEditor]
        [PropertyClassification(30, "Rule Inputs", "Rule Data")]
        [WritableValue]
        public FormCustomRuleInput[] RuleInputs
        {
            get { return ruleInputs; }
            set
            {
                ruleInputs = value;
                OnPropertyChanged("RuleInputs");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler mw = this.PropertyChanged;
            if (mw != null)
                mw(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.ruleName))
                return this.ruleName;
            else
                return "Visibility Rule";
        }

        #region IReadComplete Members

        public FormVisibilityRule()
        {
            // This self-subscription is what turns a RuleId change into an input reload; without
            // it RuleInputs would only update through UpdateFormRuleData.
            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }


        private bool isReading = false;

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While a read is in progress, a RuleId being set does not trigger a service lookup or
            // replace the RuleInputs set during the same read.
            if (!isReading)
            {
                if (e.PropertyName == "RuleId")
                {
                    this.UpdateInputData(this.RuleId);
                }
            }
        }

        private void UpdateInputData(string ruleId)
        {
            // run the service call off the UI thread
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                // A blank or whitespace id clears the inputs at once; this raises only a
                // RuleInputs change, so it does not re-enter this method.
                RuleInputs = new FormCustomRuleInput[] { };
            }
            else if (SilverDispatcher.IsOnUIThread) {
                // The same method is started again on another thread with the same id, so the
                // branch below runs there and RuleInputs is assigned from that thread, not the UI
                // thread.
                SilverDispatcher.StartSafeThread<string>(UpdateInputData, ruleId);
            } else {
                ConfigurationStorageServiceClient ruleClient = new ConfigurationStorageServiceClient();
                // This blocking service call only ever runs off the UI thread, because of the
                // branch above.
                var rule = ruleClient.GetByID(SilverServices.Context, ruleId);
                
                DataDescription[] inputData = null;
              
                // A rule that is not found, or one without InputData, leaves inputData null, which
                // yields an empty RuleInputs below.
                if (rule != null)
                    inputData = rule.InputData;

                // For example, with old inputs A and B and a rule that now declares B and C, the
                // result is the existing B object with its values kept, a new input for C, and A
                // dropped.
                var oldInputs = this.RuleInputs ?? new FormCustomRuleInput[0];
              
                // make new input data params
                // preserving an existing param with the same name
                RuleInputs = (inputData ?? new DataDescription[0])
                    .Select(dd =>
                        {
                            // Matching is by InputName against the description's Name; if several
                            // old inputs share a name, the first one is reused.
                            var input = oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name);
                            if (input == null)
                                input = new FormCustomRuleInput() { InputDescription = dd };

                            return input;
                        }
                    )
                    .ToArray();
            }
        }


        public void BeforeRead()
        {
            // Set by the reader before values are applied, so OnPropertyChanged skips reloads
            // until ReadComplete clears it.
            this.isReading = true;
        }
        public void ReadComplete()
        {
            this.isReading = false;
        }

        #endregion

        #region Update Trigger

        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(35, "Update Flow Data Trigger", "Rule Data")]
        public int UpdateRuleDataTrigger
        {
            // The getter always returns 0, so writing any nonzero value acts as a one-shot refresh
            // command, and writing 0 does nothing.
            get { return 0; }
            set { if (value != 0) this.UpdateFormRuleData(); }
        }
        public void UpdateFormRuleData()
        {
            // Reloads using the current RuleId even when it has not changed, which the RuleId
            // setter alone would not do.
            this.UpdateInputData(this.RuleId);
        }

        #endregion
    }
}
