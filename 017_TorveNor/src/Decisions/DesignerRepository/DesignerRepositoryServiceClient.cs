/*
 * Exposes the designer repository operations of IDesignerRepositoryService as HTTP calls. Each
 * method appends a fixed path to ServiceBaseUrl, packs its arguments into named RestParameter
 * objects and passes the URL and the array to RestServiceHelper.Call. Methods that return a value
 * use Call<T> with their declared return type, and void methods use the non-generic Call. The
 * class declares no fields, so nothing carries over from one call to the next. Any value that
 * spans calls, such as the revisionId strings taken by Commit, Cancel and the file updates, must
 * be held and passed by the caller.
 */
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using System;
using System.Collections.Generic;
namespace Decisions.DesignerRepository
{
    /// <summary>
    /// Implements the interface purely through remote calls, and every method follows the same
    /// steps: build the URL, fill a parameter list, call the helper. In each method the last path
    /// segment is the method's own name. When adding a member, copy that pattern and keep the new
    /// name identical in the method signature and in the path literal.
    /// </summary>
    public  class DesignerRepositoryServiceClient : BaseRestService, IDesignerRepositoryService
    {
        /// <summary>
        /// Forwards the address unchanged to BaseRestService, with no check or trimming here.
        /// ServiceBaseUrl, which every method below reads, is provided by that base class.
        /// </summary>
        public DesignerRepositoryServiceClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName) { }
        public string[] GetModules(TorveNor.ServiceLayer.Utilities.AbstractUserContext context)
        {
            // The URL is built by plain concatenation, so a ServiceBaseUrl of "S" gives
            // "S/API/DesignerRepositoryService/JS/GetModules". A base value that already ends in a
            // slash would therefore produce a double slash, because no separator handling is done.
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModules";
            // A fresh list is built on every call and converted to an array just before sending.
            // Parameters are added in a fixed order, and that order is the order of the array
            // passed to the helper.
            List<RestParameter> parameters = new List<RestParameter>();
            // Wire names are string literals, separate from the C# parameter names. Renaming the
            // C# parameter leaves the key sent to the server unchanged, and editing the literal
            // changes the request without any compiler warning.
            parameters.Add(new RestParameter("context", context));
            // The generic argument string[] selects the type the response is read into. If the
            // declared return type changes, this argument has to change with it.
            return RestServiceHelper.Call<string[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Unlike GetModules, this returns ModuleDetails records and sends a second parameter. The
        /// boolean is passed to RestParameter as a System.Boolean, and its encoding for transport
        /// is left to that class.
        /// </summary>
        public ModuleDetails[] GetModulesForAppStore(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, System.Boolean showDraftModeApps)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModulesForAppStore";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("showDraftModeApps", showDraftModeApps));
            return RestServiceHelper.Call<ModuleDetails[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// The module name is forwarded exactly as given. A null or empty name is not rejected here
        /// and reaches the helper unchanged, which holds for every string argument in this class.
        /// </summary>
        public string[] GetBranches(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetBranches";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            return RestServiceHelper.Call<string[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Selects resources by module and branch, in that order after the context. The
        /// AsOfRevision and AsOfDate forms below add a single fourth parameter to this same list.
        /// </summary>
        public ModuleInfoFile[] GetModuleResources(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleResources";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            return RestServiceHelper.Call<ModuleInfoFile[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Same three parameters as GetModuleResources, with revisionId appended last. The three
        /// resource queries differ only in this fourth parameter and in the endpoint path.
        /// </summary>
        public ModuleInfoFile[] GetModuleResourcesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleResourcesAsOfRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<ModuleInfoFile[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// The date form passes a DateTime under the key "dateTime". Its Kind (local, UTC or
        /// unspecified) is not normalised here, so the value reaches RestParameter exactly as the
        /// caller built it.
        /// </summary>
        public ModuleInfoFile[] GetModuleResourcesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime dateTime)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleResourcesAsOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("dateTime", dateTime));
            return RestServiceHelper.Call<ModuleInfoFile[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// GetModuleInfo and GetModuleGeneralInfo send identical keys in identical order and read
        /// the same ModuleInfo type. Only the endpoint path differs, so any difference in what they
        /// return comes from the server side.
        /// </summary>
        public ModuleInfo GetModuleInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleInfo";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            return RestServiceHelper.Call<ModuleInfo >(url,parameters.ToArray());
        }
        public ModuleInfo GetModuleGeneralInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleGeneralInfo";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            return RestServiceHelper.Call<ModuleInfo >(url,parameters.ToArray());
        }
        /// <summary>
        /// Narrows by module, branch, type name and id, in that order. The type is sent here under
        /// "typeName", while the preview and module-file calls send the same kind of argument under
        /// "type".
        /// </summary>
        public FileCheckinInfo[] GetCheckinData(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string typeName, string id)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetCheckinData";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("typeName", typeName));
            parameters.Add(new RestParameter("id", id));
            return RestServiceHelper.Call<FileCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Void operations use the non-generic Call, so no response is read into a value. The
        /// caller's only signal of completion is the call returning.
        /// </summary>
        public void RemoveModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/RemoveModule";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Write operations such as this one send a SessionClientInfo as the second parameter,
        /// right after the context. Read calls such as GetModules and GetModuleInfo do not include
        /// it.
        /// </summary>
        public void CreateModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CreateModule";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// fromBranch and branchName are both plain strings. Nothing here checks that they differ,
        /// that the source branch exists or that the new name is unused.
        /// </summary>
        public void CreateBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CreateBranch";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("fromBranch", fromBranch));
            parameters.Add(new RestParameter("branchName", branchName));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends the same five keys in the same order as CreateBranch, then appends fromRevision as
        /// a sixth. Keeping the shared prefix aligned makes the two endpoints easy to compare.
        /// </summary>
        public void CreateBranchFromRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string branchName, string fromRevision)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CreateBranchFromRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("fromBranch", fromBranch));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("fromRevision", fromRevision));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// GetPreview and GetModuleFile take the same five arguments and both return FileData. They
        /// differ only by endpoint, and their AsOfRevision and AsOfDate forms pair up the same way.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreview(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetPreview";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// The revision is sent under "asOfRevisionId" here. GetModuleResourcesAsOfRevision uses
        /// "revisionId" for the same kind of value, so each literal must match its own endpoint.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetPreviewAsOfRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("asOfRevisionId", asOfRevisionId));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// The date is sent under "asOfDate", whereas GetModuleResourcesAsOfDate uses "dateTime".
        /// As with the revision forms, the key is specific to each endpoint.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetPreviewAsOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("asOfDate", asOfDate));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// Same keys and order as GetPreview, but a different path, so the FileData returned is
        /// whatever the GetModuleFile endpoint serves.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// Six parameters in all, matching GetPreviewAsOfRevision key for key and in the same
        /// order.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetModuleFileAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleFileAsOfRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("asOfRevisionId", asOfRevisionId));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// Mirrors GetPreviewAsOfDate, sending the DateTime last under "asOfDate".
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetModuleFileAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string type, string id, System.DateTime asOfDate)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleFileAsOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("asOfDate", asOfDate));
            return RestServiceHelper.Call<TorveNor.Data.DataTypes.FileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// The state is passed as a RepositoryState value and name as a string. Converting both for
        /// transport is left to RestParameter, and both are added even when name is null or empty.
        /// </summary>
        public void TagModule(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/TagModule";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("state", state));
            parameters.Add(new RestParameter("name", name));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Returns the server's string unchanged. This is one of five calls that yield a single
        /// string, alongside StartServerStateCheckin, StartCheckout, StartCheckoutOfDate and
        /// GetResourceFolderId.
        /// </summary>
        public string StartCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/StartCheckin";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("notes", notes));
            return RestServiceHelper.Call<string >(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends only context and revisionId, so no module or branch name travels with this call.
        /// The revision string and the context are the only selectors in the request.
        /// </summary>
        public void Commit(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/Commit";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Identical to Commit on the wire except for the endpoint and an added "sync" boolean. The
        /// key is added unconditionally, so false is sent as a value rather than left out.
        /// </summary>
        public void CommitForceSync(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, System.Boolean sync)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CommitForceSync";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("sync", sync));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Takes the same two parameters as Commit. Choosing between the two is entirely the
        /// caller's decision, because nothing here records whether a revision was already committed
        /// or cancelled.
        /// </summary>
        public void Cancel(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/Cancel";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Addresses the file by revisionId, typeName and id. Unlike GetCheckinData, it carries no
        /// module or branch name.
        /// </summary>
        public void DeleteModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string typeName, string id)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/DeleteModuleFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("typeName", typeName));
            parameters.Add(new RestParameter("id", id));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends nine parameters, including two FileData payloads. Every Add is unconditional, so a
        /// null data or previewData is still handed to RestParameter rather than skipped.
        /// </summary>
        public void UpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/UpdateModuleFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("fromRevisionId", fromRevisionId));
            parameters.Add(new RestParameter("typeName", typeName));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("entityName", entityName));
            parameters.Add(new RestParameter("path", path));
            parameters.Add(new RestParameter("data", data));
            parameters.Add(new RestParameter("previewData", previewData));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Uses the same parameter list as UpdateModuleFile, key for key and in the same order, and
        /// differs only in the endpoint path. A change to one list leaves the other untouched
        /// unless it is edited too.
        /// </summary>
        public void ForceUpdateModuleFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/ForceUpdateModuleFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("fromRevisionId", fromRevisionId));
            parameters.Add(new RestParameter("typeName", typeName));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("entityName", entityName));
            parameters.Add(new RestParameter("path", path));
            parameters.Add(new RestParameter("data", data));
            parameters.Add(new RestParameter("previewData", previewData));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// GetMergeInfo, MergeToBranch and Ping send the context under "userContext" instead of
        /// "context". Changing that literal to match the other methods would alter what these
        /// endpoints receive.
        /// </summary>
        public ResourceCheckinInfo[] GetMergeInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetMergeInfo";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("sourceBranchName", sourceBranchName));
            parameters.Add(new RestParameter("destinationBranchName", destinationBranchName));
            return RestServiceHelper.Call<ResourceCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// resourcesToMerge has the element type GetMergeInfo returns, so that result, whole or
        /// filtered, can be passed straight back. The array is forwarded as given, including when
        /// it is empty or null.
        /// </summary>
        public void MergeToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName, ResourceCheckinInfo[] resourcesToMerge)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/MergeToBranch";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("sourceBranchName", sourceBranchName));
            parameters.Add(new RestParameter("destinationBranchName", destinationBranchName));
            parameters.Add(new RestParameter("resourcesToMerge", resourcesToMerge));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends the branches as "fromBranch" and "toBranch", while MergeToBranch uses
        /// "sourceBranchName" and "destinationBranchName". Each literal is written as its own
        /// endpoint takes it.
        /// </summary>
        public void CopyToBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string type, string id)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CopyToBranch";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("fromBranch", fromBranch));
            parameters.Add(new RestParameter("toBranch", toBranch));
            parameters.Add(new RestParameter("type", type));
            parameters.Add(new RestParameter("id", id));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Takes module, branch and revisionId. Unlike RollbackModuleToRevision, it sends no
        /// SessionClientInfo.
        /// </summary>
        public void RevertCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/RevertCheckin";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// The target revision is sent under "toRevisionId". The date form below puts a DateTime
        /// under "revisionDate" in the same position.
        /// </summary>
        public void RollbackModuleToRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/RollbackModuleToRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("toRevisionId", toRevisionId));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Same parameter order as RollbackModuleToRevision, with the revision string replaced by a
        /// DateTime whose Kind is passed through unaltered.
        /// </summary>
        public void RollbackModuleToDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime revisionDate)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/RollbackModuleToDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionDate", revisionDate));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// count is sent as an Int32 without any check here, so zero or a negative value reaches
        /// the server unchanged. The length of the returned array depends only on the response.
        /// </summary>
        public ModuleCheckinInfo[] GetCheckinInfos(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.Int32 count)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetCheckinInfos";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("count", count));
            return RestServiceHelper.Call<ModuleCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Replaces count with a revisionId string, sent last. The key and position match
        /// GetModuleResourcesAsOfRevision.
        /// </summary>
        public ModuleCheckinInfo[] GetCheckinInfosAfterRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetCheckinInfosAfterRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<ModuleCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Replaces count with a DateTime sent under "date". The other AsOfDate calls use different
        /// keys for the same kind of argument.
        /// </summary>
        public ModuleCheckinInfo[] GetCheckinInfosAfterDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, System.DateTime date)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetCheckinInfosAfterDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("date", date));
            return RestServiceHelper.Call<ModuleCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Returns ResourceCheckinInfo, the element type also used by GetMergeInfo and
        /// MergeToBranch, here selected by one revision of a branch.
        /// </summary>
        public ResourceCheckinInfo[] GetResourcesInfoForRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetResourcesInfoForRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<ResourceCheckinInfo[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends a single "userContext" parameter and reads no result.
        /// </summary>
        public void Ping(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/Ping";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// The only method that adds no parameters. The list stays empty, so Call receives an array
        /// of length zero.
        /// </summary>
        public void PingWithoutUserContext()
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/PingWithoutUserContext";
            List<RestParameter> parameters = new List<RestParameter>();
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Takes only the context. The string array that comes back is the source of the serverName
        /// arguments taken by the server-state calls below.
        /// </summary>
        public string[] GetAllServerNames(TorveNor.ServiceLayer.Utilities.AbstractUserContext context)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetAllServerNames";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            return RestServiceHelper.Call<string[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Mirrors StartCheckin, but selects by serverName instead of module and branch. It
        /// likewise returns a single string.
        /// </summary>
        public string StartServerStateCheckin(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/StartServerStateCheckin";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("notes", notes));
            return RestServiceHelper.Call<string >(url,parameters.ToArray());
        }
        /// <summary>
        /// This method and UpdateRepositoryReference send their array under the singular key
        /// "reference", even though the value is an array of records.
        /// </summary>
        public void UpdateModuleList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, ModuleReference[] reference)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/UpdateModuleList";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("reference", reference));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Module and repository references each come in three forms keyed by serverName. The
        /// AsOfRevision form adds a revisionId string, and the AsOfDate form adds a DateTime under
        /// "date".
        /// </summary>
        public ModuleReference[] GetModuleReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleReferences";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            return RestServiceHelper.Call<ModuleReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Appends revisionId after serverName, matching the order used by
        /// GetRepositoryReferencesAsOfRevision.
        /// </summary>
        public ModuleReference[] GetModuleReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleReferencesAsOfRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<ModuleReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// The date is sent under "date", the same key used by GetRepositoryReferencesAsOfDate and
        /// GetCheckinInfosAfterDate.
        /// </summary>
        public ModuleReference[] GetModuleReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetModuleReferencesAsOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("date", date));
            return RestServiceHelper.Call<ModuleReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Same shape as UpdateModuleList, with RepositoryReference records in place of
        /// ModuleReference records under the same "reference" key.
        /// </summary>
        public void UpdateRepositoryReference(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string revisionId, RepositoryReference[] reference)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/UpdateRepositoryReference";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("reference", reference));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Reads the RepositoryReference array for one server, which is the element type
        /// UpdateRepositoryReference sends.
        /// </summary>
        public RepositoryReference[] GetRepositoryReferences(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetRepositoryReferences";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            return RestServiceHelper.Call<RepositoryReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Mirrors GetModuleReferencesAsOfRevision, differing only in path and result type.
        /// </summary>
        public RepositoryReference[] GetRepositoryReferencesAsOfRevision(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetRepositoryReferencesAsOfRevision";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<RepositoryReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Mirrors GetModuleReferencesAsOfDate, differing only in path and result type.
        /// </summary>
        public RepositoryReference[] GetRepositoryReferencesAsOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, System.DateTime date)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetRepositoryReferencesAsOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("date", date));
            return RestServiceHelper.Call<RepositoryReference[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Here revisionId follows serverName, whereas UpdateModuleList and
        /// UpdateRepositoryReference send revisionId directly after the context. The ServerFileData
        /// and resourceType strings come last.
        /// </summary>
        public void UpdateServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string revisionId, ServerFileData file, string resourceType)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/UpdateServerFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            parameters.Add(new RestParameter("file", file));
            parameters.Add(new RestParameter("resourceType", resourceType));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// Returns a ServerFileData, the same type UpdateServerFile accepts, selected by serverName
        /// and fileName.
        /// </summary>
        public ServerFileData GetServerFile(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetServerFile";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("fileName", fileName));
            return RestServiceHelper.Call<ServerFileData >(url,parameters.ToArray());
        }
        /// <summary>
        /// Lists file info records for one server without any filter.
        /// GetServerFileListByResourceType adds a resourceType key to narrow the same kind of list.
        /// </summary>
        public ServerModuleInfoFile[] GetServerFileList(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetServerFileList";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            return RestServiceHelper.Call<ServerModuleInfoFile[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// Returns a single ServerModuleInfoFile rather than an array, using the same keys and
        /// order as GetServerFile.
        /// </summary>
        public ServerModuleInfoFile GetServerFileInfo(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string fileName)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetServerFileInfo";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("fileName", fileName));
            return RestServiceHelper.Call<ServerModuleInfoFile >(url,parameters.ToArray());
        }
        /// <summary>
        /// Adds resourceType last. It is the same string parameter name UpdateServerFile sends when
        /// storing a file.
        /// </summary>
        public ServerModuleInfoFile[] GetServerFileListByResourceType(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string resourceType)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetServerFileListByResourceType";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("resourceType", resourceType));
            return RestServiceHelper.Call<ServerModuleInfoFile[] >(url,parameters.ToArray());
        }
        /// <summary>
        /// The id is added before type here, the reverse of GetPreview's type-then-id order. The
        /// keys are named, but the array order still follows these Add calls.
        /// </summary>
        public string GetResourceFolderId(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string serverName, string id, string type)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/GetResourceFolderId";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("serverName", serverName));
            parameters.Add(new RestParameter("id", id));
            parameters.Add(new RestParameter("type", type));
            return RestServiceHelper.Call<string >(url,parameters.ToArray());
        }
        /// <summary>
        /// The revisionId is an input chosen by the caller, and the string result is returned
        /// unchanged. CommitCheckout and CancelCheckout each take a string named checkoutId.
        /// </summary>
        public string StartCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/StartCheckout";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("revisionId", revisionId));
            return RestServiceHelper.Call<string >(url,parameters.ToArray());
        }
        /// <summary>
        /// Same as StartCheckout except that a DateTime sent under "date" takes the place of
        /// revisionId.
        /// </summary>
        public string StartCheckoutOfDate(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, System.DateTime date)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/StartCheckoutOfDate";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("sessionInfo", sessionInfo));
            parameters.Add(new RestParameter("moduleName", moduleName));
            parameters.Add(new RestParameter("branchName", branchName));
            parameters.Add(new RestParameter("date", date));
            return RestServiceHelper.Call<string >(url,parameters.ToArray());
        }
        /// <summary>
        /// Sends only context and checkoutId, with no module, branch or session information.
        /// </summary>
        public void CommitCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CommitCheckout";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("checkoutId", checkoutId));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
        /// <summary>
        /// errorMessage is sent along with the cancel request as a plain string. A null or empty
        /// message is passed on without a check.
        /// </summary>
        public void CancelCheckout(TorveNor.ServiceLayer.Utilities.AbstractUserContext context, string checkoutId, string errorMessage)
        {
            string url =  ServiceBaseUrl + "/API/DesignerRepositoryService/JS/CancelCheckout";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("context", context));
            parameters.Add(new RestParameter("checkoutId", checkoutId));
            parameters.Add(new RestParameter("errorMessage", errorMessage));
            RestServiceHelper.Call(url,parameters.ToArray());
        }
    }
}
