/*
 * Declares a WCF contract for truth table editing, keyed by a rule or truth table session id
 * string, and extends IAuthenticatedService. Structural edits return DataPair arrays; these
 * include adding or removing actions, steps, columns, rows and output items, and moving columns.
 * Several StartEditing operations return a SequentialEditSession for one step, named result, row
 * result, default value index or step value. CompleteSequenceEditingSession then takes that
 * sequence id along with an array of step ids.
 */
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.ServiceModel;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit
{
    [ServiceContract]
    public interface ITruthTableEditService : TorveNor.ServiceLayer.IAuthenticatedService
    {
        [OperationContract]
        DataPair[] AddActionWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String parentGroupId);
        [OperationContract]
        DataPair[] RemoveStepWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String ruleStepId);
        /// <summary>
        /// ruleStepIds is an array, so one call can name several steps. The signature allows a null
        /// or empty array and does not say how either case is handled.
        /// </summary>
        [OperationContract]
        DataPair[] RemoveColumnWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String[] ruleStepIds);
        [OperationContract]
        DataPair[] DeleteOutputDataItemWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String itemName);
        [OperationContract]
        ExternalDataRuleExecutionData[] LoadMore(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String ruleSessionId, String ruleId);

        /// <summary>
        /// StartSamplingSet also appears on IMatrixRuleEditService and IRuleSetEditService. WCF
        /// forbids duplicate operation names only within a single contract, so repeating the name
        /// across these interfaces is allowed.
        /// </summary>
        [OperationContract]
        SampleSetDataCoverage StartSamplingSet(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, String sessionId, String sampleSetId);

        [OperationContract]
        string GetAnchorConverterFlowContextForStep(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string ruleStepId);

        [OperationContract]
        SequentialEditSession StartSequenceEditingSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string truthTableSessionId, string stepId);

        /// <summary>
        /// stepIds is sent as an array alongside the sequence session id. Nothing in the signature
        /// stops it from being null or empty.
        /// </summary>
        [OperationContract]
        void CompleteSequenceEditingSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sequenceSessionId, string[] stepIds);

        [OperationContract]
        SequentialEditSession StartEditingForTruthTableSpecificResult(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string truthTableSessionId, string stepId, String resultName);

        [OperationContract]
        SequentialEditSession StartEditingContextForTruthTableRowResult(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string truthTableSessionId, string stepId);

        /// <summary>
        /// index is a signed Int32 with no range set by the signature. Negative or out-of-range
        /// values reach the service exactly as sent.
        /// </summary>
        [OperationContract]
        SequentialEditSession StartEditingDefaultValueItem(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string truthTableSessionId, Int32 index);

        [OperationContract]
        SequentialEditSession StartEditingStepValue(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string truthTableSessionId, string stepId);

        [OperationContract]
        DataPair[] AddRowBeforeWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string beforeRowId);

        [OperationContract]
        DataPair[] AddRowAfterWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string afterRowId);

        /// <summary>
        /// The column inserts and moves here take header step ids, whereas the rule table contract
        /// passes header ids for the same kinds of calls.
        /// </summary>
        [OperationContract]
        DataPair[] AddColumnBeforeWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string beforeHeaderStepId);

        [OperationContract]
        DataPair[] AddColumnAfterWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string afterHeaderStepId);

        [OperationContract]
        DataPair[] MoveColumnToRightWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string headerStepId);

        [OperationContract]
        DataPair[] MoveColumnToLeftWithEvents(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string ruleSessionId, string headerStepId);
    }
}
