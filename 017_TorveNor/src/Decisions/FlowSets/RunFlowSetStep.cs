/*
 * Defines a flow step that runs a chosen rule set or flow set, and builds the step's inputs and
 * outcome paths from that set's configuration. TemplateId holds the set's folder id. GetData loads
 * and caches the set's configuration, and GetDataDescriptions reads the set's declared flow inputs
 * from the folder's extension data. Both feed InputData, DefaultInputs and OutcomeScenarios. At
 * run time Start runs either one set, fixed or named by the "RuleSetId" input, or, in
 * champion/challenger mode, one or both of two sets whose outputs are merged under one done path.
 * Audit capture wraps each run when it is enabled, and OnComplete leaves a completion marker on
 * the top tracking data, which Start removes for the same tracking id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.validation.Rules;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Step placed in a flow to run a rule set. It also supplies its own validation issues, default
    /// input mappings and default shape.
    /// </summary>
    [Writable]
    [AutoRegisterStep("Run Flow/Rule Set", "Designer Entities", "Flows")]

    public class RunFlowSetStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, IDefaultInputMappingStep, IValidationSource, IAsyncStepComplete, IStepWithDefaultShapeSettings
    {
        #region property
        /// <summary>
        /// When true, the set's flow inputs are not declared as step inputs, and the
        /// "RuleFlowSetId" input is not added for Simple sets; see InputData.
        /// </summary>
        [WritableValue]
        internal bool AutoMapData { get; set; }

        /// <summary>
        /// Folder id of the chosen rule set. GetData, GetDataDescriptions and GetEntityActions read
        /// it directly.
        /// </summary>
        [WritableValue]
        private string templateId;

        /// <summary>
        /// Stored selection mode. The PickType getter ignores it and reports Pick while
        /// ShowPickType is false.
        /// </summary>
        [WritableValue]
        private ElementRegistrationPickType pickType;

        /// <summary>
        /// Folder id of the challenger set, used only in champion/challenger mode.
        /// </summary>
        [WritableValue]
        private string challengerRuleSet;

        [WritableValue]
        private ChallengerBehavior challengerBehavior;

        /// <summary>
        /// When false, StartRunningRule and EndRunningRule return at once and InputData declares no
        /// audit inputs.
        /// </summary>
        [WritableValue]
        private bool captureRuleAuditHistory;

        [WritableValue]
        private bool captureRulePhraseAuditHistory;

        /// <summary>
        /// Starts at 20. The ChallengerPercentage getter replaces any value outside 1..100 with 50.
        /// </summary>
        [WritableValue]
        private int challengerPercentage = 20;

        /// <summary>
        /// Names of the three standard inputs that InputData appends on every call. DefaultInputs
        /// pre-maps all three, plus the run description.
        /// </summary>
        public const string SHOW_SKIPPED_RULE_MSG = "Show Messages for Skipped Rules and Flows";
        public const string FLOW_SET_RUN_MODE = "Flow and Rule Set Run Mode";
        public const string FLOW_SET_KEY_DATE = "Date to Test for Rule Active Date";
        public const string RESULTS_FOLDER_SUFFIX = ".results_folder";

        public const string INTERCEPTOR_FLOW_SUFFIX = ".interceptor_flow";

        [PropertyHidden]
        public bool ShowPickType
        {
            // True while no configuration can be loaded, for example when TemplateId is empty, so
            // the selector shows before a set is chosen. A Simple set hides it.
            get
            {
                var flowSetData = GetData();
                if (flowSetData == null)
                {
                    return true;
                }
                return flowSetData.FlowSetType != FlowSetTemplateType.Simple;
            }
        }

        [PropertyClassification(2, "Selection Type", new string[] { "Rule Set Configuration" })]
        public virtual ElementRegistrationPickType PickType
        {
            get
            {
                // A hidden selector cannot leave Runtime or ChampionChallenger behaviour active. A
                // Simple set with a stored ChampionChallenger value still runs as one fixed set.
                if (!ShowPickType)
                {
                    return ElementRegistrationPickType.Pick;
                }
                return this.pickType;
            }
            set
            {
                // InputData depends on Runtime mode for the "RuleSetId" input, and
                // ShowChallengerPercentage depends on ChampionChallenger, so both are re-announced
                // along with PickType.
                this.pickType = value;
                this.OnPropertyChanged("PickType");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("ShowChallengerPercentage");
            }
        }

        [PropertyHiddenByValue("PickType",ElementRegistrationPickType.ChampionChallenger, false)]
        [PropertyClassification(4,"Challenger", new [] {"Rule Set Configuration" })]
        [FolderPickerEditor("Decisions.FlowSets.FlowSetTemplateFolderData", null, "Pick Flow Set Base", PickerFolderVisibility.Visible)]
        
        public virtual string ChallengerFlowSet
        {
            get
            {
                return this.challengerRuleSet;
            }
            set
            {
                // An equal value returns early, so a no-op assignment raises no change
                // notification.
                if (this.challengerRuleSet == value)
                    return;
                this.challengerRuleSet = value;
                OnPropertyChanged(nameof(ChallengerFlowSet));
            }
        }
        [PropertyHiddenByValue("PickType", ElementRegistrationPickType.ChampionChallenger, false)]
        [PropertyClassification(5, "Challenger Type", new [] {"Rule Set Configuration"})]
        public virtual ChallengerBehavior ChallengerBehavior
        {
            get
            {
                return this.challengerBehavior;
            }
            set
            {
                // The behaviour decides whether the percentage applies and whether
                // ProcessChampionChallenger adds "_Challenger" outputs, so the dependent
                // properties are re-announced.
                this.challengerBehavior = value;
                OnPropertyChanged("ChallengerBehavior");
                OnPropertyChanged("ShowChallengerPercentage");
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("OuputMapping");
                OnPropertyChanged("Outcomes");
            }
        }

        /// <summary>
        /// Outside champion/challenger mode the scenarios come back unchanged. Otherwise each
        /// scenario is rebuilt under the same exit name. Every output is kept, followed by a
        /// "_Challenger" twin unless the behaviour is AB, and a bool "IsChallenger" is appended
        /// last. For example, a "Done" path carrying FlowRuleSetResult becomes FlowRuleSetResult,
        /// FlowRuleSetResult_Challenger, IsChallenger, or just FlowRuleSetResult, IsChallenger
        /// under AB. These names match the keys Start writes into the merged outputs.
        /// </summary>
        protected OutcomeScenarioData[] ProcessChampionChallenger(OutcomeScenarioData[] scenarios)
        {
            if (this.PickType == ElementRegistrationPickType.ChampionChallenger)
            {
                List<OutcomeScenarioData> newScenarios = new List<OutcomeScenarioData>();

                // A null scenario array gives an empty result, and a scenario with null outputs
                // still gets its IsChallenger output.
                foreach (OutcomeScenarioData outcomeScenarioData in scenarios ?? new OutcomeScenarioData[0])
                {
                    List<DataDescription> dataDescriptionList = new List<DataDescription>();
                    foreach (DataDescription dataDescription in outcomeScenarioData.OutputData ?? new DataDescription[0])
                    {
                        dataDescriptionList.Add(dataDescription);
                        if (ChallengerBehavior != ChallengerBehavior.AB)
                        {
                            dataDescriptionList.Add(new DataDescription(dataDescription.Type, dataDescription.Name + "_Challenger", dataDescription.IsList, dataDescription.CanBeNull, dataDescription.CanBeNull));
                        }
                    }
                    dataDescriptionList.Add(new DataDescription(typeof(bool), "IsChallenger"));
                    newScenarios.Add(new OutcomeScenarioData(outcomeScenarioData.ExitPointName, dataDescriptionList.ToArray()));
                }

                return newScenarios.ToArray();
            }
            return scenarios;
        }

        [PropertyHidden]
        public bool ShowChallengerPercentage
        {
            get
            {
                // The percentage only drives sampling, which Start skips under OutputBoth. It is
                // therefore shown only in champion/challenger mode with another behaviour.
                return (this.PickType == ElementRegistrationPickType.ChampionChallenger && this.ChallengerBehavior != ChallengerBehavior.OutputBoth);
            }
        }

        [PropertyHiddenByValue("ShowChallengerPercentage", true, false)]
        [PropertyClassification(6, "Challenger Percentage", new[] { "Rule Set Configuration" })]
        public virtual int ChallengerPercentage
        {
            get
            {
                // Out-of-range values such as 0 or 150 are written back as 50, so the value handed
                // to SamplingRule stays within 1..100.
                if (this.challengerPercentage < 1 || this.challengerPercentage > 100)
                    this.challengerPercentage = 50;
                return this.challengerPercentage;
            }
            set
            {
                this.challengerPercentage = value;
                OnPropertyChanged(nameof(ChallengerPercentage));
            }
        }


        [PropertyClassification(0, "Rule Set", new [] {"Rule Set Configuration"})]
        [FolderPickerEditor("Decisions.FlowSets.FlowSetTemplateFolderData", null, "Pick Flow Set Base", PickerFolderVisibility.Visible)]
        [RequiredProperty("Flow/Rule Set is required")]
        [EmptyStringRule("Flow Set Base Must Be Set")]
        public string TemplateId
        {
            get { return this.templateId; }
            set
            {
                // Dropping the cached configuration makes the next GetData load the new set's
                // settings. InputData is re-announced because it is built from those settings.
                this.templateId = value;
                this.runtimeData = null;
                OnPropertyChanged("TemplateId");
                this.OnPropertyChanged("InputData");
            }
        }

        [PropertyHidden]
        public bool AbortOnException
        {
            get {
                // Reads the set's StopRuleSetOnException setting through the cached configuration.
                return GetData().StopRuleSetOnException;
            }
        }

        #endregion

        /// <summary>
        /// Runs the chosen set or sets synchronously inside a debug context, with audit capture
        /// around each run when enabled.
        /// </summary>
        public void Start(StepStartData data)
        {
            // Any FlowSetCompleteAction that OnComplete added for this tracking id is removed from
            // the top tracking data before the set runs again.
            AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            var FirstDone = trackingData.GetTopTrackingData().GetExecutionActions()?.OfType<FlowSetCompleteAction>().FirstOrDefault(a => a.FlowTrackingId == data.FlowTrackingID);
            if (FirstDone != null)
            {
                trackingData.GetTopTrackingData().RemoveExecutionAction(FirstDone);
            }
            
            // True when the containing flow's behaviour is RunFlowSetFlowBehavior. It is passed to
            // the engine and matches the single "Done" path that OutcomeScenarios offers in that
            // case.
            bool isRulesEngineFlowSet = this.Flow != null && this.Flow.GetFlowBehavior() is RunFlowSetFlowBehavior;

            using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
            {

                // Both runs in champion/challenger mode share one start time, so the time reported
                // for the second run includes the first run.
                DateTime startTime = DateTime.UtcNow;

                if (PickType == ElementRegistrationPickType.ChampionChallenger)
                {
                    bool challengerResult = false;
                    string donepathname = null;
                    string flowToRun;
                    string otherFlowToRun;

                    // Under OutputBoth no sampling is done and the champion, TemplateId, is
                    // primary. Otherwise SamplingRule, given the step id and the percentage,
                    // decides whether the challenger is primary for this run.
                    if (ChallengerBehavior != ChallengerBehavior.OutputBoth &&
                        new BoolSteps().SamplingRule(this.FlowStep.Id, this.ChallengerPercentage))
                    {
                        challengerResult = true;
                        flowToRun = this.ChallengerFlowSet;
                        otherFlowToRun = this.TemplateId;
                    }
                    else
                    {
                        flowToRun = this.TemplateId;
                        otherFlowToRun = this.ChallengerFlowSet;
                    }

                    Dictionary<string, object> outputs = null;
                    Dictionary<string, object> challengerOutputs = null;
                    try
                    {
                        // The step completes with the primary run's outputs and done path name.
                        // The final argument is false here, while the single-set branch passes
                        // true and does not call Done itself.
                        StartRunningRule(flowToRun, "",  data);
                        RuleSetEngine.RunRuleSet(flowToRun, isRulesEngineFlowSet, data, out outputs, out donepathname, null, false);
                    }
                    finally
                    {
                        // The finally block ends audit capture even when the engine throws, so a
                        // capture started above is closed either way.
                        EndRunningRule(flowToRun, "Rule Set Complete", DateTime.UtcNow.Subtract(startTime), data);
                    }

                    // AB runs only the primary set. Every other behaviour also runs the other set
                    // and ignores that run's done path.
                    if (ChallengerBehavior != ChallengerBehavior.AB)
                    {
                        try
                        {
                            StartRunningRule(otherFlowToRun, "",  data);
                            string other;
                            RuleSetEngine.RunRuleSet(otherFlowToRun, isRulesEngineFlowSet, data, out challengerOutputs,
                                out other, null, false);
                        }
                        finally
                        {
                            EndRunningRule(otherFlowToRun, "Rule Set Complete", DateTime.UtcNow.Subtract(startTime), data);
                        }
                        
                    }

                    // Keys follow ProcessChampionChallenger. A challenger output "Score" of 7 is
                    // stored as "Score_Challenger" = 7 beside the primary's own "Score".
                    outputs["IsChallenger"] = challengerResult;
                    if (challengerOutputs != null)
                    {
                        foreach (KeyValuePair<string, object> output in challengerOutputs)
                        {
                            outputs[output.Key + "_Challenger"] = output.Value;
                        }
                    }
                    // The step completes here only when the primary run reported a done path name.
                    if (donepathname != null)
                    {
                        FlowEngine.GetEngine(data.FlowTrackingID, true).Done(data.FlowTrackingID, data.StepTrackingID, new ResultData(donepathname, outputs));
                    }

                    
                }
                else
                {
                    // Pick mode runs TemplateId. Runtime mode replaces it with the "RuleSetId"
                    // input, which InputData declares only in that mode, and a missing or
                    // non-string input becomes null.
                    string flowId = this.TemplateId;

                    if (this.PickType == ElementRegistrationPickType.Runtime)
                        flowId = data["RuleSetId"] as string;

                    try
                    {
                        StartRunningRule(flowId, "", data);
                        Dictionary<string, object> outputs = null;
                        string donePathName = null;
                        // The final argument is true and there is no Done call here, unlike the
                        // champion/challenger branch.
                        RuleSetEngine.RunRuleSet(flowId, isRulesEngineFlowSet, data, out outputs, out donePathName, null, true);
                    } finally
                    {
                        EndRunningRule(flowId, "Rule Set Complete", DateTime.UtcNow.Subtract(startTime), data);

                    }
                }
            }
        }

        private string GetTemplateId(StepStartData data)
        {
            return TemplateId;
        }

        public bool IsAsync()
        {
            // Returns false, so the step reports itself as not asynchronous even though it
            // implements IAsyncStep.
            return false;
        }

        public void OnComplete(RunningStepData runningStepData, params ResultData[] resultData)
        {
            // Only sets with InterceptorRules enabled leave a FlowSetCompleteAction on the top
            // tracking data. Start removes it when the step starts again for that tracking id.
            if (this.GetData().InterceptorRules)
            {
                FlowEngine.GetTopFlowTrackingData(runningStepData.FlowTrackingId)
                    .AddExecutionAction(new FlowSetCompleteAction(runningStepData.FlowTrackingId));
            }
        }


        public virtual IInputMapping[] DefaultInputs
        {
            // Builds the mappings offered for a fresh step. It starts with constants for the
            // skipped-rule message (true) and the run mode (RunAll), and nulls for the key date
            // and run description. It then adds an automatic mapping for each set input that the
            // flow already supplies under the same name.
            get
            {
                List<IInputMapping> inputs = new List<IInputMapping>();
                inputs.AddRange(new IInputMapping[]
                    {
                        new ConstantInputMapping()
                        {
                            InputDataName = SHOW_SKIPPED_RULE_MSG,
                            Value = true
                        },
                        new ConstantInputMapping()
                        {
                            InputDataName = FLOW_SET_RUN_MODE,
                            Value = FlowSetRunMode.RunAll
                        },
                        new NullInputMapping()
                        {
                            InputDataName = FLOW_SET_KEY_DATE
                        },
                        new NullInputMapping()
                        {
                            InputDataName = RULE_SET_RUN_DESCRIPTION
                        }
                    });
                   
            // Without a FlowStep there is no flow data to match against, so only the four fixed
            // mappings are returned.
            if (FlowStep != null)
            {
                DataDescription[] sourceDataDescriptions =
                    FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, createMappings: false,
                        enforceReadOnly: true, includeFlowInputs: true);
                foreach (DataDescription targetDataDescription in GetDataDescriptions() ?? new DataDescription[0])
                {
                    DataDescription match;
                    try
                    {
                        // A failed lookup counts as no match instead of stopping the whole list.
                        match = DataUtilities.GetDataDescription(sourceDataDescriptions,
                            targetDataDescription.Name, DataDescriptionType.Read, true);
                    }
                    catch
                    {
                        match = null;
                    }
                    // A matching name is not enough. List-ness must agree, both types must be
                    // known, and SelveNo.IsAssignableFrom must accept the source type for the
                    // target. For example, flow data that is a list does not map to a single-value
                    // input of the same name.
                    if (match != null 
                        && match.IsList == targetDataDescription.IsList
                        && targetDataDescription.Type != null 
                        && match.Type != null && 
                        SelveNo.IsAssignableFrom(targetDataDescription.Type, match.Type))
                    {
                        // DataPath reuses the input's own name because the match was found under
                        // that name.
                        inputs.Add(new SelectValueInputMapping()
                        {
                            InputDataName = targetDataDescription.Name,
                            DataPath = targetDataDescription.Name
                        });
                    }
                }
            }

            return inputs.ToArray();
            }
        }

        [PropertyClassification(0, "Capture Audit History", new [] { "Audit" })]
        public bool CaptureRuleAuditHistory
        {
            get { return captureRuleAuditHistory; }
            // Toggling it re-announces InputData, which gains or loses the three audit inputs.
            set { captureRuleAuditHistory = value; this.OnPropertyChanged("CaptureRuleAuditHistory"); this.OnPropertyChanged(nameof(InputData)); }
        }

        [PropertyClassification(0, "Capture Phrase Audit History", new [] { "Audit"} )]
        public bool CaptureRulePhraseAuditHistory
        {
            get { return this.captureRulePhraseAuditHistory; }
            // Passed to StartCapture only when a new top-level capture begins. A run that joins an
            // existing capture does not use it.
            set { this.captureRulePhraseAuditHistory = value; this.OnPropertyChanged("CaptureRulePhraseAuditHistory"); this.OnPropertyChanged(nameof(InputData)); }
        }

        /// <summary>
        /// Input names that InputData declares when the set stores run result details.
        /// </summary>
        public const string RULE_SET_RUN_NAME = "RuleSetRunName";
        public const string RULE_SET_RUN_DESCRIPTION = "RuleSetRunDescription";

        /// <summary>
        /// With no active capture, this starts a top-level one named by the three audit inputs.
        /// With one already active, the run is recorded as a nested rule capture with the step's
        /// data, and an "AlreadyWasCapturing" flag is written into the data so EndRunningRule
        /// closes the nested capture instead of the whole one.
        /// </summary>
        private void StartRunningRule(string ruleSetId, string ruleSetName, StepStartData data)
        {
            if (!this.captureRuleAuditHistory) return;

            if (RuleAuditCapture.CurrentCapture == null)
            {
                RuleAuditCapture.StartCapture(
                    data[RULE_AUDIT_ID] as string,
                    data[RULE_AUDIT_NAME] as string,
                    data[RULE_AUDIT_FOLDER_ID] as string,
                    CaptureRulePhraseAuditHistory);
            }
            else
            {
                data["AlreadyWasCapturing"] = true;
                RuleAuditCapture.StartRuleCapture(ruleSetId, ruleSetName, "Rule Set", data.ToDataPairArray());
            }
        }

        private void EndRunningRule(string ruleSetId, string result, TimeSpan timeTaken, StepStartData data)
        {
            if (!this.captureRuleAuditHistory) return;

            // The flag set by StartRunningRule decides which capture to close. The result text is
            // passed for both result arguments.
            if (data.ContainsKey("AlreadyWasCapturing"))
            {
                RuleAuditCapture.EndRuleCapture(ruleSetId, result, result, null, timeTaken);
            }
            else
            {
                RuleAuditCapture.EndCapture();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Inputs are built in a fixed order: audit ids if capturing, "RuleSetId" in
                // Runtime mode, set-dependent inputs when a configuration loads, the set's flow
                // inputs unless AutoMapData is set, then the three standard inputs. For example, a
                // Runtime-mode step without audit, whose set has no extension type, no detail
                // storage and two flow inputs, declares RuleSetId, the two inputs and the three
                // standard ones.
                List<DataDescription> inputData = new List<DataDescription>();
                if (this.captureRuleAuditHistory)
                {
                    inputData.Add(new DataDescription(typeof(string), RULE_AUDIT_ID));
                    inputData.Add(new DataDescription(typeof(string), RULE_AUDIT_NAME));
                    inputData.Add(new DataDescription(typeof(string), RULE_AUDIT_FOLDER_ID));
                }

                if (this.PickType == ElementRegistrationPickType.Runtime)
                    inputData.Add(new DataDescription(typeof(string), "RuleSetId"));
                if (GetData() != null)
                {
                    if (GetData().FlowSetType == FlowSetTemplateType.Simple && !this.AutoMapData)
                    {
                        inputData.Add(new DataDescription(typeof(string), "RuleFlowSetId"));
                    }

                    if (!string.IsNullOrEmpty(GetData().ResultExtensionType))
                    {
                        // The extension type is looked up by full name, and the input is left out
                        // when the lookup returns null.
                        Type t = TypeUtilities.FindTypeByFullName(GetData().ResultExtensionType, true);
                        if (t != null)
                        {
                            inputData.Add(new DataDescription(t, RESULT_DATA_EXTENSION));
                        }
                    }

                    if (GetData().ResultDetailStorage != RunResultDetails.None)
                    {
                        inputData.Add(new DataDescription(typeof(string), RULE_SET_RUN_NAME));
                        inputData.Add(new DataDescription(typeof(string), RULE_SET_RUN_DESCRIPTION));
                    }
                }
                if (!this.AutoMapData)
                {
                    inputData.AddRange(this.GetDataDescriptions());
                }
                inputData.Add(new DataDescription(typeof(bool), SHOW_SKIPPED_RULE_MSG));
                inputData.Add(new DataDescription(typeof(FlowSetRunMode), FLOW_SET_RUN_MODE));
                inputData.Add(new DataDescription(typeof(DateTime), FLOW_SET_KEY_DATE));

                return inputData.ToArray();
            }
        }

        RuleSetConfigurationData runtimeData;

        /// <summary>
        /// The configuration is cached after the first load that succeeds. Changing TemplateId
        /// clears the cache, so the next read loads the newly chosen set's configuration. A null
        /// result is not cached.
        /// </summary>
        private RuleSetConfigurationData GetData()
        {
            if (runtimeData != null)
                return runtimeData;
            // An empty id returns null without caching, which makes ShowPickType true and makes
            // InputData skip the set-dependent inputs.
            if (string.IsNullOrEmpty(templateId))
                return null;
            runtimeData = RuleSetUtility.GetData(this.TemplateId);
            return runtimeData;
        }


        private static ORM<Folder> orm = new ORM<Folder>();

        private static ORM<Folder> folderORM = new ORM<Folder>();

        /// <summary>
        /// Names of the audit inputs that StartRunningRule reads and InputData declares.
        /// </summary>
        public static string RULE_AUDIT_ID = "Rule Audit Id";
        public static string RULE_AUDIT_NAME = "Rule Audit Name";
        public static string RULE_AUDIT_FOLDER_ID = "Rule Audit Folder Id";

        /// <summary>
        /// Extra exit path names that OutcomeScenarios adds when the set enables them.
        /// </summary>
        public static string ALL_TRUE_PATH = "All True";
        public static string ALL_FALSE_PATH = "All False";

        /// <summary>
        /// Input name for the value whose type comes from the set's ResultExtensionType.
        /// </summary>
        public static string RESULT_DATA_EXTENSION = "ResultDataExtension";

        /// <summary>
        /// Output names for the per-outcome lists that OutcomeScenarios adds when the set enables
        /// them. Each is a list of the set's return type.
        /// </summary>
        public static string FALSE_LIST_NAME = "False Results";
        public static string ERROR_LIST_NAME = "Error Results";
        public static string NORESULT_LIST_NAME = "No Results";
        public static string NOT_RUN_LIST_NAME = "Not Run Results";
        public static string TRUE_LIST_NAME = "True Results";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Every path carries the same output data, built from the set's configuration, and
                // the finished scenarios then pass through ProcessChampionChallenger.
                List<DataDescription> dataForOutput = new List<DataDescription>();
                RuleSetConfigurationData data = GetData();

                if (data != null)
                {
                    // Sets with data-change flows or interceptor rules pass their flow inputs back
                    // out as outputs.
                    if (data.DataChangeFlows || data.InterceptorRules)
                    {
                        dataForOutput.AddRange(this.GetDataDescriptions());
                    }
                    // Without a ReturnType no result outputs are declared, including the optional
                    // lists. GetValidationIssues reports this case.
                    if (GetData().ReturnType != null)
                    {
                        dataForOutput.Add(new DataDescription(type: (DecisionsType) new QuameVex(GetData().ReturnType),
                            name: "FlowRuleSetResult", isList: true));
                        // Scoring sets add a decimal "Score" output beside the result list.
                        if (GetData().UsageType == FlowSetTemplateUsage.Scoring)
                        {
                            dataForOutput.Add(new DataDescription(type: (DecisionsType)new QuameVex(typeof(decimal)),
                                name: "Score"));
                        }

                        if (data.OutputFalseList)
                        {
                            dataForOutput.Add(new DataDescription(type: (DecisionsType)new QuameVex(GetData().ReturnType),
                                name: FALSE_LIST_NAME, isList: true));
                        }

                        if (data.OutputTrueList)
                        {
                            dataForOutput.Add(new DataDescription(type: (DecisionsType)new QuameVex(GetData().ReturnType),
                                name: TRUE_LIST_NAME, isList: true));
                        }

                        if (data.OutputErrorList)
                        {
                            dataForOutput.Add(new DataDescription(type: (DecisionsType)new QuameVex(GetData().ReturnType),
                                name: ERROR_LIST_NAME, isList: true));
                        }

                        if (data.OutputNoResultList)
                        {
                            dataForOutput.Add(new DataDescription(type: (DecisionsType)new QuameVex(GetData().ReturnType),
                                name: NORESULT_LIST_NAME, isList: true));
                        }

                        if (data.OutputNotRunList)
                        {
                            dataForOutput.Add(new DataDescription(
                                type: (DecisionsType)new QuameVex(GetData().ReturnType), name: NOT_RUN_LIST_NAME,
                                isList: true));
                        }
                       
                    }
                }
                
                 
                List<string> scenarios = new List<string>();
                // Inside a Rules Engine Flow Set the step only has one path
                RuleSetConfigurationData fsconfigdata = GetData();
                // Path names come from the configuration only outside a Rules Engine flow set.
                if (this.Flow != null && this.Flow.GetFlowBehavior() is RunFlowSetFlowBehavior)
                {
                    scenarios.Add("Done");
                    
                }
                else if (fsconfigdata != null)
                {
                    // A null DonePathName falls back to "Done".
                    scenarios.Add(fsconfigdata.DonePathName ?? "Done");
                    if (fsconfigdata.AllFalsePath)
                    {
                        scenarios.Add(ALL_FALSE_PATH);
                    }

                    if (fsconfigdata.AllTruePath)
                    {
                        scenarios.Add(ALL_TRUE_PATH);
                    }

                    if (!ArrayUtilities.IsEmpty(fsconfigdata.DefinedOutcomePaths))
                    {
                        scenarios.AddRange(fsconfigdata.DefinedOutcomePaths);
                    }
                }
                else
                {
                    scenarios.Add("Done");
                }

                // Distinct drops repeated names. For example, a DonePathName of "All True"
                // together with AllTruePath yields one "All True" path, not two.
                return this.ProcessChampionChallenger(scenarios.Distinct().Select(o => new OutcomeScenarioData(o, dataForOutput.ToArray())).ToArray());
            }
        }

        public DataDescription[] GetDataDescriptions()
        {
            // Reads the set's declared flow inputs from the FlowSetTemplateFolderData extension of
            // the folder named by templateId. A null id, a missing folder, other extension data or
            // an empty input list all give an empty array.
            if (templateId != null)
            {
                Folder folder = folderORM.Fetch(templateId);
                if (folder != null)
                {
                    FlowSetTemplateFolderData fsData = folder.ExtensionData as FlowSetTemplateFolderData;
                    if (ArrayUtilities.IsNotEmpty(fsData?.FlowInputs))
                    {
                        return fsData.FlowInputs.Select(d=>d.ToDataDescription()).ToArray();
                    }
                }
            }

            return new DataDescription[0];
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // An empty TemplateId skips the folder checks but still gets the return-type issue,
            // because GetData then returns null. An existing folder with another behaviour is
            // flagged, as is a configuration without a ReturnType.
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!string.IsNullOrEmpty(this.TemplateId))
            {
                Folder f = new ORM<Folder>().Fetch(this.TemplateId);
                if (f == null)
                {
                    issues.Add(new ValidationIssue(this, "Flow Set Base Folder Not Set"));
                }
                else if (!(f.GetFolderBehavior() is FlowSetTemplateFolderBehavior))
                {
                    issues.Add(new ValidationIssue(this, "Flow Set Base Is Not Flow Set Template Folder"));
                }
            }
            if (GetData()?.ReturnType == null)
            {
                issues.Add(new ValidationIssue(this,"Rule set is not providing a return type.  Check rule set."));
            }
            return issues.ToArray();
        }

        public string GetEntityShortName()
        {
            return "Rule Set Step";
        }

        public string GetEntityDescription()
        {
            return "Rule Set Step";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // With a set chosen, the only action opens its folder in a new window. Without one,
            // the action opens a "Create Rule Set" editor seeded with the flow's readable data
            // names, constants excluded. CreateRuleSet handles the save.
            if (!string.IsNullOrEmpty(templateId))
            {
                return new BaseActionType[]
                {
                    new NavigateToFolderAction("Open Rule Set", null, null, this.templateId)
                        {NavigationType = TorveNor.ServiceLayer.Actions.Common.NavigateType.NewWindow}
                };
            }

            string[] availableDataNames = FlowUtilities.GetDataDescriptionsForStep(FlowStep, DataDescriptionType.Read, true)
                .Where(d => !Flow.IsConstantName(d.Name))
                .Select(d => d.Name)
                .ToArray();
            // The new set is offered the folder of the flow's source entity, or null when the flow
            // has no source.
            CreateRuleSetObject createRuleSetObject = new CreateRuleSetObject(null, this.Flow.Source?.EntityFolderID, availableDataNames, this);

            return new BaseActionType[]
            {
                new EditProviderAction("Create Rule Set", null, new ReflectionContextProvider(createRuleSetObject), this.CreateRuleSet)
                {
                    OkActionName = "CREATE RULE SET",
                    CancelActionName = null
                }
            };
        }

        private void CreateRuleSet(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Acts only on a saved edit. It creates a flow-set template folder under the chosen
            // parent and points TemplateId at it, which also clears the cached configuration. It
            // then gives the folder fresh extension data with the selected inputs, saves it and
            // raises an "__editors" change.
            if (args.Result == EditCompleteType.Saved)
            {
                ReflectionContextProvider provider = sender as ReflectionContextProvider;
                if (provider.Target is CreateRuleSetObject newRuleSetObject)
                {
                    // A new GUID is passed as the folder id argument. The returned string is what
                    // TemplateId stores and what the folder is then fetched by.
                    string name = FolderService.Instance.CreateSubFolder(UserContextHolder.GetRootUserContext(),
                        Guid.NewGuid().ToString(), newRuleSetObject.Name, typeof(FlowSetTemplateFolderBehavior).FullName,
                        newRuleSetObject.InFolderId);
                    this.TemplateId = name;
                    Folder f = FolderService.Instance.GetByID(new SystemUserContext(), name);
                    // The rule set's settings and inputs live in its folder's extension data; a
                    // new rule set starts with the defaults, stored with the inputs set below.
                    f.ExtensionData = new FlowSetTemplateFolderData();
                    if (ArrayUtilities.IsNotEmpty(newRuleSetObject.SelectedData))
                    {
                        FlowSetTemplateFolderData data = f.GetExtensionData<FlowSetTemplateFolderData>();
                        List<FlowInputDataDescription> setInputs = new List<FlowInputDataDescription>();
                        // Only flow data whose name the user selected becomes an input, keeping
                        // its name, list flag, nullability and type.
                        Array.ForEach(FlowUtilities.GetDataDescriptionsForStep(FlowStep, DataDescriptionType.Read, true).Where(ddd => newRuleSetObject.SelectedData.Contains(ddd.Name)).ToArray(), i =>
                        {
                            setInputs.Add(new FlowInputDataDescription(i.Name, i.IsList, i.CanBeNull, i.Type));
                        });
                        data.FlowInputs = setInputs.ToArray();
                    }
                    FolderService.Instance.Save(new SystemUserContext(), f);

                    OnPropertyChanged("__editors");
                }


            }
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                // Shape used when the step is first placed: a 150 by 122 rule-set shape with a
                // 24-pixel rule image at 60 opacity, a green border and a pale green fill.
                return new FlowStepShapeSettings()
                {
                    ShapeType = FlowStepShapeType.RuleSet,
                    HasImage = true,
                    ImageWidth = 24,
                    ImageHeight = 24,
                    ImageOpacity = 60,
                    Image = new ImageInfo()
                    {
                        ImageId = "flow step images|rule.svg",
                        ImageType = ImageInfoType.StoredImage
                    },
                    ShapeSettings = new FlowStepCustomShapeSettings()
                    {
                        BorderColor = new DesignerColor()
                        {
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#73C373"
                        },
                        BackgroundColor = new DesignerColor()
                        {   
                            Type = ThemeGradientType.SolidColor,
                            ColorName = "#EAFFE5"
                        }
                    },
                    Width = 150,
                    Height = 122,
                    

                };
            }
        }
    }
}
