/*
 * Declares the WCF contract for a matrix rule editor. StartEditSession takes a matrix rule id and
 * returns a MatrixRuleEditSessionCreated, and every other operation is keyed by a session id
 * string. Row, column, action, step, path or snapshot strings then select an item within that
 * session. The operations cover saving and disposing, getting edit context strings, changing
 * intersections and actions, roll back and roll forward, sampling, validation issues and designer
 * info. This contract does not extend IAuthenticatedService, so the caller's identity travels only
 * in the AbstractUserContext parameter.
 */
using System;
using System.ServiceModel;

using Decisions.FlowSets;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Form;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Every member carries OperationContract. A method added without it would still compile, but
    /// WCF would not expose it to clients.
    /// </summary>
    [ServiceContract]
    public interface IMatrixRuleEditService
    {
        /// <summary>
        /// In this contract the user context parameter is often named context rather than
        /// userContext. Because WCF names message parts after parameters, each spelling has to stay
        /// as it is on both client and service.
        /// </summary>
        [OperationContract]
        MatrixRuleEditSessionCreated StartEditSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String matrixRuleId);

        [OperationContract]
        bool MatrixRuleHasChanges(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String matrixSessionId);

        [OperationContract]
        void SaveMatrixRule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String matrixSessionId);

        /// <summary>
        /// preview is a byte array carried inside the message body. Its size counts against the
        /// binding's maximum message size and array length reader quotas, so a large preview can be
        /// rejected before the operation runs.
        /// </summary>
        [OperationContract]
        EventsReturn SaveEditSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId, String comment, bool dispose, byte[] preview);

        [OperationContract]
        EventsReturn DisposeEditSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId);

        [OperationContract]
        String GetRootEditContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId);

        /// <summary>
        /// The left-flow and top-flow variants share one signature and return type. They differ
        /// only by operation name, which becomes the WCF action that selects between them.
        /// </summary>
        [OperationContract]
        EventsAndDataReturn EnsureLeftFlowEditingSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId);

        [OperationContract]
        EventsAndDataReturn EnsureTopFlowEditingSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId);

        [OperationContract]
        String GetEditContextForIntersection(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId, String rowId, String columnId);

        [OperationContract]
        String GetEditContextForRuleInputData(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId);

        [OperationContract]
        DataDescription[] GetDataForIntersection(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId, String path);

        [OperationContract]
        String GetContextToCreateLinkedActionFlow(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String rowId, String columnId);

        [OperationContract]
        void AddActionOfType(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String rowId, String columnId, String actionType);

        [OperationContract]
        void RemoveAction(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId);

        [OperationContract]
        String GetEditContextForAction(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId);

        [OperationContract]
        void RunFlowEditorForAction(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId);

        [OperationContract]
        DataDescription[] GetActionDataDescriptions(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId, String path);

        [OperationContract]
        void ChangeActionValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId, String value);

        [OperationContract]
        void SetActionConstantValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String actionId, String value);

        [OperationContract]
        EventsReturn SetIntersectionValueAsString(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId, String rowId, String columnId, String newValue);

        [OperationContract]
        MatrixRuleSessionData GetAllEntities(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);

        /// <summary>
        /// Both point lists come back as plain string arrays. This matches the single string
        /// snapshotName that RollBack and RollForward take.
        /// </summary>
        [OperationContract]
        String[] GetRollBackPointsForSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);

        [OperationContract]
        void RollBack(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, string snapshotName);

        [OperationContract]
        String[] GetRollForwardPointsForSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);

        [OperationContract]
        void RollForward(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, string snapshotName);

        /// <summary>
        /// StartSampling and StartSamplingSet return results immediately. Their stop counterparts
        /// are void request-reply calls, so they still block the caller until done and pass faults
        /// back.
        /// </summary>
        [OperationContract]
        TorveNor.Design.Flow.Service.Debugging.DebugData.FlowProgressData[] StartSampling(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string samplingId);

        [OperationContract]
        void StopSampling(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId);

        [OperationContract]
        TorveNor.Design.Flow.Service.Debugging.Samples.SampleSetDataCoverage StartSamplingSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, string sessionId, string sampleSetId);

        [OperationContract]
        void StopSampleSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, string sessionId);

        [OperationContract]
        ValidationIssue[] GetValidationIssues(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);

        /// <summary>
        /// The ValidationIssue is sent as serialized data, so the service gets its field values
        /// rather than a reference to an issue object returned earlier by GetValidationIssues. The
        /// same holds for UnignoreValidationIssue.
        /// </summary>
        [OperationContract]
        void IgnoreValidationIssue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, ValidationIssue issue);

        [OperationContract]
        void UnignoreValidationIssue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, ValidationIssue issue);

        [OperationContract]
        void SetTopFlowStepName(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, String stepId, String name);

        [OperationContract]
        void SetLeftFlowStepName(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, String stepId, String name);

        [OperationContract]
        void SetChanged(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);

        /// <summary>
        /// DesignerInfo travels as serialized data. SetDesignerChanged and SetChanged, by contrast,
        /// send nothing beyond the session id.
        /// </summary>
        [OperationContract]
        void SetDesignerInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId, DesignerInfo info);

        [OperationContract]
        void SetDesignerChanged(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String sessionId);
        
        /// <summary>
        /// Returns the same type as StartEditSession but takes a session id where StartEditSession
        /// takes a matrix rule id.
        /// </summary>
        [OperationContract]
        MatrixRuleEditSessionCreated GetMatrixRuleEditingSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, String sessionId);
    }
}
