using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Tracking.TrackingData;
using TorveNor.Design.Flow.Service.Tracking.TrackingData.TrackingEvents;
using TorveNor.Design.Flow.Service.Tracking.TrackingData.TrackingEvents.RuleEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using TorveNor.Utilities.Profiler.HeartbeatMetrics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The main entry point for running rules.
    /// </summary>
    public static class RuleEngine
    {
        /// <summary>
        /// ThreadStatic fields keep their default on every new thread, so these flags and the
        /// observer must be set on the thread that runs the rule.
        /// </summary>
        [ThreadStatic]
        internal static bool IsDebugging;

        /// <summary>
        /// Directs all rule execution to group in Any groups to juest run all pathways instead of stopping at the first true result. 
        /// </summary>
        [ThreadStatic]
        internal static bool RunAllPhrases;

        /// <summary>
        /// Provides a callback to the execution start of all rules.
        /// </summary>
        [ThreadStatic]
        public static IRuleEngineObserver RuleEngineObserver;

        #region Services
        static List<IRuleEngineImplementation> ruleEngines = new List<IRuleEngineImplementation>();

        /// <summary>
        /// Adds a RuleEngine Implementation. Used to start rules using external sources.
        /// </summary>
        /// <param name="ruleEngine"></param>
        public static void AddRuleEngineLoader(IRuleEngineImplementation ruleEngine)
        {
            ruleEngines.Add(ruleEngine);
        }

        public static void AddInitialData(FlowStateData data)
        {

        }

        public static void RuleStarted(Rule rule)
        {
        }

        internal static Log log = new Log("Rule Engine");

        public static string DebuggingId
        {
            get
            {
                return string.Empty;
            }
        }

        internal static Rule LoadRuleByID(string ruleId, bool returnNewOnEmptyConfiguration)
        {
            // Loaders are tried in registration order and the first non-null rule wins; the list
            // is static and shared by all threads without locking.
            foreach (IRuleEngineImplementation engine in ruleEngines)
            {
                Rule rule = engine.LoadRule(ruleId);
                if (rule != null) return rule;
            }

            // A rule no loader can supply throws, so callers never receive null from here.
            throw new Exception("Rule Not Found " + ruleId);
        }

        private static void SendRuleStepExecutingEvent(string ruleId, string ruleTrackingId, RuleStep step, FlowStateData data)
        {
        }

        private static void SendRuleStepExecutedEvent(string ruleId, string ruleTrackingId, RuleStep step, FlowStateData data, bool result, bool beyondThePath)
        {
        }

        private static void SendRuleExceptionEvent(string ruleId, string ruleTrackingId, Exception ex)
        {
        }

        private static void SendRuleStepExceptionEvent(string ruleId, string ruleTrackingId, string ruleStepId, Exception ex)
        {
        }

        private static void SendRuleCompletedEvent(string ruleId, Rule rule, DataPair[] inputData, int executionTime, string ruleTrackingId, string lastRuleStepId, bool result, object value)
        {
        }

        /// <summary>
        /// Retrieves information about the current executing rule
        /// </summary>
        /// <returns></returns>
        private static RuleConstantData GetRuleConstantData()
        {
            return new RuleConstantData("", "", "");
        }
        #endregion

        #region Run Rule with optional Tracking
        public static object RunRule(string ruleId)
        {
            return RunRule(ruleId, (DataPair[])null);
        }
        public static object RunRule(string ruleId, DataPair[] inputData)
        {
            return RunRule(ruleId, inputData, (string)null);
        }
        public static object RunRule(string ruleId, string ruleTrackingId)
        {
            return RunRule(ruleId, (DataPair[])null, ruleTrackingId);
        }
        /// <summary>
        /// Takes in rule id and data. Runs all phrases a Truth Table.
        /// </summary>
        /// <param name="ruleId"></param>
        /// <param name="inputData"></param>
        /// <param name="ruleTrackingId"></param>
        /// <returns></returns>
        public static object[] RunTruthTableForMultipleResults(string ruleId, DataPair[] inputData, string ruleTrackingId)
        {
            TruthTableResult[] truthTableResults = RunTruthTable(ruleId, inputData, ruleTrackingId);
            // A null entry maps to a null value so positions stay aligned with the results array.
            return truthTableResults?.Select(r => r == null ? null : r.Value).ToArray() ?? new object[0];
        }
        public static TruthTableResult[] RunTruthTable(string ruleId, DataPair[] inputData, string ruleTrackingId)
        {
            // Duplicate input names are rejected up front because the input dictionary is keyed by
            // name.
            string[] duplicates = DataUtilities.GetDuplicateValues(inputData);
            if (duplicates.Length > 0)
            {
                throw new BusinessRuleException("Duplicate values in rule execution: " + String.Join(", ", duplicates));
            }

            Rule rule = LoadRuleByID(ruleId, false);

            // LoadRuleByID throws rather than returns null when no loader has the rule, so this
            // check mainly rejects rules that are not truth tables.
            if (rule == null || !rule.IsTruthTable)
                throw new Exception("Not a truth table");

            // Invalid, disabled and out-of-date rules only log a warning and are still executed.
            if (rule.InvalidWhenLoaded)
                log.WarnFilteredForDuplicates("Rule: {0} is invalid when being executed", rule.Name);

            if (rule.disabled)
                log.WarnFilteredForDuplicates("Rule {0} is disabled but is still being called", rule.Name);

            if (!rule.IsValidPerDates(DateUtilities.FastNow()))
                log.WarnFilteredForDuplicates("Rule {0} is not valid because it is out of date range", rule.Name);

            if (log.IsInfoEnabled)
            {
                log.Info("[Starting Truth Table] " + rule.Name);
            }

            using (ProfilerService.StartProfile(ProfilerType.Rule, rule.Name))
            {
                CaptureHeartbeat.CurrentCaptureData.NumberOfRuleExecutions++;

                RuleStarted(rule);

                // Input Data
                FlowStateData data = new FlowStateData(inputData?.Where(dp => dp != null).ToDictionary(dp => dp.Name, dp => dp.OutputValue) ?? new Dictionary<string, object>());
                data.Add("Flow Data", GetRuleConstantData()); // always add rule constant data
                AddInitialData(data);

                rule.GetRuleBehavior().ProcessInputValues(rule, data);

                RuleStep rootStep = rule.GetRootStep();

                // A truth table must be an All root holding one Any group whose All children are
                // the rows; any other shape throws.
                if (rootStep == null || rootStep.StepType != RuleStepType.AllGroup)
                    throw new InvalidOperationException("No root step found.");

                RuleStep anyGroup = rule.GetStepsByParentId(rootStep.Id).FirstOrDefault();

                if (anyGroup == null || anyGroup.StepType != RuleStepType.AnyGroup)
                    throw new InvalidOperationException("Invalid rule structure.");

                List<RuleStep> truePaths = new List<RuleStep>();

                // Every row is evaluated independently, so several rows can match and each true
                // row contributes its end step.
                foreach (RuleStep rowGroup in rule.GetStepsByParentId(anyGroup.Id, RuleStepType.AllGroup))
                {
                    RuleStep endStep = null;

                    // Run any to see if any step returns true.
                    bool result = RuleEngine.RunAllStep(rule, rowGroup, ruleId, ruleTrackingId, data, out endStep);

                    if (result && endStep != null)
                        truePaths.Add(endStep);
                }

                List<TruthTableResult> truthTableResults = new List<TruthTableResult>();

                foreach (RuleStep endStep in truePaths)
                {
                    Object result = endStep.GetMappedOutputValue(data, true);
                    // Matching rows with a null mapped output are left out of the results but
                    // still run their actions.
                    if (result != null)
                        truthTableResults.Add(new TruthTableResult { RowStepId = endStep.ParentGroupId, Value = result });

                    if (rule.RuleType == RuleType.ActionRule)
                    {
                        RunStepActions(ruleId, ruleTrackingId, rule, data, true, endStep);
                    }
                }

                return truthTableResults.ToArray();
            }
        }
        public static object RunRule(string ruleId, DataPair[] inputData, string ruleTrackingId)
        {
            string[] duplicates = DataUtilities.GetDuplicateValues(inputData);
            if (duplicates.Length > 0)
            {
                throw new BusinessRuleException("Duplicate values in rule execution: " + String.Join(", ", duplicates));
            }

            Rule rule = LoadRuleByID(ruleId, false);

            return RuleEngine.RunRule(rule, inputData, ruleTrackingId);
        }

        /// <summary>
        /// Runs a rule instance. If the rule instance output is dependent on the output end step, Run
        /// Tr
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="inputData"></param>
        /// <param name="ruleTrackingId"></param>
        /// <returns></returns>
        public static object RunRule(Rule rule, DataPair[] inputData, string ruleTrackingId)
        {
            return RunRuleWithOutcomeAndRuleEvaluation(rule, inputData, ruleTrackingId).Item2;
        }

        /// <summary>
        /// Runs a rule instance. If the rule instance output is dependent on the output end step, Run
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="inputData"></param>
        /// <param name="ruleTrackingId"></param>
        /// <returns></returns>
        public static Tuple<bool?, object> RunRuleWithOutcomeAndRuleEvaluation(Rule rule, DataPair[] inputData, string ruleTrackingId)
        {
            try
            {
                bool wasUnitTesting = FlowEngine.IsUnitTesting();

                // Runs without a tracking id get a fresh one so their events can still be grouped.
                if (string.IsNullOrWhiteSpace(ruleTrackingId))
                {
                    ruleTrackingId = Guid.NewGuid().ToString();
                }

                if (log.IsInfoEnabled)
                {
                    log.Info("[Starting Rule] " + rule.Name);
                }

                if (rule.InvalidWhenLoaded)
                    log.WarnFilteredForDuplicates("Rule: " + rule.Name + " is invalid when being executed");

                if (rule.disabled)
                    log.WarnFilteredForDuplicates("Rule {0} is disabled but is still being called", rule.Name);

                if (!rule.IsValidPerDates(DateUtilities.FastNow()))
                    log.WarnFilteredForDuplicates("Rule {0} is not valid because it is out of date range", rule.Name);

                // update input data to match the input data definition, in case values have defaults that were not passed in
                if (!ArrayUtilities.IsEmpty(rule.InputData))
                {
                    // From here on inputData is never null, so the lookups below can run on it
                    // directly.
                    if (inputData == null) inputData = new DataPair[0];

                    FlowStateData data = new FlowStateData(inputData);

                    foreach (DataDescription dataDescription in rule.InputData)
                    {
                        // A default is filled in both when the input is missing and when it was
                        // passed with a null value.
                        if (inputData.FirstOrDefault(f => f.Name == dataDescription.Name) == null ||
                            inputData.FirstOrDefault(f => f.Name == dataDescription.Name).OutputValue == null)
                        {
                            // Only inputs that have a mapping on the data override step get a
                            // default; other missing inputs stay missing.
                            if (rule.GetDataOverrideStep()
                                .InputMapping.FirstOrDefault(im => im.InputDataName == dataDescription.Name) != null)
                            {
                                object val = rule.GetDataOverrideStep()
                                    .InputMapping.FirstOrDefault(im => im.InputDataName == dataDescription.Name)
                                    .GetInputValue(rule.GetDataOverrideStep().WrappedStep as IDataConsumer, data,
                                        new QuameVex(typeof(string)), false, dataDescription.Name, null);
                                DataPair dp = inputData.FirstOrDefault(f => f.Name == dataDescription.Name);
                                // A new pair is appended when the name was absent; an existing
                                // pair with a null value is updated in place, which changes the
                                // caller's DataPair object.
                                if (dp == null)
                                {
                                    dp = new DataPair(dataDescription.Name, val);
                                    inputData = inputData.Concat(new DataPair[]{dp}).ToArray();
                                }
                                else
                                {
                                    dp.OutputValue = val;
                                }
                            }
                        }
                    }
                }

                DateTime startTime = DateTime.UtcNow;

                // Read once so the same observer gets the start and end callbacks for this run.
                IRuleEngineObserver observer =
                    RuleEngineObserver; // Cache this so that we aren't doing a lot of ThreadStatic calls

                using (ProfilerService.StartProfile(ProfilerType.Rule, rule.Name))
                {
                    CaptureHeartbeat.CurrentCaptureData.NumberOfRuleExecutions++;
                    RuleStarted(rule);

                    // Input Data
                    FlowStateData data = new FlowStateData(inputData?.Where(dp => dp != null).ToDictionary(dp => dp.Name, dp => dp.OutputValue) ?? new Dictionary<string, object>());
                    // Added after the caller's inputs, so a caller value named "Flow Data" would
                    // clash here.
                    data.Add("Flow Data", GetRuleConstantData()); // always add rule constant data
                    AddInitialData(data);

                    rule.GetRuleBehavior().ProcessInputValues(rule, data);

                    if (observer != null)
                    {
                        observer.RuleStartedExecution(rule, data);
                    }

                    // The root is the first non-null step with no parent group id; a rule whose
                    // Steps is null or has no such step fails below.
                    RuleStep rootStep = rule.Steps?.FirstOrDefault(step => step != null && string.IsNullOrEmpty(step.ParentGroupId));

                    if (rootStep == null)
                        throw new InvalidOperationException("No root step found.");

                    // Decision Step is handled by the current behavior and can return true, false, or null depending upon the behavior output type.
                    // toggling the truth table setting will revert to a strictly true or false value for rawTruthTableResult.
                    // rawResult is the overall outcome if the decision's result, truthTableResult can be overridden by truth table rules.
                    bool rawResult; // raw truth value, depicting how the decision step evaluated
                    RuleStep endStep;
                    if (rootStep.StepType == RuleStepType.Step)
                    {
                        // The root may itself be a single step, and then it is also the end step
                        // for output mapping and actions.
                        rawResult = RunStep(rule, rootStep, rule.Id, ruleTrackingId, data, false, RuleEngineObserver);
                        endStep = rootStep;
                    }
                    else if (rootStep.StepType == RuleStepType.AllGroup)
                    {
                        rawResult = RunAllStep(rule, rootStep, rule.Id, ruleTrackingId, data,
                            out endStep, false);
                    }
                    else if (rootStep.StepType == RuleStepType.AnyGroup)
                    {
                        rawResult = RunAnyStep(rule, rootStep, rule.Id, ruleTrackingId, data,
                            out endStep, false);
                    }
                    else
                    {
                        throw new InvalidOperationException("Unknown root step type.");
                    }

                    bool? decisionResult = null;

                    object output;
                    if (rawResult)
                    {
                        // A true result with no end step is accepted only when the rule has at
                        // most one step, such as an empty All root; any larger tree must name an
                        // end step or the next branch throws.
                        if (endStep == null && (rule.Steps == null || rule.Steps.Length <= 1))
                        {
                            // output the rule's output value when true
                            output = rule.SetOutputValueForEndSteps ? rule.GetOutputTrueValue(data) : true;

                            decisionResult = true;
                        }
                        else
                        {
                            if (endStep == null)
                                throw new InvalidOperationException("TRUE result obtained without any end step.");

                            // output the rule's output value when true
                            // if the rule is a truth table, output the result of the end step instead of the rule's output value
                            output = rule.IsTruthTable ? rawResult : rule.GetOutputTrueValue(data);

                            // output the end step's output value
                            // but check if the rule is using itself instead.
                            if (rule.SetOutputValueForEndSteps)
                                output = endStep.GetMappedOutputValue(data, output);

                            decisionResult = true;
                        }
                    }
                    else
                    {
                        // output the false rule output value
                        output = rule.GetOutputFalseValue(data);
                        decisionResult = false;
                    }

                    // don't run actions if it's the test process
                    if (rule.CanRunAction)
                    {
                        if (!FlowEngine.IsUnitTesting() || rule.RunActionsInUnitTests)
                        {
                            // true actions will be run if we are in a truth table and any step in it was true
                            RunStepActions(rule.Id, ruleTrackingId, rule, data, rawResult, endStep);
                        }
                    }

                    // Unit-testing mode started by something inside this run is ended here, but
                    // only if it was not already on when the rule began.
                    if (!wasUnitTesting && FlowEngine.IsUnitTesting())
                        FlowEngine.EndUnitTesting(); // Stop unit testing after we start a subflow.

                    TimeSpan executionDuration = DateTime.UtcNow.Subtract(startTime);

                    SendRuleCompletedEvent(rule.Id, rule, inputData,
                        (int) executionDuration.TotalMilliseconds, ruleTrackingId, endStep == null
                            ? String.Empty
                            : endStep.Id, rawResult, output);

                    if (observer != null)
                    {
                        observer.RuleEndedExecution(rule, data, rawResult, output, executionDuration);
                    }

                    return new Tuple<bool?, object>(decisionResult, output);
                }
            } catch (Exception e)
            {
                // Debug exception events are sent only in debugging mode; the observer is always
                // told, and the original exception is then rethrown with its stack kept.
                if (IsDebugging)
                    SendRuleExceptionEvent(rule.Id, ruleTrackingId, e);

                IRuleEngineObserver observer = RuleEngineObserver;
                if (observer != null)
                {
                    observer.RuleException(rule, e);
                }

                throw;
            }
        }

        private static void RunStepActions(string ruleId, string ruleTrackingId, Rule rule, FlowStateData startData, bool rawResult, RuleStep endStep)
        {
            // method to retrieve actions in the same step the same as how output values are:
            // use the parent step's true/false actions if given
            // if not given (or null) go back further to the root step for these actions

            RuleStep parent = null;

            if (endStep != null)
            {
                //make sure this true/false end step is resolved through its All group parent step before asking for the parent
                parent = rule.GetStepById(endStep.ParentGroupId);
                if (parent != null && parent.StepType != RuleStepType.AllGroup) parent = null;
            }

            RuleStep root = rule.GetRootStep();
            if (root.StepType != RuleStepType.AllGroup) root = null;

            RuleStep[] actions = null;

            if (rawResult)
            {
                if (parent != null)
                    actions = parent.TrueActions;
                // An empty or missing action list on that group falls back to the root All group's
                // actions for the same outcome.
                if ((actions == null || actions.Length == 0) && root != null)
                    actions = root.TrueActions;
            }
            else
            {
                if (parent != null)
                    actions = parent.FalseActions;
                if ((actions == null || actions.Length == 0) && root != null)
                    actions = root.FalseActions;
            }

            if (actions != null && actions.Length > 0)
            {
                foreach (RuleStep actionStep in actions)
                {
                    // Null entries in the action list are skipped rather than failing the whole
                    // run.
                    if (actionStep == null)
                    {
                        continue;
                    }
                    using (var debugContext = DebugRuleContext.CreateDebugRuleContext(DebuggingId))
                    {
                        // Actions run against the rule's shared data, so values they set are
                        // visible to later actions.
                        actionStep.Run(ruleId, ruleTrackingId, startData);
                    }
                }
            }
        }

        /// <summary>
        /// Runs a single step and all the child steps under it recursivly based on the output of the parent step.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="step"></param>
        /// <param name="ruleId"></param>
        /// <param name="ruleTrackingId"></param>
        /// <param name="data"></param>
        /// <param name="beyondThePath"></param>
        /// <returns></returns>
        private static bool RunStep(Rule r, RuleStep step, string ruleId, string ruleTrackingId, FlowStateData data, bool beyondThePath = false, IRuleEngineObserver observer = null)
        {
            if (step == null) throw new ArgumentNullException("step");
            if (data == null) throw new ArgumentNullException("data");

            try
            {
                if (observer != null)
                {
                    observer.RuleStepStarted(r, data, step);
                }

                bool result = false;

                if (IsDebugging)
                {
                    SendRuleStepExecutingEvent(ruleId, ruleTrackingId, step, data);

                    result = step.Run(ruleId, ruleTrackingId, data);

                    SendRuleStepExecutedEvent(ruleId, ruleTrackingId, step, data, result, beyondThePath);
                }
                else
                {
                    result = step.Run(ruleId, ruleTrackingId, data);
                }

                if (observer != null)
                {
                    observer.RuleStepEnded(r, data, step, result);
                }

                return result;
            }
            catch (Exception innerException)
            {
                // For wrapped steps the inner exception is unwrapped one level and the message
                // names the step, so the error points at the rule step instead of a reflection
                // wrapper.
                String message = innerException.Message;
                if (step.WrappedStep != null)
                {
                    innerException = innerException.InnerException ?? innerException;
                    message = "Error running rule '" + step.GetVerbInfo() + "': " + innerException.Message;
                }

                if (IsDebugging)
                    SendRuleStepExceptionEvent(ruleId, ruleTrackingId, step.Id, innerException);

                // Always rethrows as a new Exception, so callers see a general Exception type
                // whatever the step threw.
                throw new Exception(message, innerException);
            }
        }

        /// <summary>
        /// Runs all the steps that are children of the given step.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="step"></param>
        /// <param name="ruleId"></param>
        /// <param name="ruleTrackingId"></param>
        /// <param name="data"></param>
        /// <param name="endStep">The end step on an true result.</param>
        /// <param name="beyondThePath"> is used if we are in truth table and one pass of a row is true but we need to continue to run the stragler rows.</param>
        /// <returns></returns>
        internal static bool RunAllStep(Rule rule, RuleStep step, string ruleId, string ruleTrackingId, FlowStateData data, out RuleStep endStep, bool beyondThePath = false)
        {
            if (rule == null) throw new ArgumentNullException("rule");
            if (step == null) throw new ArgumentNullException("step");
            if (data == null) throw new ArgumentNullException("data");

            // Get child steps in the group.
            endStep = null;
            var parentSteps = (rule.Steps ?? new RuleStep[0]).Where(s => s != null && s.ParentGroupId == step.Id);
            // All-group starts true, so a group with no Step or AnyGroup children returns true
            // with a null end step.
            bool valid = true;
            // Only plain steps and nested Any groups are evaluated here; nested All groups
            // directly under an All group are skipped.
            foreach (RuleStep childStep in parentSteps.Where(s => s.StepType == RuleStepType.Step || s.StepType == RuleStepType.AnyGroup)) // AnyType is embeded
            {
                if (!beyondThePath)
                {
                    // The end step is the last child run, so on a full pass it is the final step,
                    // or the end step of a final nested Any group.
                    endStep = childStep;
                    bool result = false;

                    // run the childStep (untampered endStep) and set the result to true/false whether a step is within or nested, the result is then checked by the parent logic
                    if (childStep.StepType == RuleStepType.Step)
                        result = RunStep(rule, childStep, ruleId, ruleTrackingId, data, false, RuleEngineObserver); // plain old step can be run normally

                    if (childStep.StepType == RuleStepType.AnyGroup) // this routes us for sub-children of each All/Any
                    {
                        RuleStep anyEndStep = null;
                        result = RunAnyStep(rule, childStep, ruleId, ruleTrackingId, data, out anyEndStep/*pseudo*/, false);
                        // get the true end step from the nested run
                        if (anyEndStep != null)
                            endStep = anyEndStep;
                    }

                    if (!result)
                    {
                        valid = false;
                        // With RunAllPhrases set, one false child makes the group false, and the
                        // remaining children are still run on the beyond-the-path branch with
                        // their results ignored.
                        if (RunAllPhrases)
                        {
                            beyondThePath = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (childStep.StepType == RuleStepType.Step)
                    {
                        RunStep(rule, childStep, ruleId, ruleTrackingId, data, true, RuleEngineObserver);
                    }
                    else
                    {
                        RuleStep temp = null;
                        RunAnyStep(rule, childStep, ruleId, ruleTrackingId, data, out temp, true);
                    }
                }
            }
            // A false group never reports an end step, even though endStep was set while children
            // ran.
            if (!valid)
                endStep = null;

            return valid;
        }

        /// <summary>
        /// Runs all the steps that are children of the given step.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="step"></param>
        /// <param name="ruleId"></param>
        /// <param name="ruleTrackingId"></param>
        /// <param name="data"></param>
        /// <param name="endStep">The end step on an true result.</param>
        /// <param name="beyondThePath"> is used if we are in truth table and one pass of a row is true but we need to continue to run the stragler rows.</param>
        /// <returns></returns>
        private static bool RunAnyStep(Rule rule, RuleStep step, string ruleId, string ruleTrackingId, FlowStateData data, out RuleStep endStep, bool beyondThePath = false)
        {
            if (rule == null) throw new ArgumentNullException("rule");
            if (step == null) throw new ArgumentNullException("step");
            if (data == null) throw new ArgumentNullException("data");
            endStep = null;
            var childGroups = (rule.Steps ?? new RuleStep[0]).Where(s => s != null && s.StepType == RuleStepType.AllGroup && s.ParentGroupId == step.Id);
            // Any-group starts false and only a child All group that returns true sets it, so a
            // group with no All children yields false and a null end step.
            bool valid = false;

            foreach (RuleStep childStep in childGroups)
            {
                if (!beyondThePath)
                {
                    endStep = childStep;
                    // The out argument overwrites the endStep set just above, so a false row
                    // leaves null here and only a true row supplies the deepest end step found
                    // inside it.
                    bool result = RunAllStep(rule, childStep, ruleId, ruleTrackingId, data, out endStep);

                    if (result)
                    {
                        valid = true;
                        // With RunAllPhrases set, the first true row keeps valid true, and every
                        // later row still runs with beyondThePath true so its steps execute
                        // without changing the result or end step.
                        if (RunAllPhrases)
                        {
                            beyondThePath = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    RuleStep temp = null;
                    RunAllStep(rule, childStep, ruleId, ruleTrackingId, data, out temp, true);
                }
            }

            if (!valid)
                endStep = null;

            return valid;
        }

        /// <summary>
        /// Gives the list of outputs that would be available to the given step, if the given step was the step being run.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="step"></param>
        /// <param name="path">Allows you to get only a sub-element of the data based on path.</param>
        /// <returns></returns>
        public static DataDescription[] GetRuleStepInputs(Rule rule, RuleStep step, String path = null)
        {
            if (step == null) throw new ArgumentNullException("step");
            rule = rule ?? step.Rule;
            if (rule == null) throw new ArgumentNullException("rule");

            List<DataDescription> returnData = new List<DataDescription>(rule.GetFlowInputs() ?? new DataDescription[0]);

            // Add list element data for any list steps as we go unal the way up the tree.
            RuleStep parent = step;
            // Walks up the parent chain so that each enclosing list step adds its element data to
            // what the step can read.
            while (parent != null)
            {
                parent = String.IsNullOrWhiteSpace(parent.ParentGroupId) ? null : rule.GetStepById(parent.ParentGroupId);
                if (parent == null)
                {
                    break;
                }
                else if (parent.WrappedStep is IListRuleStep)
                {
                    DataDescription elementData = ((IListRuleStep)parent.WrappedStep).ElementData;
                    if (elementData != null && elementData.IsValid())
                        returnData.Add(elementData);
                }
            }


            DataDescription[] retVal = null;
            // With no path all collected inputs are returned; otherwise only the descriptions
            // under that path are kept.
            if (String.IsNullOrWhiteSpace(path))
                retVal = returnData.ToArray();
            else retVal = DataUtilities.GetDataDescriptions(returnData.ToArray(), path, DataDescriptionType.Read, false);


            // The rule's behavior gets the last word on the declared inputs.
            return rule.GetRuleBehavior().ProcessTreeInputDeclaration(rule, path, retVal);
        }
        #endregion
        internal static DataDescription[] GetRuleStepInputs(this RuleStep step, String path = null)
        {
            return GetRuleStepInputs(step.Rule, step, path);
        }
    }
}
