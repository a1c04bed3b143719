/*
 * Declares a WCF service contract, so each method below is an operation that clients call through
 * the service, and every one takes the caller's user context first. Three operations return a
 * string context id for an object folder id, and GetDownloadFilePathFromContext takes a string
 * contextId. By signature, the result of the first three matches the input of the last.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Actions
{
	[ServiceContract]
	public interface IDesignerRepositoryActionsService
	{
		[OperationContract]
		string GetDownloadObjectContextId(AbstractUserContext userContext, string objectFolderId);

		[OperationContract]
		string GetDownloadObjectByDateContextId(AbstractUserContext userContext, string objectFolderId);

		[OperationContract]
		string GetDownloadObjectByRevisionContextId(AbstractUserContext userContext, string objectFolderId);

		[OperationContract]
		string GetDownloadFilePathFromContext(AbstractUserContext userContext, string contextId);

		/// <summary>
		/// maxLengt defaults to null. WCF metadata does not carry C# default values, so a client
		/// built from a generated proxy has to pass it.
		/// </summary>
		[OperationContract]
		string GetResourcePathByFacadeFolder(AbstractUserContext userContext, string folderId, int? maxLengt = null);

		[OperationContract]
		string GetBranchFolderIdByFacadeFolder(AbstractUserContext userContext, string folderId);

		[OperationContract]
		string GetBranchFolderIdByFolder(AbstractUserContext userContext, string folderId);

		[OperationContract]
		string[] FindResourceInBranches(AbstractUserContext context, string resourceFolderId);

		[OperationContract]
		bool IsResourceDeleted(AbstractUserContext context, string resourceFolderId);

		[OperationContract]
		void DeleteResourceFromBranches(AbstractUserContext context, string resourceFolderId, string[] branchNames);

		[OperationContract]
		void DeleteRepositoryResourceAtRevision(AbstractUserContext context, string resourceFolderId);


	}
}
