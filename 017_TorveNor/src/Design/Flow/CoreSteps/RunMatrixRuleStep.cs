/*
 * Runs a matrix rule as a synchronous flow step and describes that step's inputs, outputs,
 * validation and editors to the designer. Run builds the rule's inputs from the stored
 * registration's input descriptions, calls MatrixRuleEngine once (or twice in champion/challenger
 * mode), and shapes what the engine returns into a "Done" result. When audit capture is switched
 * on, InputData gains three audit inputs. In that case Run wraps the rule call in StartRunningRule
 * and EndRunningRule, which share a marker in the step's start data so a nested run leaves an
 * already open capture to the step that opened it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [WritableAttribute]
    [ValidationRules]
    [AutoRegisterStep("[Pick or Create Matrix Rule]", "Designer Entities", "Rules")]
    public class RunMatrixRuleStep : ElementRegistrationStepBase, ISyncStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor, IStepWithDefaultShapeSettings
    {
        public RunMatrixRuleStep() : this(string.Empty) { }
        /// <summary>
        /// Shared by Run calls on this step to load the registration whose input descriptions
        /// decide which values are passed to the rule engine.
        /// </summary>
        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        public RunMatrixRuleStep(string ruleId) : base(ruleId) { }
        public RunMatrixRuleStep(ElementRegistration ruleData) : base(ruleData) { }

        private OutcomeScenarioData[] _outcomeScenarios;

        protected override ElementType EditorRegistrationType
        {
            get
            {
                return ElementType.MatrixRule;
            }
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // A new settings object is built on each read and filled with the defaults of the
                // general rule step.
                FlowStepShapeSettings settings = new FlowStepShapeSettings();
                RunRuleFlowStep.SetupRuleDefaults(settings);
                return settings;
            }
        }

        [WritableValue]
        private bool captureRuleAuditHistory;

        /// <summary>
        /// Names of the extra string inputs that InputData adds when audit capture is on.
        /// StartRunningRule reads the same names from the start data, so renaming one side alone
        /// breaks the link.
        /// </summary>
        public static string RULE_AUDIT_ID = "Rule Audit Id";
        public static string RULE_AUDIT_NAME = "Rule Audit Name";
        public static string RULE_AUDIT_FOLDER_ID = "Rule Audit Folder Id";

        public ResultData Run(StepStartData data)
        {
            // Called before the try so that EndRunningRule in the finally block always pairs with
            // it; with audit capture off, both return at once.
            StartRunningRule(data);
            try
            {
                // Each input the stored registration declares becomes a DataPair taken by name
                // from the flow data, and a name missing from the flow data gets null instead of
                // throwing. If the fetch returns null, the rule runs with no inputs.
                DataPair[] input = (this.orm.Fetch(GetRegistrationID(data), includeDeleted: false, runChecksum: false)?.InputData ?? new DataDescription[0])
                    .Select(d => new DataPair(d.Name, !data.Data.ContainsKey(d.Name) ? null : data.Data[d.Name]))
                    .ToArray();

                string registrationId = GetRegistrationID(data);

                // Debug data from the engine calls is grouped under the flow's tracking id while
                // the rule runs.
                using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
                    if (this.PickType == ElementRegistrationPickType.ChampionChallenger)
                    {
                        var result = new Dictionary<string, object>();
                        object mainResult = MatrixRuleEngine.RunMatrixRule(registrationId, input, null);
                        // An array result is reduced to the first pair's output value, so with
                        // outputs A and B only A's value reaches "Result", and an empty array
                        // gives null.
                        result["Result"] = mainResult is DataPair[] ? (mainResult as DataPair[]).FirstOrDefault()?.OutputValue : mainResult;
                        if (this.ChallengerBehavior != default(ChallengerBehavior))
                        {
                            // The challenger is whichever configured id was not picked. If
                            // GetRegistrationID returned the challenger id, the champion
                            // RegistrationId runs here instead; otherwise ChallengerRegistrationId
                            // runs.
                            object challenger = MatrixRuleEngine.RunMatrixRule(registrationId == ChallengerRegistrationId ? this.RegistrationId : this.ChallengerRegistrationId, input, null);
                            result["Result_Challenger"] = challenger is DataPair[] ? (challenger as DataPair[]).FirstOrDefault()?.OutputValue : challenger;
                        }
                        result[IS_CHALLENGER] = registrationId == ChallengerRegistrationId;

                        return new ResultData("Done", result);
                    }
                    else
                    {
                        object result = MatrixRuleEngine.RunMatrixRule(registrationId, input, null);
                        // Outside champion/challenger mode, an array result is returned pair by
                        // pair as the step's outputs, while any other value is wrapped as a single
                        // "Result" output.
                        if (result is DataPair[])
                        {
                            return new ResultData("Done", result as DataPair[]);
                        }
                        else
                        {
                            return new ResultData("Done", new Dictionary<string, object>() { { "Result", result} });
                        }
                        
                    }
            }
            finally
            {
                EndRunningRule(data);
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return ProcessChampionChallenger(base.OutcomeScenarios);
            }
        }

        protected override OutcomeScenarioData[] ProcessOutcomeData(OutcomeScenarioData[] scenarios)
        {
            // When no outcomes were supplied, one "Done" outcome is built from the stored
            // registration. Its "Result" output takes the registration's output type only when the
            // registration has exactly one outcome with exactly one output. For example, one
            // outcome with an int output and a string output gives "Done" with no outputs. A
            // missing registration also gives no outputs.
            if (scenarios == null || scenarios.Length == 0)
            {
                ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId ?? string.Empty, false);

                scenarios = new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done")
                    {
                        OutputData = registration?.OutcomeData != null
                            && registration.OutcomeData.Length == 1
                            && registration.OutcomeData[0].OutputData != null 
                            && registration.OutcomeData[0].OutputData.Length == 1 
                        ? new DataDescription[]
                        {
                            new DataDescription(registration.OutcomeData[0].OutputData[0].Type, "Result")
                        }
                        : new DataDescription[0]
                    }
                };
            }

            return base.ProcessOutcomeData(scenarios);
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issueList = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // The existence check runs only for a fixed rule id. With runtime selection or no id
            // picked, nothing is checked and only the base issues come back.
            if (this.allowRuntimeSelection == false && !string.IsNullOrEmpty(RegistrationId))
            {
                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                if (!orm.Exists(RegistrationId))
                    issueList.Add(new ValidationIssue(this, "Matrix Rule not found for id=" + RegistrationId, "", BreakLevel.Warning, "RegistrationId"));
            }

            return issueList.ToArray();
        }

        protected override string UnspecifiedRegistrationName
        {
            get
            {
                return "[Pick or Create Matrix Rule]";
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            return new ElementUsageData[] {
                new ElementUsageData(){ Role=ElementUsageRole.MatrixRule, ToEntityId = this.RegistrationId }
            };
        }

        public virtual string DefaultEditorClass
        {
            get { return String.Empty; }
        }
        public virtual DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }

        public string DefaultHtmlEditorClass
        {
            get
            {
                // With no rule picked yet, the designer gets the create-or-pick editor, and
                // GetDefaultHtmlEditorData tells it to offer matrix rules; once an id is set, both
                // return empty values.
                return string.IsNullOrWhiteSpace(RegistrationId) ? "$DP.Designers.Flows.CreateOrPickEditor" : String.Empty;
            }
        }

        public DataPair[] GetDefaultHtmlEditorData()
        {
            return string.IsNullOrWhiteSpace(RegistrationId) ? new DataPair[]
            {
                new DataPair("elementType", ElementType.MatrixRule.ToString())
            } : new DataPair[] { };
        }

        /// <summary>
        /// This will allow us to be able to capture audit history for rules
        /// </summary>
        [PropertyClassification(0, "Capture Audit History", "Audit")]
        public bool CaptureRuleAuditHistory
        {
            get
            {
                return this.captureRuleAuditHistory;
            }
            set
            {
                this.captureRuleAuditHistory = value;
                this.OnPropertyChanged("CaptureRuleAuditHistory");
                // InputData depends on this flag, so the designer is also told to refresh the
                // step's inputs.
                this.OnPropertyChanged("InputData");
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Audit inputs are appended after the base inputs, so the rule inputs keep their
                // positions.
                if (CaptureRuleAuditHistory)
                {
                    var list = base.InputData.ToList();
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_ID));
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_NAME));
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_FOLDER_ID));
                    return list.ToArray();
                }

                return base.InputData;
            }
        }

        private void StartRunningRule(StepStartData data)
        {
            if (!CaptureRuleAuditHistory)
            {
                return;
            }

            // Only the outermost audited step opens a capture, and any audit value that is not a
            // string is passed as null. If a capture is already open, the marker set below tells
            // EndRunningRule to leave it open.
            if (RuleAuditCapture.CurrentCapture == null)
            {
                RuleAuditCapture.StartCapture(data[RULE_AUDIT_ID] as string, data[RULE_AUDIT_NAME] as string, data[RULE_AUDIT_FOLDER_ID] as string, false);
                return;
            }

            data["AlreadyWasCapturing"] = true;
        }

        private void EndRunningRule(StepStartData data)
        {
            if (!CaptureRuleAuditHistory)
            {
                return;
            }

            // Closes the capture only when StartRunningRule opened it in this run, which is when
            // the marker key is absent.
            if (!data.ContainsKey("AlreadyWasCapturing"))
            {
                RuleAuditCapture.EndCapture();
            }
        }
    }
}
