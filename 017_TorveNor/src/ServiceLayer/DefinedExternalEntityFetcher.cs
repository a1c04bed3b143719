/*
 * Fetches entities of one external type by running a flow for each operation. Each flow is named
 * after the type's full name plus a suffix such as .Search, .Fetch, .Save, .Delete, .GetID or
 * .FetchAll. The Can* checks use EvaluateFlow to test whether that flow exists and whether its
 * start step leads anywhere. Reads run the flow with StartSyncFlow and take the first result's
 * OutputValue. Save and delete call the base implementation first and then start the flow. IDs
 * produced by the .GetID flow are kept in three static cache generations that rotate every five
 * minutes and are shared by all instances and types.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer
{
    public class DefinedExternalEntityFetcher : DefaultExternalEntityFetcher
    {
        public DefinedExternalEntityFetcher(Type type) : base(type, false) { }
        /// <summary>
        /// The search uses the fetcher's own EntityType rather than the entityType argument, and
        /// every filter except textToSearch is ignored. terminateSearch is always false. The method
        /// returns an empty array when search or ID lookup is unsupported or when the flow's output
        /// is null, but returns null when the flow gives no result data at all.
        /// </summary>
        public override PlatformEntityData[] SearchEntities(Utilities.AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch)
        {
            terminateSearch = false;
            Type entityType1 = EntityType;
            if (!CanSearch(entityType1))
                return new PlatformEntityData[0];
            if (!CanGetIdForEntity(entityType1))
                return new PlatformEntityData[0];
            // The search text reaches the flow as a single 'searchText' state value.
            FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(entityType1.FullName + ".Search"), new FlowStateData(new KeyValuePairDataStructure[1]
      {
        new KeyValuePairDataStructure("searchText", (object) textToSearch)
      }));
            if (flowCompletedInstruction.ResultData == null || flowCompletedInstruction.ResultData.Length == 0)
                return null;
            object outputValue = flowCompletedInstruction.ResultData[0].OutputValue;
            if (outputValue == null)
                return new PlatformEntityData[0];
            List<PlatformEntityData> platformEntityDataList = new List<PlatformEntityData>();
            // The foreach casts the output to an object array and each element to
            // IExternalPlatformEntity, so any other output shape throws an InvalidCastException.
            foreach (IExternalPlatformEntity entity in (object[])outputValue)
            {
                // Each hit is described by its ID from GetIdForEntity (possibly cached, possibly
                // null), its short name, and its runtime type's full and simple names.
                PlatformEntityData platformEntityData = new PlatformEntityData(GetIdForEntity(entityType1, entity), entity.GetEntityShortName(), entity.GetType().FullName, entity.GetType().Name);
                platformEntityDataList.Add(platformEntityData);
            }
            return platformEntityDataList.ToArray();
        }

        /// <summary>
        /// The id is passed to the .Fetch flow as the 'id' state value. The method returns null
        /// when there is no result data or when the output is not an IExternalPlatformEntity.
        /// includeDeleted is ignored.
        /// </summary>
        public override IExternalPlatformEntity FetchById(Type t, string id, bool includeDeleted = false)
        {
            FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(t.FullName + ".Fetch"), new FlowStateData(new KeyValuePairDataStructure[1]
      {
        new KeyValuePairDataStructure("id", (object) id)
      }));
            if (flowCompletedInstruction.ResultData == null || flowCompletedInstruction.ResultData.Length == 0)
                return null;
            return flowCompletedInstruction.ResultData[0].OutputValue as IExternalPlatformEntity;
        }

        public override IExternalPlatformEntity[] FetchByIds(Type t, string[] id, bool includeDeleted = false)
        {
            List<IExternalPlatformEntity> entityList = new List<IExternalPlatformEntity>();
            // Runs one .Fetch flow per id, in order, so the result has the same length as id and
            // holds null wherever an entity was not found.
            Array.ForEach<string>(id, (Action<string>)(i => ((List<IExternalPlatformEntity>)entityList).Add(this.FetchById(t, i, false))));
            return entityList.ToArray();
        }

        public override bool Exists(Type t, string id)
        {
            // Existence is answered by a full fetch, so each call costs one .Fetch flow run.
            return FetchById(t, id, false) != null;
        }

        public override void DoStore(Type t, IExternalPlatformEntity value)
        {
            base.DoStore(t, value);
            // The .Save flow is started with FlowEngine.Start, not StartSyncFlow, and its result
            // is not read here.
            FlowEngine.Start(FlowEngine.GetFlow(t.FullName + ".Save"), new FlowStateData(new KeyValuePairDataStructure[1]
      {
        new KeyValuePairDataStructure("entity", (object) value)
      }));
        }

        public override void DoDelete(Type t, IExternalPlatformEntity value)
        {
            base.DoDelete(t, value);
            // As with save, the base delete runs before the .Delete flow is started, and the
            // flow's result is not read.
            FlowEngine.Start(FlowEngine.GetFlow(t.FullName + ".Delete"), new FlowStateData(new KeyValuePairDataStructure[1]
      {
        new KeyValuePairDataStructure("entity", (object) value)
      }));
        }

        public override ValidationIssue[] Validate(Type t, IExternalPlatformEntity value)
        {
            return base.Validate(t, value);
        }

        public override bool CanGetIdForEntity(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".GetID");
        }

        /// <summary>
        /// These three dictionaries map entity objects to IDs, newest generation first. Keys use
        /// the entities' own Equals and GetHashCode, and the type is not part of the key.
        /// </summary>
        private static object lockObject = new object();
        private static DateTime nextCheckTime = DateTime.UtcNow;
        private static ConcurrentDictionary<object, string> ids = new ConcurrentDictionary<object, string>();
        private static ConcurrentDictionary<object, string> idsOld = new ConcurrentDictionary<object, string>();
        private static ConcurrentDictionary<object, string> idsOldest = new ConcurrentDictionary<object, string>();

        public override string GetIdForEntity(Type t, object entity)
        {
            // Double-checked rotation. The outer test lets most calls skip the lock, and the inner
            // test stops a second waiting thread from rotating again. Each rotation drops
            // idsOldest, shifts the other two down and starts a fresh ids. Example: an ID cached
            // at minute 1 with rotation due at minute 5 moves to idsOld on the first call after
            // minute 5, moves to idsOldest on the first call after about minute 10, and is
            // discarded on the first call after about minute 15.
            if (DateTime.UtcNow > nextCheckTime)
            {
                lock (lockObject)
                {
                    if (DateTime.UtcNow > nextCheckTime)
                    {
                        idsOldest = idsOld;
                        idsOld = ids;
                        ids = new ConcurrentDictionary<object, string>();
                        nextCheckTime = DateTime.UtcNow.AddMinutes(5);
                    }
                }
            }
            string cachedId = null;
            // Generations are checked from newest to oldest. A hit in an older generation is not
            // copied forward, so the entry still expires with that generation.
            if (DefinedExternalEntityFetcher.ids.TryGetValue(entity, out cachedId))
            {
                return cachedId;
            }
            if (idsOld.TryGetValue(entity, out var olderId))
            {
                return olderId;
            }
            if (idsOldest.TryGetValue(entity, out var oldestId))
            {
                return oldestId;
            }
            // On a cache miss the .GetID flow runs with the entity as its 'entity' state value.
            FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(t.FullName + ".GetID"), new FlowStateData(new KeyValuePairDataStructure[1]
      {
        new KeyValuePairDataStructure("entity", entity)
      }));
            if (flowCompletedInstruction.ResultData != null && flowCompletedInstruction.ResultData.Length != 0)
            {
                string id = flowCompletedInstruction.ResultData[0].OutputValue as string;
                // Only non-empty IDs are cached. A null or empty ID is returned uncached, so the
                // flow runs again on the next call for that entity.
                if (!string.IsNullOrEmpty(id))
                    DefinedExternalEntityFetcher.ids[entity] = id;
                return id;
            }
            return null;
        }

        public override bool CanFetchAll(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".FetchAll");
        }

        public override IExternalPlatformEntity[] FetchAll(Type t, bool includeDeleted = false)
        {
            // FetchAll returns null when the flow gives no result data and an empty array when its
            // output is null. Elements that do not implement IExternalPlatformEntity become null
            // entries through the as cast.
            FlowCompletedInstruction flowCompletedInstruction = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(t.FullName + ".FetchAll"), new FlowStateData());
            if (flowCompletedInstruction.ResultData == null || flowCompletedInstruction.ResultData.Length == 0)
                return null;
            object outputValue = flowCompletedInstruction.ResultData[0].OutputValue;
            if (outputValue == null)
                return new IExternalPlatformEntity[0];
            List<IExternalPlatformEntity> entities = new List<IExternalPlatformEntity>();
            Array.ForEach<object>((object[])outputValue, (Action<object>)(o => ((List<IExternalPlatformEntity>)entities).Add(o as IExternalPlatformEntity)));
            return entities.ToArray();
        }

        public override bool CanFetchById(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".Fetch");
        }

        /// <summary>
        /// FetchByIds is a loop over FetchById, so it needs the same .Fetch flow.
        /// </summary>
        public override bool CanFetchByIds(Type t)
        {
            return CanFetchById(t);
        }

        public override bool CanCallExists(Type t)
        {
            // Exists availability follows the .Save flow check through CanStore, even though
            // Exists itself runs .Fetch.
            return CanStore(t);
        }

        public override bool CanValidate(Type t)
        {
            // Validation is always offered. Validate only defers to the base implementation.
            return true;
        }

        public override bool CanStore(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".Save");
        }

        public override bool CanDelete(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".Delete");
        }

        public override bool CanSearch(Type t)
        {
            return DefinedExternalEntityFetcher.EvaluateFlow(t.FullName + ".Search");
        }

        /// <summary>
        /// A flow counts as usable only if GetFlow returns it without throwing, it has a StartStep,
        /// and the first StartStep found has at least one outbound connection. Any exception from
        /// GetFlow is treated as no flow.
        /// </summary>
        private static bool EvaluateFlow(string flowId)
        {
            Flow flow = null;
            try
            {
                flow = FlowEngine.GetFlow(flowId);
            }
            catch (Exception)
            {
                return false;
            }
            if (flow == null)
                return false;
            FlowStep flowStep = flow.GetStepsOfType(typeof(TorveNor.Design.Flow.StepImplementations.StartStep)).FirstOrDefault<FlowStep>();
            if (flowStep == null)
                return false;
            StepConnection[] outboundConnectionsFromStep = flow.GetOutboundConnectionsFromStep(flowStep);
            if (outboundConnectionsFromStep != null)
                return outboundConnectionsFromStep.Length != 0;
            return false;
        }
    }
}
