namespace Decisions.DesignerRepository {
    using System.ServiceModel;
    using TorveNor.Data;
    using TorveNor.Data.DataTypes;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Utilities;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DesignerRepositoryServiceWCFClient : System.ServiceModel.ClientBase<IDesignerRepositoryService>, IDesignerRepositoryService {
        
        public DesignerRepositoryServiceWCFClient() {
        }
        
        public DesignerRepositoryServiceWCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DesignerRepositoryServiceWCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DesignerRepositoryServiceWCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DesignerRepositoryServiceWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string[] GetModules(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            return base.Channel.GetModules(context);
        }
        
        public ModuleDetails[] GetModulesForAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            return base.Channel.GetModulesForAppStore(context);
        }
        
        public string[] GetBranches(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName) {
            return base.Channel.GetBranches(context, moduleName);
        }
        
        public ModuleInfoFile[] GetModuleResources(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            return base.Channel.GetModuleResources(context, moduleName, branchName);
        }
        
        public ModuleInfoFile[] GetModuleResourcesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            return base.Channel.GetModuleResourcesAsOfRevision(context, moduleName, branchName, revisionId);
        }
        
        public ModuleInfoFile[] GetModuleResourcesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime dateTime) {
            return base.Channel.GetModuleResourcesAsOfDate(context, moduleName, branchName, dateTime);
        }
        
        public ModuleInfo GetModuleInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            return base.Channel.GetModuleInfo(context, moduleName, branchName);
        }
        
        public ModuleInfo GetModuleGeneralInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName) {
            return base.Channel.GetModuleGeneralInfo(context, moduleName, branchName);
        }
        
        public FileCheckinInfo[] GetCheckinData(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string typeName, string id) {
            return base.Channel.GetCheckinData(context, moduleName, branchName, typeName, id);
        }
        
        public void RemoveModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName) {
            base.Channel.RemoveModule(context, moduleName);
        }
        
        public void CreateModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName) {
            base.Channel.CreateModule(context, sessionInfo, moduleName);
        }
        
        public void CreateBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName) {
            base.Channel.CreateBranch(context, sessionInfo, moduleName, fromBranch, branchName);
        }
        
        public void CreateBranchFromRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName, string fromRevision) {
            base.Channel.CreateBranchFromRevision(context, sessionInfo, moduleName, fromBranch, branchName, fromRevision);
        }
        
        public TorveNor.Data.DataTypes.FileData GetPreview(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id) {
            return base.Channel.GetPreview(context, moduleName, branchName, type, id);
        }
        
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId) {
            return base.Channel.GetPreviewAsOfRevision(context, moduleName, branchName, type, id, asOfRevisionId);
        }
        
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate) {
            return base.Channel.GetPreviewAsOfDate(context, moduleName, branchName, type, id, asOfDate);
        }
        
        public TorveNor.Data.DataTypes.FileData GetModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id) {
            return base.Channel.GetModuleFile(context, moduleName, branchName, type, id);
        }
        
        public TorveNor.Data.DataTypes.FileData GetModuleFileAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId) {
            return base.Channel.GetModuleFileAsOfRevision(context, moduleName, branchName, type, id, asOfRevisionId);
        }
        
        public TorveNor.Data.DataTypes.FileData GetModuleFileAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate) {
            return base.Channel.GetModuleFileAsOfDate(context, moduleName, branchName, type, id, asOfDate);
        }
        
        public void TagModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name) {
            base.Channel.TagModule(context, sessionInfo, moduleName, branchName, state, name);
        }
        
        public string StartCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes) {
            return base.Channel.StartCheckin(context, sessionInfo, moduleName, branchName, notes);
        }
        
        public void Commit(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId) {
            base.Channel.Commit(context, revisionId);
        }
        
        public void CommitForceSync(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, bool sync) {
            base.Channel.CommitForceSync(context, revisionId, sync);
        }
        
        public void Cancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId) {
            base.Channel.Cancel(context, revisionId);
        }
        
        public void DeleteModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string typeName, string id) {
            base.Channel.DeleteModuleFile(context, revisionId, typeName, id);
        }
        
        public void UpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData) {
            base.Channel.UpdateModuleFile(context, revisionId, fromRevisionId, typeName, id, entityName, path, data, previewData);
        }
        
        public void ForceUpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData) {
            base.Channel.ForceUpdateModuleFile(context, revisionId, fromRevisionId, typeName, id, entityName, path, data, previewData);
        }
        
        public ResourceCheckinInfo[] GetMergeInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName) {
            return base.Channel.GetMergeInfo(userContext, moduleName, sourceBranchName, destinationBranchName);
        }
        
        public void MergeToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName, ResourceCheckinInfo[] resourcesToMerge) {
            base.Channel.MergeToBranch(userContext, moduleName, sourceBranchName, destinationBranchName, resourcesToMerge);
        }
        
        public void CopyToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string type, string id) {
            base.Channel.CopyToBranch(context, sessionInfo, moduleName, fromBranch, toBranch, type, id);
        }
        
        public void RevertCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            base.Channel.RevertCheckin(context, moduleName, branchName, revisionId);
        }
        
        public void RollbackModuleToRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId) {
            base.Channel.RollbackModuleToRevision(context, sessionInfo, moduleName, branchName, toRevisionId);
        }
        
        public void RollbackModuleToDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime revisionDate) {
            base.Channel.RollbackModuleToDate(context, sessionInfo, moduleName, branchName, revisionDate);
        }
        
        public ModuleCheckinInfo[] GetCheckinInfos(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, int count) {
            return base.Channel.GetCheckinInfos(context, moduleName, branchName, count);
        }
        
        public ModuleCheckinInfo[] GetCheckinInfosAfterRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            return base.Channel.GetCheckinInfosAfterRevision(context, moduleName, branchName, revisionId);
        }
        
        public ModuleCheckinInfo[] GetCheckinInfosAfterDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime date) {
            return base.Channel.GetCheckinInfosAfterDate(context, moduleName, branchName, date);
        }
        
        public ResourceCheckinInfo[] GetResourcesInfoForRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId) {
            return base.Channel.GetResourcesInfoForRevision(context, moduleName, branchName, revisionId);
        }
        
        public void Ping(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext) {
            base.Channel.Ping(userContext);
        }
        
        public void PingWithoutUserContext() {
            base.Channel.PingWithoutUserContext();
        }
        
        public string[] GetAllServerNames(TorveNor.ServiceLayer.Utilities.AbstractUserContext context) {
            return base.Channel.GetAllServerNames(context);
        }
        
        public string StartServerStateCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes) {
            return base.Channel.StartServerStateCheckin(context, sessionInfo, serverName, notes);
        }
        
        public void UpdateModuleList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, ModuleReference[] reference) {
            base.Channel.UpdateModuleList(context, revisionId, reference);
        }
        
        public ModuleReference[] GetModuleReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            return base.Channel.GetModuleReferences(context, serverName);
        }
        
        public ModuleReference[] GetModuleReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId) {
            return base.Channel.GetModuleReferencesAsOfRevision(context, serverName, revisionId);
        }
        
        public ModuleReference[] GetModuleReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date) {
            return base.Channel.GetModuleReferencesAsOfDate(context, serverName, date);
        }
        
        public void UpdateRepositoryReference(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, RepositoryReference[] reference) {
            base.Channel.UpdateRepositoryReference(context, revisionId, reference);
        }
        
        public RepositoryReference[] GetRepositoryReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            return base.Channel.GetRepositoryReferences(context, serverName);
        }
        
        public RepositoryReference[] GetRepositoryReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId) {
            return base.Channel.GetRepositoryReferencesAsOfRevision(context, serverName, revisionId);
        }
        
        public RepositoryReference[] GetRepositoryReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date) {
            return base.Channel.GetRepositoryReferencesAsOfDate(context, serverName, date);
        }
        
        public void UpdateServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId, ServerFileData file, string resourceType) {
            base.Channel.UpdateServerFile(context, serverName, revisionId, file, resourceType);
        }
        
        public ServerFileData GetServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName) {
            return base.Channel.GetServerFile(context, serverName, fileName);
        }
        
        public ServerModuleInfoFile[] GetServerFileList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName) {
            return base.Channel.GetServerFileList(context, serverName);
        }
        
        public ServerModuleInfoFile GetServerFileInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName) {
            return base.Channel.GetServerFileInfo(context, serverName, fileName);
        }
        
        public ServerModuleInfoFile[] GetServerFileListByResourceType(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string resourceType) {
            return base.Channel.GetServerFileListByResourceType(context, serverName, resourceType);
        }
        
        public string StartCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId) {
            return base.Channel.StartCheckout(context, sessionInfo, moduleName, branchName, revisionId);
        }
        
        public string StartCheckoutOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime date) {
            return base.Channel.StartCheckoutOfDate(context, sessionInfo, moduleName, branchName, date);
        }
        
        public void CommitCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId) {
            base.Channel.CommitCheckout(context, checkoutId);
        }
        
        public void CancelCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId, string errorMessage) {
            base.Channel.CancelCheckout(context, checkoutId, errorMessage);
        }
    }
}
