/*
 * Declares the WCF service contract for a data designer that works through server-side sessions. A
 * client opens a DataDesignSession with StartSessionForEditor, StartSessionForDesignPattern or
 * StartSession, then passes a session id string to each later operation. Those operations read or
 * change diagrams on a surface selected by DataDesignerSurfaceType. The session ends with
 * SaveSession or CancelSession, and HasChanges and the roll-back and roll-forward point lists
 * report on the edits made in between. Every operation takes an AbstractUserContext as its first
 * argument.
 */
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// ServiceContract makes this interface a WCF contract, and only members marked
	/// OperationContract become callable operations, so a method added without that attribute is
	/// not exposed.
	/// </summary>
	[ServiceContract()]
	public interface IDataDesignerService : IAuthenticatedService
	{
		/// <summary>
		/// The editing context id and path pair here is the same pair that
		/// ISequentialService.StartEditSession and IMappingDataService.SetMapping take.
		/// </summary>
		[OperationContract()]
		DataDesignSession StartSessionForEditor(AbstractUserContext userContext, string editingContextId, string[] path, MappingContext mappingContext);

		[OperationContract()]
		DataDesignSession StartSessionForDesignPattern(AbstractUserContext userContext, string patternId, MappingContext initiatorContext);

		[OperationContract()]
		DataDesignSession StartSession(AbstractUserContext userContext, MappingContext mappingContext);

		[OperationContract()]
		void SaveSession(AbstractUserContext userContext, string sessionId);

		[OperationContract()]
		void CancelSession(AbstractUserContext userContext, string sessionId);

		[OperationContract()]
		DataDescription[] GetDataFields(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputDataId, string path);

		/// <summary>
		/// The default of false for ignoreChanges, here and on DeleteDiagrams, is supplied by the
		/// C# compiler only at call sites compiled against this interface; it is not carried in the
		/// service message.
		/// </summary>
		[OperationContract()]
		DiagramDisplayData AddDiagram(
			AbstractUserContext userContext, string sessionId,
			DataDesignerSurfaceType surfaceType, AddDiagramDisplayData diagram, bool? ignoreChanges = false);

		[OperationContract()]
		DiagramDisplayData UpdateDiagramView(
			AbstractUserContext userContext, string sessionId, 
			DataDesignerSurfaceType surfaceType, string inputDataId, DiagramView view);

		[OperationContract()]
		DiagramDisplayData UpdateDiagram(
			AbstractUserContext userContext, string sessionId, 
			DataDesignerSurfaceType surfaceType, string inputDataId, DiagramUpdateData diagramUpdate);

		/// <summary>
		/// Takes an array of input data ids so several diagrams go in one call, and returns
		/// nothing, unlike AddDiagram and UpdateDiagram, which return the resulting
		/// DiagramDisplayData.
		/// </summary>
		[OperationContract()]
		void DeleteDiagrams(
			AbstractUserContext userContext, string sessionId, 
			DataDesignerSurfaceType surfaceType, string[] inputDataIds, bool? ignoreChanges = false);

		[OperationContract()]
		string GetInfoPanelContext(AbstractUserContext userContext, string sessionId);

		[OperationContract()]
		bool HasChanges(AbstractUserContext userContext, string sessionId);

		/// <summary>
		/// The names listed by this operation and GetRollBackPointsForSession pair with the
		/// rollbackName parameter of RollForward and RollBack. Both of those return the whole
		/// DataDesignSession.
		/// </summary>
		[OperationContract()]
		string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string sessionId);

		[OperationContract()]
		string[] GetRollBackPointsForSession(AbstractUserContext userContext, string sessionId);

		[OperationContract()]
		DataDesignSession RollBack(AbstractUserContext userContext, string sessionId, string rollbackName);

		[OperationContract()]
		DataDesignSession RollForward(AbstractUserContext userContext, string sessionId, string rollbackName);

		[OperationContract()]
		void IgnoreValidationIssue(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, ValidationIssue issue);

		[OperationContract()]
		void UnignoreValidationIssue(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, ValidationIssue issue);

		/// <summary>
		/// Moving up or down returns an array of DiagramDisplayData rather than the single one
		/// AddDiagram returns.
		/// </summary>
		[OperationContract()]
		DiagramDisplayData[] MoveDiagramUp(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputId);

		[OperationContract()]
		DiagramDisplayData[] MoveDiagramDown(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputId);


		[OperationContract()]
		string GetEditDiagramMappingContextId(AbstractUserContext userContext, string sessionId, string inputDataId);

		[OperationContract()]
		SequentialEditSession StartEditingSelectInputMapping(AbstractUserContext userContext, string sessionId, string inputDataId);

		[OperationContract()]
		void SetConstantMappingValue(AbstractUserContext userContext, string sessionId, string inputDataId, string value);


		/// <summary>
		/// The context id returned here is what SubmitCreateDataTypeContext takes as
		/// dataTypeContextId, so the two are called in that order on the same session.
		/// </summary>
		[OperationContract()]
		string CreateDataTypeContext(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string folderId);


		[OperationContract()]
		DataDesignSession SubmitCreateDataTypeContext(AbstractUserContext userContext, string sessionId, string dataTypeContextId);

		[OperationContract()]
		DataDesignSession PickSampleSet(AbstractUserContext userContext, string sessionId, string reportId);

		[OperationContract()]
		DataDesignSession UploadSampleSet(AbstractUserContext userContext, string sessionId, string fileId);

		[OperationContract()]
		ContextProviderNode GetPropertiesSnapshot(AbstractUserContext userContext, string sessionId,DataDesignerSurfaceType surfaceType, string diagramId, bool isListView);

	}
}
