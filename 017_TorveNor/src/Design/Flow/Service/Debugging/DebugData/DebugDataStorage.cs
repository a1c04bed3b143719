using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Holds the debug trees of the runs being debugged in this process: each node by its id, the
    /// debug node of each registered tracking id, and per thread the stack of debug nodes that new
    /// runs are shown under.
    /// </summary>
    public static class DebugDataStorage
    {
        private static readonly ConcurrentDictionary<string, AbstractDebugEntity> entities = new ConcurrentDictionary<string, AbstractDebugEntity>();
        private static readonly ConcurrentDictionary<string, string> trackingIds = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, DebugParameters> parametersById = new ConcurrentDictionary<string, DebugParameters>();

        /// <summary>
        /// The debug nodes this thread is running under, innermost on top.
        /// </summary>
        [ThreadStatic]
        internal static Stack<string> debuggingIdList;

        /// <summary>
        /// Whether every run is shown in the global debugger; switched by the debug data service.
        /// </summary>
        public static bool GlobalDebugging { get; set; }

        #region Thread stack

        public static void PushDebuggingId(string debuggingId)
        {
            if (debuggingIdList == null)
                debuggingIdList = new Stack<string>();
            debuggingIdList.Push(debuggingId);
        }

        /// <summary>
        /// Pops the given id when it is on top; an empty id pops whatever is on top.
        /// </summary>
        public static void PopDebuggingId(string debuggingId)
        {
            if (debuggingIdList == null || debuggingIdList.Count == 0)
                return;
            if (string.IsNullOrEmpty(debuggingId) || debuggingIdList.Peek() == debuggingId)
                debuggingIdList.Pop();
        }

        /// <summary>
        /// The innermost debug node of this thread, or null.
        /// </summary>
        public static string PeekDebuggingId()
        {
            if (debuggingIdList == null || debuggingIdList.Count == 0)
                return null;
            return debuggingIdList.Peek();
        }

        #endregion

        #region Registration

        /// <summary>
        /// Creates the top debug node of a debug run and registers its tracking id. Returns the id
        /// of the node.
        /// </summary>
        public static string Register(DebugDataInfo info, DebugParameters parameters)
        {
            if (string.IsNullOrWhiteSpace(info.DebugDataId))
                info.DebugDataId = Guid.NewGuid().ToString();

            AbstractDebugData data = CreateData(info, null);
            entities[data.Id] = data;
            if (!string.IsNullOrWhiteSpace(info.TrackingId))
                trackingIds[info.TrackingId] = data.Id;
            if (parameters != null)
                parametersById[data.Id] = parameters;
            return data.Id;
        }

        /// <summary>
        /// Stores a node under the given id, replacing what was stored there.
        /// </summary>
        public static void ForceRegister(string id, AbstractDebugEntity entity)
        {
            entities[id] = entity;
        }

        public static bool IsTrackingIdRegistered(string trackingId, out string debuggingId)
        {
            debuggingId = null;
            if (string.IsNullOrEmpty(trackingId))
                return false;
            return trackingIds.TryGetValue(trackingId, out debuggingId);
        }

        /// <summary>
        /// Creates a debug node for a run under the given node. With group, repeated runs of one
        /// element are gathered in one group node. The parameters, when given, are kept for the new
        /// node; with selfManageDebuggingInfo the run's tracking id is registered for it. Returns
        /// the id of the new node, or null when there is no such parent.
        /// </summary>
        public static string CreateChild(string parentDebuggingId, DebugDataInfo info, bool group = false, DebugParameters parameters = null, bool selfManageDebuggingInfo = false)
        {
            AbstractDebugData parent = Retrieve(parentDebuggingId, false) as AbstractDebugData;
            if (parent == null)
                return null;

            if (parent is GlobalDebugEntity && GlobalDebuggerSettings.EntityGroupingStyle == GlobalDebugGroupingStyle.GroupByEntity)
                group = true;

            string childId = group && !string.IsNullOrEmpty(info.EntityId)
                ? AddGroupedChild(parent, info.EntityId, p => CreateData(info, p))
                : AddCreatedChild(parent, CreateData(info, parent));

            if (childId != null)
            {
                if (parameters != null)
                    parametersById[childId] = parameters;
                if (selfManageDebuggingInfo && !string.IsNullOrWhiteSpace(info.TrackingId))
                    trackingIds[info.TrackingId] = childId;
            }
            return childId;
        }

        /// <summary>
        /// Adds a node made by the factory under the given node. A second node for the same key
        /// makes a group holding both. Returns the id of the new node.
        /// </summary>
        public static string AddChild(string parentDebuggingId, string key, Func<AbstractDebugData, AbstractDebugData> factory)
        {
            AbstractDebugData parent = Retrieve(parentDebuggingId, false) as AbstractDebugData;
            if (parent == null)
                return null;

            string existingId;
            AbstractDebugEntity existing = null;
            if (!string.IsNullOrEmpty(key) && parent.childrenIndex.TryGetValue(key, out existingId))
                existing = parent.FindDescendant(existingId);

            if (existing is GroupingDebugData group)
            {
                AbstractDebugData child = factory(group);
                group.AddChild(child);
                entities[child.Id] = child;
                return child.Id;
            }

            AbstractDebugData created = factory(parent);
            string id = AddCreatedChild(parent, created);
            if (!string.IsNullOrEmpty(key))
                parent.childrenIndex[key] = id;
            return id;
        }

        /// <summary>
        /// Adds a node to the group of its key under the parent, making the group with it as its
        /// first child when there is none yet.
        /// </summary>
        private static string AddGroupedChild(AbstractDebugData parent, string key, Func<AbstractDebugData, AbstractDebugData> factory)
        {
            string groupId;
            if (parent.childrenIndex.TryGetValue(key, out groupId) && parent.FindDescendant(groupId) is GroupingDebugData existingGroup)
            {
                AbstractDebugData child = factory(existingGroup);
                existingGroup.AddChild(child);
                entities[child.Id] = child;
                return child.Id;
            }

            AbstractDebugData first = null;
            var group = new GroupingDebugData(parent, key, g => first = factory(g));
            AddCreatedChild(parent, group);
            parent.childrenIndex[key] = group.Id;
            entities[first.Id] = first;
            return first.Id;
        }

        private static string AddCreatedChild(AbstractDebugData parent, AbstractDebugData child)
        {
            parent.AddChild(child);
            entities[child.Id] = child;
            return child.Id;
        }

        private static AbstractDebugData CreateData(DebugDataInfo info, AbstractDebugData parent)
        {
            switch (info.EntityType)
            {
                case DebugDataRootType.Rule:
                    return new RuleDebugData(parent, info.TrackingId, info.EntityId, parent == null ? info.DebugDataId : null);
                case DebugDataRootType.MatrixRule:
                    return new MatrixRuleDebugData(parent, info.TrackingId, info.EntityId);
                default:
                    return new FlowDebugData(parent, info.TrackingId, info.EntityId, parent == null ? info.DebugDataId : null);
            }
        }

        #endregion

        /// <summary>
        /// Drops a top debug node, its parameters and the tracking ids that point at it.
        /// </summary>
        public static void Remove(string debuggingId)
        {
            if (string.IsNullOrEmpty(debuggingId))
                return;

            AbstractDebugEntity removed;
            entities.TryRemove(debuggingId, out removed);
            DebugParameters parameters;
            parametersById.TryRemove(debuggingId, out parameters);
            foreach (var pair in trackingIds.Where(p => p.Value == debuggingId).ToArray())
            {
                string id;
                trackingIds.TryRemove(pair.Key, out id);
            }
        }

        #region Lookup

        /// <summary>
        /// The node with the given id, or null (or an exception when throwIfMissing).
        /// </summary>
        public static AbstractDebugEntity Retrieve(string debuggingId, bool throwIfMissing = false)
        {
            AbstractDebugEntity entity = null;
            if (!string.IsNullOrEmpty(debuggingId))
            {
                if (!entities.TryGetValue(debuggingId, out entity))
                {
                    entity = entities.Values.Select(e => e.FindDescendant(debuggingId)).FirstOrDefault(e => e != null);
                }
            }
            if (entity == null && throwIfMissing)
                throw new ArgumentException("No debug data with id '" + debuggingId + "'", nameof(debuggingId));
            return entity;
        }

        /// <summary>
        /// The parameters the debug run of a node was started with, found up the tree.
        /// </summary>
        public static DebugParameters GetParameters(string debuggingId)
        {
            for (AbstractDebugEntity entity = Retrieve(debuggingId); entity != null; entity = entity.Parent)
            {
                DebugParameters parameters;
                if (parametersById.TryGetValue(entity.Id, out parameters))
                    return parameters;
            }
            return null;
        }

        /// <summary>
        /// The copy of the flow shown for the flow run of a debug node, or null.
        /// </summary>
        public static DebugFlow FindFlowInstance(string debuggingId)
        {
            return (Retrieve(debuggingId) as FlowDebugData)?.FlowInstance;
        }

        internal static string GetRootId(AbstractDebugEntity entity)
        {
            while (entity.Parent != null)
                entity = entity.Parent;
            return entity.Id;
        }

        #endregion

        #region Events

        /// <summary>
        /// Adds a visual change of a running step to the debug data of its flow.
        /// </summary>
        public static void UpdateFlowStepVisuals(string debuggingId, string stepTrackingId, bool? highlight, string borderColor, int? borderWidth, string backgroundColor, bool endStep)
        {
            FlowDebugData flowData = Retrieve(debuggingId) as FlowDebugData;
            FlowDebugStepItem step = flowData?.Children.OfType<FlowDebugStepItem>().LastOrDefault(s => s.StepTrackingId == stepTrackingId);
            if (step == null)
                return;
            step.UpdateVisuals(highlight, borderColor, borderWidth, backgroundColor);
            if (endStep && !step.End.HasValue)
                step.End = DateUtilities.Now();
        }

        /// <summary>
        /// Records a rule debug event as a node of the rule's debug data.
        /// </summary>
        public static void RegisterLegacyEvent(string debuggingId, RuleDebugEvent evt, DataPair[] inputData = null)
        {
            RuleDebugData ruleData = Retrieve(debuggingId) as RuleDebugData;
            if (ruleData == null)
                return;

            string name = ruleData.Name;
            AbstractDebugEntity entity = null;
            if (evt is RuleStepExceptionEvent stepException)
                entity = new RuleStepExceptionEntity(name, evt.EventTime, ruleData, stepException.RuleStepId, stepException.ExceptionName, stepException.ExceptionStackTrace, stepException.ExceptionType);
            else if (evt is RuleExceptionEvent exception)
                entity = new RuleExceptionEntity(name, evt.EventTime, ruleData, exception.ExceptionName, exception.ExceptionStackTrace, exception.ExceptionType);
            else if (evt is RuleStepExecutingEvent executing)
                entity = new RuleStepExecutingEntity(name, evt.EventTime, ruleData, executing.RuleStepId, executing.RuleStepName, executing.InputData);
            else if (evt is RuleStepExecutedEvent executed)
                entity = new RuleStepExecutedEntity(name, evt.EventTime, ruleData, executed.RuleStepId, executed.RuleStepName, executed.Result, executed.Evaluation);
            else if (evt is RuleExecutionCompletedEvent completed)
            {
                entity = new RuleExecutionCompletedEntity(name, evt.EventTime, ruleData, completed.LastRuleStepId, completed.Result, completed.OutputValueInfo);
                ruleData.OutputPath = completed.OutputPath;
                ruleData.End = evt.EventTime;
            }

            if (inputData != null)
                ruleData.InputValues = inputData;
            if (entity != null)
                ruleData.AddChild(entity);
        }

        /// <summary>
        /// Records that a step of a debugged flow followed its outcomes: the step ends with the
        /// values of each outcome.
        /// </summary>
        public static void RegisterLegacyEvent(string debuggingId, OutcomeFollowedEvent evt, RunningStepData runningData, ResultData[] resultData)
        {
            FlowDebugData flowData = Retrieve(debuggingId) as FlowDebugData;
            FlowDebugStepItem step = flowData?.Children.OfType<FlowDebugStepItem>().LastOrDefault(s => s.StepTrackingId == runningData.StepTrackingId);
            if (step == null)
                return;
            step.OutputValues = (resultData ?? new ResultData[0]).Select(r => new Tuple<string, DataPair[]>(r.ResultPath, r.ToDataPairs())).ToArray();
            if (!step.End.HasValue)
                step.End = evt.EventTime;
        }

        #endregion
    }
}
