/*
 * Defines a WCF service contract for app store work. Most operations take a user context and a
 * string session id. StartInstallApplicationSession is the only operation that returns a bare
 * string from just a user context, and FinishSession is the only one that takes a session id
 * alone. The selectedNode operations read one detail each about an entry within a session. Two
 * more pairs hand a string id from one call to the next: GetProjectCopyContextId to
 * CopyAppFolderByContextId, and CreateInstallAppContext to EditCompleteAppContext.
 */
using System;
using System.ServiceModel;
using TorveNor.Design.Properties;


namespace Decisions.DesignerRepository.Client.Service
{
	/// <summary>
	/// WCF keys operations by name unless OperationContract sets Name, so every name here must stay
	/// unique and overloads cannot be added as they are. Parameter names also become message
	/// element names, so renaming one, such as appStoreId or appStoreID, changes the wire contract.
	/// </summary>
	[ServiceContract]
	public interface IAppStoreService
	{
		[OperationContract]
		string StartInstallApplicationSession(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
		/// <summary>
		/// This is the only operation here without a user context. It is void but not marked
		/// one-way, so the caller still waits for the service's reply.
		/// </summary>
		[OperationContract]
		void FinishSession(string sessionId);
		[OperationContract]
		string[] GetModulesNameForTree(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId);

		[OperationContract]
		string GetDescriptionUrl(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,string sessionId, string storageName, string moduleName);

		[OperationContract]
		string[] GetRequiredProjects(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string storageName, string moduleName);
		[OperationContract]
		string[] GetRequiredProjectsBySelectedNode(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);

		[OperationContract]
		string GetModuleNameBySelectedNode(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		string GetStorageNameBySelectedNode(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		string GetDescriptionURLBySelectedNode(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		string GetDescriptionBySelectedNode(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		string GetModuleCreatedBy(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		/// <summary>
		/// The result is DateTime?, so callers must handle a null return.
		/// </summary>
		[OperationContract]
		DateTime? GetModuleCreatedOn(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		bool ForceCopy(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		bool CanInstall(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode);
		[OperationContract]
		ModuleDetails GetModuleWithDescription(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string storageName, string moduleName);
		/// <summary>
		/// The returned string has the same type as the contextId that CopyAppFolderByContextId
		/// takes on its own. Together they split the copy into getting an id and then acting on it.
		/// </summary>
		[OperationContract]
		string GetProjectCopyContextId(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string sessionId, string selectedNode, string targetFolderId);
		[OperationContract]
		void CopyAppFolderByContextId(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string contextId);
		[OperationContract]
		CheckoutResources GetModuleResources(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string storageName, string appName);
		[OperationContract]
		AbstractRepositoryProxyAccessInfo GetAccessInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string storageName);

		/// <summary>
		/// The type name is fully qualified, so the operation names the ServiceLayer
		/// AppStoreConfiguration whatever the usings bring into scope. GetModules does the same for
		/// ModuleInfo.
		/// </summary>
		[OperationContract]
		TorveNor.ServiceLayer.Services.DesignerRepository.AppStoreConfiguration[] GetAppStores(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);

		[OperationContract]
		ModuleDetails[] GetAppsFromAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
		[OperationContract]
		ModuleDetails[] GetMyApps(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string parentFolderId);
		[OperationContract]
		void StartInstallApp(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string appStoreId, string moduleFolderId, string destinationFolderId);
		/// <summary>
		/// The returned string pairs with EditCompleteAppContext. That operation takes the
		/// contextId together with an EditCompleteType value, so the caller chooses how the context
		/// is completed.
		/// </summary>
		[OperationContract]
		string CreateInstallAppContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string appStoreId, string moduleName, string targetFolderId);
		[OperationContract]
		void EditCompleteAppContext(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string contextId, EditCompleteType editCompleteType);
		[OperationContract]
		AppClientProxyAccessInfo GetAppClientProxy(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string appStoreId);

		/// <summary>
		/// GetInfoFiles and CheckoutFromAppStore take the same projectName and appStoreId pair and
		/// differ only in return type: an array of ModuleInfoFile versus a single string.
		/// </summary>
		[OperationContract]
		ModuleInfoFile[] GetInfoFiles(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string projectName, string appStoreId);
		[OperationContract]
		string CheckoutFromAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string projectName, string appStoreId);
		[OperationContract]
		ModuleDetails GetModuleDetailInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string appStoreID, string moduleName);

		[OperationContract]
		TorveNor.ServiceLayer.Services.Module.ModuleInfo[] GetModules(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
		[OperationContract]
		void InstallModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName);

		
	}
}
