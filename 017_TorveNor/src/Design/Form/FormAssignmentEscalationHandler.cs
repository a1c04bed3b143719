/*
 * Reacts to lifecycle events of an assignment raised by a form step. On current, warn, late and
 * escalate events it runs the flow configured on the assignment for that event synchronously. On
 * expiry it resumes the paused step in the background along the "Assignment Timeout" path. On a
 * check it runs the step's auto-complete flow and, unless that flow ends at the no-completion end,
 * finishes the step with the flow's result. GetFlowData assembles each flow's input from the
 * paused flow's last state, and AddLegacyAssignment then supplies the assignment itself where
 * needed. NextCheckDateTimes adds the auto-complete schedule to the base handler's times.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.Design.Form
{
    /// <summary>
    /// The fields marked WritableValue hold all per-instance state; the Log is the only field
    /// without the attribute.
    /// </summary>
    [Writable]
    internal class FormAssignmentEscalationHandler : BaseAssignmentEscalationHandler
    {
        /// <summary>
        /// Tracking id of the paused flow run. GetFlowData reads that run's last state data, expiry
        /// resumes it, and the check uses it to open a debug context.
        /// </summary>
        [WritableValue]
        private string flowTrackingId;

        /// <summary>
        /// Used only on expiry, to name the paused step that is resumed in the background.
        /// </summary>
        [WritableValue]
        private string stepTrackingId;

        /// <summary>
        /// When non-empty, the event handlers look up this test context and install it as the
        /// current one; an id that finds no context leaves the current context as it was.
        /// </summary>
        [WritableValue]
        internal string unitTestId;

        /// <summary>
        /// Auto-complete span in seconds that overrides the step's own span; null means the step's
        /// AutoCompleteTimeSpan is used.
        /// </summary>
        [WritableValue]
        internal int? autoCompleteTimeSpanSeconds;

        private Log log = new Log("Forms");

        /// <summary>
        /// Leaves every stored field at its default; neither constructor sets unitTestId, which,
        /// being internal, is assigned on the instance directly.
        /// </summary>
        public FormAssignmentEscalationHandler()
        {
        }

        public FormAssignmentEscalationHandler(string flowTrackingId, string stepTrackingId, int? autoCompleteTimeSpanSeconds)
        {
            this.flowTrackingId = flowTrackingId;
            this.stepTrackingId = stepTrackingId;
            this.autoCompleteTimeSpanSeconds = autoCompleteTimeSpanSeconds;
        }

        public string FlowTrackingId => flowTrackingId;

        /// <summary>
        /// Does nothing when the assignment is null or has no start flow. Any failure while
        /// building data or running the flow is logged as a warning and not rethrown, so the caller
        /// carries on.
        /// </summary>
        public override void AssignmentCurrent(AbstractUserContext userContext, Assignment assignment)
        {
            // The same test-context restore opens each event handler, so a flow started below runs
            // under the test context tied to this handler.
            if(!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if(context != null)
                {
                    UnitTestController.Context = context;
                }
            }
            if (assignment != null && !string.IsNullOrEmpty(assignment.AssignmentStartFlowId))
            {
                try
                {
                    DataDescription[] inputDataDescriptions = BaseAssignmentStep.GetDataDescriptionsByFlowId(assignment.AssignmentStartFlowId, false);
                    // Starting from an empty array means every input comes from GetFlowData and
                    // AddLegacyAssignment.
                    DataPair[] inputDataPairs = new DataPair[] { };
                    List<DataPair> data = GetFlowData(assignment.AssignmentStartFlowId, this.flowTrackingId, assignment, inputDataPairs);
                    // Add assignment if needed
                    AddLegacyAssignment(assignment, inputDataDescriptions, data);
                    // Runs the flow to completion on this call; its completion result is not used.
                    FlowEngine.StartSyncFlow(assignment.AssignmentStartFlowId, data.ToArray());
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error running Current Esclation Handler for " + assignment.EntityName);
                }
            }
        }

        /// <summary>
        /// Same pattern as AssignmentCurrent, driven by the assignment's warn flow id.
        /// </summary>
        public override void AssignmentWarn(AbstractUserContext userContext, Assignment assignment)
        {
            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }
            if (assignment != null && !string.IsNullOrEmpty(assignment.AssignmentWarnFlowId))
            {
                try
                {
                    // Descriptions are fetched with false here, as for the current and escalate
                    // flows; only the late flow passes true.
                    DataDescription[] inputDataDescriptions = BaseAssignmentStep.GetDataDescriptionsByFlowId(assignment.AssignmentWarnFlowId, false);
                    DataPair[] inputDataPairs = new DataPair[] { };
                    List<DataPair> data = GetFlowData(assignment.AssignmentWarnFlowId, this.flowTrackingId, assignment, inputDataPairs);
                    // Add assignment if needed
                    AddLegacyAssignment(assignment, inputDataDescriptions, data);
                    FlowEngine.StartSyncFlow(assignment.AssignmentWarnFlowId, data.ToArray());
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error running Warn Esclation Handler for " + assignment.EntityName);
                }
            }
        }

        /// <summary>
        /// Adds the assignment under the name of the first description that matches
        /// IsAssignmentTypePresentFunc, unless a pair with that name is already present. For
        /// example, a flow declaring an assignment-typed input "Task" with no "Task" pair gets
        /// ("Task", assignment), while an existing "Task" pair is left untouched. A null
        /// description array is treated as empty.
        /// </summary>
        private static void AddLegacyAssignment(Assignment assignment, DataDescription[] dataDescriptions, List<DataPair> fdata)
        {
            // we do not want to add the input assignment if the flow has assignment input data with no data inserted in FlowMethodWithFormData or FlowConstructorWithFormData.
            // this is legacy code in which we tried to insert assignment data if the flow assume the assignment to be an input.
            DataDescription assignmentDD = (dataDescriptions ?? new DataDescription[] { })
                .FirstOrDefault(BaseAssignmentStep.IsAssignmentTypePresentFunc);

            // Only the first matching description is considered; other assignment-typed inputs
            // stay unfilled.
            if (assignmentDD != null && fdata.FirstOrDefault(fd => fd.Name == assignmentDD.Name) == null)
            {
                fdata.Add(new DataPair(assignmentDD.Name, assignment));
            }
        }

        /// <summary>
        /// Builds input data in priority order: the given pairs, then pairs suggested by the
        /// triggering assignment step, then the paused run's last state pairs for names not yet
        /// present. For example, if the step supplies Subject "A" and the last state holds Subject
        /// "B" and Amount 5, the result has Subject "A" and Amount 5. Assignments whose handler is
        /// not an IFormAssignmentHandler get only the given pairs.
        /// </summary>
        private static List<DataPair> GetFlowData(string flowId, string flowTrackingId, Assignment assignment, DataPair[] dataPairs)
        {
            List<DataPair> fdata = new List<DataPair>();
            fdata.AddRange(dataPairs);
            // add the extra data for form assignment
            if (assignment.Handler is IFormAssignmentHandler)
            {
                AbstractFlowTrackingData dat = FlowEngine.GetFlowTrackingData(flowTrackingId);
                // Without tracking data there is no state to merge, so only the given pairs are
                // returned.
                if (dat == null)
                {
                    return fdata;
                }

                // call any implemeting methods of step to genereate extra input data.
                if (!string.IsNullOrEmpty(assignment.FlowId) && !string.IsNullOrEmpty(assignment.StepId))
                {
                    // flowId is passed on to the step's suggestion method and is null when called
                    // from AssignmentExpired.
                    Flow.Flow triggeringFlow = FlowEngine.GetFlow(assignment.FlowId);
                    if (triggeringFlow != null)
                    {
                        FlowStep triggeringStep = triggeringFlow.GetStepById(assignment.StepId);
                        // Steps that do not wrap a BaseAssignmentStep contribute no suggested
                        // data.
                        if (triggeringStep != null && triggeringStep.WrappedStep is BaseAssignmentStep assignmentStep)
                        {
                            foreach (KeyValuePair<string, object> vpair in assignmentStep.GetDataToMergeSuggestionEmail(assignment, dat.LastFlowStateData, flowId))
                            {
                                // Suggested pairs are added without a name check, so they sit
                                // after the given pairs and before all last-state data.
                                fdata.Add(new DataPair(vpair.Key, vpair.Value));
                            }
                        }
                    }

                }

                // Add old context data if they are reqruied, they will be overriden by form assignment.                
                Array.ForEach((dat.LastFlowStateData == null ? new DataPair[] { } : dat.LastFlowStateData.ToDataPairs())
                    .Where(dp => !Flow.Flow.IsConstantName(dp.Name) && !fdata.Any(existing => existing.Name == dp.Name))
                    .ToArray(),
                    fd => fdata.Add(fd));
            }

            // State pairs with constant names are never copied.
            return fdata;
        }

        /// <summary>
        /// Same pattern as the current and warn handlers, driven by the late flow id.
        /// </summary>
        public override void AssignmentLate(AbstractUserContext userContext, Assignment assignment)
        {
            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }
            if (assignment != null && !string.IsNullOrEmpty(assignment.AssignmentLateFlowId))
            {
                try
                {
                    // The late flow alone fetches its descriptions with true rather than false.
                    DataDescription[] inputDataDescriptions = BaseAssignmentStep.GetDataDescriptionsByFlowId(assignment.AssignmentLateFlowId, true);
                    DataPair[] inputDataPairs = new DataPair[] { };
                    List<DataPair> data = GetFlowData(assignment.AssignmentLateFlowId, this.flowTrackingId, assignment, inputDataPairs);
                    AddLegacyAssignment(assignment, inputDataDescriptions, data);
                    FlowEngine.StartSyncFlow(assignment.AssignmentLateFlowId, data.ToArray());
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error running Late Esclation Handler for " + assignment.EntityName);
                }
            }
        }

        /// <summary>
        /// Unlike the flow-starting handlers, a null assignment throws instead of being skipped.
        /// </summary>
        public override void AssignmentExpired(AbstractUserContext userContext, Assignment assignment)
        {
            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }

            if (assignment == null)
            {
                throw new ArgumentNullException(nameof(assignment));
            }

            log.Debug($"Assignment '{assignment.AssignmentId}' for flow tracking '{this.flowTrackingId}' and step tracking '{this.stepTrackingId}' has Timedout. Continue running flow in background by timeout path '{"Assignment Timeout"}'.");

            List<DataPair> data = default;
            try
            {
                // No target flow id is given, so the data is built only for resuming the paused
                // step.
                data = GetFlowData(null, flowTrackingId, assignment, new DataPair[] { });
            }
            catch(Exception ee)
            {
                // A failure here, logged with the assignment's own tracking id, ends the call
                // without resuming anything.
                log.Warn(ee, "Process does not exist for " + assignment.FlowTrackingId);
                return;
            }
            // Resumes the paused step in the background along the "Assignment Timeout" outcome,
            // passing the gathered data and the test id.
            FormService.ProcessStepInBackgroundAsync(userContext, this.flowTrackingId, this.stepTrackingId, "Assignment Timeout", data.ToArray(), unitTestId);
        }

        public override void AssignmentEscalate(AbstractUserContext userContext, Assignment assignment)
        {
            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }
            if (assignment != null && !string.IsNullOrEmpty(assignment.AssignmentEscalteFlowId))
            {
                try
                {
                    DataDescription[] inputDataDescriptions = BaseAssignmentStep.GetDataDescriptionsByFlowId(assignment.AssignmentEscalteFlowId, false);
                    DataPair[] inputDataPairs = new DataPair[] { };
                    List<DataPair> data = GetFlowData(assignment.AssignmentEscalteFlowId, this.flowTrackingId, assignment, inputDataPairs);
                    AddLegacyAssignment(assignment, inputDataDescriptions, data);
                    FlowEngine.StartSyncFlow(assignment.AssignmentEscalteFlowId, data.ToArray());
                }
                catch (Exception e)
                {
                    log.Warn(e, "Error running Escalate Esclation Handler for " + assignment.EntityName);
                }
            }
        }

        /// <summary>
        /// Completion runs no flow; it only hides the assignment, and a null assignment throws.
        /// </summary>
        public override void AssignmentComplete(AbstractUserContext userContext, Assignment assignment)
        {
            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }

            if (assignment == null)
            {
                throw new ArgumentNullException(nameof(assignment));
            }

            log.Debug("assignment '{0}' is completed. Hidding assignmend.", assignment.AssignmentId);
            assignment.Hidden = true;
        }

        /// <summary>
        /// A completed assignment returns at once, before any test context is restored.
        /// </summary>
        public override void AssignmentCheck(AbstractUserContext userContext, Assignment assignment)
        {
            if (assignment.Completed)
            {
                return;
            }

            if (!string.IsNullOrEmpty(unitTestId))
            {
                UnitTestController.TestContext context = UnitTestController.GetContextById(unitTestId);
                if (context != null)
                {
                    UnitTestController.Context = context;
                }
            }

            try
            {
                Flow.Flow triggeringFlow = FlowEngine.GetFlow(assignment.FlowId);
                if (triggeringFlow == null)
                {
                    // A missing flow or step raises a LoggedException, which the catch below turns
                    // into a warning.
                    throw new LoggedException("could not find flow " + assignment.FlowId);
                }

                FlowStep triggeringStep = triggeringFlow.GetStepById(assignment.StepId);
                if (triggeringStep == null)
                {
                    throw new LoggedException("could not find flow step " + assignment.StepId);
                }

                // Steps that are not assignment steps have no auto-complete flow, so the check
                // ends quietly.
                if (!(triggeringStep.WrappedStep is BaseAssignmentStep))
                {
                    return;
                }

                string autoCompleteFlowId = ((BaseAssignmentStep)triggeringStep.WrappedStep).AutoCompleteFlowId;
                if (assignment != null && !string.IsNullOrEmpty(autoCompleteFlowId))
                {
                    // The auto-complete flow runs inside a debug context opened for this handler's
                    // tracking id and disposed once it finishes.
                    using (var flowContext = DebugFlowContext.CreateDebugContext(flowTrackingId, false))
                    {
                        FlowCompletedInstruction instr =
                        FlowEngine.StartSyncFlow(autoCompleteFlowId, GetFlowData(autoCompleteFlowId, flowTrackingId, assignment, new DataPair[] { }).ToArray());
                        // A null result or an end named NO_COMPLETION_END_NAME leaves the
                        // assignment open. Any other end completes the step with a ResultData
                        // named after that end.
                        if (instr != null && instr.ResultName != FormAutoCompleteFlowBehavior.NO_COMPLETION_END_NAME)
                        {
                            ResultData rd = new ResultData(instr.ResultName);
                            // Copies each result pair's OutputValue under its name; null result
                            // data gives an empty ResultData.
                            Array.ForEach(instr.ResultData ?? new DataPair[] { }, dp =>
                            {
                                rd[dp.Name] = dp.OutputValue;
                            });
                            //flow is over, we can resume flow to tell it we're done
                            FlowEngine engine = FlowEngine.GetEngine(assignment.FlowTrackingId, true);
                            // The step is finished through the assignment's own flow and step
                            // tracking ids rather than this handler's fields.
                            engine.Done(assignment.FlowTrackingId, assignment.StepTrackingId, new ResultData[] { rd });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn(e, "error running check flow");                
            }
        }

        /// <summary>
        /// Returns the base handler's check times, plus one Check entry when the triggering step
        /// wraps a BaseAssignmentStep with AutoComplete set.
        /// </summary>
        public override AssignmentEscalationCheckData[] NextCheckDateTimes(AbstractUserContext userContext, Assignment assignment)
        {
            // Copying the base times first means the auto-complete entry is added to them rather
            // than replacing them.
            List<AssignmentEscalationCheckData> data = new List<AssignmentEscalationCheckData>(base.NextCheckDateTimes(userContext, assignment));
            // extra check for the auto complete span in the escalation hanlder.
            if (assignment.FlowId != null && assignment.StepId != null)
            {
                TorveNor.Design.Flow.Flow triggeringFlow = TorveNor.Design.Flow.FlowEngine.GetFlow(assignment.FlowId);
                if (triggeringFlow != null)
                {
                    FlowStep triggeringStep = triggeringFlow.GetStepById(assignment.StepId);
                    if (triggeringStep != null 
                        && triggeringStep.WrappedStep is BaseAssignmentStep assignmentStep
                        && assignmentStep.AutoComplete)
                    {
                        // The handler's seconds take precedence; for example, 90 stored seconds
                        // give a 1.5 minute span whatever the step declares.
                        TimeSpan tspan = 
                            !this.autoCompleteTimeSpanSeconds.HasValue 
                            ? assignmentStep.AutoCompleteTimeSpan 
                            : TimeSpan.FromSeconds(this.autoCompleteTimeSpanSeconds.Value);
                        
                        // A new assignment counts the span from now, and an existing one from its
                        // creation date, so rescheduling keeps the original cadence.
                        DateTime when = assignment.IsNew() ? DateUtilities.Now().Add(tspan) : assignment.CreatedOnDate.Add(tspan);
                        // Step forward by whole spans until the time is not in the past, so with
                        // creation 10 minutes ago and a 3 minute span the check lands at creation
                        // plus 12 minutes, 2 minutes from now. A zero or negative span cannot
                        // advance, so the time is kept as it is.
                        while (tspan > TimeSpan.Zero && when < DateUtilities.Now())
                        {
                            when = when.Add(tspan);
                        }
                        // Only one auto-complete check time is added per call, however far the
                        // loop advanced.
                        data.Add(new AssignmentEscalationCheckData() { EscalationType = AssignmentHandlerEscalationType.Check, When = when });
                    }
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// This handler offers no actions on an assignment.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[] { };
        }

        /// <summary>
        /// No creation actions are offered either.
        /// </summary>
        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Assignment assignment)
        {
            return new BaseActionType[] { };
        }
    }
}
