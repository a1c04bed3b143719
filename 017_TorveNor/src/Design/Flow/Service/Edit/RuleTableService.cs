/*
 * Exposes rule table editing over the service layer. Session start, save and cancel, row moves and
 * step setting are passed to RuleEditService. Structural edits take the session's rule, change it
 * through RuleTableHelper, and send header or step notifications under the edit session id. Calls
 * that return DataPair[] open a thread event sink first and return the events collected for that
 * session id during the call.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Service facade for rule tables. Sessions are the rule edit service's; table edits go through
    /// RuleTableHelper, and the WithEvents calls return the client events the edit raised.
    /// </summary>
    [AutoRegisterService("RuleTableService", typeof(IRuleTableService))]
    [RegisterUser]
    public class RuleTableService : AuthenticatedService, IRuleTableService
    {
        #region Singleton

        public static IRuleTableService Instance => ServicesHolder.GetService<IRuleTableService>(() => new RuleTableService());

        #endregion

        /// <summary>
        /// This typed view of RuleEditService.Instance is used by the row-move and step-setting
        /// calls.
        /// </summary>
        private static RuleEditService RuleEdit => (RuleEditService)RuleEditService.Instance;

        public static Rule GetFlowFromSession(string editSessionId, bool throwExceptionIfNull = true)
        {
            return BaseEditService<Rule, RuleStep>.GetFlowFromSession(editSessionId, throwExceptionIfNull);
        }

        public RuleEditSession StartEditSession(AbstractUserContext userContext, string dmnRuleId)
        {
            return RuleEditService.Instance.OpenRuleForEditing(userContext, dmnRuleId);
        }

        public void SaveRule(AbstractUserContext userContext, string editSessionId)
        {
            RuleEditService.Instance.SaveRule(userContext, editSessionId);
        }

        public DataPair[] OpenAndGetAllEntities(AbstractUserContext userContext, string dmnRuleId)
        {
            return RuleEditService.Instance.OpenAndGetAllRuleEntities(userContext, dmnRuleId);
        }

        public void CancelEdit(AbstractUserContext userContext, string editSessionId)
        {
            RuleEditService.Instance.CancelRuleEdit(userContext, editSessionId);
        }

        public RuleTableHeaderDisplayData[] GetHeaders(AbstractUserContext userContext, string dmnRuleId)
        {
            // This reads the stored rule by id, not an edit session, so changes pending in an open
            // session are not reflected, unlike GetHeadersForSession.
            Rule rule = RuleEngine.LoadRuleByID(dmnRuleId);
            return rule.RuleTableHeaders.Select(header => new RuleTableHeaderDisplayData(header)).ToArray();
        }

        public RuleTableHeaderDisplayData[] GetHeadersForSession(AbstractUserContext userContext, string editSessionId)
        {
            Rule rule = GetFlowFromSession(editSessionId);
            return rule.RuleTableHeaders.Select(header => new RuleTableHeaderDisplayData(header)).ToArray();
        }

        public string Create(AbstractUserContext userContext, string folderId, string name)
        {
            // Created with its configuration data (the default rule table behavior's table), so an
            // edit session can open it.
            return ConfigurationStorageService.Instance.CreateRuleTableFromTemplateAndBehavior(userContext, folderId, name, null, null);
        }

        public void Delete(AbstractUserContext userContext, string ruleId)
        {
            ConfigurationStorageService.Instance.Delete(userContext, ruleId);
        }

        public SequentialEditSession StartSequenceEditingSession(AbstractUserContext userContext, string editSessionId, string headerId)
        {
            Rule rule = GetFlowFromSession(editSessionId);

            // The header's anchor mapping context is registered as an editor. The sequence session
            // is then started on the fixed header path inside it.
            string contextId = GetAnchorMappingContextForHeader(userContext, editSessionId, headerId);
            var providerId = ContextProviderService.Instance.RegisterEditor(userContext, contextId);
            // No step id: a column reads from the rule's own data.
            var context = new MappingContext { ElementId = rule.Id, SessionId = editSessionId, Type = MappingContextType.Rule };
            return SequentialService.Instance.StartEditSession(userContext, context, providerId, RuleTableHeaderAnchorMappingContextRegistrator.Path);
        }

        public string GetAnchorConverterFlowContextForHeader(AbstractUserContext userContext, string editSessionId, string headerId)
        {
            return RuleTableHeaderAnchorContextProviderRegistrator.GetAnchorConverterContextId(editSessionId, headerId);
        }

        public string GetAnchorMappingContextForHeader(AbstractUserContext userContext, string editSessionId, string headerId)
        {
            return RuleTableHeaderAnchorMappingContextRegistrator.GetAnchorMappingContextId(editSessionId, headerId);
        }

        public void CompleteSequenceEditingSession(AbstractUserContext userContext, string sequenceSessionId)
        {
            RuleEditService.Instance.CompleteSequenceEditingSession(userContext, sequenceSessionId);
        }

        public DataPair[] AddHeader(AbstractUserContext user, string editSessionId)
        {
            // This call opens its own sink rather than going through EditWithEvents, so it has no
            // up-front check of editSessionId.
            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                Rule rule = GetFlowFromSession(editSessionId);
                // The header is added first; SendHeaderAdded then finds it by the returned id.
                SendHeaderAdded(editSessionId, rule, RuleTableHelper.AddHeader(rule));
                return eventSink.GetEvents(editSessionId);
            }
        }

        public void DeleteHeader(AbstractUserContext user, string editSessionId, string headerId)
        {
            Rule rule = GetFlowFromSession(editSessionId);
            RuleTableHelper.DeleteHeader(rule, headerId);
            // No sink is open here, so the notification is sent and the caller receives nothing
            // back.
            ClientEventsService.SendEvent(editSessionId, new RuleTableHeaderNotification(rule.Id, headerId, RuleServiceNotificationType.Delete));
        }

        public string AddRow(AbstractUserContext userContext, string editSessionId)
        {
            // Returns the new row's id; no notification is sent here.
            return RuleTableHelper.AddRow(GetFlowFromSession(editSessionId)).Id;
        }

        public DataPair[] MoveRowUp(AbstractUserContext userContext, string ruleSessionId, string rowId)
        {
            return RuleEdit.MoveTruthTableRowUp(userContext, ruleSessionId, rowId);
        }

        public DataPair[] MoveRowDown(AbstractUserContext userContext, string editSessionId, string rowId)
        {
            return RuleEdit.MoveTruthTableRowDown(userContext, editSessionId, rowId);
        }

        public string AddRuleStep(AbstractUserContext userContext, string editSessionId, string headerId, string rowId)
        {
            return RuleTableHelper.AddRuleStep(GetFlowFromSession(editSessionId), headerId, rowId).Id;
        }

        public void RemoveStep(AbstractUserContext userContext, string editSessionId, string ruleStepId)
        {
            RuleTableHelper.RemoveStep(GetFlowFromSession(editSessionId), ruleStepId);
        }

        public FlowEditServiceEventsReturn SetStepWithEvents(AbstractUserContext userContext, string editSessionId, string ruleStepId, string[] toolboxNodes, string toolboxStepId)
        {
            return RuleEdit.SetStepWithEvents(userContext, editSessionId, ruleStepId, toolboxNodes, toolboxStepId);
        }

        public DataPair[] DeleteOutputDataItemWithEvents(AbstractUserContext userContext, string editSessionId, string outputName)
        {
            // Events raised by RuleEditService during the deletion are collected for this session
            // id and returned.
            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                RuleEditService.Instance.DeleteOutputDataItem(userContext, editSessionId, outputName);
                return eventSink.GetEvents(editSessionId);
            }
        }

        public DataPair[] AddRowAfterWithEvents(AbstractUserContext userContext, string editSessionId, string afterRowId)
        {
            // The notification is built after the row is inserted, from the rule and what
            // AddRowAfter returns.
            return EditWithEvents(editSessionId, rule =>
                ClientEventsService.SendEvent(editSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, RuleTableHelper.AddRowAfter(rule, afterRowId))));
        }

        public DataPair[] AddRowBeforeWithEvents(AbstractUserContext userContext, string editSessionId, string beforeRowId)
        {
            return EditWithEvents(editSessionId, rule =>
                ClientEventsService.SendEvent(editSessionId, RuleServiceStepNotification.CreateMoveStepNotification(rule, RuleTableHelper.AddRowBefore(rule, beforeRowId))));
        }

        public DataPair[] MoveColumnToRight(AbstractUserContext userContext, string editSessionId, string headerId)
        {
            return EditWithEvents(editSessionId, rule =>
            {
                // SetChanged marks the rule modified after the header moves. The returned list
                // holds whatever events were raised during both steps.
                RuleTableHelper.MoveHeaderToRight(rule, headerId);
                rule.SetChanged();
            });
        }

        public DataPair[] MoveColumnToLeft(AbstractUserContext userContext, string editSessionId, string headerId)
        {
            return EditWithEvents(editSessionId, rule =>
            {
                RuleTableHelper.MoveHeaderToLeft(rule, headerId);
                rule.SetChanged();
            });
        }

        public DataPair[] AddColumnBeforeWithEvents(AbstractUserContext userContext, string editSessionId, string beforeHeaderId)
        {
            return EditWithEvents(editSessionId, rule => SendHeaderAdded(editSessionId, rule, RuleTableHelper.AddHeaderBefore(rule, beforeHeaderId)));
        }

        public DataPair[] AddColumnAfterWithEvents(AbstractUserContext userContext, string editSessionId, string afterHeaderId)
        {
            return EditWithEvents(editSessionId, rule => SendHeaderAdded(editSessionId, rule, RuleTableHelper.AddHeaderAfter(rule, afterHeaderId)));
        }

        /// <summary>
        /// Runs an edit of the session's rule and returns every event the sink collected.
        /// </summary>
        private static DataPair[] EditWithEvents(string editSessionId, Action<Rule> edit)
        {
            // An empty id is rejected before a sink is opened or the rule is looked up.
            if (string.IsNullOrEmpty(editSessionId))
                throw new ArgumentNullException(nameof(editSessionId));

            using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
            {
                // The edit runs inside the sink's scope, and GetEvents reads its events before the
                // sink is disposed.
                edit(GetFlowFromSession(editSessionId));
                return eventSink.GetEvents(editSessionId);
            }
        }

        private static void SendHeaderAdded(string editSessionId, Rule rule, string headerId)
        {
            // The header must already exist in rule.RuleTableHeaders, since First throws when no
            // header has that id.
            ClientEventsService.SendEvent(editSessionId, new RuleTableHeaderNotification(rule.Id, headerId, RuleServiceNotificationType.Add)
            {
                DisplayData = new RuleTableHeaderDisplayData(rule.RuleTableHeaders.First(header => header.Id == headerId))
            });
        }
    }
}
