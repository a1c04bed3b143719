/*
 * Answers designer requests about debugger runs by looking up stored debug data by id and casting
 * it to the expected kind. An unknown id, or data of another kind, gives null, or an empty array
 * for matrix rules, instead of an exception. Rule progress is assembled here: each recorded entity
 * becomes a numbered progress item and can be marked as read, and the rule's truth-table flag and
 * designer surface are added when the rule loads. The global debugger calls change shared
 * DebugDataStorage and GlobalDebuggerSettings state. They then broadcast a
 * GlobalDebuggerStateEvent under the global debug entity's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Reads the debug data of debugger runs for the designers, and switches the global debugger.
    /// </summary>
    [RegisterUser]
    public class DebugDataService
    {
        public static DebugDataService Instance => ServicesHolder.GetService<DebugDataService>(() => new DebugDataService());

        public FlowProgressData GetFlowProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag = true)
        {
            // The as cast and the null-conditional call turn a missing id or a different data kind
            // into a null result.
            return (DebugDataStorage.Retrieve(debuggingId, true) as FlowDebugData)?.GetProgress(resetDirtyFlag);
        }

        /// <summary>
        /// The steps the rule run went through, in order, with the rule's designer surface.
        /// </summary>
        public RuleProgressDataHolder GetRuleProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag = true)
        {
            RuleDebugData data = DebugDataStorage.Retrieve(debuggingId, true) as RuleDebugData;
            if (data == null)
            {
                return null;
            }

            // index counts only the entities that convert, so skipped ones leave no gaps. For the
            // entities executed step, an unknown kind, and completed, the Index values are 0 and
            // 1.
            List<AbstractRuleProgressData> progress = new List<AbstractRuleProgressData>();
            int index = 0;
            foreach (AbstractRuleDebugDataEntity entity in data.Children.OfType<AbstractRuleDebugDataEntity>())
            {
                AbstractRuleProgressData item = ToProgressData(entity);
                if (item == null)
                {
                    continue;
                }
                item.Index = index++;
                item.Start = entity.Start;
                progress.Add(item);
                // Only converted entities are marked clean. An entity that yields no progress item
                // keeps its dirty flag.
                if (resetDirtyFlag)
                {
                    entity.IsDirty = false;
                }
            }

            RuleProgressDataHolder holder = new RuleProgressDataHolder()
            {
                RuleId = data.RuleId,
                Progress = progress.ToArray()
            };
            // An empty RuleId skips loading, as does a rule that fails to load; IsTruthTable and
            // RuleDesignerSurface then keep their defaults.
            Rule rule = string.IsNullOrEmpty(data.RuleId) ? null : RuleEngine.LoadRuleByID(data.RuleId);
            if (rule != null)
            {
                holder.IsTruthTable = rule.IsTruthTable;
                holder.RuleDesignerSurface = RuleEditSession.GetRuleDesignerSurface(rule.GetRuleBehavior(), rule.IsTruthTable);
            }
            return holder;
        }

        /// <summary>
        /// The first matching type test decides the result, so a type that derives from a
        /// later-tested type is converted by the earlier branch. Any other entity kind returns null
        /// and is left out of the progress.
        /// </summary>
        private static AbstractRuleProgressData ToProgressData(AbstractRuleDebugDataEntity entity)
        {
            if (entity is RuleStepExceptionEntity stepException)
            {
                return new RuleStepExceptionProgressData() { StepId = stepException.StepId, ExceptionMessage = stepException.Message, ExceptionStack = stepException.StackTrace };
            }
            if (entity is RuleExceptionEntity exception)
            {
                return new RuleExceptionProgressData() { ExceptionMessage = exception.Message, ExceptionStack = exception.StackTrace };
            }
            if (entity is RuleStepExecutedEntity executed)
            {
                // End falls back to Start when no end time was recorded.
                return new RuleStepExecutedProgressData() { StepId = executed.StepId, Result = executed.Result, End = executed.End ?? executed.Start, Evaluation = executed.Evaluation };
            }
            if (entity is RuleExecutionCompletedEntity completed)
            {
                return new RuleExecutionCompletedProgressData() { Result = completed.Result, End = completed.End ?? completed.Start, Duration = completed.Duration, LastRuleStepId = completed.LastRuleStepId };
            }
            return null;
        }

        public FlowProgressData[] GetMatrixRuleProgress(AbstractUserContext context, string debuggingId, bool resetDirtyFlag = true)
        {
            // Unlike the other progress reads, this one never returns null: a missing id or
            // another data kind gives an empty array.
            return (DebugDataStorage.Retrieve(debuggingId, true) as MatrixRuleDebugData)?.GetProgress(resetDirtyFlag) ?? new FlowProgressData[0];
        }

        /// <summary>
        /// Returns the ids whose debug data still exists.
        /// </summary>
        public string[] KeepSessionsAlive(AbstractUserContext context, string[] debuggingSessionIds)
        {
            // A null list gives an empty result. Ids whose data can no longer be retrieved are
            // dropped, so the caller learns which sessions are gone.
            return (debuggingSessionIds ?? new string[0]).Where(id => DebugDataStorage.Retrieve(id) != null).ToArray();
        }

        public void DisposeSessions(AbstractUserContext context, params string[] debuggingSessionIds)
        {
            // Null means no ids, and each id is removed on its own.
            foreach (string id in debuggingSessionIds ?? new string[0])
            {
                DebugDataStorage.Remove(id);
            }
        }

        public ViewOnlyFormInstruction GetViewFormInstruction(AbstractUserContext context, string debuggingId)
        {
            return (DebugDataStorage.Retrieve(debuggingId, true) as FormDebugData)?.ViewInstruction;
        }

        #region Global debugger

        public bool TurnOnGlobalDebugging(AbstractUserContext context)
        {
            DebugDataStorage.GlobalDebugging = true;
            ClientEventsService.SendEvent(GlobalDebugEntity.GLOBAL_DEBUG_ENTITY_ID, new GlobalDebuggerStateEvent(true));
            return DebugDataStorage.GlobalDebugging;
        }

        public bool TurnOffGlobalDebugging(AbstractUserContext context)
        {
            DebugDataStorage.GlobalDebugging = false;
            ClientEventsService.SendEvent(GlobalDebugEntity.GLOBAL_DEBUG_ENTITY_ID, new GlobalDebuggerStateEvent(false));
            return DebugDataStorage.GlobalDebugging;
        }

        public GlobalDebuggerStateEvent GetGlobalDebuggingState(AbstractUserContext context)
        {
            // The cache timeout is sent in whole seconds after rounding, so a timeout of 90.6
            // seconds is reported as 91.
            return new GlobalDebuggerStateEvent(DebugDataStorage.GlobalDebugging)
            {
                CacheTimeout = (int)Math.Round(GlobalDebuggerSettings.Settings.CachingTimeout.TotalSeconds),
                GroupingStyle = GlobalDebuggerSettings.EntityGroupingStyle
            };
        }

        public void IgnoreEntityInGlobalDebugger(AbstractUserContext context, string entityId)
        {
            GlobalDebuggerSettings.IgnoreEntity(entityId);
        }

        public void UnIgnoreEntityInGlobalDebugger(AbstractUserContext context, string entityId)
        {
            GlobalDebuggerSettings.UnIgnoreEntity(entityId);
        }

        public void ClearGlobalDebugging(AbstractUserContext context)
        {
            GlobalDebugEntity.Instance.Clear();
        }

        public void SetGlobalGroupingStyle(AbstractUserContext context, GlobalDebugGroupingStyle groupingStyle)
        {
            GlobalDebuggerSettings settings = GlobalDebuggerSettings.Settings;
            // The setting is stored before clients are told. The event sets only GroupingStyle.
            settings.GroupingStyle = groupingStyle;
            settings.Store();
            ClientEventsService.SendEvent(GlobalDebugEntity.GLOBAL_DEBUG_ENTITY_ID, new GlobalDebuggerStateEvent() { GroupingStyle = groupingStyle });
        }

        public void SetGlobalCacheTimeout(AbstractUserContext context, int totalSeconds)
        {
            GlobalDebuggerSettings settings = GlobalDebuggerSettings.Settings;
            // totalSeconds is used as given. The global entity is told about the new settings
            // after they are stored, and clients then receive an event with only CacheTimeout set.
            settings.CachingTimeout = TimeSpan.FromSeconds(totalSeconds);
            settings.Store();
            GlobalDebugEntity.Instance.SettingsChanged();
            ClientEventsService.SendEvent(GlobalDebugEntity.GLOBAL_DEBUG_ENTITY_ID, new GlobalDebuggerStateEvent() { CacheTimeout = totalSeconds });
        }

        #endregion
    }
}
