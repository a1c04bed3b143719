/*
 * A flow step that runs a rule chain, either whole or for a chosen subset of its facts, and can
 * wrap the run in rule audit capture. Its declared inputs and its single "Done" outcome are
 * computed from the chosen chain and from comparing ForFacts with AllFacts. Equal counts mean the
 * whole chain; otherwise only the selected facts are used. GetValidationIssues keeps AllFacts in
 * line with the chain's current fact names, keeps existing selections and selects newly appearing
 * facts. Setters raise change events for the properties that depend on them, so the designer
 * recomputes inputs and outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Interface;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services;
using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace TorveNor.Design.Flow.RuleChaining
{
    [ValidationRules]
    [AutoRegisterStep("Run Rule Chain", new string[] { "Designer Entities", "Rules" })]
    [Writable]
    public class RunRuleChain : ISyncStep, IDataConsumer, IExportable, IKeepStartData, IStepWithDefaultShapeSettings, System.ComponentModel.INotifyPropertyChanged, IValidationSource
    {
        // These three names are added as inputs by InputData when audit capture is on, and
        // StartRunningRule reads them back from the start data.
        public static string RULE_AUDIT_ID = "Rule Audit Id";
        public static string RULE_AUDIT_NAME = "Rule Audit Name";
        public static string RULE_AUDIT_FOLDER_ID = "Rule Audit Folder Id";
        // Name of the extra output that OutcomeScenarios adds to the outcome.
        public static string NOT_SUPPLIED_INPUTS_NAME = "NotSuppliedInputs";

        public RunRuleChain(ElementRegistration registration)
        {
            // The chain id comes from the registration's ComponentRegistrationId.
            RuleChainId = registration.ComponentRegistrationId;
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The chain's registration is exported only when the chain exists.
            return RuleChainEngine.RuleChainExists(ruleChainId)
                ? new IORMEntity[1]
                {
                    new ORM<ElementRegistration>().Fetch(ruleChainId)
                }
                : Array.Empty<IORMEntity>();
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                return new FlowStepShapeSettings
                {
                    ShapeType = FlowStepShapeType.RuleSet,
                    HasImage = true,
                    ImageWidth = 24,
                    ImageHeight = 24,
                    ImageOpacity = 60,
                    Image = new ImageInfo { ImageId = "flow step images|rule.svg", ImageType = ImageInfoType.StoredImage },
                    ShapeSettings = new FlowStepCustomShapeSettings { BorderColor = new DesignerColor { Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor, ColorName = "#73C373" }, BackgroundColor = new DesignerColor { Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor, ColorName = "#EAFFE5" } },
                    Width = 150,
                    Height = 122
                };
            }
        }

        public RunRuleChain()
        {
        }

        [PropertyClassification(0, "Capture Audit History", new[] { "Audit" })]
        public bool CaptureRuleAuditHistory
        {
            get { return captureRuleAuditHistory; }
            set
            {
                captureRuleAuditHistory = value;
                OnPropertyChanged(nameof(CaptureRuleAuditHistory));
                // InputData is notified as well because the three audit inputs depend on this
                // flag.
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(0, "Capture Phrase Audit History", new[] { "Audit" })]
        public bool CaptureRulePhraseAuditHistory
        {
            get { return captureRulePhraseAuditHistory; }
            set
            {
                captureRulePhraseAuditHistory = value;
                OnPropertyChanged(nameof(CaptureRulePhraseAuditHistory));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private bool captureRuleAuditHistory;
        [WritableValue]
        private bool captureRulePhraseAuditHistory;

        // With no capture active, this step starts a top-level capture from the audit id, name and
        // folder inputs. Otherwise it opens a nested rule-set capture under the current one and
        // sets "AlreadyWasCapturing" in the start data, so that EndRunningRule closes only the
        // nested part.
        private void StartRunningRule(string ruleSetId, string ruleSetName, StepStartData data)
        {
            if (!this.CaptureRuleAuditHistory)
            {
                return;
            }

            if (RuleAuditCapture.CurrentCapture == null)
            {
                RuleAuditCapture.StartCapture(data[RULE_AUDIT_ID] as string, 
                    data[RULE_AUDIT_NAME] as string, 
                    data[RULE_AUDIT_FOLDER_ID] as string, 
                    this.CaptureRulePhraseAuditHistory); 
            }
            else
            {
                data["AlreadyWasCapturing"] = true;
                RuleAuditCapture.StartRuleCapture(ruleSetId, ruleSetName, "Rule Set", data.ToDataPairArray());
            }
        }

        private void EndRunningRule(string ruleSetId, string result, TimeSpan timeTaken, StepStartData data)
        {
            if (!this.CaptureRuleAuditHistory)
            {
                return;
            }

            // The marker set in StartRunningRule decides between ending only the nested rule
            // capture and ending the whole capture this step started.
            if (data.ContainsKey("AlreadyWasCapturing"))
            {
                RuleAuditCapture.EndRuleCapture(ruleSetId, result, result, null, timeTaken);
            }
            else
            {
                RuleAuditCapture.EndCapture();   
            }
        }

        [PropertyClassification(2, "For Facts", new[] { "Chain Settings" })]
        [CheckboxListEditor(nameof(AllFacts), 500)]
        public string[] ForFacts
        {
            // A null value is returned as empty, so the count comparisons with AllFacts always
            // have arrays to work on.
            get { return forFacts ?? new string[0]; }
            set
            {
                forFacts = value;
                // The fact selection changes inputs, outcomes and mapping, so each dependent
                // property is notified, some of them by string name.
                OnPropertyChanged(nameof(ForFacts));
                OnPropertyChanged(nameof(InputData));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged("Inputs");
                OnPropertyChanged("Outputs");
                OnPropertyChanged("OutputMapping");
            }
        }

        [PropertyHidden]
        public string[] AllFacts
        {
            // GetValidationIssues refreshes this list from the chain; it is hidden from the
            // property grid and feeds the ForFacts checkbox list.
            get { return allFacts ?? new string[0]; }
            set
            {
                allFacts = value;
                OnPropertyChanged(nameof(AllFacts));
            }
        }

        [WritableValue]
        private string[] forFacts;
        [WritableValue]
        private string[] allFacts;



        [WritableValue]
        private string ruleChainId;
        [EmptyStringRule]
        [PropertyClassification(1, "Rule Chain", new[] { "Chain Settings" })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.RuleChain }, typeof(RuleChainingFlowBehavior), PickerActions.All)]
        public string RuleChainId
        {
            get { return ruleChainId; }
            set
            {
                // The fact lists are not reset here; GetValidationIssues reconciles them with the
                // new chain's fact names.
                ruleChainId = value;
                OnPropertyChanged(nameof(RuleChainId));
                OnPropertyChanged(nameof(ForFacts));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged(nameof(InputData));
            }
        }



        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Starts empty, so a missing chain still produces an outcome that holds only the
                // not-supplied entry.
                var outputs = new DataDescription[0];
                if (RuleChainEngine.RuleChainExists(ruleChainId))
                {
                    // Counts stand for "all selected": with AllFacts holding 3 names, a ForFacts
                    // of 3 uses every fact of the chain, while a ForFacts of 1 uses only the
                    // inputs computed for that one fact. Only the counts are compared, not the
                    // names.
                    if (AllFacts.Length == ForFacts.Length)
                    {
                        outputs = RuleChainEngine.GetFactsFromRuleChain(ruleChainId);
                    }
                    else
                    {
                        outputs = RuleChainEngine.GetAllRuleChainInputsForFacts(ruleChainId, ForFacts);
                    }
                }

                // The DataDescription-typed NotSuppliedInputs output is appended in every case.
                outputs = outputs.Concat(new[]
                {
                    new DataDescription(typeof(DataDescription), NOT_SUPPLIED_INPUTS_NAME, true)
                }).ToArray();

                return new[] { new OutcomeScenarioData("Done", outputs) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // The chain is loaded only to give its name to the audit capture; the null-conditional
            // passes a null name if no flow is found.
            Flow rulChain = FlowEngine.LoadFlowByID(this.ruleChainId, false, true, false);
            StartRunningRule(this.ruleChainId, rulChain?.Name, data);

            DataPair[] outResults = null;
            // The start time is recorded in UTC so the finally block can work out the elapsed time
            // for the audit.
            var date = DateTime.UtcNow;
            try
            {
                // Chain execution runs inside a debug context tied to this flow tracking id.
                using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
                {
                    // Uses the same all-or-subset test as InputData and OutcomeScenarios, so the
                    // run matches what the step declared.
                    if (AllFacts.Length == ForFacts.Length)
                    {
                        outResults = RuleChainEngine.RunRuleChain(ruleChainId, data.Data.ToDataPairArray());
                        return new ResultData("Done", outResults);
                    }

                    outResults = RuleChainEngine.RunRuleChainForFacts(ruleChainId, data.Data.ToDataPairArray(), ForFacts);
                    return new ResultData("Done", outResults);
                }
            }
            finally
            {
                // Runs whether the chain returns or throws, so a capture opened in
                // StartRunningRule is always closed.
                EndRunningRule(ruleChainId, "Complete", DateTime.UtcNow.Subtract(date), data);
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                var inputs = new List<DataDescription>();
                // Audit inputs come first and are declared even when the chain does not exist.
                if (captureRuleAuditHistory)
                {
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_ID));
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_NAME));
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_FOLDER_ID));
                }

                if (!RuleChainEngine.RuleChainExists(ruleChainId))
                {
                    return inputs.ToArray();
                }

                if (AllFacts.Length == ForFacts.Length)
                {
                    // A null result from the engine is treated as empty.
                    inputs.AddRange(RuleChainEngine.GetAllRuleChainInputs(ruleChainId) ?? new DataDescription[0]);
                }
                else
                {
                    inputs.AddRange(RuleChainEngine.GetRuleChainInputsForFacts(ruleChainId, ForFacts) ?? new DataDescription[0]);
                }

                return inputs.ToArray();
            }
        }

        /// <inheritdoc />
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies listeners that a change was made to a property.
        /// </summary>
        /// <param name="propertyName">The name of the property that had it's value changed.</param>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // Locks the step while it reads and replaces the fact lists, so concurrent validations
            // of the same instance run one at a time.
            lock (this)
            {
                // Null lists become empty so that the length checks and Contains calls below work
                // on arrays.
                allFacts ??= new string[0];
                forFacts ??= new string[0];

                // With no chain chosen there is nothing to reconcile.
                if (string.IsNullOrEmpty(ruleChainId))
                {
                    return new ValidationIssue[0];
                }

                var factNames = RuleChainEngine.GetFactNamesFromRuleChain(ruleChainId) ?? Array.Empty<string>();

                // Example: AllFacts {A,B,C}, ForFacts {A}, chain now {A,B,D}. D is new, so changed
                // is true. AllFacts becomes {A,B,D} and ForFacts becomes {A,D}: A is kept, D is
                // selected automatically, B stays unselected and C is dropped. A chain with fewer
                // facts also counts as a change.
                var changed = factNames.Length < allFacts.Length;
                var newFacts = new List<string>();
                foreach (var factName in factNames)
                {
                    if (!allFacts.Contains(factName))
                    {
                        newFacts.Add(factName);
                        changed = true;
                    }
                }

                if (changed)
                {
                    this.AllFacts = factNames;
                    var list = new List<string>();
                    foreach (var factName in factNames)
                    {
                        if (this.ForFacts.Contains(factName) || newFacts.Contains(factName))
                        {
                            list.Add(factName);
                        }
                    }

                    this.ForFacts = list.ToArray();

                    OnPropertyChanged(nameof(ForFacts));
                    OnPropertyChanged(nameof(InputData));
                    OnPropertyChanged(nameof(OutcomeScenarios));
                    OnPropertyChanged("Inputs");
                    OnPropertyChanged("Outputs");
                }

                // This method never reports issues; it only reconciles the fact lists.
                return new ValidationIssue[0];
            }
        }

        public bool KeepData(Flow f, FlowStep s, StepStartData data)
        {
            // Start data is kept for every run of this step.
            return true;
        }

        public bool CanRemember()
        {
            return true;
        }
    }
}
