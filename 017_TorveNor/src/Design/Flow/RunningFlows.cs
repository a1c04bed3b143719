/*
 * Wraps a running flow's top-level tracking data as a report entity. The constructor copies names,
 * counts and the starting account, then checks whether the current step, the executed steps and
 * the child tracking still resolve, and records each failure as a flag instead of throwing. The
 * entity offers four actions, and each one works by queuing an IFlowExecutionAction on the flow's
 * tracking data. The nested action classes answer Keep or Remove from Run to stay queued or be
 * dropped. Killing a flow also marks it canceled, waits for the engine to stop and clears its
 * storage, while tracing can target this flow or every flow through one shared static action.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TorveNor.Design.Flow
{
    public class RunningFlows : IPlatformEntity
    {
        /// <summary>
        /// One log shared by all instances, used for the constructor's step-loading warnings and
        /// the kill message.
        /// </summary>
        private static Log log = new Log("Flow Engine");
        
        private string flowTrackingId;
        private DateTime startedDate;
        private string startedByAccountId;
        private string startedByUser;
        private string mainFlowName;
        private int numberOfSteps;
        private int numberOfSubFlows;
        private string currentFlowName;
        private string currentStepName;
        /// <summary>
        /// These three flags start false, only the constructor sets them to true, and nothing
        /// resets them.
        /// </summary>
        private bool missingCurrentStep;
        private bool missingStepInHistory;
        private bool dataIntegrityIssues;

        public RunningFlows(PrimaryFlowTrackingData data)
        {
            this.flowTrackingId = data.FullFlowTrackingID;
            this.startedDate = data.StartTime;

            this.startedByAccountId = data.InitiatingAccountId;
            // The lookup runs under a system user context, and the null-conditional leaves the
            // email null when no account is found for the id.
            this.startedByUser = AccountService.Instance.GetByID(new SystemUserContext(), data.InitiatingAccountId)?.EmailAddress;

            this.mainFlowName = data.GetFlow().Name;

            // Only the first current step is checked; with no current step both names stay null
            // and missingCurrentStep stays false.
            RunningStepData currentStep = data.GetCurrentSteps().FirstOrDefault();
            if (currentStep != null)
            {
                // verify that the steps and flows are not deleted
                try
                {
                    // A null flow or a null step both set the flag and leave both names null.
                    if (currentStep.GetFlow() == null || currentStep.GetFlowStep(false) == null )
                    {
                        missingCurrentStep = true; // no point checking anymore things - if the flow or step is deleted, the following doesn't work
                    }
                    else
                    {
                        this.currentFlowName = currentStep.GetFlow().Name;
                        this.currentStepName = currentStep.GetFlowStep(false).Name;
                    }
                }
                catch (Exception e) // this shouldn't really happen
                {
                    log.Warn("could not load step in flow report {0}", e.ToString());
                    missingCurrentStep = true;
                }
               
            }

            // verify that all historical steps and flows are valid
            foreach(RunningStepData step in data.GetAllExecutedSteps())
            {
                try // these flows can be missing
                {
                    // A null flow or step stops the scan at the first hit, but an exception only
                    // sets the flag and the loop carries on with the next step.
                    if (step.GetFlow() == null || step.GetFlowStep(false) == null)
                    {
                        missingStepInHistory = true;
                        break;
                    }
                }
                catch (Exception e) // this shouldn't really happen
                {
                    log.Warn("could not load step in flow report {0}", e.ToString());
                    missingStepInHistory = true;
                }
            }

            // if we have extra stuff in the tracking, mark it - a sign of remaining stuff with no step
            foreach (AbstractFlowTrackingData tracking in data.GetAllTrackingDatas(true))
            {
                // A child tracking entry whose callback step tracking id has no run data in the
                // primary tracking counts as leftover data; the first such entry is enough.
                if (tracking is ChildFlowTrackingData && data.GetFlowStepRunData(((ChildFlowTrackingData)tracking).CallbackStepTrackingId, false) == null)
                {
                    dataIntegrityIssues = true;
                    break;
                }
            }

            // The counts are read regardless of the flags set above.
            this.numberOfSteps = data.GetNumberOfSteps();
            this.numberOfSubFlows = data.GetNumberOfSubFlows();
        }

        /// <summary>
        /// RunningFlowsDataSource refers to this value by the literal name "FlowTrackingId" as both
        /// entity id and key field, so renaming the property breaks that mapping.
        /// </summary>
        public string FlowTrackingId { get => flowTrackingId; set => flowTrackingId = value; }
        public DateTime StartedDate { get => startedDate; set => startedDate = value; }
        public string StartedByUser { get => startedByUser; set => startedByUser = value; }
        public string StartedByAccountId { get => startedByAccountId; set => startedByAccountId = value; }
        public int NumberOfSteps { get => numberOfSteps; set => numberOfSteps = value; }
        public int NumberOfSubFlows { get => numberOfSubFlows; set => numberOfSubFlows = value; }
        public string MainFlowName { get => mainFlowName; set => mainFlowName = value; }
        public string CurrentFlowName { get => currentFlowName; set => currentFlowName = value; }
        public string CurrentStepName { get => currentStepName; set => currentStepName = value; }
        public bool MissingCurrentStep { get => missingCurrentStep; set => missingCurrentStep = value; }
        public bool MissingStepInHistory { get => missingStepInHistory; set => missingStepInHistory = value; }
        public bool DataIntegrityIssues { get => dataIntegrityIssues; set => dataIntegrityIssues = value; }

        public string GetEntityShortName()
        {
            // For example, a main flow named "Import" gives "[Flow] Import".
            return "[Flow] " + this.mainFlowName;
        }

        public string GetEntityDescription()
        {
            return null;
        }

        /// <summary>
        /// The types argument is ignored, so every call returns the same four actions. The tracing
        /// action starts from a new LogTracing with its defaults, hands the edited object to
        /// SetupTracing and shows no cancel button name.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType> {
                new SimpleAction("Turn On Profiling", "", TurnOnProfiling),
                new SimpleAction("Turn Off Profiling", "", TurnOffProfiling),
                new ConfirmAction("Kill Flow", "", KillFlow, "Kill Flow", "Are you sure?"),
                new EditObjectAction(typeof(LogTracing), "Turn On Flow Tracing", null, null, "Turn On Flow Tracing", new LogTracing(), this.SetupTracing) { OkActionName = "TURN ON", CancelActionName = null}
            }.ToArray();
        }

        private class LogTracing
        {
            private bool includeStackTrace;
            private bool forAllProcesses;
            /// <summary>
            /// The default trace window is one second unless the user edits it.
            /// </summary>
            private TimeSpan forHowLong = TimeSpan.FromSeconds(1);
            private string _categoryName;

            public LogTracing()
            {
            }

            public bool IncludeStackTrace { get => includeStackTrace; set => includeStackTrace = value; }
            public TimeSpan ForHowLong { get => forHowLong; set => forHowLong = value; }
            public bool ForAllProcesses { get => forAllProcesses; set => forAllProcesses = value; }
            /// <summary>
            /// A null or empty value falls back to "Flow Tracing", so the log category is never
            /// blank.
            /// </summary>
            public string CategoryName { get => string.IsNullOrEmpty(_categoryName)?"Flow Tracing":_categoryName; set => _categoryName = value; }
        }

        private void SetupTracing(AbstractUserContext usercontext, object obj)
        {
            // Any object that is not a LogTracing is ignored.
            if (obj is LogTracing modal)
            {
                // The expiry is fixed here as the current time plus ForHowLong, so with the
                // default one second the action logs on runs made within that second and is
                // removed on the first run after it.
                LogProcessActivity action = new LogProcessActivity(DateTime.Now.Add(modal.ForHowLong), modal.CategoryName, modal.IncludeStackTrace);

                // Two options - all flows, or this flow
                if (modal.ForAllProcesses)
                {
                    // One action instance is stored globally and added to each current engine's
                    // top tracking, so every tracking that holds it sees the same expiry.
                    FlowEngine.ExecutionActionForAllFlows = action;
                    foreach (FlowEngine engine in FlowEngine.GetFlowEngines(true))
                    {
                        engine.GetTopFlowTrackingData().AddExecutionAction(action);
                    }
                }
                else
                {
                    // This branch uses this entity's own tracking id; if the flow has no tracking
                    // any more, nothing is added.
                    var tracking = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
                    tracking?.AddExecutionAction(action);
                }
            }
        }

        private void KillFlow(AbstractUserContext usercontext, string entityid)
        {
            // The kill is logged before the flow is looked up, so the log line appears even when
            // nothing is found.
            log.Info("Flow " + entityid + " was manually killed by user " + usercontext.GetCurrentUserString());

            // With no tracking the method stops here, and no storage is cleared and no folder
            // event is sent.
            PrimaryFlowTrackingData tracking = FlowEngine.GetTopFlowTrackingData(entityid);
            if (tracking == null)
            {
                return;
            }
            FlowEngine engine = FlowEngine.GetEngine(entityid, true);

            // The canceled status is stored before the kill request is queued, so the stored
            // header reads Canceled even when the engine is not running.
            tracking.PercentComplete = 100;
            tracking.Status = "Canceled";
            tracking.StoreTrackingHeaderData(TrackingDataType.All);

            if (engine.IsRunning())
            {
                tracking.AddExecutionAction(new KillProcessAction());
                // The loop polls at most 100 times with 500 ms sleeps, which blocks the caller for
                // up to 50 seconds, and then continues whether or not the engine has stopped.
                for(int i = 0; engine.IsRunning() && i < 100; i++)
                {
                    Thread.Sleep(500);
                }
            }
            // A failure while clearing storage is only logged, so the folder-changed message below
            // is still sent.
            try
            {
                FlowEngine.ClearStorage(entityid, true);
            }
            catch (Exception e)
            {
                LogConstants.FLOW_ENGINE.Warn("Error while trying to kill flow from running flows report: {0}", e.ToString());
            }
            ClientEventsService.SendFolderChangedMessage(entityid);
        }

        private void TurnOnProfiling(AbstractUserContext usercontext, string entityid)
        {
            // The action removes itself after one run; the session lasts five minutes and writes
            // its result to the log.
            FlowEngine.GetFlowTrackingData(entityid).GetTopTrackingData().AddExecutionAction(new TurnOnProfilerAction());   
        }

        private void TurnOffProfiling(AbstractUserContext usercontext, string entityid)
        {
            FlowEngine.GetFlowTrackingData(entityid).GetTopTrackingData().AddExecutionAction(new TurnOffProfilerAction());
        }

        private class TurnOffProfilerAction : IFlowExecutionAction
        {
            public ActionResult Run(ActionType typeOfAction)
            {
                // The profile data is saved once, and then the action drops itself from the queue.
                ProfilerService.SaveProfileData();
                return ActionResult.Remove;
            }
        }

        private class TurnOnProfilerAction : IFlowExecutionAction
        {
            public ActionResult Run(ActionType typeOfAction)
            {
                ProfilerService.StartThreadProfileSession("Flow Profiler" + DateUtilities.Now().ToString(), TimeSpan.FromMinutes(5), 5, ThreadProfileEndBehavior.WriteToLog);
                return ActionResult.Remove;
            }
        }

        private class KillProcessAction : IFlowExecutionAction
        {
            public ActionResult Run(ActionType typeOfAction)
            {
                // Run never returns a result, because every call throws a LoggedException carrying
                // the kill reason.
                throw new LoggedException("Kill process by user");
            }
        }

        private class LogProcessActivity : IFlowExecutionAction
        {
            private DateTime untilWhen;
            private string categoryName;
            private bool logStack;

            public LogProcessActivity(DateTime untilWhen, string categoryName, bool logStack)
            {
                this.untilWhen = untilWhen;
                this.categoryName = categoryName;
                this.logStack = logStack;
            }

            public ActionResult Run(ActionType typeOfAction)
            {
                // Every run logs one line to the chosen category, with the current stack trace
                // appended when requested.
                string message = "Flow Tracing";
                if (logStack)
                    message += " " + Environment.StackTrace;
                new Log(this.categoryName).Info(message);

                // Remove if the duration has completed!
                if (DateTime.Now <= untilWhen)
                {
                    // The action stays queued until the current time passes untilWhen.
                    return ActionResult.Keep;
                }
                else
                {
                    // Avoid removing the logger for someone who called it and gave it a timeout.
                    if (FlowEngine.ExecutionActionForAllFlows == this)
                        FlowEngine.ExecutionActionForAllFlows = null;
                    // Each tracking holding a shared instance drops it on its own first run after
                    // expiry.
                    return ActionResult.Remove;
                }
            }
        }
    }
}
