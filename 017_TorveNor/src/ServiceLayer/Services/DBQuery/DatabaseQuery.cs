/*
 * Persistent, exportable and importable entity for a saved SQL script plus the id of the
 * connection it targets. GetActions builds its context menu. Besides the inherited actions and an
 * editor action, it offers "Auto Run" actions that either edit or create one of three flows keyed
 * by this query's id: an interval flow, a startup flow and a daily scheduled-job flow. Each
 * created flow is built by CreateRunQueryFlow around a RunDefinedQuery step that points back to
 * this query. RunOnImport makes ImportEntityCompleted execute the script when the entity is
 * imported.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.ServiceLayer.Services.ScheduledJob.Schedules;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [Exportable]
    [ORMEntity]
    [Writable]
    public class DatabaseQuery : AbstractFolderEntity, IImportable
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        public string Id { get; set; }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        public string Script { get; set; }

        [ORMField]
        [WritableValue]
        public string ConnectionStringId { get; set; }

        [ORMField]
        [WritableValue]
        public bool RunOnImport { get; set; }

        /// <summary>
        /// Each auto-run kind is checked by registration id (query id plus a fixed suffix). If it
        /// exists, an edit action is offered; otherwise a create action is offered whose lambda
        /// builds the flow and its schedule. Nothing is created until that action runs.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>(base.GetActions(userContext, types));
            // The editor action is only offered, and made the grid's default action, when the user
            // can edit in this query's folder.
            if (AccountUtility.CanDesignWithFolderPermission(userContext, EntityFolderID, FolderPermission.CanEdit))
            {
                actions.Add(new OpenDBQueryEditorAction(Id){IsDefaultGridAction = true});
            }

            var orm = new ORM<ElementRegistration>();
            //Add interval flow action
            string runId = this.Id + ".runintervalflow";
            // The lambdas capture the variable runId itself, and runId is reassigned below.
            // Copying it here keeps the interval action bound to ".runintervalflow" instead of the
            // last value, ".runscheduledjob".
            string intervalRunId = runId;
            // An existing registration with this id switches the menu from create to edit.
            if (orm.Exists(runId, false, false))
            {
                actions.Add(new EditFlowAction(runId){ Name = "Edit Interval Flow", Category = "Auto Run"});
            }
            else
            {
                actions.Add(new SimpleAction("Create Interval Flow", "Auto Run", () => 
                {
                    // The flow registration and its job are stored as two separate steps. The flow
                    // gets intervalRunId as its id, and the job runs that same id every hour.
                    this.CreateRunQueryFlow("Run " + this.EntityName + " Interval Flow", "SCHEDULED JOBS", intervalRunId);
                    new IntervalScheduleJob()
                    {
                        Interval = TimeSpan.FromHours(1),
                        EntityFolderID = "SCHEDULED JOBS",
                        RunFlowId = intervalRunId,
                        EntityName = "Run " + this.EntityName + " Interval Flow Job"
                    }.Store();
                }));
            }

            // Add startup flow action
            runId = this.Id + ".runstartflow";
            // Same copying reason as intervalRunId: it pins ".runstartflow" for the startup
            // lambda.
            string startRunId = runId;
            if (orm.Exists(runId, false, false))
            {
                actions.Add(new EditFlowAction(runId){ Name = "Edit Startup Flow", Category = "Auto Run"});
            }
            else
            {
                actions.Add(new SimpleAction("Create Startup Flow", "Auto Run", () =>
                {
                    this.CreateRunQueryFlow("Run " + this.EntityName + " Startup Flow", "SCHEDULED JOBS", startRunId);
                    // A StartupScheduledJob has no interval; it references the startup flow by the
                    // same id the flow was saved under.
                    new StartupScheduledJob()
                    {
                        EntityFolderID = "SCHEDULED JOBS",
                        RunFlowId = startRunId,
                        EntityName = "Run " + this.EntityName + " Startup Flow Job"
                    }.Store();
                }));
            }
            //Add scheduled job flow action
             runId = this.Id + ".runscheduledjob";
             // runId is not reassigned after this point, so the lambda below reads
             // ".runscheduledjob" without needing a separate copy.
             if (orm.Exists(runId, false, false))
             {
                 actions.Add(new EditFlowAction(runId){ Name = "Edit Scheduled Job Flow", Category = "Auto Run"});
             }
             else
             {
                 actions.Add(new SimpleAction("Create Scheduled Job Flow", "Auto Run", () =>
                 {
                     this.CreateRunQueryFlow("Run " + this.EntityName + " Scheduled Job Flow", "SCHEDULED JOBS", runId);
                     JobSchedule js = new JobSchedule();
                     js.EntityFolderID = "SCHEDULED JOBS";
                     // A 24-hour TimeSpanSchedule with base date and first run both set to the
                     // moment the action is clicked.
                     js.Calendar = new TimeSpanSchedule() {SpecifiedTimeSpan = TimeSpan.FromHours(24)};
                     // The job runs the flow by the same id the registration was saved under.
                     js.ScheduledItem = new RunFlowJob(runId, true);
                     js.EntityName = "Run " + this.EntityName + " Scheduled Flow Job";
                     js.ScheduleBaseDate = DateTime.Now;
                     js.RunWhen = DateTime.Now;
                     ScheduledJobService.Instance.AddJobSchedule(userContext, js);
                 }));
             }

            // Only one of the two toggle actions is offered, depending on the current flag, and
            // each stores the entity immediately after flipping it.
            if (!this.RunOnImport)
            {
                actions.Add(new SimpleAction("Enable Run on Import", "Auto Run", () =>
                {
                    this.RunOnImport = true;
                    this.Store();
                }));
            }
            else
            {
                actions.Add(new SimpleAction("Disable Run on Import", "Auto Run", () =>
                {
                    this.RunOnImport = false;
                    this.Store();
                }));
            }
            return actions.ToArray();
        }

        public override string GetEntityShortName()
        {
            return "Database Query";
        }

        /// <summary>
        /// Builds a three-step flow laid out vertically: Start at y 100, "Run Query" at y 250, End
        /// at y 400. The flow is saved as a Flow-type element registration under the given id and
        /// folder, using the system user context.
        /// </summary>
        private void CreateRunQueryFlow(string name, string folderId, string id)
        {
            var newFlow = new Design.Flow.Flow();
            var reg = new ElementRegistration();
            reg.Name = name;
            reg.EntityFolderID = folderId;
            reg.ComponentRegistrationId = id;
            reg.ElementAttribute = new ElementType[]{ ElementType.Flow };
            var startStep = new Design.Flow.FlowStep(new Design.Flow.StepImplementations.StartStep()){ X = 100, Y = 100 };
            var endStep = new Design.Flow.FlowStep(new Design.Flow.StepImplementations.EndStep()){ X = 100, Y = 400 };
            RunDefinedQuery runDefinedQuery = new RunDefinedQuery();
            // The step references this query by id, so the flow runs whatever script the query
            // holds at run time.
            runDefinedQuery.DefinedQuery = this.Id;
            var runStep = new Design.Flow.FlowStep(runDefinedQuery){X = 100, Y = 250, Name = "Run Query"};
            newFlow.AddStep(startStep);
            newFlow.AddStep(runStep);
            newFlow.AddStep(endStep);

            newFlow.AddStepConnection(startStep, "done", 0, runStep, 0);
            // "Done" must match the single outcome name declared by
            // RunDefinedQuery.OutcomeScenarios, or the run step would have no connected exit.
            newFlow.AddStepConnection(runStep, "Done", 0, endStep, 0);

            ConfigurationStorageService.Instance.SaveWithConfigurationData(new SystemUserContext(), reg, Design.ConfigurationStorage.Attributes.WritableHelper.Write(newFlow));

        }

        /// <summary>
        /// Called when an import finishes. The script runs through a DynamicORM update only if
        /// RunOnImport was set on the imported entity.
        /// </summary>
        public void ImportEntityCompleted()
        {
            if (RunOnImport)
            {
                new DynamicORM().RunUpdateQuery(this.Script);
            }
        }

        public void CheckBeforeImport() { }
    }
}
