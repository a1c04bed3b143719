/*
 * Runs a chosen rule as a synchronous flow step, turning the rule's outcome path and output into
 * the step's ResultData, and supplies the diamond shape, editors, validation and usage links the
 * designer shows for it. Run resolves the registration id from the start data and wraps the call
 * in rule audit capture when CaptureRuleAuditHistory is on. It then either runs the rule once or,
 * for the champion/challenger pick type, hands off to RunWithChampionChallenger.
 * ProcessOutcomeData records in hasValidOutcomeScenarios whether real scenarios existed, and
 * GetValidationIssues reads that flag later, so validation reflects the last outcome processing.
 * The favorites subclass only changes the default editor class.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation;
using static TorveNor.Utilities.Data.Extenders;
using System.Collections.Generic;
using System.Linq;
using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This step will run a rule. Users may select a rule to be run when this step is used
    /// In addition users may specify a "pick type" which will determine when
    /// the actual rule is chosen. 
    /// This step by default represents itself within a flow as a rule, which means 
    /// </summary>
    [Writable]    
    [ValidationRules]
    [AutoRegisterStep("[Pick or Create Rule]", "Designer Entities", "Rules")]
    public class RunRuleFlowStep : ElementRegistrationStepBase, IStepWithDefaultShapeSettings, ISyncStep, IElementLinkProvider, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor
    {
        #region IStepWithDefaultShapeSettings Members

        /// <summary>
        /// Builds a new settings object on each read, so a caller that changes the returned
        /// settings does not change what later reads return.
        /// </summary>
        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                FlowStepShapeSettings settings = new FlowStepShapeSettings();
                SetupRuleDefaults(settings);
                return settings;
            }
        }

        /// <summary>
        /// Fills in the rule look in place on the given settings: a diamond shape, a 24 by 24
        /// stored image at opacity 60, solid border and background colors, and a 132 by 122 size.
        /// Being public and static, it can be applied to settings this step does not own.
        /// </summary>
        public static void SetupRuleDefaults(FlowStepShapeSettings settings)
        {
            settings.ShapeType = FlowStepShapeType.Diamond;

            settings.HasImage = true;
            settings.ImageWidth = 24;
            settings.ImageHeight = 24;
            settings.ImageOpacity = 60;
            settings.Image = new ImageInfo()
            {
                ImageId = "flow step images|rule.svg",
                ImageType = ImageInfoType.StoredImage
            };

            settings.ShapeSettings = new FlowStepCustomShapeSettings()
            {
                BorderColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#70C270",
                },
                BackgroundColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#EAFFE5",
                }
            };

            settings.Width = 132;
            settings.Height = 122;
        }

        #endregion

        /// <summary>
        /// Chains to the string constructor with an empty id, leaving no rule selected; the editor
        /// properties below treat a blank RegistrationId as the pick-or-create state.
        /// </summary>
        public RunRuleFlowStep():this(string.Empty)
        {
        }
        /// <summary>
        /// Starts true and is rewritten by each ProcessOutcomeData call; GetValidationIssues turns
        /// a false value into a warning.
        /// </summary>
        private bool hasValidOutcomeScenarios = true;
        
        public RunRuleFlowStep(string ruleId):base(ruleId)
        {
        }

        public RunRuleFlowStep(ElementRegistration ruleData)
            : base(ruleData)
        {
        }

        protected override ElementType EditorRegistrationType { get { return ElementType.Rule; } }

        public override void AddedToFlow()
        {
            base.AddedToFlow();

            // Set after the base hook runs, so the step is treated as a rule; Run checks this flag
            // to decide whether a rule that returns no data is an error.
            FlowStep.ShowAsRule = true;
        }

        void CheckRuntimeSwitch(string regId, string toRegId)
        {
            IsCompatibleSwitch(regId, toRegId);
           
        }

       
        /// <summary>
        /// Opens an audit capture only when auditing is on and no capture is already active. The
        /// capture's id, name and folder come from the three RULE_AUDIT_* inputs that InputData
        /// adds when auditing is on. When a capture is already open, it marks the start data with
        /// AlreadyWasCapturing so that EndRunningRule leaves that capture open.
        /// </summary>
        private void StartRunningRule(StepStartData data)
        {
            if (!CaptureRuleAuditHistory)
            {
                return;
            }
            if (RuleAuditCapture.CurrentCapture == null)
            {
                RuleAuditCapture.StartCapture(
                    data[RULE_AUDIT_ID] as string,
                    data[RULE_AUDIT_NAME] as string,
                    data[RULE_AUDIT_FOLDER_ID]as string,
                    CaptureRulePhraseAuditHistory
                );
            }
            else
            {
                data["AlreadyWasCapturing"] = true;
            }
        }

        /// <summary>
        /// Closes the capture only if StartRunningRule opened it, which it learns from the
        /// AlreadyWasCapturing marker; it must therefore receive the same StepStartData instance
        /// that StartRunningRule received.
        /// </summary>
        private void EndRunningRule(StepStartData data)
        {
            if (!CaptureRuleAuditHistory)
            {
                return;
            }
            if (data.ContainsKey("AlreadyWasCapturing")) return;
            RuleAuditCapture.EndCapture();

        }

        /// <summary>
        /// Audit capture starts before the try and ends in finally, so a capture opened here is
        /// closed even when loading or running the rule throws.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            StartRunningRule(data);
            try
            {
                // The resolved id depends on the pick type and start data and can differ from the
                // configured RegistrationId.
                string regId = GetRegistrationID(data);
                // The debug context is tied to the flow tracking id and is disposed whether the
                // rule run returns or throws.
                using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
                {
                    //run the rule       
                    if (PickType == ElementRegistrationPickType.ChampionChallenger)
                        return RunWithChampionChallenger(regId, data);
                    // For any pick type other than a fixed Pick, the run-time id is checked
                    // against the configured one before the rule is loaded.
                    if (PickType != ElementRegistrationPickType.Pick)
                    {
                        CheckRuntimeSwitch(RegistrationId, regId);
                    }
                    Rule rule = RuleEngine.LoadRuleByID(regId, false, true);
                    var output =
                        RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(
                            rule,
                            data.ToDataPairArray(),
                            Guid.NewGuid().ToString()
                        );

                    // Rules set up to expose outcomes take the path name from the output; other
                    // rules always leave on Done. For example, an output path of Approved yields
                    // the path "Approved", while a plain rule yields "Done".
                    var outPath = RuleOutcomeHelper.ShouldHaveOutcomesAsOutputPath(rule)
                        ? output.OutputPath.ToString()
                        : "Done";

                    // A rule-shaped step with neither an outcome path nor data cannot choose a
                    // path. It falls back to the NO_DATA_ON_RULE_RETURN_PATH outcome when the step
                    // defines one and throws otherwise.
                    if (this.FlowStep.ShowAsRule &&
                        outPath == "Done" &&
                        output.OutputData == null)
                    {
                        // if output is null and no 'NO_DATA_ON_RULE_RETURN_PATH' is defined throw an exception (that was the old way of doing it)
                        OutcomeScenarioData noDataOutcome = this.FlowStep.GetOutcomeScenarioByName(TorveNor.Design.Flow.FlowStep.NO_DATA_ON_RULE_RETURN_PATH, false);
                        if (noDataOutcome != null)
                        {
                            return new ResultData(TorveNor.Design.Flow.FlowStep.NO_DATA_ON_RULE_RETURN_PATH);
                        }

                        throw new LoggedException("Rule step is marked as 'show as rule' but did not return a value.  In order to evaluate what path to result in, a value is required to be returned by all steps that are treated as rules in flow engine");
                    }

                    // Named outputs in a DataPair array pass through unchanged; any other single
                    // value, including null on a step not shown as a rule, is wrapped under the
                    // key Result.
                    if (output.OutputData is DataPair[])
                        return new ResultData(outPath, output.OutputData as DataPair[]);

                    Dictionary<string, object> dataResults = new Dictionary<string, object>(
                        new KeyValuePair<string, object>[]
                        {
                            new KeyValuePair<string, object>("Result", output.OutputData), 
                        }
                    );
                    return new ResultData(outPath, dataResults);
                }
            }
            finally
            {
                EndRunningRule(data);
            }
        }

        /// <summary>
        /// Runs the resolved rule and, unless the behavior is AB, also runs its counterpart: the
        /// champion when the resolved id is the challenger, otherwise the challenger. Counterpart
        /// outputs get a _Challenger suffix whichever rule produced them, so a pair named Score
        /// becomes Score_Challenger and a single value becomes Result_Challenger. Main outputs keep
        /// their names, and the path is always Done.
        /// </summary>
        private ResultData RunWithChampionChallenger(string regId, StepStartData data)
        {
            object results =
                RuleEngine.RunRule(
                    regId,
                    data.ToDataPairArray()
                );

            Dictionary<string, object> returnData = new Dictionary<string, object>();

            // If the setting is to run the other rule, then run it:
            if (this.ChallengerBehavior != ChallengerBehavior.AB)
            {
                var challengerResult =
                RuleEngine.RunRule(
                    regId == this.ChallengerRegistrationId
                        ? this.RegistrationId
                        : this.ChallengerRegistrationId,  // if it's currently the challenger, run the champion, and visa versa
                    data.ToDataPairArray()
                );

                // Add the result of the other (challenger) rule to our dictionary:
                if (challengerResult is DataPair[])
                {
                    DataPair[] fromChallengerResult = challengerResult as DataPair[];
                    foreach (DataPair challengerData in fromChallengerResult)
                        returnData[challengerData.Name + "_Challenger"] = challengerData.OutputValue;
                }
                else
                    returnData.Add("Result_Challenger", challengerResult);
            }

            // Add the main (this) result to our dictionary
            if (results is DataPair[])
            {
                DataPair[] fromResults = results as DataPair[];
                foreach (DataPair data2 in fromResults)
                    returnData[data2.Name] = data2.OutputValue;
            }
            else
                returnData.Add("Result", results);

            // Written last, so it overwrites any rule output that has the same key.
            returnData[IS_CHALLENGER] = regId == this.ChallengerRegistrationId;
            return new ResultData("Done", returnData);
        }

        #region OutcomeScenarios

        /// <summary>
        /// Inherit and override to change this process or have different rule to look up childOutcomes
        /// </summary>
        /// <param name="scenarios"></param>
        /// <returns></returns>
        protected override OutcomeScenarioData[] ProcessOutcomeData(OutcomeScenarioData[] scenarios)
        {
            // When no scenarios are supplied, a single Done outcome carrying the logical output
            // description is substituted so the step still has a path, and the flag is cleared so
            // that validation warns.
            if (scenarios == null || scenarios.Length == 0)
            {
                hasValidOutcomeScenarios = false;
                scenarios = new OutcomeScenarioData[] 
                {
                    new OutcomeScenarioData("Done")
                    {
                        OutputData = new DataDescription[]
                        {
                            RuleUtilities.GetLogicalOutputDataDescription()
                        }
                    }
                };
            }
            else
            {
                hasValidOutcomeScenarios = true;
            }
            return base.ProcessOutcomeData(scenarios);
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Base scenarios go through ProcessChampionChallenger on every read.
                return ProcessChampionChallenger(base.OutcomeScenarios);
            }
        }

        #endregion

        [PropertyClassification(0, "Capture Audit History", new string[]{"Audit"} )]
        public bool CaptureRuleAuditHistory
        {
            get
            {
                return captureRuleAuditHistory;
            }
            set
            {
                captureRuleAuditHistory = value;
                // InputData is raised as changed as well, because it adds or drops the three audit
                // inputs depending on CaptureRuleAuditHistory.
                this.OnPropertyChanged("CaptureRuleAuditHistory");
                this.OnPropertyChanged("InputData");
            }
        }
        /// <summary>
        /// Passed to StartCapture as its last argument; it has an effect only when
        /// CaptureRuleAuditHistory is on, because StartRunningRule returns early otherwise.
        /// </summary>
        [PropertyClassification(0, "Capture Phrase Audit History", new string[] { "Audit" })]
        public bool CaptureRulePhraseAuditHistory
        {
            get
            {
                return captureRulePhraseAuditHistory;
            }
            set
            {
                captureRulePhraseAuditHistory = value;
                this.OnPropertyChanged("CaptureRulePhraseAuditHistory");
                this.OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        private bool captureRuleAuditHistory;

        [WritableValue]
        private bool captureRulePhraseAuditHistory;

        /// <summary>
        /// When auditing is on, appends three string inputs to a copy of the base inputs;
        /// StartRunningRule reads them back from the start data under the same names.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                if (CaptureRuleAuditHistory)
                {
                    List<DataDescription>  list = base.InputData.ToList();
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_ID));
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_NAME));
                    list.Add(new DataDescription(typeof(string), RULE_AUDIT_FOLDER_ID));
                    return list.ToArray();
                    }
                return base.InputData;
            }
        }

        /// <summary>
        /// These strings serve both as the declared input names and as the keys read from the start
        /// data.
        /// </summary>
        public static string RULE_AUDIT_ID = "Rule Audit Id";
        public static string RULE_AUDIT_NAME = "Rule Audit Name";
        public static string RULE_AUDIT_FOLDER_ID = "Rule Audit Folder Id";

        #region IElementLinkProvider Members

        /// <summary>
        /// Produces warnings only: one when the last outcome processing found no scenarios, and one
        /// when a fixed rule id is set with runtime selection off but no ElementRegistration with
        /// that id exists. The existence check queries the ORM on each call.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!hasValidOutcomeScenarios)
                issues.Add(new ValidationIssue(this, "No valid outcome scenarios found.", "", BreakLevel.Warning, "RegistrationId"));

            if (allowRuntimeSelection == false && string.IsNullOrEmpty(RegistrationId) == false &&
                new ORM<ElementRegistration>().Exists(RegistrationId, false, false) == false)
            {
                issues.Add(new ValidationIssue(this, $"Rule not found for id ={RegistrationId}", "", BreakLevel.Warning, "RegistrationId"));
            }
            return issues.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Reports a single StatementRule link to the configured rule, even when RegistrationId
            // is empty.
            return new[] { new ElementUsageData() { Role = ElementUsageRole.StatementRule, ToEntityId = this.RegistrationId } };
        }

        #endregion

        #region IStepWithDefaultEditor Members
        public virtual string DefaultEditorClass
        {
            get
            {
                // A pick-or-create editor is offered only while no rule is selected; once
                // RegistrationId is set, an empty class name is returned.
                if(string.IsNullOrWhiteSpace(RegistrationId))
                    return "Silverdark.Designers.Flows.Editors.PickRuleDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

                return string.Empty;
            }
        }


        public virtual DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }

        #endregion

        #region IStepWithDefaultHtmlEditor Members

        public string DefaultHtmlEditorClass { 
            get
            {
                if (string.IsNullOrWhiteSpace(RegistrationId))
                    return "$DP.Designers.Flows.CreateOrPickEditor";

                return string.Empty;
            }
        }

        /// <summary>
        /// While no rule is selected, the HTML editor receives an elementType pair naming Rule;
        /// after a rule is selected it receives no data.
        /// </summary>
        public DataPair[] GetDefaultHtmlEditorData()
        {
            if (string.IsNullOrWhiteSpace(RegistrationId))
                return new DataPair[]
                {
                    new DataPair("elementType", ElementType.Rule.ToString())
                };

            return new DataPair[0];
        }

        #endregion
    }
    /// <summary>
    /// This step will run a rule. Users may select a rule to be run when this step is used
    /// This step is expected to be used by the favorites functionality.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Run Rule", "Designer Entities", "Rules")]
    public sealed class RunRuleFlowStepForFavorites : RunRuleFlowStep
    {
        public RunRuleFlowStepForFavorites()
            : base()
        {
        }
        /// <summary>
        /// Returns the same editor class whatever RegistrationId holds, unlike the base, which
        /// returns an empty name once a rule is chosen.
        /// </summary>
        public override string DefaultEditorClass
        {
            get
            {
                return "Silverdark.Designers.Flows.Editors.CreateRuleDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }
    }
}
