/*
 * Drives the designer's edit services through full open–edit–close cycles so that a test supplies
 * only the editing step, as a callback. Each helper opens the outer session (flow, rule or matrix
 * rule) and starts a SequentialEditSession on the matching mapping context. It then hands the
 * sessions to the callback and saves or cancels depending on the callback's bool result.
 * FlowStepEditing and MatrixRuleResultCellEditing register a context-provider editor whose id
 * starts the sequential session. SelectPath instead feeds path segments, one after another, into
 * an existing sequential session.
 */
using System;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public static class SequentialServiceUtility
    {
        /// <summary>
        /// Static helper for selecting a specific path in a mapping editing session. 
        /// </summary>
        public static SequentialEditSession SelectPath(AbstractUserContext userContext, string sessionId, params string[] path)
        {
            // Each AddPiece call extends the session's path by one segment, so order matters and
            // only the session returned by the last call is kept. An empty path returns null.
            SequentialEditSession session = null;
            foreach (string pathSegment in path)
            {
                session = SequentialService.Instance.AddPiece(userContext, sessionId, pathSegment);
            }
            return session;
        }
        //
        // Summary:
        //     Editing a path within a specific step flow instead of by actual flow element
        //     id.
        public static void FlowStepEditing(AbstractUserContext userContext, string flowId, string stepId, string[] path, Func<FlowEditSession, SequentialEditSession, ContextProviderNode, bool> action)
        {
            // The calls depend on each other in this order: the flow session id is needed for the
            // step's edit context, that context id is needed to register the editor, and the
            // register id plus the path both start the sequential session and fetch the snapshot
            // of that same path.
            FlowEditSession flow = FlowEditService.Instance.OpenFlowForEditing(userContext, flowId);
            string contextId = FlowEditService.Instance.GetEditContextForStep(userContext, flow.FlowSessionId, stepId, true);
            string registerId = ContextProviderService.Instance.RegisterEditor(userContext, contextId);

            SequentialEditSession session = SequentialService.Instance.StartEditSession(userContext, new MappingContext() { StepId = stepId, ElementId = flowId, SessionId = flow.FlowSessionId, Type = MappingContextType.Flow}, registerId, path);
            ContextProviderNode node = ContextProviderService.Instance.GetPartialSnapshot(userContext, registerId, path);

            // The callback's result picks the outcome: true saves the sequential session and then
            // the flow, false cancels both. In both branches the sequential session is closed
            // before the flow session.
            bool success = action(flow, session, node);

            if (success)
            {
                SequentialService.Instance.SaveEditSession(userContext, session.SessionId, true, true);
                FlowEditService.Instance.SaveFlow(userContext, flow.FlowSessionId);
            }
            else
            {
                SequentialService.Instance.CancelEditSession(userContext, session.SessionId, true);
                FlowEditService.Instance.CancelFlowEdit(userContext, flow.FlowSessionId);
            }

            // The editor registration is released after either branch, once both sessions are
            // closed.
            ContextProviderService.Instance.UnregisterEditor(userContext, registerId);
        }
        public static void RuleStepAnchorEditing(AbstractUserContext userContext, string ruleId, string stepId, Func<RuleEditSession, SequentialEditSession, bool> action)
        {
            // This overload opens the rule itself and passes closeRule as true, so the rule edit
            // it started is cancelled when step editing ends.
            RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(userContext, ruleId);
            RuleStepAnchorEditing(userContext, ruleSession, stepId, true, action);
        }
        public static void RuleStepAnchorEditing(AbstractUserContext userContext, RuleEditSession ruleSession, string stepId, bool closeRule, Func<RuleEditSession, SequentialEditSession, bool> action)
        {
            // On success the step's sequential session is completed through the rule service
            // rather than SequentialService.SaveEditSession, and on failure only the sequential
            // session is cancelled.
            SequentialEditSession session = RuleEditService.Instance.StartSequenceEditingSession(userContext, ruleSession.RuleSessionId, stepId);

            bool success = action(ruleSession, session);

            if (success)
            {
                RuleEditService.Instance.CompleteSequenceEditingSession(userContext, session.SessionId);
            }
            else
            {
                SequentialService.Instance.CancelEditSession(userContext, session.SessionId, true);
            }

            // Close the rule if it wasn't already open
            if (closeRule)
                RuleEditService.Instance.CancelRuleEdit(userContext, ruleSession.RuleSessionId);
        }

        public static void MatrixRuleResultCellEditing(AbstractUserContext userContext, string matrixRuleId, string rowId, string columnId, bool closeRule, Func<MatrixRuleEditSessionCreated, SequentialEditSession, bool> action)
        {
            // The matrix session id is used to get the edit context for the row/column
            // intersection. The resulting register id is used both to preselect the mapping option
            // and to start the sequential session on the DATA/DATA__path path.
            MatrixRuleEditSessionCreated ruleSession = MatrixRuleEditService.Instance.StartEditSession(userContext, matrixRuleId);
            string contextId = MatrixRuleEditService.Instance.GetEditContextForIntersection(userContext, ruleSession.SessionId, rowId, columnId);
            string registerId = ContextProviderService.Instance.RegisterEditor(userContext, contextId);

            // Set default selection to the Select From Flow option
            ContextProviderService.Instance.SetValue(userContext, registerId, new string[2] { "DATA", "DATA__mapping" }, new TorveNor.ServiceLayer.Services.ContextData.DataPair("value", "Select From Flow"));

            SequentialEditSession session = SequentialService.Instance.StartEditSession(userContext, new MappingContext() { SessionId = ruleSession.SessionId, Type = MappingContextType.Matrix}, registerId, new[] { "DATA", "DATA__path" });
            
            // True saves the sequential session and false cancels it, while the matrix session is
            // disposed only when closeRule is set.
            bool success = action(ruleSession, session);

            if (success)
            {
                SequentialService.Instance.SaveEditSession(userContext, session.SessionId, true, true);
            }
            else
            {
                SequentialService.Instance.CancelEditSession(userContext, session.SessionId, true);
            }

            // Close the rule if it wasn't already open
            if (closeRule)
                MatrixRuleEditService.Instance.DisposeEditSession(userContext, ruleSession.SessionId);
        }
    }
}
