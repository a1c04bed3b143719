using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using NVelocity;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Data.Caching;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    public static class MatrixRuleEngine
    {
        /// <summary>
        /// Throws when the id has no registration, or when it has no usable data and
        /// returnNewOnEmpty is false.
        /// </summary>
        public static MatrixRule GetMatrixRuleById(string matrixRuleId, 
            bool useCached = true, 
            bool returnNewOnEmpty = false, //will return new MatrixRule instead of null when it doesn't exist - useful when binding rule to datasource to create new
            bool returnIamEditing = false)
        {

            // The version being edited wins over the cache and storage, but only when one exists;
            // otherwise loading falls through to the normal path.
            if (returnIamEditing)
            {
                var matrixRuleIamEditing = MatrixRuleEditService.GetMatrixRuleIAmEditing(matrixRuleId);
                if (matrixRuleIamEditing != null) { return matrixRuleIamEditing; }
            }

            MatrixRule result = (useCached) ? LocalCaches.MatrixRuleCache.Get(matrixRuleId) : null;
            if (result != null)
                return result;

            // Loaded under a system user context, so the lookup does not depend on the caller's
            // account.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(new SystemUserContext(), matrixRuleId, true);

            if (registration == null)
                throw new Exception("Matrix Rule not found " + matrixRuleId);

            if (registration.HasConfiguratonData)
                result = registration.CreateObject<MatrixRule>();

            // A registration with no configuration data yields an empty rule only when
            // returnNewOnEmpty is set; otherwise the next check throws.
            if (result == null && returnNewOnEmpty)
                result = new MatrixRule();

            if (result == null)
                throw new Exception("Could not deserialize matrix rule " + matrixRuleId);

            // Identity fields are always overwritten from the registration, so a stored rule never
            // keeps a stale id, name or folder.
            result.MatrixRuleId = matrixRuleId;
            result.RuleName = registration.EntityName;
            result.FolderId = registration.EntityFolderID;
            result.Source = registration;

            // The cache is only written when it was also read; a rule loaded with useCached false
            // never replaces the cached copy.
            if (useCached)
                LocalCaches.MatrixRuleCache.Put(matrixRuleId, result);
            
            return result;
        }

        #region Matrix Rule Debug Methods

        /// <summary>
        /// Determines if the Design.Flow.MatrixRuleEngine is currently processing and logging debug information.
        /// </summary>
        public static bool IsDebugging { get; set; } = false;

        public static DebugParameters DebuggingParams { get; set; } = null;

        //Create a debug record when the matrixRule begins - either through the internal debugger or in the actual rule before/after actions
        internal static void DebugRuleStarted(MatrixRule matrixRule, string trackingId, DataPair[] data)
        {
            // Read before DebuggingParams is replaced so the new record nests under the caller's
            // debugging session.
            var callingDebuggingId = DebugDataStorage.PeekDebuggingId();

            IsDebugging = true;
            DebuggingParams = new DebugParameters()
            {
                TopTrackingId = trackingId,
                DebuggingId = DebugDataStorage.CreateChild(callingDebuggingId, new DebugDataInfo
                {
                    EntityId = matrixRule.MatrixRuleId,
                    EntityType = DebugDataRootType.MatrixRule,
                    TrackingId = trackingId
                }, selfManageDebuggingInfo: true)
            };
            var debugRecord = DebugDataStorage.Retrieve(DebuggingParams.DebuggingId) as MatrixRuleDebugData;
            if (debugRecord != null) { 
                debugRecord.InputValues = data;
                debugRecord.SetMatrixRule(matrixRule);
            }
        }
        //At the end of a debugging event, finish the log saving process
        internal static void DebugRuleFinished(object result)
        {
            // Expects DebugRuleStarted to have run first; DebuggingParams is null otherwise.
            var debugRecord = DebugDataStorage.Retrieve(DebuggingParams.DebuggingId) as MatrixRuleDebugData;
            if (debugRecord != null)
            {
                debugRecord.OutputValues = new[] {new Tuple<string, DataPair[]>("DONE",new DataPair[]
                {
                    new DataPair("RESULT", result),
                }) };
            }
            if (debugRecord != null) debugRecord.End = DateUtilities.FastNow();
            // Debug state is static and shared, so it is cleared here to stop later rules from
            // logging into this record.
            IsDebugging = false;
            DebuggingParams = null;
        }

        /// <summary>
        /// Returns true when no debugging is in progress here but a debugging id is present, otherwise false.
        /// </summary>
        /// <returns></returns>
        private static bool IsSelfDebugging()
        {
            // A debugging id on the stack while this engine is not itself debugging means an outer
            // debugger called this rule, so the rule must open its own child debug record.
            return !IsDebugging && !string.IsNullOrWhiteSpace(DebugDataStorage.PeekDebuggingId());
        }

        #endregion

        private static string GetUserId() => UserContextHolder.GetRootUserContext().GetAccount().AccountID;

        /// <summary>
        /// Runs a Matrix Rule
        /// </summary>
        /// <param name="matrixRuleId">Id of the Rule</param>
        /// <param name="data">Input values to pass to the Rule</param>
        /// <param name="trackingId">Tracking Id to be used to track rule execution</param>
        /// <returns></returns>
        public static object RunMatrixRule(string matrixRuleId, DataPair[] data = null, string trackingId = null)
        {
           return RunMatrixRule(GetMatrixRuleById(matrixRuleId), data, trackingId);
        }

        /// <summary>
        /// Runs a Matrix Rule
        /// </summary>
        /// <param name="matrixRule">MatrixRule to run</param>
        /// <param name="data">Input values to pass to the rule</param>
        /// <param name="trackingId">Tracking Id to be used to track rule execution</param>
        /// <returns>Matrix Rule result - varies depends on the results of the cells that matches inputs. Returns True if set of instructions (actions) specified in the MatrixRule didn't produce any result.</returns>
        internal static object RunMatrixRule(MatrixRule matrixRule, DataPair[] data = null, string trackingId = null, bool useFlowsIamEditing = false)
        {
            var startTime = DateTime.UtcNow;
            if (RuleAuditCapture.CurrentCapture != null)
                RuleAuditCapture.StartRuleCapture(matrixRule.MatrixRuleId, matrixRule.Name, "Matrix Rule", data);
            // From here on, data is never null, so flows and mappings always get an array, even an
            // empty one.
            data = data ?? new DataPair[0];

            if (string.IsNullOrWhiteSpace(trackingId))
                trackingId = Guid.NewGuid().ToString();

            bool selfDebugging = IsSelfDebugging();
            if (selfDebugging)
                DebugRuleStarted(matrixRule, trackingId, data);

            // Stays true when no cell matches or the cell has no mapping, so "no result" reads as
            // a plain success.
            object result = true;
            try
            {

                MatrixIntersection intersection = GetIntersection(matrixRule, data, useFlowsIamEditing);
                DataPair[] actionOutputs = null;

                // Actions run only when the rule allows them; the mapping below still runs
                // regardless.
                if (intersection != null && matrixRule.AllowActions)
                {
                    foreach (IRuleAction action in intersection.Actions.Where(a => a != null))
                        action.RunAction(matrixRule, trackingId, new FlowStateData(data));

                    // Outputs are read after every action has run, so values the actions set are
                    // visible.
                    actionOutputs = GetActionsOutputs(intersection, matrixRule, new FlowStateData(data));
                }

                //if theres a mapping for this intersection then call it
                if (intersection?.Mapping != null)
                {
                    DataDescription singleOutput = matrixRule.SingleOutputDataDescription;
                    result = intersection.Mapping.GetInputValue(null, new FlowStateData(data), singleOutput.Type, singleOutput.IsList, "RESULT");

                    if (actionOutputs != null && actionOutputs.Length > 0)
                    {
                        // put the action outputs with the result.
                        DataPair resultPair = new DataPair("Result", result);
                        // With extra action outputs the result becomes an array whose first pair
                        // is "Result"; callers must handle both shapes, see
                        // EnsureResultAsDataPairs.
                        result = new DataPair[] { resultPair }.Concat(actionOutputs).ToArray();
                    }
                }
            }
            finally
            {
                if (RuleAuditCapture.CurrentCaptureDetails != null)
                    RuleAuditCapture.EndRuleCapture(
                        matrixRule.MatrixRuleId,
                        string.Join("</p></p>", RuleAuditCapture.CurrentCaptureDetails.Phrases
                            .Select(p => p.PhraseRuleValueTextHtml)),
                        string.Join(System.Environment.NewLine, RuleAuditCapture.CurrentCaptureDetails.Phrases
                            .Select(p => p.PhraseRuleValueText)),
                        result,
                        DateTime.UtcNow.Subtract(startTime));
                if (selfDebugging) 
                    DebugRuleFinished(result);
            }

            return result;
        }

        /// <summary>
        /// This method finds the intersection for the input data given
        /// </summary>
        /// <param name="matrixRule"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static MatrixIntersection GetIntersection(MatrixRule matrixRule, DataPair[] data, bool useFlowsIamEditing = false)
        {
            string topStep = null;
            string leftStep = null;

            using (new DebugMatrixRuleContext(DebuggingParams?.DebuggingId))
            {
                    // The left flow runs before the top flow, so audit phrases list Left Rules
                    // first.
                    if (!string.IsNullOrWhiteSpace(matrixRule.LeftFlowId))
                    {
                        Flow leftFlow = FlowEngine.LoadFlowByID(matrixRule.LeftFlowId, true, true, useFlowsIamEditing);
                        leftStep = RunMatrixRuleFlow(data, leftFlow, false);
                    }

                    if (!string.IsNullOrWhiteSpace(matrixRule.TopFlowId))
                    {
                        Flow topFlow = FlowEngine.LoadFlowByID(matrixRule.TopFlowId, true, true, useFlowsIamEditing);
                        topStep = RunMatrixRuleFlow(data, topFlow, true);
                    }
            }

            MatrixIntersection intersection = null;
            // A Matrix rule needs both a row and a column outcome; a Tree rule needs only the row.
            if (
                (!string.IsNullOrWhiteSpace(leftStep) && !string.IsNullOrWhiteSpace(topStep) && matrixRule.MatrixRuleType == MatrixRuleType.Matrix)
                || (!string.IsNullOrWhiteSpace(leftStep) && matrixRule.MatrixRuleType == MatrixRuleType.Tree))
            {
                // Tree rules have no column, so a fixed placeholder column key is used for the
                // lookup.
                topStep = (matrixRule.MatrixRuleType == MatrixRuleType.Matrix) ? topStep : "[no step]";

                // get the intersection
                intersection = matrixRule.GetIntersection(leftStep, topStep);

            }

            return intersection;
        }

        /// <summary>
        /// This method will get the outputs for all the actions of the given matrix rule intersection.
        /// </summary>
        /// <param name="intersection">The matrix rule intersection to get the actions from.</param>
        /// <param name="rule">The matrix rule that the actions will come from.</param>
        /// <param name="stateData">The state data to fetch action outputs from.</param>
        /// <returns>An array of data pairs that represent the action outputs of the supplied intersection.</returns>
        private static DataPair[] GetActionsOutputs(MatrixIntersection intersection, MatrixRule rule, FlowStateData stateData)
        {
            List<DataPair> dataPairs = new List<DataPair>();
            foreach (IRuleAction action in intersection.Actions.Where(a => a != null))
            {
                if (action is IAddOutputRuleAction outputRuleAction)
                {
                    foreach (DataDescription outputData in outputRuleAction.GetAdditionalOutputs(rule))
                    {
                        object outputValue = outputRuleAction.GetAdditionOutputValue(rule, stateData, outputData.Name);
                        dataPairs.Add(new DataPair(outputData.Name, outputValue));
                    }
                }
            }
            return dataPairs.ToArray();
        }

        private static string RunMatrixRuleFlow(DataPair[] data, Flow flow, bool isTop)
        {
            // Validation runs before each execution, so a flow that fails validation never starts.
            flow.RunFlowValidation();

            PrimaryFlowTrackingData primaryFlowTrackingData = new PrimaryFlowTrackingData(flow, Guid.NewGuid().ToString());
            
            FlowStateData stateData = new FlowStateData(data);
            if (RuleAuditCapture.CurrentCapture != null)
                primaryFlowTrackingData.CaptureAllHistory = true;

            PrimaryFlowTrackingData rundata = FlowEngine.Start(flow, stateData, IsDebugging, primaryFlowTrackingData.FlowTrackingID, null, false, null, primaryFlowTrackingData);

            if (RuleAuditCapture.CurrentCaptureDetails != null)
            {
                List<DataPair> auditSteps = new List<DataPair>();
                foreach (var step in primaryFlowTrackingData.GetAllExecutedSteps())
                {
                    // Start, end and catch steps carry no decision, so they are left out of the
                    // phrase.
                    if (!(step.GetFlowStep().WrappedStep is StartStep) &&
                        !(step.GetFlowStep().WrappedStep is EndStep) &&
                        !(step.GetFlowStep().WrappedStep is CatchOutcomeStep))
                        auditSteps.Add(new DataPair()
                        {
                            Name = step.GetFlowStep().Name,
                            OutputValue = (step.Result as CompletedResult)?.Results?.FirstOrDefault()?.ResultPath ?? " ",
                        });
                }

                RuleAuditCapture.CurrentCaptureDetails.AddCapturePhrase(new RuleAuditCapture.PhraseData()
                {
                    PhraseRuleValueTextHtml = BuildMatrixRulePhrase(auditSteps, isTop,true),
                    PhraseRuleValueText = BuildMatrixRulePhrase(auditSteps, isTop,false),
                });
            }

            // The instruction stack is tried first; the flow's own last instruction covers an
            // empty stack.
            FlowExecutionStateInstruction instruction = InstructionStack.Pop(GetUserId(), rundata.FullFlowTrackingID)                                            // pop the last instructino
                                        ?? rundata.GetLastInstruction();    // or get the last instruction we have; safety measure

            // if we found the instruction, make sure it is an end instruction and we are on the top level of the flow execution
            if (instruction as FlowCompletedInstruction != null)
            {
                Dictionary<string, object> dictionary = ((instruction as FlowCompletedInstruction).ResultData ?? new DataPair[0]).ToDictionary();
                // A key missing from the completion data leaves its value null.
                string loosePathStepId = dictionary.TryGetValue("loosePathStepId", out object loosePathStepIdValue) ? loosePathStepIdValue as string : null;
                string loosePathName = dictionary.TryGetValue("loosePathName", out object loosePathNameValue) ? loosePathNameValue as string : null;

                if (!string.IsNullOrWhiteSpace(loosePathStepId) && !string.IsNullOrWhiteSpace(loosePathName))
                {
                    // The row or column key has the form "stepId+pathName", e.g. "s12" and "Yes"
                    // give "s12+Yes"; GetIntersection matches on this.
                    return loosePathStepId + "+" + loosePathName;
                }
            }
            else if (instruction as ExceptionResultInstruction != null)
            {
                throw new BusinessRuleException("Error executing matrix rule flow.", (instruction as ExceptionResultInstruction).ExceptionValue);
            }
            // Null means no loose path was reached, which leaves the rule without a cell.
            return null;
        }

        private static string BuildMatrixRulePhrase(IEnumerable<DataPair> steps, bool isTop, bool isHtml)
        {
            StringBuilder builder = new StringBuilder();
            if (isHtml)
                builder.Append("<b>");
            builder.Append(isTop ? " Top Rules " : " Left Rules ");
            if (isHtml)
                builder.Append("</b></p>");
            else
                builder.Append(System.Environment.NewLine);
            foreach(var step in steps)
            {
                builder.Append(step.Name);
                if (isHtml)
                    builder.Append(" <i> ");
                builder.Append(" Result: ").Append(step.OutputValue as string);
                if (isHtml)
                    builder.Append("</i></p>");
                else
                    builder.Append(System.Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// A lone value is wrapped as one "Result" pair, matching the first pair that RunMatrixRule
        /// builds when there are action outputs.
        /// </summary>
        internal static DataPair[] EnsureResultAsDataPairs(object result)
        {
            if (result is DataPair[])
            {
                return result as DataPair[];
            }
            return new DataPair[]
            {
                new DataPair("Result", result),
            };
        }
    }
}
