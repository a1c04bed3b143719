namespace Decisions.DesignerRepository {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Decisions.DesignerRepository.IDesignerRepositoryService")]
    public interface IDesignerRepositoryService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModules", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModulesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string[] GetModules(TorveNor.ServiceLayer.Utilities.AbstractUserContext context);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModulesForAppStore", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModulesForAppStoreResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleDetails[] GetModulesForAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext context);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetBranches", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetBranchesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string[] GetBranches(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleResources", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleResourcesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleInfoFile[] GetModuleResources(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleResourcesAsOfRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleResourcesAsOfRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleInfoFile[] GetModuleResourcesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleResourcesAsOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleResourcesAsOfDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleInfoFile[] GetModuleResourcesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime dateTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleInfo", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleInfo GetModuleInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleGeneralInfo", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleGeneralInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleInfo GetModuleGeneralInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetCheckinData", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetCheckinDataResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        FileCheckinInfo[] GetCheckinData(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string typeName, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/RemoveModule", ReplyAction="http://tempuri.org/IDesignerRepositoryService/RemoveModuleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void RemoveModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CreateModule", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CreateModuleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CreateModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CreateBranch", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CreateBranchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CreateBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CreateBranchFromRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CreateBranchFromRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CreateBranchFromRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName, string fromRevision);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetPreview", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetPreviewResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetPreview(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetPreviewAsOfRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetPreviewAsOfRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetPreviewAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetPreviewAsOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetPreviewAsOfDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetPreviewAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleFileAsOfRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleFileAsOfRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetModuleFileAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleFileAsOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleFileAsOfDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        TorveNor.Data.DataTypes.FileData GetModuleFileAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/TagModule", ReplyAction="http://tempuri.org/IDesignerRepositoryService/TagModuleResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void TagModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/StartCheckin", ReplyAction="http://tempuri.org/IDesignerRepositoryService/StartCheckinResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string StartCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/Commit", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CommitResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void Commit(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CommitForceSync", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CommitForceSyncResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CommitForceSync(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, bool sync);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/Cancel", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CancelResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void Cancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/DeleteModuleFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/DeleteModuleFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void DeleteModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string typeName, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/UpdateModuleFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/UpdateModuleFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void UpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/ForceUpdateModuleFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/ForceUpdateModuleFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void ForceUpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetMergeInfo", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetMergeInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ResourceCheckinInfo[] GetMergeInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/MergeToBranch", ReplyAction="http://tempuri.org/IDesignerRepositoryService/MergeToBranchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void MergeToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName, ResourceCheckinInfo[] resourcesToMerge);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CopyToBranch", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CopyToBranchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CopyToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string type, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/RevertCheckin", ReplyAction="http://tempuri.org/IDesignerRepositoryService/RevertCheckinResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void RevertCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/RollbackModuleToRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/RollbackModuleToRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void RollbackModuleToRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/RollbackModuleToDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/RollbackModuleToDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void RollbackModuleToDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime revisionDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfos", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfosResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleCheckinInfo[] GetCheckinInfos(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, int count);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfosAfterRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfosAfterRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleCheckinInfo[] GetCheckinInfosAfterRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfosAfterDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetCheckinInfosAfterDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleCheckinInfo[] GetCheckinInfosAfterDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetResourcesInfoForRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetResourcesInfoForRevisionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ResourceCheckinInfo[] GetResourcesInfoForRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/Ping", ReplyAction="http://tempuri.org/IDesignerRepositoryService/PingResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void Ping(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/PingWithoutUserContext", ReplyAction="http://tempuri.org/IDesignerRepositoryService/PingWithoutUserContextResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void PingWithoutUserContext();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetAllServerNames", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetAllServerNamesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string[] GetAllServerNames(TorveNor.ServiceLayer.Utilities.AbstractUserContext context);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/StartServerStateCheckin", ReplyAction="http://tempuri.org/IDesignerRepositoryService/StartServerStateCheckinResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string StartServerStateCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/UpdateModuleList", ReplyAction="http://tempuri.org/IDesignerRepositoryService/UpdateModuleListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void UpdateModuleList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, ModuleReference[] reference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleReferences", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleReferencesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleReference[] GetModuleReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleReferencesAsOfRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleReferencesAsOfRevisionRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleReference[] GetModuleReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetModuleReferencesAsOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetModuleReferencesAsOfDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ModuleReference[] GetModuleReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/UpdateRepositoryReference", ReplyAction="http://tempuri.org/IDesignerRepositoryService/UpdateRepositoryReferenceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void UpdateRepositoryReference(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, RepositoryReference[] reference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferences", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferencesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        RepositoryReference[] GetRepositoryReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferencesAsOfRevision", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferencesAsOfRevisio" +
            "nResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        RepositoryReference[] GetRepositoryReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferencesAsOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetRepositoryReferencesAsOfDateRes" +
            "ponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        RepositoryReference[] GetRepositoryReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/UpdateServerFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/UpdateServerFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void UpdateServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId, ServerFileData file, string resourceType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetServerFile", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetServerFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ServerFileData GetServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetServerFileList", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetServerFileListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ServerModuleInfoFile[] GetServerFileList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetServerFileInfo", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetServerFileInfoResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ServerModuleInfoFile GetServerFileInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/GetServerFileListByResourceType", ReplyAction="http://tempuri.org/IDesignerRepositoryService/GetServerFileListByResourceTypeResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        ServerModuleInfoFile[] GetServerFileListByResourceType(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string resourceType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/StartCheckout", ReplyAction="http://tempuri.org/IDesignerRepositoryService/StartCheckoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string StartCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/StartCheckoutOfDate", ReplyAction="http://tempuri.org/IDesignerRepositoryService/StartCheckoutOfDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        string StartCheckoutOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime date);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CommitCheckout", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CommitCheckoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CommitCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDesignerRepositoryService/CancelCheckout", ReplyAction="http://tempuri.org/IDesignerRepositoryService/CancelCheckoutResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(TorveNor.ServiceLayer.Utilities.FrameworkFault), Action="http://tempuri.org/FrameworkFaultAction", Name="FrameworkFault", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities" +
            "")]
        void CancelCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId, string errorMessage);
    }
}
