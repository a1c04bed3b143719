/*
 * Declares the WCF contract for a sequential edit session made of pieces. StartEditSession opens
 * the session from a mapping context, an editing context id and a path.
 * IDataDesignerService.StartEditingSelectInputMapping also returns a SequentialEditSession. Later
 * operations pass the session id, and most of them return the updated SequentialEditSession.
 * SaveEditSession or CancelEditSession ends the session. SetFromPath and GetSuggestions work from
 * a mapping context directly and take no session id.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.ServiceLayer.Services.ContextData;
using System.ServiceModel;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.TruthTable;

namespace TorveNor.Design.Flow.Service.Edit.Mapping
{
	[ServiceContract()]
	public interface ISequentialService
	{
		[OperationContract()]
		SequentialEditSession RemovePiece(AbstractUserContext userContext, string sessionId, string pieceId);

		[OperationContract()]
		SequentialEditSession StartEditSession(AbstractUserContext userContext, MappingContext mappingContext, string editingContextId, string[] path);

		[OperationContract()]
		SequentialEditSession GetEditSession(AbstractUserContext userContext, string sessionId);

		/// <summary>
		/// The two flags are passed separately for sequence editing and property grid editing.
		/// CancelEditSession takes only the property grid flag, which defaults to false for callers
		/// compiled against this interface.
		/// </summary>
		[OperationContract()]
		void SaveEditSession(AbstractUserContext userContext, string sessionId, bool completeSequenceEditing, bool completePropertyGridEditing);

		[OperationContract()]
		SequentialEditSession AddPiece(AbstractUserContext userContext, string sessionId, string nextPieceName);

		[OperationContract()]
		void CancelEditSession(AbstractUserContext userContext, string sessionId, bool completePropertyGridEditing = false);

		[OperationContract()]
		SubProperty[] GetSubItems(AbstractUserContext userContext, string sessionId, string pieceId);

		[OperationContract()]
		SequentialEditSession Update(AbstractUserContext userContext, string sessionId, SelectValuePieceDto dto);

		/// <summary>
		/// Takes the id of the piece being replaced and the name of the next piece, the same kinds
		/// of argument that RemovePiece and AddPiece take.
		/// </summary>
		[OperationContract()]
		SequentialEditSession ReplacePiece(AbstractUserContext userContext, string sessionId, string oldPieceId, string nextPieceName);

		[OperationContract()]
		void SetFromPath(AbstractUserContext userContext, MappingContext mappingContext, string editingContextId, string[] propertyGridPath, string path);

		[OperationContract()]
		string[] GetSuggestions(AbstractUserContext userContext, MappingContext mappingContext, string path);


		[OperationContract()]
		SequentialEditSession CreateRule(AbstractUserContext userContext, string sessionId, string pieceId);

		[OperationContract()]
		SequentialEditSession EditRule(AbstractUserContext userContext, string sessionId, string pieceId);

		[OperationContract()]
		SequentialEditSession ReplaceByPath(AbstractUserContext userContext, string sessionId, string path);

		[OperationContract()]
		DataPair[] SearchDataDescription(AbstractUserContext userContext, string sessionId, string criteria, DataDescriptionType ddType);
	}
}
