/*
 * Exposes truth-table editing operations to clients: row, column and step edits, paging of
 * external data, sample runs, and the opening and saving of sequential edit sessions for cell
 * values. Each ...WithEvents method opens a thread event sink, performs the edit through
 * RuleEditService or TruthTableHelper, and returns the client events collected for the rule
 * session. This way the caller receives the resulting notifications in the same response. The
 * Start...Editing methods build a Rule-type MappingContext for the truth-table session and pass an
 * edit context to SequentialService. CompleteSequenceEditingSession later saves such a session and
 * refreshes the anchor mappings.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit.TruthTable
{
    [AutoRegisterService("TruthTable Edit Service", typeof (ITruthTableEditService))]
    [RegisterUser]
    public class TruthTableEditService : AuthenticatedService, ITruthTableEditService
    {
        #region Singleton

        public static ITruthTableEditService Instance => ServicesHolder.GetService<ITruthTableEditService>(() => new TruthTableEditService());

        #endregion

        /// <summary>
        /// Adds a true action under parentGroupId and returns the events raised by that edit for
        /// this rule session.
        /// </summary>
        public DataPair[] AddActionWithEvents(AbstractUserContext userContext, string ruleSessionId, string parentGroupId)
        {
            DataPair[] data = null;

            // The sink is opened before the edit so events raised during it are captured, and they
            // are read inside the using block while the sink is still open.
            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                RuleEditService.Instance.AddTrueAction(userContext, ruleSessionId, parentGroupId);

                data = eventSink.GetEvents(ruleSessionId);
            }

            return data;
        }

        /// <summary>
        /// Removes one step through RuleEditService, with the same capture pattern as
        /// AddActionWithEvents.
        /// </summary>
        public DataPair[] RemoveStepWithEvents(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            DataPair[] data = null;

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                RuleEditService.Instance.RemoveStep(userContext, ruleSessionId, ruleStepId);
                data = eventSink.GetEvents(ruleSessionId);
            }

            return data;
        }

        /// <summary>
        /// All step ids of the column are passed together to a single removal call.
        /// </summary>
        public DataPair[] RemoveColumnWithEvents(AbstractUserContext userContext, string ruleSessionId, string[] ruleStepIds)
        {
            DataPair[] data = null;

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                RuleEditService.Instance.RemoveTruthTableColumn(userContext, ruleSessionId, ruleStepIds);
                data = eventSink.GetEvents(ruleSessionId);
            }

            return data;
        }

        /// <summary>
        /// Deletes the named output data item and returns the events it produced.
        /// </summary>
        public DataPair[] DeleteOutputDataItemWithEvents(AbstractUserContext userContext, string ruleSessionId, string itemName)
        {
            DataPair[] data = null;

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                RuleEditService.Instance.DeleteOutputDataItem(userContext, ruleSessionId, itemName);
                data = eventSink.GetEvents(ruleSessionId);
            }

            return data;
        }

        /// <summary>
        /// Fetches the next page of rows for an external-data rule. The rule comes from the edit
        /// session when a session id is given, and otherwise it is loaded by ruleId. Null is
        /// returned when the rule is missing, is not an external-data rule, or the page is empty.
        /// </summary>
        public ExternalDataRuleExecutionData[] LoadMore(AbstractUserContext userContext, string ruleSessionId, string ruleId)
        {
            Rule rule = null;

            if (ruleSessionId != null)
                rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, false);
            else
                rule = RuleEngine.LoadRuleByID(ruleId, false);

            // Comparing the null-conditional result with true treats a missing rule as not
            // external.
            if (rule?.IsExternalDataRule() == true)
            {
                ExternalDataRuleDataSet currentPageNext = ExternalDataRuleDataSet.Create(rule, true);

                if (currentPageNext != null && currentPageNext.Data.Length > 0)
                {
                    // startIndex is read before the display count is raised by the page length, so
                    // if 20 rows are already shown, the new page is numbered from 20.
                    int startIndex = rule.DisplayRowsCount;

                    rule.IncreaseDisplayRowsCount(currentPageNext.Data.Length);

                    return ExternalDataRuleDataSet.GetClientData(rule, startIndex, currentPageNext, true).Data;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the anchor converter context id, keyed by the session and the step.
        /// </summary>
        public string GetAnchorConverterFlowContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return TruthTableAnchorContextProviderRegistrator.GetAnchorConverterContextId(ruleSessionId, ruleStepId);
        }

        /// <summary>
        /// The returned session carries the id that CompleteSequenceEditingSession later receives.
        /// </summary>
        public SequentialEditSession StartSequenceEditingSession(AbstractUserContext userContext, string truthTableSessionId, string stepId)
        {
            return RuleEditService.Instance.StartSequenceEditingSession(userContext, truthTableSessionId, stepId);
        }

        public void CompleteSequenceEditingSession(AbstractUserContext userContext, string sequenceSessionId, string[] stepIds)
        {
            // The piece session is fetched before saving so that its mapping context and root
            // piece can be used afterwards.
            PieceSession pieceSession = SequentialService.GetSession(sequenceSessionId);

            Rule rule = pieceSession.MappingContext.GetObject<Rule>();

            SequentialService.Instance.SaveEditSession(userContext, sequenceSessionId);
            // Anchor mappings for the given steps are updated from the edited root piece after the
            // session is saved.
            TruthTableHelper.UpdateAnchorMappingForSteps(rule, stepIds, pieceSession.Root);

            // For an external-data rule with a source id, the cached data is cleared and a change
            // of ExternalDataSourceId is raised on the root step, so listeners see the source as
            // changed.
            if (rule?.IsExternalDataRule() == true &&! string.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                rule.CachedExternalData = null;
                rule.GetRootStep().OnPropertyChanged(nameof(Rule.ExternalDataSourceId));
            }
        }

        /// <summary>
        /// Gets the edit context for one named result of a step and opens a value-editing session
        /// on it, tied to this session and step.
        /// </summary>
        public SequentialEditSession StartEditingForTruthTableSpecificResult(AbstractUserContext userContext, string truthTableSessionId, string stepId, string resultName)
        {
            string editContext = RuleEditService.Instance.GetEditContextForTruthTableSpecifiedResult(userContext, truthTableSessionId, stepId, resultName);

            return SequentialService.StartEditingValue(userContext, new MappingContext { SessionId = truthTableSessionId, StepId = stepId, Type = MappingContextType.Rule }, editContext);
        }

        /// <summary>
        /// Same as StartEditingForTruthTableSpecificResult, but for the row result of the step.
        /// </summary>
        public SequentialEditSession StartEditingContextForTruthTableRowResult(AbstractUserContext userContext, string truthTableSessionId, string stepId)
        {
            string editContext = RuleEditService.Instance.GetEditContextForTruthTableRowResult(userContext, truthTableSessionId, stepId);

            return SequentialService.StartEditingValue(userContext, new MappingContext { SessionId = truthTableSessionId, StepId = stepId, Type = MappingContextType.Rule }, editContext);
        }

        /// <summary>
        /// Default value items are addressed by index, so the mapping context carries no StepId.
        /// </summary>
        public SequentialEditSession StartEditingDefaultValueItem(AbstractUserContext userContext, string truthTableSessionId, int index)
        {
            string editContext = RuleEditService.Instance.EditDefaultValueItemTruthTable(userContext, truthTableSessionId, index);

            return SequentialService.StartEditingValue(userContext, new MappingContext { SessionId = truthTableSessionId, Type = MappingContextType.Rule }, editContext);
        }

        /// <summary>
        /// Opens value editing for a step itself, using the edit context RuleEditService returns
        /// for that step.
        /// </summary>
        public SequentialEditSession StartEditingStepValue(AbstractUserContext userContext, string truthTableSessionId, string stepId)
        {
            string editContext = RuleEditService.Instance.GetEditContextForStep(userContext, truthTableSessionId, stepId);

            return SequentialService.StartEditingValue(userContext, new MappingContext { SessionId = truthTableSessionId, Type = MappingContextType.Rule, StepId = stepId }, editContext);
        }

        /// <summary>
        /// Will sample the given truth table with the sampleSetId.
        /// </summary>
        /// <param name="sampleSetId">the id of the tuthtables sample set</param>
        public SampleSetDataCoverage StartSamplingSet(AbstractUserContext user, string sessionId, string sampleSetId)
        {
            // Empty strings are rejected like null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(sessionId))
                throw new System.ArgumentNullException(nameof(sessionId));
            if (string.IsNullOrEmpty(sampleSetId))
                throw new System.ArgumentNullException(nameof(sampleSetId));

            var ttRule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(sessionId, true);
            // The sample set runs against the rule held by the edit session, and its data coverage
            // is returned.
            SampleSetDataCoverage coverage = TruthTableSamplingEngine.RunSampleSet(ttRule, sampleSetId);
            return coverage;
        }

        #region Increment Service Node Version 6.2

        public DataPair[] AddRowBeforeWithEvents(AbstractUserContext userContext, string ruleSessionId, string beforeRowId)
        {
            // Only the session id is checked here; resolving the row id is left to
            // TruthTableHelper.
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                RuleStep newStep = TruthTableHelper.AddRowBefore(rule, beforeRowId);

                // The move notification for the new row is sent inside the using block, so the
                // sink can collect it together with the events of the edit.
                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, newStep));

                // Returning from inside the using block still disposes the sink, and only after
                // GetEvents has run.
                return eventSink.GetEvents(ruleSessionId);
            }
        }

        /// <summary>
        /// Mirror of AddRowBeforeWithEvents, inserting the row after afterRowId.
        /// </summary>
        public DataPair[] AddRowAfterWithEvents(AbstractUserContext userContext, string ruleSessionId, string afterRowId)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                RuleStep newStep = TruthTableHelper.AddRowAfter(rule, afterRowId);

                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, newStep));

                return eventSink.GetEvents(ruleSessionId);
            }
        }

        public DataPair[] AddColumnBeforeWithEvents(AbstractUserContext userContext, string ruleSessionId, string beforeHeaderStepId)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                // The helper returns a list of new steps, and only the first one is named in the
                // notification; an empty list would make First throw InvalidOperationException.
                List<RuleStep> newSteps = TruthTableHelper.AddColumnBefore(rule, beforeHeaderStepId);

                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, newSteps.First()));

                return eventSink.GetEvents(ruleSessionId);
            }
        }

        /// <summary>
        /// Mirror of AddColumnBeforeWithEvents, inserting after the given header step.
        /// </summary>
        public DataPair[] AddColumnAfterWithEvents(AbstractUserContext userContext, string ruleSessionId, string afterHeaderStepId)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                List<RuleStep> newSteps = TruthTableHelper.AddColumnAfter(rule, afterHeaderStepId);

                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, newSteps.First()));

                return eventSink.GetEvents(ruleSessionId);
            }
        }

        /// <summary>
        /// The column is identified by its header step, which is looked up again after the move to
        /// build the notification.
        /// </summary>
        public DataPair[] MoveColumnToRightWithEvents(AbstractUserContext userContext, string ruleSessionId, string headerStepId)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                TruthTableHelper.MoveColumnToRight(rule, headerStepId);

                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, rule.GetStepById(headerStepId)));

                return eventSink.GetEvents(ruleSessionId);
            }
        }

        /// <summary>
        /// Mirror of MoveColumnToRightWithEvents, moving the column the other way.
        /// </summary>
        public DataPair[] MoveColumnToLeftWithEvents(AbstractUserContext userContext, string ruleSessionId, string headerStepId)
        {
            if (string.IsNullOrEmpty(ruleSessionId))
                throw new System.ArgumentNullException(nameof(ruleSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = BaseEditService<Rule, RuleStep>.GetFlowFromSession(ruleSessionId, true);

                TruthTableHelper.MoveColumnToLeft(rule, headerStepId);

                ClientEventsService.SendEvent(ruleSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, rule.GetStepById(headerStepId)));

                return eventSink.GetEvents(ruleSessionId);
            }
        }

        #endregion
    }
}
