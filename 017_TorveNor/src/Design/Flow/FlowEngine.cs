/*
 * Provides background jobs and storage helpers around the flow engine. Two resettables null static
 * state: the rule engine caches, the unit-testing marker and the file writer's entity statics.
 * CleanAutoExpiredFlows is a daily low-priority job that deletes stored flow states whose
 * auto-expire time has passed, then queues itself again. FlowManagementStepsCore offers a step
 * that ends an earlier run of the same flow within the same client session.
 * UpdateAutoRestoreFlowAction pushes a stored flow's auto-restart time forward while steps run,
 * and FlowEngineDataStorage wraps an engine's top tracking data for caching and rebuilds the
 * engine lazily.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using TorveNor.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Threading;
using TorveNor.Utilities.Extensions;
using Newtonsoft.Json;

namespace TorveNor.Design.Flow
{
    internal sealed class FlowEngineCleanup : AutoRegisteredAsyncResettable
    {
        /// <summary>
        /// Drops the rule engine's pending-add list and the rule step display cache by nulling
        /// their static fields.
        /// </summary>
        public override void Reset()
        {
            RuleEngine.toAdd = null;
            RuleStep.displayDataCache = null;
        }
    }

    internal class CleanAutoExpiredFlows : IThreadJob, IInitializable
    {
        public string Id
        {
            get
            {
                return "Clean Auto Expired Flows";
            }
        }

        public void Run()
        {
            try
            {
                // Skips the work while offline or in maintenance mode, but the finally block still
                // queues the next run, so the job keeps recurring.
                if (Settings.GetSettings().Offline || Settings.GetSettings().MaintenanceMode)
                {
                    return;
                }

                ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
                // Both conditions apply, so only rows that have an auto_expire_on earlier than now
                // are fetched, and they are deleted one at a time.
                foreach (FlowStateStorageData storage in orm.Fetch(
                    new FieldWhereCondition("auto_expire_on", QueryMatchType.IsNotNull, null),
                    new FieldWhereCondition("auto_expire_on", QueryMatchType.LessThan, DateUtilities.FastNow())))
                {
                    storage.Delete();
                    System.Threading.Thread.Yield();
                }
            }
            finally
            {
                // Re-queues one day after now whether the run returned early, finished, or threw.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this, "Low Priority Queue");
            }
        }

        public void Initialize()
        {
            // The first run is set to the start of the next day through .Date; for example,
            // initializing at 15:30 schedules the first run for 00:00 the following day.
            DateTime day = DateUtilities.Now();
            day = day.AddDays(1);
            ThreadJobService.AddToQueue(day.Date, this, "Low Priority Queue");
        }
    }

    internal sealed class ClearThreadVariables : AutoRegisteredAsyncResettable
    {
        /// <summary>
        /// Resets the flow engine's unit testing marker and the ExternalFileDataWriter statics, so
        /// a reused thread starts clean.
        /// </summary>
        public override void Reset()
        {
            FlowEngine.UnitTesting = null;
            ExternalFileDataWriter.EntityId = null;
            ExternalFileDataWriter.EntityDirectory = null;
            ExternalFileDataWriter.EntityType = null;
        }
    }

    public class StoreFlowStoredProcedure : ORMDatabaseObject
    {
        public static string Name
        {
            get
            {
                return "StoreFlow";
            }
        }

        public override string SqlScriptName
        {
            get
            {
                return "sp_store_flow.sql";
            }
        }

        public override Type[] ORMBacisTypes
        {
            get
            {
                return new Type[]
                {
                    typeof(FlowStateStorageData)
                };
            }
        }
    }

    [AutoRegisterMethodsOnClass(true, "Flow Management")]
    [ShapeImageAndColorProvider(null, "flow step images|clear_prior_flow_executions_of_flow.svg")]
    public class FlowManagementStepsCore
    {
        /// <summary>
        /// Per client event session, this maps flow id plus folder id to the tracking id of the
        /// last run that called the step; it is constructed with two 60-minute spans.
        /// </summary>
        private static TimeBoundCache<string, ConcurrentDictionary<string, string>> priorExecutionData = new (TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(60));
        /// <summary>
        /// When both the current top flow run and a client event session are known, this ends the
        /// run last recorded under the same key for that session and records the current run in its
        /// place. The root user context's session id is preferred over the current context's.
        /// </summary>
        public void ClearPriorFlowExecutionsOfFlow(string folderId = null)
        {
            string flowId = FlowEngine.CurrentEngine?.GetTopFlowTrackingData()?.GetFlow()?.Id;
            string clientEventSessionId = UserContextHolder.GetRootUserContext()?.ClientEventSessionId ?? UserContextHolder.GetCurrent()?.ClientEventSessionId;
            if (string.IsNullOrEmpty(flowId) || string.IsNullOrEmpty(clientEventSessionId))
            {
                return;
            }

            // The key is plain concatenation; for example, flow "abc" with folder "x" gives
            // "abcx", and a null folder adds nothing.
            string key = flowId + folderId;

            ConcurrentDictionary<string, string> priors = priorExecutionData[clientEventSessionId];

            if (priors != null)
            {
                string id = null;
                // A prior run is ended only when one was recorded, so the first call for a session
                // just creates the dictionary.
                if (priors.TryGetValue(key, out id))
                {
                    FlowEngine.ClearEngine(id, true);
                }
            }
            else
            {
                // The new dictionary is put in the cache before it is filled, so the assignment
                // below lands in the cached instance.
                priors = new ConcurrentDictionary<string, string>();
                priorExecutionData[clientEventSessionId] = priors;
            }

            // Records this run so that the next call with the same key, in the same session, ends
            // it.
            priors[key] = FlowEngine.CurrentEngine?.GetTopFlowTrackingData().FlowTrackingID;
        }
    }

    /// <summary>
    /// Step-run action that keeps a long-running flow's auto-restart time in the future while the flow
    /// is still alive.
    /// </summary>
    [Writable]
    public class UpdateAutoRestoreFlowAction : IFlowExecutionAction
    {
        [WritableValue]
        private string primaryFlowTrackingId;
        
        [WritableValue]
        private DateTime nextSaveDate;

        /// <summary>
        /// Both fields keep their defaults here; nextSaveDate is DateTime.MinValue, so the first
        /// step run checks storage right away.
        /// </summary>
        public UpdateAutoRestoreFlowAction()
        {
            
        }

        /// <summary>
        /// The first save falls due three minutes after creation.
        /// </summary>
        public UpdateAutoRestoreFlowAction(string primaryFlowTrackingId)
        {
            this.primaryFlowTrackingId = primaryFlowTrackingId;
            this.nextSaveDate = DateTime.UtcNow.AddMinutes(3);
        }

        /// <summary>
        /// A single static ORM instance is shared by all instances of this action.
        /// </summary>
        private static ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();

        public ActionResult Run(ActionType typeOfAction)
        {
            // Only step runs are counted, and the action stays registered for other events.
            if (typeOfAction != ActionType.RunStep)
            {
                return ActionResult.Keep;
            }

            // Each save sets the restart time ten minutes ahead and the next check three minutes
            // ahead, so while steps keep running the restart time is refreshed before it is
            // reached.
            if (DateTime.UtcNow > this.nextSaveDate)
            {
                FlowStateStorageData storage = orm.Fetch(this.primaryFlowTrackingId, false, false);
                

                // If the stored row is gone or auto-restore is switched off, the action
                // unregisters itself by returning Remove.
                if (storage == null)
                {
                    return ActionResult.Remove;
                }

                if(!storage.AutoRestoreFlow)
                {
                    return ActionResult.Remove;
                }

                storage.AutoRestartDateTime = DateTime.Now.Add(TimeSpan.FromMinutes(10));
                this.nextSaveDate = DateTime.UtcNow.AddMinutes(3);
                // Writes only the auto_restart_date_time column of the row.
                orm.Store(storage, false, false, "auto_restart_date_time");
            }

            return ActionResult.Keep;
        }
    }

    /// <summary>
    /// The engine field is not a WritableValue, so after deserialization only the tracking data and
    /// creation time come back, and Engine rebuilds the engine from the data on first access.
    /// </summary>
    [Writable]
    public class FlowEngineDataStorage : IConditionalShareCacheValue
    {
        private FlowEngine engine;

        [WritableValue]
        private PrimaryFlowTrackingData data;

        [WritableValue]
        internal DateTime created = DateUtilities.FastNow();

        public FlowEngine Engine
        {
            get
            {
                // Builds the engine lazily and reuses it afterwards; when no data is present, it
                // returns null.
                if (engine == null && data != null)
                    engine = new FlowEngine(data);
                return engine;
            }
        }

        public PrimaryFlowTrackingData Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// The engine must not be null, since its top tracking data is read right away.
        /// </summary>
        public FlowEngineDataStorage(FlowEngine engine)
        {
            this.engine = engine;
            this.data = engine.GetTopFlowTrackingData();
        }

        public FlowEngineDataStorage()
        {
            
        }

        /// <summary>
        /// Peer caches are updated only for tracking data that has already been stored; missing
        /// data yields false.
        /// </summary>
        public bool ShouldUpdatePeerCache()
        {
            if (this.Data == null) return false;
            return this.Data.HasBeenStored;
        }
    }
}
