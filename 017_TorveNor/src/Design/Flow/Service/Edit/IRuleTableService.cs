/*
 * Declares the WCF contract for editing rule tables. StartEditSession opens a RuleEditSession for
 * a DMN rule id. Row, column, header and step operations then act within an edit session id, and
 * SaveRule and CancelEdit take that same id. Create, Delete, GetHeaders and OpenAndGetAllEntities
 * work on folder or rule ids directly, with no session. A nested sequence-editing session can be
 * started for one header and is completed through its own sequence session id. Many structural
 * edits return DataPair arrays.
 */
using TorveNor.Design.Flow.RuleTable;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.ServiceModel;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Edit.Mapping;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// WCF names message parts after parameters, so differences such as user versus userContext are
    /// part of the wire contract. Another example is ruleSessionId in MoveRowUp versus
    /// editSessionId in MoveRowDown. These names must stay the same on both sides.
    /// </summary>
    [ServiceContract]
    public interface IRuleTableService
    {
        [OperationContract]
        RuleEditSession StartEditSession(AbstractUserContext userContext, string dmnRuleId);

        [OperationContract]
        void SaveRule(AbstractUserContext userContext, string editSessionId);

        [OperationContract]
        DataPair[] OpenAndGetAllEntities(AbstractUserContext userContext, String dmnRuleId);

        [OperationContract]
        void CancelEdit(AbstractUserContext userContext, string editSessionId);

        [OperationContract]
        RuleTableHeaderDisplayData[] GetHeaders(AbstractUserContext userContext, String dmnRuleId);

        [OperationContract]
        RuleTableHeaderDisplayData[] GetHeadersForSession(AbstractUserContext userContext, String editSessionId);

        [OperationContract]
        String Create(AbstractUserContext userContext, String folderId, string name);

        [OperationContract]
        void Delete(AbstractUserContext userContext, String ruleId);

        /// <summary>
        /// CompleteSequenceEditingSession takes a sequenceSessionId, not the table's editSessionId.
        /// The caller has to keep the two id strings apart.
        /// </summary>
        [OperationContract]
        SequentialEditSession StartSequenceEditingSession(AbstractUserContext userContext, String editSessionId, String headerId);

        [OperationContract]
        String GetAnchorConverterFlowContextForHeader(AbstractUserContext userContext, string editSessionId, String headerId);

        [OperationContract]
        String GetAnchorMappingContextForHeader(AbstractUserContext userContext, String editSessionId, String headerId);

        [OperationContract]
        void CompleteSequenceEditingSession(AbstractUserContext userContext, String sequenceSessionId);

        /// <summary>
        /// AddHeader and DeleteHeader name their user parameter user, unlike the userContext used
        /// elsewhere in this contract.
        /// </summary>
        [OperationContract]
        DataPair[] AddHeader(AbstractUserContext user, string editSessionId);

        [OperationContract]
        void DeleteHeader(AbstractUserContext user, string editSessionId, string headerId);

        [OperationContract]
        String AddRow(AbstractUserContext userContext, String editSessionId);

        [OperationContract]
        DataPair[] MoveRowUp(AbstractUserContext userContext, String ruleSessionId, String rowId);

        [OperationContract]
        DataPair[] MoveRowDown(AbstractUserContext userContext, String editSessionId, String rowId);

        [OperationContract]
        String AddRuleStep(AbstractUserContext userContext, String editSessionId, String headerId, String rowId);

        [OperationContract]
        void RemoveStep(AbstractUserContext userContext, String editSessionId, String ruleStepId);

        /// <summary>
        /// toolboxNodes and toolboxStepId arrive together. Nothing in the signature prevents a null
        /// or empty toolboxNodes array.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn SetStepWithEvents(AbstractUserContext userContext, String editSessionId, String ruleStepId, String[] toolboxNodes, String toolboxStepId);

        [OperationContract]
        DataPair[] DeleteOutputDataItemWithEvents(AbstractUserContext userContext, String editSessionId, String outputName);

        [OperationContract]
        DataPair[] AddRowAfterWithEvents(AbstractUserContext userContext, String editSessionId, String afterRowId);

        [OperationContract]
        DataPair[] AddRowBeforeWithEvents(AbstractUserContext userContext, String editSessionId, String beforeRowId);

        /// <summary>
        /// The column moves take a header id, while the row moves take a row id. Both return
        /// DataPair arrays.
        /// </summary>
        [OperationContract]
        DataPair[] MoveColumnToRight(AbstractUserContext userContext, String editSessionId, String headerId);

        [OperationContract]
        DataPair[] MoveColumnToLeft(AbstractUserContext userContext, String editSessionId, String headerId);

        [OperationContract]
        DataPair[] AddColumnBeforeWithEvents(AbstractUserContext userContext, String editSessionId, String beforeHeaderId);

        [OperationContract]
        DataPair[] AddColumnAfterWithEvents(AbstractUserContext userContext, String editSessionId, String afterHeaderId);
    }
}
