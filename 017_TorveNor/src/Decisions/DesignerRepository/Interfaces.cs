/*
 * Declares two state enums and IRepositoryObjectsCreator, a plain interface without WCF
 * attributes. Its methods return Folder, RepositoryResource, RepositoryCheckin and
 * RepositoryCheckoutHistory objects, or attach FileData and ServerFileData to a resource folder
 * under a revision id.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
	/// <summary>
	/// Members take the implicit values 0 to 3, with Unknown as the default. Inserting or
	/// reordering members shifts those numbers.
	/// </summary>
	public enum RepositoryState
	{
		Unknown,
		Release,
		HotFix,
		Development,
	}

	/// <summary>
	/// NotComputed is the zero value, so a ResourceState left unset reads as NotComputed.
	/// </summary>
	public enum ResourceState
	{
		NotComputed,
		Deleted,
		NotCommitted,
		Current
	}
	public interface IRepositoryObjectsCreator
	{
		Folder CreateBranch( AbstractUserContext context, string branchName, string modulefolderId, string revisionId = null );
		Folder CreateModule( AbstractUserContext context, string moduleName, string folderName, string parentFolderId, string revisionId );

		RepositoryResource CreateResource( AbstractUserContext context, string entityName, string entityFolderId, string id, string typeName, string path, string revisionId, string resourceType = null );
		/// <summary>
		/// Takes a state string, a RepositoryState and an isTag flag, so tag checkins and regular
		/// checkins go through the same method.
		/// </summary>
		RepositoryCheckin CreateCheckin( SessionClientInfo sessionInfo, string entityName, string notes, string branchFolderId, string revisionId, bool isTag, string state, RepositoryState repositoryState );
		RepositoryCheckoutHistory CreateCheckout( SessionClientInfo sessionInfo, string branchFolderId, string revisionId );
		void AddResourceFile( AbstractUserContext context, string entityName, string resourceFolderId, FileData data, FileData previewData, string revisionId );
		void AddServerResourceFile( AbstractUserContext context, string entityName, string resourceFolderId, ServerFileData data, string revisionId);



	}
}
