/*
 * Declares the WCF contract for starting and following flow runs, and, through
 * IExtensibleFolderService, for folders of FlowTrackingFolderData. Each Start operation returns a
 * FlowExecutionStateInstruction. The variants differ by how inputs arrive (none, DataPair arrays,
 * positional data, an editing context id, stored input data or HTTP post data) and by whether the
 * caller supplies a tracking id. A flow tracking id then keys the follow-up operations for state,
 * percentage, result, cancelling, clearing data and restarting at a step. RunSyncFlow and
 * RunSyncFlowWithData return a FlowCompletedInstruction instead.
 */
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
	[ServiceContract()]
	public interface IFlowExecutionService : IExtensibleFolderService<FlowTrackingFolderData>
	{
		/// <summary>
		/// Every operation marked MethodCompressReplyAttribute returns
		/// FlowExecutionStateInstruction. StartFlowWithIdAndPostData and StartFlowViaRunFlowAction
		/// return that type without the attribute.
		/// </summary>
		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlow(AbstractUserContext context, string flowID);
		
		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithTrackingId(AbstractUserContext context, string flowID, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext context, string flowID, DataPair[] data);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithDataAndParameterCheck(AbstractUserContext context, string flowID, DataPair[] data);

		/// <summary>
		/// StartFlowWithDataAndTrackingId and StartFlowWithDataAndExternalID have the same
		/// parameter list, and both the TrackingId and ExternalID forms take their id through a
		/// parameter named flowTrackingID.
		/// </summary>
		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithDataAndTrackingId(AbstractUserContext context, string flowID, DataPair[] data, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithEditingData(AbstractUserContext context, string flowID, string contextId);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithEditingDataAndTrackingId(AbstractUserContext context, string flowID, string contextId, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction ProfileFlowWithEditingDataAndTrackingId(AbstractUserContext context, string flowID, string contextId, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithPositionalData(AbstractUserContext context, string flowID, DataPair[] data);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithExternalID(AbstractUserContext context, string flowID, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithDataAndExternalID(AbstractUserContext context, string flowID, DataPair[] data, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithPositionalDataAndExternalID(AbstractUserContext context, string flowID, DataPair[] data, string flowTrackingID);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowFromStoredData(AbstractUserContext context, string flowInputDataId);

		/// <summary>
		/// The two post-data operations are the only ones here without an AbstractUserContext. They
		/// carry IgnoreAccessRestrictions instead and locate the flow by folder path and name, or
		/// by flow id.
		/// </summary>
		[OperationContract()]
		[IgnoreAccessRestrictions()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction StartFlowWithPostData(string folderPath, string flowName, HttpPostData postData);

		[OperationContract()]
		[IgnoreAccessRestrictions()]
		FlowExecutionStateInstruction StartFlowWithIdAndPostData(string flowId, HttpPostData postData);

		[OperationContract()]
		FlowCompletedInstruction RunSyncFlow(AbstractUserContext context, string flowID);

		[OperationContract()]
		FlowCompletedInstruction RunSyncFlowWithData(AbstractUserContext context, string flowID, DataPair[] data);

		[OperationContract()]
		DataDescription[] GetFlowInputs(AbstractUserContext context, string flowId);

		[OperationContract()]
		DataDescription[] GetFlowInputsOnly(AbstractUserContext context, string flowId);

		/// <summary>
		/// Unlike IExecutionService, this unregister operation takes only the context id, with no
		/// mapping context.
		/// </summary>
		[OperationContract()]
		void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId);

		[OperationContract()]
		void ClearFlowData(AbstractUserContext context, string flowTrackingID);

		[OperationContract()]
		string GetFlowState(AbstractUserContext context, string flowTrackingID);

		[OperationContract()]
		int GetFlowPercentageComplete(AbstractUserContext context, string flowTrackingID);

		[OperationContract()]
		AbstractResultState GetResult(AbstractUserContext context, string flowTrackingID);

		[OperationContract()]
		void CancelFlow(AbstractUserContext context, string flowTrackingID);

		/// <summary>
		/// RestartAtStep and GetInstructionsForStep take both a flow tracking id and a step
		/// tracking id, the pair exposed by IFormInstructionWithStepTrackingId.
		/// </summary>
		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction RestartAtStep(AbstractUserContext context, string flowTrackingId, string stepTrackingId);

		[OperationContract()]
		[MethodCompressReplyAttribute]
		FlowExecutionStateInstruction GetInstructionsForStep(AbstractUserContext context, string flowTrackingId, string stepTrackingId);

		[OperationContract()]
		FlowRunUIBehavior GetFlowRunUIBehavior(AbstractUserContext context, string flowId);

		[OperationContract()]
		string GetFlowCompletedMessage(AbstractUserContext context, string flowID);

		[OperationContract()]
		FlowExecutionStateInstruction StartFlowViaRunFlowAction(AbstractUserContext context, string flowID);

	}
}
