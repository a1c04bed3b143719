/*
 * Declares the main WCF repository contract. It covers module and branch listing, reads of
 * resources, previews and files, checkin and checkout flows, merging, rollback, and a region for
 * server-level state. Reads mostly come in three forms: current, as of a revision id string, and
 * as of a DateTime. Start operations return a string. Commit, Cancel and the file update and
 * delete operations take only a revisionId plus data, with no module or branch name. What they act
 * on must therefore be selected through that id or the user context.
 */
using System;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
	[ServiceContract]
	public interface IDesignerRepositoryService
	{
		[OperationContract]
		string[] GetModules( AbstractUserContext context );
		[OperationContract]
		ModuleDetails[] GetModulesForAppStore( AbstractUserContext context ,  bool showDraftModeApps);

		[OperationContract]
		string[] GetBranches( AbstractUserContext context, string moduleName );

		/// <summary>
		/// branchName defaults to "Trunk" here but to null in GetModuleInfo and
		/// GetModuleGeneralInfo. These defaults exist only in the C# signature and are not part of
		/// WCF metadata, so clients using a generated proxy must send the value themselves.
		/// </summary>
		[OperationContract]
		ModuleInfoFile[] GetModuleResources( AbstractUserContext context, string moduleName, string branchName = "Trunk" );
		[OperationContract]
		ModuleInfoFile[] GetModuleResourcesAsOfRevision( AbstractUserContext context, string moduleName, string branchName, string revisionId );
	 [OperationContract]
		ModuleInfoFile[] GetModuleResourcesAsOfDate( AbstractUserContext context, string moduleName, string branchName, DateTime dateTime );
	[OperationContract]
	ModuleInfo GetModuleInfo(AbstractUserContext context, string moduleName, string branchName = null);
	[OperationContract]
	ModuleInfo GetModuleGeneralInfo(AbstractUserContext context, string moduleName, string branchName = null);
		[OperationContract]
		FileCheckinInfo[] GetCheckinData( AbstractUserContext context, string moduleName, string branchName, string typeName, string id );
		
		[OperationContract]
		void RemoveModule(AbstractUserContext context, string moduleName);
		[OperationContract]
		void CreateModule(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName);
		[OperationContract]
		void CreateBranch(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName);
		/// <summary>
		/// fromRevision defaults to null. CreateBranch has the same parameters without it, and the
		/// names must differ because WCF rejects two operations with the same name in one contract.
		/// </summary>
		[OperationContract]
		void CreateBranchFromRevision( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName, string fromRevision = null );

		[OperationContract]
		FileData GetPreview( AbstractUserContext context, string moduleName, string branchName, string type, string id );
		[OperationContract]
		FileData GetPreviewAsOfRevision( AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId );
		[OperationContract]
		FileData GetPreviewAsOfDate( AbstractUserContext context, string moduleName, string branchName, string type, string id, DateTime asOfDate );

		[OperationContract]
		FileData GetModuleFile( AbstractUserContext context, string moduleName, string branchName, string type, string id );
		[OperationContract]
		FileData GetModuleFileAsOfRevision( AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId );
		[OperationContract]
		FileData GetModuleFileAsOfDate( AbstractUserContext context, string moduleName, string branchName, string type, string id, DateTime asOfDate );

		/// <summary>
		/// A RepositoryState left at its default is Unknown, the enum's zero member.
		/// </summary>
		[OperationContract]
		void TagModule(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name);

		/// <summary>
		/// StartServerStateCheckin also takes SessionClientInfo and notes and returns a string. The
		/// two differ in whether a module and branch or a server name selects the target.
		/// </summary>
		[OperationContract]
		string StartCheckin(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes);

		[OperationContract]
		void Commit( AbstractUserContext context, string revisionId);
		/// <summary>
		/// This adds a bool sync to Commit's parameters. Callers needing that flag must use this
		/// operation, because Commit cannot pass it.
		/// </summary>
		[OperationContract]
		void CommitForceSync( AbstractUserContext context, string revisionId, bool sync );

		[OperationContract]
		void Cancel( AbstractUserContext context, string revisionId);

		[OperationContract]
		void DeleteModuleFile(AbstractUserContext context, string revisionId, string typeName, string id);

		/// <summary>
		/// Takes both the target revisionId and a fromRevisionId, plus separate FileData for the
		/// content and for its preview. ForceUpdateModuleFile has an identical parameter list, so
		/// only the operation chosen differs.
		/// </summary>
		[OperationContract]
		void UpdateModuleFile(AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, FileData data, FileData previewData );
		[OperationContract]
		void ForceUpdateModuleFile(AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, FileData data, FileData previewData);

		/// <summary>
		/// MergeToBranch takes the same ResourceCheckinInfo array type that this returns for the
		/// same source and destination branch pair. A caller can therefore pass back all of these
		/// entries or a chosen subset.
		/// </summary>
		[OperationContract]
		ResourceCheckinInfo[] GetMergeInfo(AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName);
		[OperationContract]
		void MergeToBranch(AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName, ResourceCheckinInfo[] resourcesToMerge);


		[OperationContract]
		void CopyToBranch( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string type, string id);

		/// <summary>
		/// Unlike Commit or Cancel, this names the module and branch explicitly alongside the
		/// revisionId.
		/// </summary>
		[OperationContract]
		void RevertCheckin( AbstractUserContext context, string moduleName, string branchName, string revisionId);

		[OperationContract]
		void RollbackModuleToRevision( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId);
		[OperationContract]
		void RollbackModuleToDate( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, DateTime revisionDate );

		/// <summary>
		/// Here the list is chosen by an int count. The two After variants choose it by a revision
		/// id or by a DateTime instead.
		/// </summary>
		[OperationContract]
		ModuleCheckinInfo[] GetCheckinInfos(AbstractUserContext context, string moduleName, string branchName, int count);
		[OperationContract]
		ModuleCheckinInfo[] GetCheckinInfosAfterRevision(AbstractUserContext context, string moduleName, string branchName, string revisionId);
		[OperationContract]
		ModuleCheckinInfo[] GetCheckinInfosAfterDate(AbstractUserContext context, string moduleName, string branchName, DateTime date);

     [OperationContract]
     ResourceCheckinInfo[] GetResourcesInfoForRevision(AbstractUserContext context, string moduleName, string branchName, string revisionId);


		[OperationContract]
		void Ping(AbstractUserContext userContext);

		/// <summary>
		/// This is the only operation in this contract without a user context.
		/// </summary>
		[OperationContract]
		void PingWithoutUserContext();

		#region Server Repository
		/// <summary>
		/// Server operations are keyed by serverName instead of moduleName. The reference lists
		/// follow the same current, as-of-revision and as-of-date pattern as the module reads.
		/// </summary>
		[OperationContract]
		string[] GetAllServerNames(AbstractUserContext context);
		[OperationContract]
		string StartServerStateCheckin(AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes);
		
		/// <summary>
		/// Reference arrays are written under a revisionId with no server name. UpdateServerFile,
		/// by contrast, takes both a serverName and a revisionId.
		/// </summary>
		[OperationContract]
		void UpdateModuleList( AbstractUserContext context, string revisionId, ModuleReference[] reference);
		[OperationContract]
		ModuleReference[] GetModuleReferences( AbstractUserContext context, string serverName );
		[OperationContract]
		ModuleReference[] GetModuleReferencesAsOfRevision( AbstractUserContext context, string serverName, string revisionId);
		[OperationContract]
		ModuleReference[] GetModuleReferencesAsOfDate( AbstractUserContext context, string serverName, DateTime date );

		[OperationContract]
		void UpdateRepositoryReference( AbstractUserContext context, string revisionId, RepositoryReference[] reference );
		[OperationContract]
		RepositoryReference[] GetRepositoryReferences( AbstractUserContext context, string serverName );
		[OperationContract]
		RepositoryReference[] GetRepositoryReferencesAsOfRevision( AbstractUserContext context, string serverName, string revisionId);
		[OperationContract]
		RepositoryReference[] GetRepositoryReferencesAsOfDate( AbstractUserContext context, string serverName, DateTime date );

		[OperationContract]
		void UpdateServerFile( AbstractUserContext context, string serverName, string revisionId, ServerFileData file, string resourceType );
		[OperationContract]
		ServerFileData GetServerFile( AbstractUserContext context, string serverName, string fileName );

		[OperationContract]
		ServerModuleInfoFile[] GetServerFileList( AbstractUserContext context, string serverName );
		[OperationContract]
		ServerModuleInfoFile GetServerFileInfo( AbstractUserContext context, string serverName, string fileName );
		/// <summary>
		/// Takes the same kind of resourceType string that UpdateServerFile is given alongside each
		/// file.
		/// </summary>
		[OperationContract]
		ServerModuleInfoFile[] GetServerFileListByResourceType( AbstractUserContext context, string serverName, string resourceType );

		[OperationContract]
		string GetResourceFolderId(AbstractUserContext context, string serverName, string id, string type);
		#endregion

		#region Checkout


		/// <summary>
		/// revisionId defaults to null, and StartCheckoutOfDate is the date-based form. The
		/// returned string has the type of the checkoutId that CommitCheckout and CancelCheckout
		/// take.
		/// </summary>
		[OperationContract]
		string StartCheckout( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId = null );

		[OperationContract]
		string StartCheckoutOfDate( AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, DateTime date );
		
		[OperationContract]
		void CommitCheckout( AbstractUserContext context, string checkoutId);
      
		/// <summary>
		/// Unlike CommitCheckout, this takes an errorMessage, so the caller passes a reason text
		/// when ending a checkout this way.
		/// </summary>
		[OperationContract]
		void CancelCheckout( AbstractUserContext context, string checkoutId, string errorMessage);

		#endregion



	}
}
