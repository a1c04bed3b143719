/*
 * Helper that starts a matrix rule edit session, loads the rule through the new session id, hands
 * both to the caller's action, then disposes the session. Disposal happens only after the action
 * returns; an exception from the action skips it.
 */
namespace Decisions.UnitTests.Tests.Design.MatrixRule
{
    using System;

    using TorveNor.Design.Flow;
    using TorveNor.Design.Flow.Service.Edit;
    using TorveNor.ServiceLayer.Utilities;

    public static class MatrixRuleAssertion
    {
        #region Methods

        internal static void OpenEditSession(AbstractUserContext userContext, string matrixRuleId, Action<MatrixRuleEditSession, MatrixRule> action)
        {
            // The returned SessionId is used both to load the rule and to dispose the session.
            MatrixRuleEditSessionCreated editSessionCreated = MatrixRuleEditService.Instance.StartEditSession(userContext, matrixRuleId);
            MatrixRule matrixRule = MatrixRuleEditService.GetByMatrixRuleOrSessionId(editSessionCreated.SessionId);
            action(editSessionCreated, matrixRule);
            // Not in a finally block, so the session is disposed only when the action returns
            // normally.
            MatrixRuleEditService.Instance.DisposeEditSession(userContext, editSessionCreated.SessionId);
        }

        #endregion
    }
}
