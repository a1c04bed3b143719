/*
 * Keeps a versioned store of design resources: projects (modules) under a repository folder hold
 * branches, branches hold resources, and each resource holds one file per revision. Writes follow
 * a start, change, commit order. StartCheckin creates a "Started" checkin and records it in a
 * static dictionary keyed by revision id. UpdateModuleFile, DeleteModuleFile and UpdateServerFile
 * attach resources to that open checkin, and Commit or Cancel finishes it and removes the entry;
 * the branch, merge, copy, tag and rollback methods run that whole cycle themselves. Server-state
 * modules, named with a "[SERVER] " prefix, hold server files and reference lists, and checkouts
 * are tracked in a second static dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.EntityID;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;

using Decisions.DesignerRepository.Client.Service;

namespace Decisions.DesignerRepository
{
    /// <summary>
    /// Each instance serves one repository folder. Every lookup passes repositoryFolderId to
    /// RepositoryHelper, so two instances built with different folder ids see different sets of
    /// projects while sharing the static checkin and checkout dictionaries.
    /// </summary>
    [RegisterUser]
    public class BaseDesignerRepositoryService : AuthenticatedService, IDesignerRepositoryService
    {
        /// <summary>
        /// Root under which projects are looked up. GetModules and GetAllServerNames keep only
        /// cached modules that FolderParentXref.IsParent reports under this id, and every
        /// RepositoryHelper call receives it to resolve module and branch names.
        /// </summary>
        private string repositoryFolderId;

        private Log log = new Log("BaseDesignerRepositoryService");

        /// <summary>
        /// Every new module, branch, checkin, checkout, resource and resource file in this class is
        /// made through this one creator object, so changing how repository objects are built means
        /// changing only the creator.
        /// </summary>
        IRepositoryObjectsCreator repositoryObjectsCreator = RepositoryObjectsCreator.Instance;

        /// <summary>
        /// Binds the service to the default repository root, which is also the instance that
        /// Instance registers.
        /// </summary>
        public BaseDesignerRepositoryService()
        {
            repositoryFolderId = ServiceRepositoryConstants.ROOT_FOLDER_ID;
        }

        /// <summary>
        /// Binds the service to another repository folder. All project and branch names passed to
        /// this instance are then resolved below that folder.
        /// </summary>
        public BaseDesignerRepositoryService(string repositoryFolderId)
        {
            this.repositoryFolderId = repositoryFolderId;
        }

        /// <summary>
        /// Returns whatever IDesignerRepositoryService ServicesHolder holds, registering a
        /// default-rooted instance only when none is registered yet. If another implementation was
        /// registered earlier, that one is returned instead of this class.
        /// </summary>
        public static IDesignerRepositoryService Instance
        {
            get
            {
                // The check and the registration are separate calls, so the registration only
                // happens when nothing was found at check time.
                if (!ServicesHolder.ContainsService(typeof(IDesignerRepositoryService)))
                {
                    ServicesHolder.RegisterService(typeof(IDesignerRepositoryService), new BaseDesignerRepositoryService());
                }
                return ServicesHolder.GetService<IDesignerRepositoryService>();
            }
        }

        /// <summary>
        /// Open checkins keyed by revision id. The dictionary is static, so it is shared by every
        /// instance and every repository folder in the process. An entry exists from StartCheckin
        /// (or TagModule) until Commit or Cancel. Methods that change files look their checkin up
        /// here, and the stored checkin object accumulates the resources that commit or cancel must
        /// process. The entries live only in memory, separate from the stored checkin records.
        /// </summary>
        protected static SyncDictionary<string, RepositoryCheckin> checkinDictionary { get; } = new SyncDictionary<string, RepositoryCheckin>();

        /// <summary>
        /// Guard used before any lookup into checkinDictionary by revision id. A revision that was
        /// never started, or was already committed or cancelled, is not in the dictionary and
        /// raises a LoggedException naming the id.
        /// </summary>
        protected void EnsureCheckin(AbstractUserContext userContext, string revisionId)
        {
            if (!checkinDictionary.ContainsKey(revisionId))
            {
                throw new LoggedException(string.Format("Checkin with ID '{0}' not found", revisionId));
            }
        }

        /// <summary>
        /// Lists visible project names. The cache query is lazy, so the parent filter, the
        /// permission filter and the name filter all run while the final array is built.
        /// </summary>
        public string[] GetModules(AbstractUserContext context)
        {

            var modules = EntityCache<RepositoryModule>.GetCache().AllEntities.Where(m => FolderParentXref.IsParent(repositoryFolderId, m.EntityId));

            var account = context.GetAccount();
            // Administrators see every module. Other accounts keep only modules whose folder
            // grants them CanView.
            if (!account.IsAdministrator())
            {
                modules = FilterByPermission(account, modules, FolderPermission.CanView);
            }

            // Server-state modules are hidden here and listed only by GetAllServerNames. Modules
            // with an empty name are skipped, and the names are sorted with the default string
            // comparer.
            return modules.Where(m => !m.IsServerStateModule && !string.IsNullOrEmpty(m.ModuleName))
                .Select(m => m.ModuleName).OrderBy(m => m).ToArray();
        }

        /// <summary>
        /// Builds app store entries without any permission check. Draft applications are included
        /// only when showDraftModeApps is true. For each module it counts the default branch's
        /// current resources and runs GetModuleFileSummary, which deserializes every resource file,
        /// so the work grows with the number of modules times the number of resources.
        /// </summary>
        public ModuleDetails[] GetModulesForAppStore(AbstractUserContext context,bool showDraftModeApps)
        {
            return EntityCache<RepositoryModule>.GetCache().AllEntities
                .Where(m => FolderParentXref.IsParent(repositoryFolderId, m.EntityId))
                .Where(m => m.IsInAppStore && !m.IsServerStateModule && !string.IsNullOrEmpty(m.ModuleName) && (m.ApplicationState != ApplicationState.Draft || showDraftModeApps))
                .Select(mod => new ModuleDetails(mod)
                {
                    ResourcesCount = RepositoryHelper.GetCurrentResources(repositoryFolderId, mod.ModuleName,RepositoryHelper.DefaultBranchName).Count(),
                    ModuleInfoItemSummary = GetModuleFileSummary(mod.ModuleName, RepositoryHelper.DefaultBranchName).ModuleInfoItemSummary
                }).ToArray();
        }

        /// <summary>
        /// Lists branch names a caller may see. Non-administrators need CanView on the module
        /// folder, and then only branches that grant them CanView are kept. Names are returned
        /// sorted.
        /// </summary>
        public String[] GetBranches(AbstractUserContext context, String moduleName)
        {
            RepositoryModule module = RepositoryHelper.GetModule(repositoryFolderId, moduleName);
            var account = context.GetAccount();
            if (!account.IsAdministrator())
            {
                FolderService.EnsureUserContextPermissions(context, module.EntityId, FolderPermission.CanView);
            }
            // Branches are the module folder's child folders carrying a RepositoryBranch
            // extension. The folder entity name is the branch name.
            Folder[] branches = module.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryBranch>();
            if (!account.IsAdministrator())
            {
                branches = FilterFoldersByPermission(account, branches, FolderPermission.CanView).ToArray();
            }

            return branches.OrderBy(e => e.EntityName).Select(e => e.EntityName).ToArray();
        }


        /// <summary>
        /// Returns the module info of every current resource in a branch. An empty branch name
        /// means the default branch. Resources for which RepositoryHelper returns no ModuleInfoFile
        /// are left out rather than returned as null.
        /// </summary>
        public ModuleInfoFile[] GetModuleResources(AbstractUserContext context, string moduleName, string branchName = RepositoryHelper.DefaultBranchName)
        {
            if (string.IsNullOrEmpty(branchName))  branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource[] resources = RepositoryHelper.GetCurrentResources(repositoryFolderId, moduleName,branchName);

            var retVal = new List<ModuleInfoFile>();
            foreach (var res in resources)
            {
                var mifile = RepositoryHelper.GetModuleInfoFile(res);
                if (mifile != null)
                {
                    retVal.Add(mifile);
                }
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Same listing as of one revision. The revision is validated against the branch first, so
        /// an unknown id raises a BusinessRuleException instead of returning an empty array.
        /// </summary>
        public ModuleInfoFile[] GetModuleResourcesAsOfRevision(AbstractUserContext context, string moduleName, string branchName, String revisionId)
        {
            if (string.IsNullOrEmpty(branchName))  branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            if (!RepositoryHelper.IsValidRevision(repositoryFolderId, moduleName, branchName, revisionId))
            {
                throw new BusinessRuleException(string.Format("Revision ID {0} does not exist in branch {1} of project {2}", 
                    revisionId, branchName, moduleName));
            }

            RepositoryResource[] resources = RepositoryHelper.GetResourcesByRevisionId(repositoryFolderId, moduleName, branchName, revisionId);

            var retval = new List<ModuleInfoFile>();
            foreach (var res in resources)
            {
                // The revision id is passed on so the info describes the file as it was in that
                // revision.
                var mifile = RepositoryHelper.GetModuleInfoFile(res, revisionId);
                
                if (mifile != null)
                {
                    retval.Add(mifile);
                }
            }

            return retval.ToArray();
        }

        /// <summary>
        /// Resolves the date to a revision through RepositoryHelper. When no revision exists for
        /// the date, the result is an empty array rather than an error, unlike the revision-based
        /// variant above.
        /// </summary>
        public ModuleInfoFile[] GetModuleResourcesAsOfDate(AbstractUserContext context, string moduleName, string branchName, DateTime dateTime)
        {
            if (string.IsNullOrEmpty(branchName))  branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);

            string revisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, dateTime);
            if (revisionId == null)
                return new ModuleInfoFile[0];
            return RepositoryHelper.GetResourcesByRevisionId(repositoryFolderId, moduleName, branchName, revisionId)
                .Select(r => RepositoryHelper.GetModuleInfoFile(r, revisionId))
                .Where(file => file != null)
                .ToArray();
        }

        /// <summary>
        /// Combines GetModuleGeneralInfo with GetModuleFileSummary. Any exception is only logged at
        /// debug level. If the general info fails (for example on a permission check), the caller
        /// receives null, so callers must handle a null result.
        /// </summary>
        public ModuleInfo GetModuleInfo(AbstractUserContext context, string moduleName, string branchName = null)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            ModuleInfo retVal = null;
            try
            {
                retVal = GetModuleGeneralInfo(context, moduleName, branchName);
                // GetModuleFileSummary catches its own errors and can return a summary whose Files
                // is null, which is then copied as is.
                var fileSummary = this.GetModuleFileSummary(moduleName, branchName);
                retVal.Files = fileSummary.Files;
                retVal.ModuleInfoItemSummary = fileSummary.ModuleInfoItemSummary;
            }
            catch (Exception exception)
            {
                log.Debug(exception, "Request for info on project " + moduleName + " failed.");
            }
            return retVal;
        }

        /// <summary>
        /// Counts a branch's current resources by exported type and collects their module info,
        /// without any permission check. For example, current resources of types Flow, Flow and
        /// Form give FlowCount 2 and FormCount 1. Types not named in the switch still appear in
        /// Files but are not counted.
        /// </summary>
        public ModuleFileSummary GetModuleFileSummary(string moduleName, string branch = RepositoryHelper.DefaultBranchName)
        {
            var retVal = new ModuleFileSummary();
            try
            {
                RepositoryResource[] resources = RepositoryHelper.GetCurrentResources(repositoryFolderId, moduleName, branch);
                var summary = new ModuleInfoItemSummary();
                // The summary is attached before the loop. If a resource fails part way, the catch
                // returns counts up to that resource while Files stays null, because Files is only
                // set after the loop.
                retVal.ModuleInfoItemSummary = summary;
                var fileSummary = new List<ModuleInfoFile>();
                foreach (RepositoryResource res in resources)
                {
                    var mifile = RepositoryHelper.GetModuleInfoFile(res);
                    if (mifile != null)
                    {
                        fileSummary.Add(mifile);
                    }
                    // Resources without file data or contents are listed but not counted. Content
                    // that does not deserialize as an ExportDescription throws, and the outer
                    // catch then ends the whole summary.
                    FileData fileData = RepositoryHelper.GetResourceFileData(res);
                    if (fileData?.Contents != null)
                    {
                        using (MemoryStream memoryStream = new MemoryStream(fileData.Contents))
                        {
                            XmlSerializer serializer = TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
                            var exportDesc = (ExportDescription)serializer.Deserialize(memoryStream);
                            var fileType = exportDesc.ShortTypeName;

                            // ShortTypeName is compared exactly and case-sensitively. TruthTable
                            // increments a field whose name has no Count suffix.
                            switch (fileType)
                            {
                                case "Form":
                                    summary.FormCount++;
                                    break;
                                case "Flow":
                                    summary.FlowCount++;
                                    break;
                                case "Rule":
                                    summary.RuleCount++;
                                    break;
                                case "TruthTable":
                                    summary.TruthTable++;
                                    break;
                                case "Page":
                                    summary.PageCount++;
                                    break;
                                case "Folder":
                                    summary.FolderCount++;
                                    break;
                            }
                        }
                    }
                }
                retVal.Files = fileSummary.ToArray();
            }
            catch (Exception exception)
            {
                log.Debug("Request for info on project {0} failed. Reason: {1}", moduleName, exception.Message);
            }
            return retVal;

        }

        /// <summary>
        /// Reports the latest checkin's revision id, date and author for a branch. The state comes
        /// from the latest tag, or Unknown when the branch has never been tagged. Permissions are
        /// checked on both module and branch.
        /// </summary>
        public ModuleInfo GetModuleGeneralInfo(AbstractUserContext context, string moduleName, string branchName = null)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
            RepositoryCheckin lastCheckin = RepositoryHelper.GetLastCheckin(branch);
            RepositoryCheckin tag = RepositoryHelper.GetLastTag(branch);
            return new ModuleInfo
            {
                ModuleName = moduleName,
                LastRevisionId = lastCheckin.RevisionId,
                LastRevisionDate = lastCheckin.CreatedOnDate,
                LastRevisionBy = lastCheckin.CreatedBy,
                State = tag?.RepositoryState ?? RepositoryState.Unknown
            };
        }

        /// <summary>
        /// Lists the history of one resource, newest revision first. Each stored file of the
        /// resource is paired with the Completed checkin of the same revision id. Files from
        /// started or cancelled checkins have no Completed match and are omitted. Unlike the read
        /// methods above, an empty branchName is not replaced by the default branch here.
        /// </summary>
        public FileCheckinInfo[] GetCheckinData(AbstractUserContext context, string moduleName, string branchName, string typeName, string id)
        {
            List<FileCheckinInfo> retVal = new List<FileCheckinInfo>();
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, typeName);
            if (resource == null)
            {
                throw new LoggedException(string.Format("The resource with Id= {0} and TypeName = {1} does not exist in module {2} and branch = {3}", id, typeName, moduleName, branchName));
            }
            // Files are ordered with RevisionComparer rather than plain string order, so revision
            // ids sort by that comparer's rules.
            IOrderedEnumerable<RepositoryResourceFile> resourceFiles = resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryResourceFile>()
                .Select(doc => doc.GetExtensionData<RepositoryResourceFile>())
                .OrderByDescending(r => r.RevisionId, new RevisionComparer());

            // The query is not materialized, so each FirstOrDefault in the loop enumerates the
            // branch's checkins again.
            IEnumerable<RepositoryCheckin> completedCheckins = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName)
                .GetEntity<Folder>().GetFolderObjects<RepositoryCheckin>().Where(ch => ch.State == "Completed");
            foreach (RepositoryResourceFile file in resourceFiles)
            {
                RepositoryCheckin checkin = completedCheckins.FirstOrDefault(ch => ch.RevisionId == file.RevisionId);
                if (checkin != null)
                {
                    FileCheckinInfo info = new FileCheckinInfo()
                    {
                        TypeName = resource.TypeName,
                        Id = resource.Id,
                        ModifiedOnRevisionId = checkin.RevisionId,
                        ModifiedBy = checkin.CreatedBy,
                        ModifiedDate = checkin.CreatedOnDate,
                        ModifiedByMachine = checkin.MachineName,
                        HasPreview = file.HasPreview,
                        Note = checkin.Notes
                    };
                    retVal.Add(info);
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Deletes a project folder with all its content. Existence is checked through GetModules,
        /// so a module the caller cannot view, or a server-state module, is reported as not
        /// existing and cannot be removed through this method.
        /// </summary>
        public void RemoveModule(AbstractUserContext context, string moduleName)
        {
            if (!GetModules(context).Any(m => m == moduleName))
            {
                throw new LoggedException(string.Format("A project with name {0} does not exists in the repository", moduleName));
            }
            RepositoryModule module = RepositoryHelper.GetModule(repositoryFolderId, moduleName);
            FolderService.Instance.DeleteFolderWithContent(context, module.EntityId);
        }

        /// <summary>
        /// Creates a project and any missing parent projects implied by dots in the name. The
        /// duplicate check uses GetModules, so it sees only the names that list returns for this
        /// caller. A configured PreProjectCreateFlow can veto creation. The folder work runs in a
        /// DynamicORM transaction that is rolled back and rethrown on any exception.
        /// </summary>
        public void CreateModule(AbstractUserContext context, SessionClientInfo sessionInfo, String moduleName)
        {

            if (GetModules(context).Any(m => m == moduleName))
            {
                throw new LoggedException(string.Format("A project with name {0} already exists in the repository", moduleName));
            }

            // Settings are read once and serve both the pre-create and post-create flows.
            var settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();

            //Check to see if Pre Project Create Flow is set
            if(!string.IsNullOrEmpty(settings.PreProjectCreateFlow))
            {
                //set up parameters
                var parameters = new DataPair[]
                {
                    new DataPair("ProjectName", moduleName),
                    new DataPair("BranchName", RepositoryHelper.DefaultBranchName)
                };

                //Start the flow
                var result = FlowEngine.StartSyncFlow(settings.PreProjectCreateFlow, parameters);

                //if a "Not Allowed" result is returned then do not allow the user to create a new project yet.
                //the flow should handle notification of the user.
                if (!string.IsNullOrEmpty(result.ResultName) && result.ResultName.Equals("Not Allowed"))
                {
                    //Throw an exception that tells the user why they can't create the project.

                    //Attempt to salvage the "Message" output
                    var msgDetails = result.ResultData.Where(d => d.Name.Equals("Message")).Select(d => d.OutputValue.ToString()).FirstOrDefault();

                    throw new LoggedException(string.Format("Could not create project {0}.  Message: {1}",moduleName,msgDetails));

                }
            }

            //Proceed with the normal processing - NOTE: this only runs if the pre-project create flow returned something other than Not Allowed
            // Projects are folders under the repository folder; on a server without the Designer Repository
            // module nothing has made that folder yet, so it is made here as that module's initializer makes it.
            if (!FolderService.Instance.Exists(context, repositoryFolderId))
            {
                FolderService.Instance.CreateSubFolder(context, repositoryFolderId, ServiceRepositoryConstants.ROOT_FOLDER_NAME, typeof(RepositoriesFolderBehavior).FullName, "FLOW MANAGEMENT FOLDER");
            }
            // ReadCommitted transaction named "Create Module". The catch below rolls it back under
            // the same name before rethrowing.
            DynamicORM dynamic = new DynamicORM();
            dynamic.StartTransaction(IsolationLevel.ReadCommitted, "Create Module");
            try
            {
                // A dotted name becomes a chain of nested modules. For "Sales.Orders", the first
                // pass handles "Sales" with path "Sales", and the second handles "Orders" with
                // path "Sales.Orders" inside the Sales module folder. Segments that already exist
                // are reused, and only the missing ones are created.
                string[] modules = moduleName.Split('.');
                Folder folder = null;
                string currentFolder = repositoryFolderId;
                string path = null;
                foreach (string module in modules)
                {
                    // path accumulates the segments joined by dots, so each created module is
                    // given its full dotted name while its folder is named by the segment alone.
                    path = path == null ? module : String.Join(".", path, module);
                    // Only module folders directly inside currentFolder are searched, matched
                    // exactly by entity name.
                    Folder subFolder = Folder.GetEntitiesInFolderWithExtension<Folder, RepositoryModule>(currentFolder).FirstOrDefault(fl => fl.EntityName == module);
                    if (subFolder == null)
                    {
                        // One fresh revision id is shared by the new module, its default branch
                        // and its initial checkin, so the module's and the default branch's
                        // initial revisions are the same id.
                        string revisionId = EntityIDService.Instance.GetNextID(context, RepositoryHelper.ID_PREFIX);
                        folder = repositoryObjectsCreator.CreateModule(context, path, module, currentFolder, revisionId);
                        FolderService.Instance.Save(context, folder);
                        // Later segments nest inside the module folder just created.
                        currentFolder = folder.FolderID;



                        // The default branch is created inside the new module folder, which is now
                        // currentFolder.
                        Folder creatingBranch = repositoryObjectsCreator.CreateBranch(context, RepositoryHelper.DefaultBranchName, currentFolder, revisionId);
                        // The initial checkin is created directly in "Completed" state and never
                        // enters checkinDictionary, so it needs no Commit and runs none of the
                        // commit side effects. Its name and notes both carry the full dotted path.
                        repositoryObjectsCreator.CreateCheckin(sessionInfo, string.Format("{0} [Creating a new project {1}]", revisionId, path), string.Format("Creating a new project {0}", path), creatingBranch.FolderID, revisionId, false, "Completed", RepositoryState.Unknown);
                    }
                    else
                    {
                        // An existing segment is only descended into. Its branches and checkins
                        // are left unchanged.
                        currentFolder = subFolder.FolderID;
                    }
                }
                // The transaction is committed before the post-create flow runs, so the flow sees
                // the finished project. It receives the same two parameters as the pre-create
                // flow.
                dynamic.Commit("Create Module");

                //Check to see if there is a post project flow setup.
                if(!string.IsNullOrEmpty(settings.PostProjectCreateFlow))
                {
                    //set up the parameters
                    var parameters = new DataPair[]
                    {
                        new DataPair("ProjectName", moduleName),
                        new DataPair("BranchName", RepositoryHelper.DefaultBranchName)
                    };
                    FlowEngine.StartSyncFlow(settings.PostProjectCreateFlow, parameters);
                }

            }
            catch (Exception exception)
            {
                log.Warn(exception, "Error in creating the Module");
                dynamic.Rollback("Create Module");
                throw;
            }
        }

        /// <summary>
        /// Branches from the source branch's current state by passing no fromRevision.
        /// </summary>
        public void CreateBranch(AbstractUserContext context, SessionClientInfo sessionInfo, String moduleName, String fromBranch, String branchName)
        {
            CreateBranchFromRevision(context, sessionInfo, moduleName, fromBranch, branchName);
        }

        /// <summary>
        /// Creates branchName as a copy of fromBranch, either at its current state or at
        /// fromRevision. The name must be unused among the module's branch folders. Branch creation
        /// uses the same PreProjectCreateFlow and PostProjectCreateFlow settings as project
        /// creation, with BranchName set to the new branch. The copy is written through an ordinary
        /// checkin on the new branch, so the branch's first revision lists every copied resource.
        /// </summary>
        public void CreateBranchFromRevision(AbstractUserContext context, SessionClientInfo sessionInfo, String moduleName, String fromBranch, String branchName, String fromRevision = null)
        {
            var module = RepositoryHelper.GetModule(repositoryFolderId, moduleName);
            var branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, fromBranch);

            //Can't create a branch with a name that is already taken
            if (Folder.GetEntitiesInFolderWithExtension<Folder, RepositoryBranch>(module.GetEntity<Folder>().FolderID).Any(fl => fl.EntityName == branchName))
            {
                throw new LoggedException(string.Format("A branch with name {0} already exists in the module {1}", branchName, moduleName));
            }

            var settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();

            //Check to see if Pre Project Create Flow is set
            if(!string.IsNullOrEmpty(settings.PreProjectCreateFlow))
            {
                //set up parameters
                var parameters = new DataPair[]
                {
                    new DataPair("ProjectName", moduleName),
                    new DataPair("BranchName", branchName)
                };

                //Start the flow
                var result = FlowEngine.StartSyncFlow(settings.PreProjectCreateFlow, parameters);

                //if a "Not Allowed" result is returned then do not allow the user to create a new branch yet.
                //the flow should handle notification of the user.
                if (!string.IsNullOrEmpty(result.ResultName) && result.ResultName.Equals("Not Allowed"))
                {
                    //Throw an exception that tells the user why they can't create the branch.

                    //Attempt to salvage the "Message" output
                    var msgDetails = result.ResultData.Where(d => d.Name.Equals("Message")).Select(d => d.OutputValue.ToString()).FirstOrDefault();

                    throw new LoggedException(string.Format("Could not create branch {0} for project {1}.  Message: {2}", branchName, moduleName, msgDetails));

                }
            }

            //Continue with normal processing -- NOTE: This only happens if the pre-project flow returned something other than "Not Allowed"
            Folder branchFolder = null;
            // Stays empty until StartCheckin succeeds. The catch uses that to decide whether there
            // is a checkin to cancel.
            string revisonId = string.Empty;
            try
            {
                //create the branch folder
                branchFolder = repositoryObjectsCreator.CreateBranch(context, branchName, module.EntityId);
                //create a checkin
                revisonId = StartCheckin(context, sessionInfo, moduleName, branchName, string.Format("Creating a new branch {0}", branchName));
                //make sure it's there
                RepositoryCheckin checkin = checkinDictionary[revisonId];

                RepositoryBranch branchExtension = branchFolder.GetExtensionData<RepositoryBranch>();
                // Marks the copy checkin as the branch's first revision. RevertCheckin refuses to
                // revert it, and the date-based methods fall back to it when no revision is found
                // for a date.
                branchExtension.InitialRevisionId = revisonId;
                branchExtension.Store();

                RepositoryResource[] resources = new RepositoryResource[0];
                // With no fromRevision, resources come from the current state. Otherwise they come
                // from the snapshot at fromRevision, and the same choice selects which file
                // version is copied below.
                if (string.IsNullOrEmpty(fromRevision))
                {
                    resources = RepositoryHelper.GetCurrentResources(repositoryFolderId, moduleName, fromBranch);
                }
                else
                {
                    resources = RepositoryHelper.GetResourcesByRevisionId(repositoryFolderId, moduleName, fromBranch, fromRevision);
                }
                foreach (RepositoryResource res in resources)
                {
                    string resName = res.GetEntity().EntityName;
                    // Each copy keeps the source resource's id, type name and folder path and
                    // takes its name from the source resource's folder entity.
                    RepositoryResource newResource = repositoryObjectsCreator.CreateResource(context, resName, branchFolder.FolderID,
                        res.Id, res.TypeName, res.ResourceFolderPath, revisonId);
                    if (string.IsNullOrEmpty(fromRevision))
                    {
                        repositoryObjectsCreator.AddResourceFile(context, resName, newResource.EntityId,
                            RepositoryHelper.GetResourceFileData(res), RepositoryHelper.GetResourcePreviewFileData(res), revisonId);
                    }
                    else
                    {
                        repositoryObjectsCreator.AddResourceFile(context, resName, newResource.EntityId,
                            RepositoryHelper.GetResourceFileData(res, fromRevision), RepositoryHelper.GetResourcePreviewFileData(res, fromRevision), revisonId);
                    }

                    // Tracking the copy lets Commit apply its name, path and initial revision, and
                    // lets Cancel process it if the branch creation fails.
                    checkin.TrackResource(new ResourceDescription()
                    {
                        ResourceId = newResource.ExtensionId,
                        ResourceName = resName,
                        ResourcePath = res.ResourceFolderPath,
                        Resource = newResource
                    });
                }

                // Committing finishes the checkin and removes it from checkinDictionary. After a
                // successful commit, the catch's Cancel finds no open entry.
                Commit(context, revisonId);

                //Check if there is a post create flow set
                if(!string.IsNullOrEmpty(settings.PostProjectCreateFlow))
                {
                    //setup parameters
                    var parameters = new DataPair[]
                    {
                        new DataPair("ProjectName",moduleName),
                        new DataPair("BranchName",branchName)
                    };
                    //execute the flow - probably used for notifications
                    FlowEngine.StartSyncFlow(settings.PostProjectCreateFlow, parameters);
                }
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                // A failure before the branch folder exists leaves nothing to undo, so the
                // exception is rethrown unchanged.
                if (branchFolder == null)
                {
                    throw;
                }
                if (!string.IsNullOrEmpty(revisonId))
                {
                    // Cancelling first marks the copy checkin Cancelled; the branch folder and its
                    // content are then deleted.
                    Cancel(context, revisonId);
                }
                FolderService.Instance.DeleteFolderWithContent(context, branchFolder.FolderID);
                throw;
            }
        }

        /// <summary>
        /// Returns the current preview file of one resource, or null when the branch has no
        /// resource with that id and type.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreview(AbstractUserContext context, string moduleName, string branchName, string type, string id)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource != null)
            {
                return RepositoryHelper.GetResourcePreviewFileData(resource);
            }
            return null;
        }

        /// <summary>
        /// The resource is found in the branch's current state and its preview is read as of the
        /// given revision. The revision is not validated here, unlike
        /// GetModuleResourcesAsOfRevision.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfRevision(AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource != null)
            {
                return RepositoryHelper.GetResourcePreviewFileData(resource, asOfRevisionId);
            }
            return null;
        }

        /// <summary>
        /// Null is returned both when the resource is missing and when RepositoryHelper finds no
        /// revision for the date.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetPreviewAsOfDate(AbstractUserContext context, string moduleName, string branchName, string type, string id, DateTime asOfDate)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource == null)
                return null;
            string revisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, asOfDate);
            if (revisionId != null)
                return RepositoryHelper.GetResourcePreviewFileData(resource, revisionId);
            return null;
        }

        /// <summary>
        /// Returns the current stored file of one resource, or null when it is not found.
        /// GetModuleReferences and GetRepositoryReferences read their lists through this method.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetModuleFile(AbstractUserContext context, string moduleName, string branchName, string type, string id)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource != null)
            {
                return RepositoryHelper.GetResourceFileData(resource);
            }
            return null;
        }

        /// <summary>
        /// Reads the resource file as of the given revision. The resource must still exist in the
        /// branch's current resource set.
        /// </summary>
        public TorveNor.Data.DataTypes.FileData GetModuleFileAsOfRevision(AbstractUserContext context, string moduleName, string branchName, string type, string id, string asOfRevisionId)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource != null)
            {
                return RepositoryHelper.GetResourceFileData(resource, asOfRevisionId);
            }
            return null;
        }

        /// <summary>
        /// Resolves the date to a revision and returns null when none is found, so a date before
        /// the branch's first revision yields no file.
        /// </summary>
        public FileData GetModuleFileAsOfDate(AbstractUserContext context, string moduleName, string branchName, string type, string id, DateTime asOfDate)
        {
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);
            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, branchName, id, type);
            if (resource == null)
                return null;
            string revisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, asOfDate);
            if (revisionId != null)
                return RepositoryHelper.GetResourceFileData(resource, revisionId);
            return null;
        }

        /// <summary>
        /// A tag is a checkin with the tag flag set, created directly in "Started" state with the
        /// requested RepositoryState and committed at once. No permission check or PreCheckinFlow
        /// runs. Commit still runs the post-checkin flow and the notification. The checkin is named
        /// by the tag name.
        /// </summary>
        public void TagModule(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, RepositoryState state, string name)
        {
            string revisionId = EntityIDService.Instance.GetNextID(context, RepositoryHelper.ID_PREFIX);
            try
            {
                RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
                RepositoryCheckin lastTag = RepositoryHelper.GetLastTag(branch);
                // Arguments are swapped in the format, so notes read "<revisionId> [Creating Tag
                // <name>]".
                string notes = string.Format("{1} [Creating Tag {0}]", name, revisionId);
                // The state-change line is added only when an earlier tag exists and its state
                // differs, so the first tag of a branch never gets it.
                if (lastTag != null && lastTag.RepositoryState != state)
                {
                    notes = notes + Environment.NewLine + string.Format("The module state was changed to {0}", state);
                }
                RepositoryCheckin checkin = repositoryObjectsCreator.CreateCheckin(sessionInfo, name, notes, branch.EntityId, revisionId, true, "Started", state);
                // Registering the checkin lets Commit find it. The tag tracks no resources, so
                // Commit has no resources to update.
                checkinDictionary.Add(checkin.RevisionId, checkin);
                Commit(context, revisionId);
            }
            catch (Exception e)
            {
                // If the checkin was never added to the dictionary, Cancel returns without doing
                // anything, and the wrapped exception is still thrown.
                Cancel(context, revisionId);
                throw new LoggedException("Error in tag module", e);
            }
        }

        /// <summary>
        /// Opens a checkin on a branch and returns its revision id, which is the handle for
        /// UpdateModuleFile, DeleteModuleFile, UpdateServerFile, Commit and Cancel. A null
        /// sessionInfo is rejected first. The caller needs CanUse on the module and on the branch,
        /// and a configured PreCheckinFlow can veto the checkin.
        /// </summary>
        public string StartCheckin(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string notes)
        {
            if (sessionInfo == null)
            {
                throw new ArgumentNullException("");
            }
            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;
            VerifyPermissions(context, moduleName, branchName);

            var settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();

            //Check to see if Pre Checkin Flow is set
            if (!string.IsNullOrEmpty(settings.PreCheckinFlow))
            {
                //set up parameters
                var parameters = new DataPair[]
                {
                    new DataPair("ProjectName", moduleName),
                    new DataPair("BranchName", branchName)
                };

                //Start the flow
                var result = FlowEngine.StartSyncFlow(settings.PreCheckinFlow, parameters);

                //if a "Not Allowed" result is returned then do not allow the user to start the checkin yet.
                //the flow should handle notification of the user.
                if (!string.IsNullOrEmpty(result.ResultName) && result.ResultName.Equals("Not Allowed"))
                {
                    //Throw an exception that tells the user why they can't start the checkin.

                    //Attempt to salvage the "Message" output
                    var msgDetails = result.ResultData.Where(d => d.Name.Equals("Message")).Select(d => d.OutputValue.ToString()).FirstOrDefault();

                    throw new LoggedException(string.Format("Could not start checkin for branch {0} of project {1}.  Message: {2}", branchName, moduleName, msgDetails));

                }
            }

            //Continue as normal - NOTE: This only happens if the pre-flow returns something other than the "Not Allowed"
            string revisionId = EntityIDService.Instance.GetNextID(context, RepositoryHelper.ID_PREFIX);
            try
            {
                RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
                // The checkin is named "<revisionId> [<notes>]", stored in "Started" state under
                // the branch folder, and not tagged.
                RepositoryCheckin checkin = repositoryObjectsCreator.CreateCheckin(sessionInfo, string.Format("{0} [{1}]", revisionId, notes), notes, branch.EntityId, revisionId, false, "Started", RepositoryState.Unknown);
                checkinDictionary.Add(checkin.RevisionId, checkin);
                return checkin.RevisionId;
            }
            catch (Exception e)
            {
                // The id is not yet registered if creation failed, so Cancel returns early and
                // only the wrapped exception reaches the caller.
                Cancel(context, revisionId);
                throw new LoggedException("Error in start checkin", e);
            }
        }

        /// <summary>
        /// Completes an open checkin. It is marked Completed and stored, removed from the
        /// dictionary, and then its tracked resources are updated either in the calling thread
        /// (sync) or by a job queued one second later. Facade folders are then cleaned up, the
        /// PostCheckinFlow runs, and the module's notification list is mailed. With sync false,
        /// callers can see the checkin as Completed before resource names, paths and initial
        /// revisions are applied.
        /// </summary>
        public void CommitForceSync(AbstractUserContext context, string revisionId, bool sync)
        {
            try
            {
                EnsureCheckin(context, revisionId);
                RepositoryCheckin checkin = checkinDictionary[revisionId];
                // The checkin is stored inside its branch folder, so its parent folder's
                // RepositoryBranch extension identifies the branch to update.
                RepositoryBranch branch = checkin.GetFolder().GetExtensionData<RepositoryBranch>();
                checkin.State = "Completed";
                checkin.Store();

                // The entry is removed before the remaining steps. If the post-checkin flow or a
                // later step throws, the catch's Cancel finds no entry and returns, so the checkin
                // stays Completed while the caller still receives the wrapped exception.
                checkinDictionary.Remove(revisionId);

                if (sync)
                {
                    UpdateCommittedResources(branch, checkin);
                }
                else
                {
                    // The job closure captures the branch and checkin objects, so the queued
                    // update works on the same in-memory tracked resource list.
                    var job = new DefaultThreadJob("Update Resources " + checkin.RevisionId, () => UpdateCommittedResources(branch, checkin));
                    ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(1), job, "Repository");
                }
                CleanUpFacadeFolders(branch);

                //Get settings for POST steps
                var settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
                if(!string.IsNullOrEmpty(settings.PostCheckinFlow))
                {
                    //Get module
                    RepositoryModule module = RepositoryHelper.GetModuleByRevision(checkin);

                    //Setup parameters
                    var parameters = new DataPair[]
                    {
                        new DataPair("ProjectName",module.ModuleName),
                        new DataPair("BranchName",checkin.GetFolder().EntityName),
                        new DataPair("RevisionId",revisionId)
                    };

                    FlowEngine.StartSyncFlow(settings.PostCheckinFlow, parameters);
                }

                // NotifyUsers catches its own errors, so a failed notification does not fail the
                // commit.
                NotifyUsers(context,checkin);
            }
            catch (Exception ex)
            {
                Cancel(context, revisionId);
                throw new LoggedException("Error in commit force sync", ex);
            }
        }

        /// <summary>
        /// Commits synchronously while unit tests run, so tests see the updated resources right
        /// away, and commits through the queued job otherwise. The method is virtual, so a subclass
        /// can change this choice.
        /// </summary>
        public virtual void Commit(AbstractUserContext context, string revisionId)
        {
            CommitForceSync(context, revisionId, UnitTestController.IsRunningTest);
        }

        /// <summary>
        /// Applies each tracked resource's recorded name and path. A resource that has no initial
        /// revision yet is given this checkin's revision as its first. Afterwards
        /// ClearCurrentInfo(true) is called on each resource.
        /// </summary>
        private void UpdateCommittedResources(RepositoryBranch branch, RepositoryCheckin checkin)
        {
            foreach (ResourceDescription res in checkin.Resources)
            {
                UpdateResourceNameAndPath(branch, res.Resource, res.ResourceName, res.ResourcePath);
                if (res.Resource.InitialRevisionId == null)
                {
                    res.Resource.InitialRevisionId = checkin.RevisionId;
                }
                res.Resource.ClearCurrentInfo(true);
            }

        }

        /// <summary>
        /// An empty id is rejected with ArgumentNullException. An id that is not open returns
        /// silently, which lets catch blocks call Cancel whether or not a checkin was started or
        /// already finished.
        /// </summary>
        public void Cancel(AbstractUserContext context, string revisionId)
        {
            if (string.IsNullOrEmpty(revisionId))
            {
                throw new ArgumentNullException("revisionId");
            }

            if (!checkinDictionary.ContainsKey(revisionId)) return;

            RepositoryCheckin checkin = checkinDictionary[revisionId];
            Folder checkinFolder = checkin.GetFolder();
            // The checkin's parent folder is the branch, whose facade folders are cleaned up after
            // the cancel.
            RepositoryBranch branch = checkinFolder.GetExtensionData<RepositoryBranch>();
            // Cancelled checkins remain stored. They are left out of the Completed-only listings,
            // such as GetCheckinInfos.
            checkin.State = "Cancelled";
            checkin.Store();

            // Only resources tracked by this checkin are passed to ClearCurrentInfo(true).
            Array.ForEach(checkin.Resources.Select(r => r.Resource).ToArray(), delegate(RepositoryResource r)
            {
                r.ClearCurrentInfo(true);
            });



            checkinDictionary.Remove(revisionId);

            CleanUpFacadeFolders(branch);
        }

        /// <summary>
        /// Marks a resource deleted inside an open checkin. The resource is looked up inside the
        /// checkin's branch folder. Deleting a resource that is already deleted does nothing. Any
        /// failure cancels the whole checkin, not just this deletion.
        /// </summary>
        public void DeleteModuleFile(AbstractUserContext context, string revisionId, string typeName, string id)
        {
            try
            {
                EnsureCheckin(context, revisionId);
                RepositoryCheckin checkin = checkinDictionary[revisionId];

                RepositoryResource resource = RepositoryHelper.GetResourceForModule(checkin.EntityFolderID, typeName, id);
                if (resource == null)
                {
                    throw new LoggedException(string.Format("RepositoryResource with Id = {0}, Type = {1} does not find", id, typeName));
                }

                // Conflict check. Revision ids are taken when checkins start, so a resource last
                // changed in a revision after this checkin's own id is rejected. For example,
                // checkin R5 cannot delete a resource whose LastRevisionId is R7 and must be
                // updated first.
                if (RevisionComparer.XLessY(revisionId, resource.LastRevisionId))
                {
                    throw new LoggedException(string.Format("The resource {0} with Id = {1} Type = {2} was modified. You have to update it",
                       resource.GetEntity<Folder>().EntityName, resource.Id, resource.TypeName));
                }
                if (resource.CurrentResourceState != ResourceState.Deleted)
                {
                    checkin.TrackResource(new ResourceDescription()
                    {
                        ResourceId = resource.ExtensionId,
                        ResourceName = resource.GetEntity<Folder>().EntityName,
                        ResourcePath = resource.ResourceFolderPath,
                        Resource = resource
                    });

                    // The deletion is recorded as a RepositoryResourceDelete entry inside the
                    // resource's folder, stamped with this revision. GetResourcesInfoForRevision
                    // later finds deletions through these entries.
                    RepositoryResourceDelete repResDel = new RepositoryResourceDelete()
                    {
                        Id = id,
                        TypeName = typeName,
                        RevisionId = revisionId,
                        EntityFolderID = resource.EntityId,
                        EntityName = string.Format("Delete {0}", resource.GetEntity().EntityName)
                    };
                    repResDel.Store();


                    resource.ClearCurrentInfo(false);
                }
            }
            catch (Exception e)
            {
                Cancel(context, revisionId);
                throw new LoggedException("Error in delete module file", e);
            }
        }

        /// <summary>
        /// Adds or replaces a resource's file in an open checkin, rejecting the change when the
        /// resource changed after fromRevisionId.
        /// </summary>
        public void UpdateModuleFile(AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData)
        {
            internalUpdateModuleFile(context, revisionId, fromRevisionId, typeName, id, entityName, path, data, previewData);
        }

        /// <summary>
        /// Same as UpdateModuleFile but skips the stale-revision check, so the file is stored even
        /// when the resource changed after fromRevisionId.
        /// </summary>
        public void ForceUpdateModuleFile(AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, TorveNor.Data.DataTypes.FileData data, TorveNor.Data.DataTypes.FileData previewData)
        {
            internalUpdateModuleFile(context, revisionId, fromRevisionId, typeName, id, entityName, path, data, previewData, true);
        }

        /// <summary>
        /// Shared body of both update methods. If the content parses as an ExportDescription, its
        /// module name is set to the checkin's project and its id must equal id. Content that does
        /// not parse is stored unchanged. The resource is found or created in the checkin's branch,
        /// checked for staleness unless forced, given the new file and tracked. Any exception,
        /// including a null data argument, cancels the entire checkin.
        /// </summary>
        internal void internalUpdateModuleFile(AbstractUserContext context, string revisionId, string fromRevisionId, string typeName, string id, string entityName, string path, FileData data, FileData previewData, bool forceUpdate = false)
        {
            try
            {
                EnsureCheckin(context, revisionId);
                RepositoryCheckin checkin = checkinDictionary[revisionId];
                MemoryStream memStream = new MemoryStream(data.Contents);
                FileData updatedData = data;
                // Making sure that module name in description is equal to real module name
                ExportDescription exportDescription = null;
                try
                {
                    XmlSerializer serializer = TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
                    exportDescription = (ExportDescription)serializer.Deserialize(memStream);
                    RepositoryModule repModule = RepositoryHelper.GetModuleByRevision(checkin);
                    // Rewriting the module name keeps stored files consistent with the project
                    // they live in. A file exported from project "A" and checked into project "B"
                    // is stored naming "B", under the same file name.
                    if (exportDescription.ModuleName != repModule.ModuleName)
                    {
                        exportDescription.ModuleName = repModule.ModuleName;
                        using (MemoryStream stream = new MemoryStream())
                        {
                            serializer.Serialize(stream, exportDescription);
                            stream.Flush();
                            updatedData = new FileData(data.FileName, stream.ToArray());
                        }
                    }
                }
                catch (Exception e)
                {
                    this.log.Debug("could not verify the object because was not a decobj file " + typeName + " " + id + " " + e.ToString());
                }
                finally
                {
                    memStream.Close();
                }

                // The id check only runs when the content parsed. The exported id must equal the
                // resource id argument exactly, otherwise the update fails and the checkin is
                // cancelled.
                if (exportDescription != null && !exportDescription.Id.Equals(id))
                {
                    throw new LoggedException(string.Format("The object being imported had a different ID than the resource it is attached to: {0}/{1} - {2}/{3}.", id, typeName, exportDescription.Id, exportDescription.TypeName));
                }


                RepositoryResource resource = RepositoryHelper.GetResourceForModule(checkin.EntityFolderID, typeName, id);

                if (resource == null)
                {
                    // A resource seen for the first time in this branch is created inside the
                    // checkin's branch folder with the given name and path.
                    resource = repositoryObjectsCreator.CreateResource(context, entityName, checkin.EntityFolderID, id, typeName, path, revisionId);
                }
                // Stale check. It applies only when not forced, a fromRevisionId is given and the
                // resource has a LastRevisionId. For example, a client that edited from R3 while
                // the resource was last changed in R4 is rejected, because R3 is less than R4.
                if (!forceUpdate && !string.IsNullOrEmpty(fromRevisionId) && !string.IsNullOrEmpty(resource.LastRevisionId) && RevisionComparer.XLessY(fromRevisionId, resource.LastRevisionId))
                {
                    log.Info(string.Format("Try to update resource {0} Id = {1} that has been changed earlier", entityName, id));
                    log.Info(string.Format("From Revision Id {0}  To Revision Id = {1}", fromRevisionId, resource.LastRevisionId));
                    throw new LoggedException(string.Format("The resource {0} with Id = {1} Type = {2} was modified. You have to update it",
                        entityName, id, typeName));
                }

                // Files are appended per revision, which is what the AsOfRevision readers and
                // GetCheckinData read back.
                repositoryObjectsCreator.AddResourceFile(context, entityName, resource.EntityId, updatedData, previewData, revisionId);

                resource.ClearCurrentInfo(false);
                // The name and path given here are applied to the resource only when the checkin
                // commits.
                checkin.TrackResource(new ResourceDescription()
                {
                    ResourceId = resource.ExtensionId,
                    ResourceName = entityName,
                    ResourcePath = path,
                    Resource = resource
                });
            }
            catch (Exception e)
            {
                Cancel(context, revisionId);
                throw new LoggedException("Error in update module file", e);
            }
        }

        /// <summary>
        /// Proposes changes for merging sourceBranchName into destinationBranchName. Resources are
        /// matched by Id alone, not by type. A resource deleted in the source but still live in the
        /// destination gives an IsDeleted entry. Every live source resource gives IsNew when the
        /// destination lacks it, otherwise IsUpdated, even if the contents are equal. Every entry
        /// carries the destination branch name, which MergeToBranch requires.
        /// </summary>
        [UserCheck]
        public ResourceCheckinInfo[] GetMergeInfo(AbstractUserContext userContext, string moduleName, string sourceBranchName,
            string destinationBranchName)
        {
            var mergeInfo = new List<ResourceCheckinInfo>();

            RepositoryBranch sourceBranch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, sourceBranchName);

            if (sourceBranch == null)
            {
                throw new LoggedException("GetMergeInfo - Source branch name " + sourceBranchName + " not found ");
            }

            Folder sourceBranchFolder = sourceBranch.GetEntity<Folder>();
            if (sourceBranchFolder == null)
            {
                throw new LoggedException("GetMergeInfo - Source branch folder not found ");
            }

            log.Debug("GetMergeInfo() - sourceBranchFolder.GetEntitiesOfTypeWithExtension()");
            Folder[] sourceBranchContents = sourceBranchFolder.GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>();
            log.Debug("GetMergeInfo() - sourceBranchContents.Select()");
            var sourceResources = sourceBranchContents.Select(fl => fl.GetExtensionData<RepositoryResource>()).ToArray();

            RepositoryBranch destinationBranch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, destinationBranchName);

            if (destinationBranch == null)
            {
                throw new LoggedException("GetMergeInfo - Destination branch name " + destinationBranchName + " not found ");
            }
            Folder destinationBranchFolder = destinationBranch.GetEntity<Folder>();
            if (destinationBranchFolder == null)
            {
                throw new LoggedException("GetMergeInfo - Destination branch folder not found ");
            }

            log.Debug("GetMergeInfo() - destBranchFolder.GetEntitiesOfTypeWithExtension()");
            Folder[] destBranchFolder = destinationBranchFolder.GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>();
            log.Debug("GetMergeInfo() - destBranchContents.Select()");
            var destinationResources = destBranchFolder.Select(fl => fl.GetExtensionData<RepositoryResource>()).ToArray();

            log.Debug("GetMergeInfo() - foreach (var originalResource in sourceResources)");

            foreach (RepositoryResource originalResource in sourceResources)
            {
                // A deleted source resource with no destination match, or whose match is already
                // deleted, produces no entry.
                if (originalResource.CurrentResourceState == ResourceState.Deleted)
                {
                    //target resource deleted
                    RepositoryResource targetResource = destinationResources.FirstOrDefault(r => r.Id == originalResource.Id);
                    if (targetResource != null && targetResource.CurrentResourceState != ResourceState.Deleted)
                    {
                        log.Debug("GetMergeInfo() - GetModuleInfoFile(" + targetResource.Id + ") for deletion");
                        // The module info of a deletion entry is read from the destination
                        // resource, since that is the one that will be removed.
                        ModuleInfoFile mifile = RepositoryHelper.GetModuleInfoFile(targetResource);
                        if (mifile == null)
                        {
                            log.Error("GetMergeInfo - Destination resource " + targetResource.Id + " ModuleInfoFile not found for deletion (current document id = " + targetResource.CurrentResourceDocumentId + ")");
                        }
                        else
                        {
                            mergeInfo.Add(new ResourceCheckinInfo()
                            {
                                ModuleName = moduleName,
                                BranchName = destinationBranchName,
                                IsDeleted = true,
                                Id = mifile.Id,
                                Name = mifile.Name,
                                TypeName = mifile.TypeName
                            });
                        }

                    }
                }
                else
                {
                    log.Debug("GetMergeInfo() - GetModuleInfoFile(" + originalResource.Id + ") for copy");
                    ModuleInfoFile mifile = RepositoryHelper.GetModuleInfoFile(originalResource);
                    //original(new+updated) resource
                    RepositoryResource targetResource = destinationResources.FirstOrDefault(r => r.Id == originalResource.Id);
                    // Resources without module info are logged as errors together with their
                    // current document id and left out of the proposal.
                    if (mifile == null)
                    {
                        log.Error("GetMergeInfo - Original resource " + originalResource.Id + " ModuleInfoFile not found for copy (current document id = " + originalResource.CurrentResourceDocumentId + ")");
                    }
                    else
                    {
                        mergeInfo.Add(new ResourceCheckinInfo()
                        {
                            ModuleName = moduleName,
                            BranchName = destinationBranchName,
                            IsNew = targetResource == null,
                            IsUpdated = targetResource != null,
                            Id = mifile.Id,
                            Name = mifile.Name,
                            TypeName = mifile.TypeName
                        });
                    }
                }
            }

            return mergeInfo.ToArray();
        }

        /// <summary>
        /// Applies entries returned by GetMergeInfo in one checkin on the destination branch.
        /// Entries naming another module or branch are skipped silently. Deletions are applied
        /// without the revision conflict check that DeleteModuleFile performs. Copies take the
        /// source resource's current file and preview. Any exception cancels the checkin and is
        /// rethrown.
        /// </summary>
        [UserCheck]
        public void MergeToBranch(AbstractUserContext userContext, string moduleName, string sourceBranchName, string destinationBranchName,
            ResourceCheckinInfo[] resourcesToMerge)
        {
            var destBranch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, destinationBranchName);
            var sourceResources = RepositoryHelper.GetCurrentResources(repositoryFolderId, moduleName, sourceBranchName);

            // An empty array returns before any checkin is started, so no revision is created. The
            // branch and source resources are already loaded at this point.
            if (resourcesToMerge.Length < 1)
            {
                log.Debug("MergeToBranch() called with empty resourcesToMerge array.");
                return;
            }

            // The checkin is started with server session info rather than a caller-supplied one,
            // while permissions are still checked against userContext.
            var sessionInfo = RepositoryHelper.GetServerSessionInfo();
            var revisionId = string.Empty;
            try
            {
                revisionId = StartCheckin(userContext, sessionInfo, moduleName, destinationBranchName,
                    string.Format("Merge resources from {0} branch to {1} branch", sourceBranchName, destinationBranchName));
                RepositoryCheckin checkin = checkinDictionary[revisionId];

                foreach (ResourceCheckinInfo res in resourcesToMerge)
                {
                    if (res.ModuleName != moduleName || res.BranchName != destinationBranchName)
                    {
                        continue;
                    }

                    if (res.IsDeleted)
                    {
                        var deletingResource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, destinationBranchName, res.Id, res.TypeName);
                        if (deletingResource != null && deletingResource.CurrentResourceState != ResourceState.Deleted)
                        {
                            checkin.TrackResource(new ResourceDescription()
                            {
                                ResourceId = deletingResource.ExtensionId,
                                ResourceName = deletingResource.GetEntity().EntityName,
                                ResourcePath = deletingResource.ResourceFolderPath,
                                Resource = deletingResource
                            });

                            RepositoryResourceDelete repResDel = new RepositoryResourceDelete()
                            {
                                Id = deletingResource.Id,
                                TypeName = deletingResource.TypeName,
                                RevisionId = revisionId,
                                EntityFolderID = deletingResource.EntityId,
                                EntityName = string.Format("Delete {0}", deletingResource.GetEntity().EntityName)
                            };
                            repResDel.Store();

                            deletingResource.ClearCurrentInfo(false);
                        }
                    }
                    else
                    {					
						// Source resources are matched by Id only. An id with no current source
						// resource is logged and skipped, and the rest of the merge continues.
						var resource = sourceResources.FirstOrDefault(r => r.Id == (res.Id));
						if (resource == null)
						{
							log.Debug("Nonexistant resource provided to copy during merge: {0}", res.Id);
						}
						else
						{
							var destResource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, destinationBranchName, res.Id, res.TypeName);
							if (destResource == null)
							{
								destResource = repositoryObjectsCreator.CreateResource(userContext, resource.GetEntity().EntityName, destBranch.EntityId,
										resource.Id, resource.TypeName, resource.ResourceFolderPath, revisionId);
							}
							else
							{
								// An existing destination resource gets this revision as its
								// LastRevisionId, stored before the new file is added.
								destResource.LastRevisionId = revisionId;
								destResource.Store();
							}
							var resourceFileData = RepositoryHelper.GetResourceFileData(resource);
							var resourcePreviewFileData = RepositoryHelper.GetResourcePreviewFileData(resource);
							repositoryObjectsCreator.AddResourceFile(userContext, resource.GetEntity().EntityName, destResource.EntityId, resourceFileData, resourcePreviewFileData, revisionId);
							checkin.TrackResource(new ResourceDescription()
							{
								ResourceId = destResource.ExtensionId,
								ResourceName = destResource.GetEntity().EntityName,
								ResourcePath = destResource.ResourceFolderPath,
								Resource = destResource
							});
						}
                    }
                }
                Commit(userContext, revisionId);
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                Cancel(userContext, revisionId);
                throw;
            }
        }

        /// <summary>
        /// Copies one resource's current file and preview from fromBranch to toBranch in its own
        /// checkin. The source must exist and not be deleted. The target resource is reused when it
        /// already exists in toBranch, otherwise it is created with the source name and path.
        /// </summary>
        public void CopyToBranch(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string fromBranch, string toBranch, string typeName, string id)
        {
            RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, toBranch);

            RepositoryResource resource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, fromBranch, id, typeName);
            if (resource == null)
            {
                throw new LoggedException(string.Format("The resource with Id= {0} and TypeName = {1} does not exist in module {2} and branch = {3}", id, typeName, moduleName, fromBranch));
            }

            if (resource.CurrentResourceState == ResourceState.Deleted)
            {
                throw new LoggedException(string.Format("The resource with Id= {0} and TypeName = {1} is deleted in module {2} and branch = {3}", id, typeName, moduleName, fromBranch));
            }

            // Stays empty until StartCheckin succeeds. Cancel then rejects the empty id with
            // ArgumentNullException, which replaces the original exception.
            string revisionId = string.Empty;
            try
            {
                revisionId = StartCheckin(context, sessionInfo, moduleName, toBranch, string.Format("Copy resource Id = {0} Type = {1} from branch {2} to branch {3} ", id, typeName, fromBranch, toBranch));
                RepositoryCheckin checkin = checkinDictionary[revisionId];

                RepositoryResource newResource = RepositoryHelper.GetResource(repositoryFolderId, moduleName, toBranch, id, typeName);
                if (newResource == null)
                {
                    newResource = repositoryObjectsCreator.CreateResource(context, resource.GetEntity().EntityName, branch.EntityId, id, typeName, resource.ResourceFolderPath, revisionId);
                }
                FileData fileData = RepositoryHelper.GetResourceFileData(resource);
                FileData previewFileData = RepositoryHelper.GetResourcePreviewFileData(resource);
                repositoryObjectsCreator.AddResourceFile(context, resource.GetEntity().EntityName,
                        newResource.EntityId, fileData, previewFileData, revisionId);
                checkin.TrackResource(new ResourceDescription()
                {
                    ResourceId = newResource.ExtensionId,
                    ResourceName = newResource.GetEntity().EntityName,
                    ResourcePath = newResource.ResourceFolderPath,
                    Resource = newResource
                });

                Commit(context, revisionId);
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                Cancel(context, revisionId);
                throw;
            }
        }

        /// <summary>
        /// Withdraws a past checkin by marking it Cancelled, without creating a new revision. The
        /// initial revision of the module or of the branch cannot be reverted. The checkin may be
        /// in any state. Inside one transaction, ClearCurrentInfo(true) is called on every resource
        /// of the branch, not only those the checkin touched. No permission check is made here.
        /// </summary>
        public void RevertCheckin(AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            // Modules created by CreateModule share their first revision id with the default
            // branch, so both checks can refer to the same id.
            if (RepositoryHelper.GetModule(repositoryFolderId, moduleName).InitialRevisionId == revisionId)
            {
                throw new LoggedException(string.Format("Can't revert initial revision for module revisionId = {0}", revisionId));
            }

            RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
            if (branch.InitialRevisionId == revisionId)
            {
                throw new LoggedException(string.Format("Can't revert initial revision for branch revisionId = {0}", revisionId));
            }

            RepositoryCheckin checkin = branch.GetEntity<Folder>().GetFolderObjects<RepositoryCheckin>().FirstOrDefault(ch => ch.RevisionId == revisionId);
            if (checkin == null)
            {
                throw new LoggedException(string.Format("Checkin with revisionId = {0} does not exist", revisionId));
            }

            DynamicORM dynamic = new DynamicORM();
            dynamic.StartTransaction(IsolationLevel.ReadCommitted, "RevertCheckin");
            try
            {
                checkin.State = "Cancelled";
                checkin.Store();
                Array.ForEach(branch.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>()
                  .Select(fr => fr.GetExtensionData<RepositoryResource>()).ToArray(), (RepositoryResource r) =>
                  {
                      r.ClearCurrentInfo(true);
                  });

                dynamic.Commit("RevertCheckin");
            }
            catch (Exception e)
            {
                dynamic.Rollback("RevertCheckin");
                throw new LoggedException("Error in revert checkin", e);
            }
        }

        /// <summary>
        /// Restores a branch to toRevisionId by writing a new checkin rather than deleting history.
        /// A target equal to the latest checkin raises a BusinessRuleException, and a later target
        /// raises a LoggedException. For example, with R10 as the latest, R10 fails the first
        /// check, R12 fails the second, and R7 proceeds.
        /// </summary>
        public void RollbackModuleToRevision(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string toRevisionId)
        {
            //if revision == branch last revision impossible to rollback module
            RepositoryCheckin checkedRevision = RepositoryHelper.GetLastCheckin(RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName));
            if (RevisionComparer.XEqualsY(checkedRevision.RevisionId, toRevisionId))
            {
                throw new BusinessRuleException(string.Format("Can't rollback to revision {0} because it is the last revision of project", toRevisionId));
            }
            else if (RevisionComparer.XLessOrEqualsY(checkedRevision.RevisionId, toRevisionId))
            {
                throw new LoggedException(string.Format("Can't rollback to revision {0} because it does not exist for project or this revision is not completed", toRevisionId));
            }

            //extensions for current resources
            RepositoryResource[] resourcesByRevision = RepositoryHelper.GetResourcesByRevisionId(repositoryFolderId, moduleName, branchName, toRevisionId);


            // Both resource sets are read before the checkin starts. Resources are matched between
            // them by both Id and TypeName.
            RepositoryResource[] currentResources = RepositoryHelper.GetCurrentResources(repositoryFolderId, moduleName, branchName);
            string revisionId = string.Empty;
            try
            {
                revisionId = StartCheckin(context, sessionInfo, moduleName, branchName,
                    string.Format("Rollback the project {0} branch {1} to revision {2}", moduleName, branchName, toRevisionId));
                RepositoryCheckin checkin = checkinDictionary[revisionId];
                foreach (RepositoryResource res in resourcesByRevision)
                {
                    // Every target-revision file must deserialize as an ExportDescription. Its
                    // Name becomes the tracked resource name, so Commit gives the resource back
                    // the name it had at that revision. Content that does not parse throws and
                    // cancels the rollback.
                    FileData fileData = RepositoryHelper.GetResourceFileData(res, toRevisionId);
                    MemoryStream memStream = new MemoryStream(fileData.Contents);
                    XmlSerializer serializer = TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ExportDescription));
                    ExportDescription exportDescription = (ExportDescription)serializer.Deserialize(memStream);
                    checkin.TrackResource(new ResourceDescription()
                    {
                        ResourceId = res.ExtensionId,
                        ResourceName = exportDescription.Name,
                        ResourcePath = res.ResourceFolderPath,
                        Resource = res
                    });

                    // The target revision's file and preview are added again under the new
                    // revision id, so they become the latest version.
                    repositoryObjectsCreator.AddResourceFile(context, exportDescription.Name, res.EntityId, fileData, RepositoryHelper.GetResourcePreviewFileData(res, toRevisionId), revisionId);
                    res.ClearCurrentInfo(false);
                }

                // Current resources that did not exist at the target revision receive delete
                // markers under the new revision, the same way DeleteModuleFile records them.
                foreach (RepositoryResource res in currentResources)
                {
                    if (resourcesByRevision.Any(r => r.Id == res.Id && r.TypeName == res.TypeName))
                        continue;
                    checkin.TrackResource(new ResourceDescription()
                    {
                        ResourceId = res.ExtensionId,
                        ResourceName = res.GetEntity().EntityName,
                        ResourcePath = res.ResourceFolderPath,
                        Resource = res
                    });

                    RepositoryResourceDelete repResDel = new RepositoryResourceDelete()
                    {
                        Id = res.Id,
                        TypeName = res.TypeName,
                        RevisionId = revisionId,
                        EntityFolderID = res.EntityId,
                        EntityName = string.Format("Delete {0}", res.GetEntity().EntityName)
                    };
                    repResDel.Store();

                    res.ClearCurrentInfo(false);
                }
                Commit(context, revisionId);
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                Cancel(context, revisionId);
                throw;
            }

        }

        /// <summary>
        /// Rolls back to the revision RepositoryHelper picks for the date. If the fallback initial
        /// revision is also the branch's latest checkin, RollbackModuleToRevision rejects it as the
        /// last revision.
        /// </summary>
        [UserCheck]
        public void RollbackModuleToDate(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, DateTime revisionDate)
        {
            string lastRevisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, revisionDate);
            // Use branch initial revision id if there is no branch revisions, for branches with only initial revision
            if (lastRevisionId == null)
            {
                lastRevisionId = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName).InitialRevisionId;
            }

            RollbackModuleToRevision(context, sessionInfo, moduleName, branchName, lastRevisionId);
        }

        /// <summary>
        /// Lists Completed checkins strictly after the revision found for the date. The found
        /// revision itself is not included.
        /// </summary>
        [UserCheck]
        public ModuleCheckinInfo[] GetCheckinInfosAfterDate(AbstractUserContext context, string moduleName, string branchName, DateTime date)
        {
            string checkInRevisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, date);
            if (checkInRevisionId != null)
            {
                return GetCheckinInfosAfterRevision(context, moduleName, branchName, checkInRevisionId);
            }

            // Use branch initial revision id if there is no branch revisions, for branches with only initial revision
            checkInRevisionId = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName).InitialRevisionId;
             return GetCheckinInfosAfterRevision(context, moduleName, branchName, checkInRevisionId);

        }

        /// <summary>
        /// Lists a branch's Completed checkins, tags included, newest first. A count of 0 returns
        /// all of them, and a positive count returns only the newest count, so count 3 of ten
        /// checkins gives the three highest revisions. A negative count makes Take return nothing,
        /// so the result is empty.
        /// </summary>
        [UserCheck]
        public ModuleCheckinInfo[] GetCheckinInfos(AbstractUserContext context, string moduleName, string branchName, int count)
        {
            var checkins = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName).GetEntity<Folder>().GetFolderObjects<RepositoryCheckin>()
                .Where(ch => ch.State == "Completed").OrderByDescending(r => r.RevisionId, new RevisionComparer()).ToArray();
            if (count != 0)
            {
                checkins = checkins.Take(count).ToArray();
            }

            if (!checkins.Any())
            {
                return new ModuleCheckinInfo[0];
            }

            return checkins.Select(ch => new ModuleCheckinInfo()
            {
                IsTag = ch.IsTag,
                State = ch.RepositoryState,
                ModifiedBy = ch.ModifiedBy,
                ModifiedDate = ch.ModifiedDate,
                Note = ch.Notes,
                RevisionId = ch.RevisionId,
                CheckinId = ch.Id,
                Resources = ch.GetResources()
            }).OrderByDescending(r => r.RevisionId, new RevisionComparer()).ToArray();
        }

        /// <summary>
        /// Validates the branch and the revision, then lists Completed checkins whose revision
        /// sorts strictly after revisionId, newest first. Each entry carries the resources recorded
        /// for that checkin.
        /// </summary>
        [UserCheck]
        public ModuleCheckinInfo[] GetCheckinInfosAfterRevision(AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            var branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
            if (branch == null)
            {
                throw new LoggedException(string.Format("Branch {0} does not exist in project {1}", branchName, moduleName));
            }
            if (!RepositoryHelper.IsValidRevision(repositoryFolderId, moduleName, branchName, revisionId))
            {
                throw new BusinessRuleException(string.Format("Revision ID {0} does not exist in branch {1} of project {2}",
                    revisionId, branchName, moduleName));
            }
            IEnumerable<RepositoryCheckin> afterRevision = branch.GetEntity<Folder>()
                .GetFolderObjects<RepositoryCheckin>().Where(ch => ch.State == "Completed" && RevisionComparer.XLessY(revisionId, ch.RevisionId));

            // The query is materialized once so that Any and the projection do not each enumerate
            // the branch's checkins.
            RepositoryCheckin[] checkins = afterRevision as RepositoryCheckin[] ?? afterRevision.ToArray();
            if (!checkins.Any())
            {
                return new ModuleCheckinInfo[0];
            }

            return checkins.Select(ch => new ModuleCheckinInfo()
            {
                IsTag = ch.IsTag,
                State = ch.RepositoryState,
                ModifiedBy = ch.ModifiedBy,
                ModifiedDate = ch.ModifiedDate,
                Note = ch.Notes,
                RevisionId = ch.RevisionId,
                CheckinId = ch.Id,
                Resources = ch.GetResources()
            }).OrderByDescending(r => r.RevisionId, new RevisionComparer()).ToArray();
        }

        /// <summary>
        /// Describes what one Completed revision did to each resource. Only resources that existed
        /// at or before the revision are considered, and each gets at most one entry: the first
        /// matching rule among new, currently deleted at that revision, file added in it, or delete
        /// marker in it. For example, a resource created in R3 and given a new file in R5 is IsNew
        /// for R3 and IsUpdated for R5. Untouched resources are left out.
        /// </summary>
        [UserCheck]
        public ResourceCheckinInfo[] GetResourcesInfoForRevision(AbstractUserContext context, string moduleName, string branchName, string revisionId)
        {
            var branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
            if (branch == null)
            {
                throw new LoggedException(string.Format("Branch {0} does not exist in project {1}", branchName, moduleName));
            }
            if (!RepositoryHelper.IsValidRevision(repositoryFolderId, moduleName, branchName, revisionId))
            {
                throw new BusinessRuleException(string.Format("Revision ID {0} does not exist in branch {1} of project {2}",
                    revisionId, branchName, moduleName));
            }
            var checkin = branch.GetEntity<Folder>().GetFolderObjects<RepositoryCheckin>().FirstOrDefault(ch => ch.RevisionId == revisionId);
            if (checkin == null || checkin.State != "Completed")
            {
                throw new LoggedException(string.Format("Revision {0} does not exist or not completed", revisionId));
            }

            RepositoryResource[] resources =
                branch.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>().Select(fl => fl.GetExtensionData<RepositoryResource>())
                    .Where(r => RevisionComparer.XLessOrEqualsY(r.InitialRevisionId, revisionId))
                    .ToArray();

            var info = new List<ResourceCheckinInfo>();
            foreach (var resource in resources)
            {
                // Creation takes priority, so a resource created and edited in the same revision
                // is reported only as new.
                if (resource.InitialRevisionId == revisionId)
                {
                    info.Add(new ResourceCheckinInfo()
                    {
                        Name = resource.GetEntity().EntityName,
                        TypeName = resource.TypeName,
                        IsNew = true,
                        Id = resource.Id,
                        Path = resource.ResourceFolderPath
                    });
                }
                else if (resource.CurrentResourceState == ResourceState.Deleted && RevisionComparer.XEqualsY(revisionId, resource.LastRevisionId))
                {
                    info.Add(new ResourceCheckinInfo()
                    {
                        Name = resource.GetEntity().EntityName,
                        TypeName = resource.TypeName,
                        IsDeleted = true,
                        Id = resource.Id,
                        Path = resource.ResourceFolderPath
                    });
                }
                else if (resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryResourceFile>()
                    .Select(d => d.GetExtensionData<RepositoryResourceFile>()).Any(f => f.RevisionId == revisionId))
                {
                    info.Add(new ResourceCheckinInfo()
                    {
                        Name = resource.GetEntity().EntityName,
                        TypeName = resource.TypeName,
                        IsUpdated = true,
                        Id = resource.Id,
                        Path = resource.ResourceFolderPath
                    });
                }
                else if (resource.GetEntity<Folder>().GetEntitiesOfType<RepositoryResourceDelete>().Any(d => d.RevisionId == revisionId))
                {
                    info.Add(new ResourceCheckinInfo()
                    {
                        Name = resource.GetEntity().EntityName,
                        TypeName = resource.TypeName,
                        IsDeleted = true,
                        Id = resource.Id,
                        Path = resource.ResourceFolderPath
                    });
                }
            }

            return info.ToArray();
        }

        /// <summary>
        /// Does nothing. A call that returns shows only that the service could be reached without a
        /// user context.
        /// </summary>
        [IgnoreUserContextMissing]
        public void PingWithoutUserContext()
        {
        }

        /// <summary>
        /// Does nothing. A call that returns shows only that the service could be reached with a
        /// user context.
        /// </summary>
        public void Ping(AbstractUserContext userContext)
        {
        }

        /// <summary>
        /// Lists server names with the prefix removed, so "[SERVER] NodeA" becomes "NodeA", which
        /// is the form the server methods below take. Replace removes every occurrence of the
        /// prefix, not just the leading one. No permission filter is applied.
        /// </summary>
        public string[] GetAllServerNames(AbstractUserContext context)
        {

            var modules = EntityCache<RepositoryModule>.GetCache().AllEntities.Where(m => FolderParentXref.IsParent(repositoryFolderId, m.EntityId))
                .Where(m => m.IsServerStateModule && !string.IsNullOrEmpty(m.ModuleName));
            return modules.Select(m => m.ModuleName.Replace("[SERVER] ", "")).OrderBy(m => m).ToArray();
        }

        /// <summary>
        /// Opens a checkin on the default branch of the server's module, creating the module first
        /// if needed. The returned revision id is then used with UpdateModuleList,
        /// UpdateRepositoryReference and UpdateServerFile.
        /// </summary>
        public string StartServerStateCheckin(AbstractUserContext context, SessionClientInfo sessionInfo, string serverName, string notes)
        {
            serverName = "[SERVER] " + serverName;
            this.EnsureServer(context, sessionInfo, serverName);
            return this.StartCheckin(context, sessionInfo, serverName, RepositoryHelper.DefaultBranchName, notes);
        }

        /// <summary>
        /// Creates the server-state module on first use through CreateModule, so the project create
        /// flows run for it too, and then flags it as server state. A null sessionInfo is replaced
        /// by a local one. As in CreateModule, a dot in the name produces nested module folders.
        /// </summary>
        private void EnsureServer(AbstractUserContext context, SessionClientInfo sessionInfo, string serverName)
        {
            if (RepositoryHelper.GetModule(repositoryFolderId, serverName, false) == null)
            {
                if (sessionInfo == null)
                {
                    sessionInfo = new SessionClientInfo
                    {
                        IpAddress = "Localhost",
                        MachineName = Environment.MachineName,
                        PlatformVersionNumber = ZenriVia.VERSION
                    };
                }

                this.CreateModule(context, sessionInfo, serverName);
                var repModule = RepositoryHelper.GetModule(repositoryFolderId, serverName);
                repModule.IsServerStateModule = true;
                repModule.Store();
            }
        }

        /// <summary>
        /// Stores the module reference list as an ordinary resource file with the fixed
        /// MODULE_LIST_ID, inside an open checkin. fromRevisionId is null, so the stale check never
        /// rejects it. No preview is stored and the path is empty.
        /// </summary>
        public void UpdateModuleList(AbstractUserContext context, string revisionId, ModuleReference[] reference)
        {
            XmlSerializer serializer = TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ModuleReference[]));
            MemoryStream memStream = new MemoryStream();
            serializer.Serialize(memStream, reference);
            this.UpdateModuleFile(context, revisionId, null,
                typeof(ModuleReference).FullName,
                 RepositoryHelper.MODULE_LIST_ID,
                "Module References",
                "",
                new FileData(RepositoryHelper.MODULE_LIST_ID, memStream.ToArray()),
                null);
        }

        /// <summary>
        /// Even a read creates the server module when it is missing. When no list has been stored,
        /// the result is an empty array. A stored file that deserializes to some other type gives
        /// null, because of the as cast.
        /// </summary>
        public ModuleReference[] GetModuleReferences(AbstractUserContext context, string serverName)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFile(context, serverName, RepositoryHelper.DefaultBranchName, typeof(ModuleReference).FullName, RepositoryHelper.MODULE_LIST_ID);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ModuleReference[])).Deserialize(new MemoryStream(data.Contents)) as ModuleReference[];
            }
            return new ModuleReference[] { };
        }

        /// <summary>
        /// Reads the module reference list as it was at the given revision. When that revision has
        /// no stored list, the result is an empty array.
        /// </summary>
        public ModuleReference[] GetModuleReferencesAsOfRevision(AbstractUserContext context, string serverName, string revisionId)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFileAsOfRevision(context, serverName, RepositoryHelper.DefaultBranchName, typeof(ModuleReference).FullName, RepositoryHelper.MODULE_LIST_ID, revisionId);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ModuleReference[])).Deserialize(new MemoryStream(data.Contents)) as ModuleReference[];
            }
            return new ModuleReference[] { };
        }

        /// <summary>
        /// Resolves the date to a revision through GetModuleFileAsOfDate. When no revision or list
        /// is found, the result is an empty array.
        /// </summary>
        public ModuleReference[] GetModuleReferencesAsOfDate(AbstractUserContext context, string serverName, DateTime date)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFileAsOfDate(context, serverName, RepositoryHelper.DefaultBranchName, typeof(ModuleReference).FullName, RepositoryHelper.MODULE_LIST_ID, date);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(ModuleReference[])).Deserialize(new MemoryStream(data.Contents)) as ModuleReference[];
            }
            return new ModuleReference[] { };
        }

        /// <summary>
        /// Same storage scheme as UpdateModuleList, but under REPOSITORY_LIST_ID and the
        /// RepositoryReference type name.
        /// </summary>
        public void UpdateRepositoryReference(AbstractUserContext context, string revisionId, RepositoryReference[] reference)
        {
            XmlSerializer serializer = TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(RepositoryReference[]));
            MemoryStream memStream = new MemoryStream();
            serializer.Serialize(memStream, reference);
            this.UpdateModuleFile(context, revisionId, null,
                typeof(RepositoryReference).FullName,
                 RepositoryHelper.REPOSITORY_LIST_ID,
                "Repository References",
                "",
                new FileData(RepositoryHelper.REPOSITORY_LIST_ID, memStream.ToArray()),
                null);
        }

        /// <summary>
        /// Returns the current repository reference list, or an empty array when none is stored,
        /// creating the server module if needed.
        /// </summary>
        public RepositoryReference[] GetRepositoryReferences(AbstractUserContext context, string serverName)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFile(context, serverName, RepositoryHelper.DefaultBranchName, typeof(RepositoryReference).FullName, RepositoryHelper.REPOSITORY_LIST_ID);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(RepositoryReference[])).Deserialize(new MemoryStream(data.Contents)) as RepositoryReference[];
            }
            return new RepositoryReference[] { };
        }

        public RepositoryReference[] GetRepositoryReferencesAsOfRevision(AbstractUserContext context, string serverName, string revisionId)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFileAsOfRevision(context, serverName, RepositoryHelper.DefaultBranchName, typeof(RepositoryReference).FullName, RepositoryHelper.REPOSITORY_LIST_ID, revisionId);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(RepositoryReference[])).Deserialize(new MemoryStream(data.Contents)) as RepositoryReference[];
            }
            return new RepositoryReference[] { };
        }

        public RepositoryReference[] GetRepositoryReferencesAsOfDate(AbstractUserContext context, string serverName, DateTime date)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            FileData data = this.GetModuleFileAsOfDate(context, serverName, RepositoryHelper.DefaultBranchName, typeof(RepositoryReference).FullName, RepositoryHelper.REPOSITORY_LIST_ID, date);
            if (data != null)
            {
                return TorveNor.XmlSerializerFactory.GetSerializerForType(typeof(RepositoryReference[])).Deserialize(new MemoryStream(data.Contents)) as RepositoryReference[];
            }
            return new RepositoryReference[] { };
        }

        /// <summary>
        /// Stores one server file in an open checkin. The resource id is the file name, with the
        /// server name appended for any server other than "Local Server", so "config.xml" on
        /// "NodeA" is stored as "config.xmlNodeA". serverName here is the plain name without the
        /// "[SERVER] " prefix. Any failure cancels the whole checkin.
        /// </summary>
        public void UpdateServerFile(AbstractUserContext context, string serverName,
            string revisionId,
            ServerFileData serverFile, string resourceType)
        {
            try
            {
                EnsureCheckin(context, revisionId);
                RepositoryCheckin checkin = checkinDictionary[revisionId];

                string fileName = serverFile.FileName;
                if (serverName != "Local Server")
                {
                    fileName = serverFile.FileName + serverName;
                }
                var repResourceORM = new ORM<RepositoryResource>();
                // The resource is queried by id and ServerFileData type across the database, and
                // only one whose folder sits directly in the checkin's branch folder is accepted.
                var resource = repResourceORM.Fetch(new WhereCondition[]{
                    new FieldWhereCondition("id",QueryMatchType.Equals,fileName) {FieldConverter = new KeyFieldConverter()},
                         new FieldWhereCondition("type_name",QueryMatchType.Equals, typeof(ServerFileData).FullName)
                }).FirstOrDefault(res => res.GetEntity<Folder>() != null && res.GetEntity<Folder>().EntityFolderID == checkin.EntityFolderID);

                if (resource == null)
                {
                    // The resource is named by the plain file name, while its id carries the
                    // server suffix, and it is created with the given resourceType.
                    resource = repositoryObjectsCreator.CreateResource(context, serverFile.FileName, checkin.EntityFolderID, fileName, typeof(ServerFileData).FullName, "", revisionId, resourceType);

                }
                repositoryObjectsCreator.AddServerResourceFile(context, serverFile.FileName, resource.EntityId, serverFile, revisionId);
                resource.ClearCurrentInfo(false);
                checkin.TrackResource(new ResourceDescription()
                {
                    ResourceId = resource.ExtensionId,
                    ResourceName = resource.GetEntity<Folder>().EntityName,
                    ResourcePath = resource.ResourceFolderPath,
                    Resource = resource
                });
            }
            catch (Exception ex)
            {
                Cancel(context, revisionId);
                throw new LoggedException("Error in update server file", ex);
            }
        }

        /// <summary>
        /// Builds the same suffixed resource id as UpdateServerFile before adding the prefix. Only
        /// the file whose revision equals the resource's LastRevisionId is returned, and null is
        /// returned when the resource, that file, or its data is missing.
        /// </summary>
        public ServerFileData GetServerFile(AbstractUserContext context, string serverName, string fileName)
        {
            string resourceName = fileName;
            if (serverName != "Local Server")
            {
                resourceName = fileName + serverName;
            }
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            var resource = RepositoryHelper.GetResource(repositoryFolderId, serverName, RepositoryHelper.DefaultBranchName, resourceName, typeof(ServerFileData).FullName);
            if (resource != null)
            {
                RepositoryServerResourceFile resourceFile = resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryServerResourceFile>()
                .Select(doc => doc.GetExtensionData<RepositoryServerResourceFile>())
                .FirstOrDefault(fl => fl.RevisionId == resource.LastRevisionId);
                if (resourceFile != null)
                {
                    FileData data = resourceFile.GetEntity<Document>().Data.GetFileData();
                    if (data != null)
                    {
                        return new ServerFileData(data.FileName, data.Contents, resourceFile.ServerFileTime, resourceFile.FilePath);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the latest server file of each current resource. A file counts only if the checkin
        /// with its revision, found in the resource's branch folder with a system context, is
        /// Completed. The two reference-list resources are removed from the result by id.
        /// </summary>
        public ServerModuleInfoFile[] GetServerFileList(AbstractUserContext context, string serverName)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            RepositoryResource[] resources = RepositoryHelper.GetCurrentResources(repositoryFolderId, serverName, RepositoryHelper.DefaultBranchName);

            List<ServerModuleInfoFile> retval = new List<ServerModuleInfoFile>();
            foreach (var resource in resources)
            {
                RepositoryServerResourceFile resourceFile = resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryServerResourceFile>()
                    .Select(doc => doc.GetExtensionData<RepositoryServerResourceFile>())
                    .FirstOrDefault(fl => fl.RevisionId == resource.LastRevisionId);
                if (resourceFile != null)
                {
                    var checkin = FolderService.Instance.GetByID(new SystemUserContext(), resource.GetEntity<Folder>().EntityFolderID).GetFolderObjects<RepositoryCheckin>(false, true).FirstOrDefault(ch => ch.RevisionId == resourceFile.RevisionId);
                    if (checkin != null && checkin.State == "Completed")
                    {
                        ServerModuleInfoFile file = new ServerModuleInfoFile()
                        {
                            Name = resource.GetEntity().EntityName,
                            TypeName = resource.TypeName,
                            Path = resource.ResourceFolderPath,
                            Id = resource.Id,
                            ModifiedOnRevisionId = resourceFile.RevisionId,
                            ModifiedBy = checkin.CreatedBy,
                            ModifiedDate = checkin.CreatedOnDate,
                            ModifiedByMachine = checkin.MachineName,
                            ResourceType = resource.ResourceType,
                            ServerFileTime = resourceFile.ServerFileTime,
                            FilePath = resourceFile.FilePath,
                        };
                        retval.Add(file);
                    }
                }
            }
            return retval.Where(r => r.Id != RepositoryHelper.MODULE_LIST_ID && r.Id != RepositoryHelper.REPOSITORY_LIST_ID).ToArray();
        }

        /// <summary>
        /// Matches by resource name, which is the plain file name without the server suffix, and
        /// returns the first match or null.
        /// </summary>
        public ServerModuleInfoFile GetServerFileInfo(AbstractUserContext context, string serverName, string fileName)
        {
            return this.GetServerFileList(context, serverName).FirstOrDefault(r => r.Name == fileName);
        }

        /// <summary>
        /// Filters the same listing by the resourceType given when the file was first stored.
        /// </summary>
        public ServerModuleInfoFile[] GetServerFileListByResourceType(AbstractUserContext context, string serverName, string resourceType)
        {
            return this.GetServerFileList(context, serverName).Where(r => r.ResourceType == resourceType).ToArray();
        }

        /// <summary>
        /// Returns the folder id of a server module resource. The null-conditional chain yields
        /// null when the resource or its folder is missing.
        /// </summary>
        public string GetResourceFolderId(AbstractUserContext context, string serverName, string id, string type)
        {
            serverName = "[SERVER] " + serverName;
            EnsureServer(context, null, serverName);
            return RepositoryHelper.GetResource(repositoryFolderId, serverName, RepositoryHelper.DefaultBranchName, id, type)?.GetEntity<Folder>()?.FolderID;
        }

        /// <summary>
        /// Open checkouts keyed by checkout id. Like checkinDictionary, it is static and in memory,
        /// and it holds each entry from StartCheckout until CommitCheckout or CancelCheckout.
        /// </summary>
        private static SyncDictionary<string, RepositoryCheckoutHistory> checkoutDictionary { get; set; } = new SyncDictionary<string, RepositoryCheckoutHistory>();

        /// <summary>
        /// Guards CommitCheckout. Unknown or already finished ids raise a LoggedException.
        /// </summary>
        private void EnsureCheckout(AbstractUserContext userContext, string checkoutId)
        {
            if (!checkoutDictionary.ContainsKey(checkoutId))
            {
                throw new LoggedException(string.Format("Checkout with ID '{0}' not found", checkoutId));
            }
        }

        /// <summary>
        /// Records that a client took a branch at a revision, or at the latest checkin's revision
        /// when none is given. A given revision must exist in the branch. No permission check is
        /// made. The returned id must later be passed to CommitCheckout or CancelCheckout.
        /// </summary>
        public string StartCheckout(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName, string revisionId = null)
        {
            if (sessionInfo == null)
            {
                throw new ArgumentNullException("");
            }

            if (string.IsNullOrEmpty(branchName)) branchName = RepositoryHelper.DefaultBranchName;

            string checkoutId = "";
            try
            {
                RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
                if (branch == null)
                {
                    throw new LoggedException(string.Format("Branch {0} does not exist in project {1}", branchName, moduleName));
                }
                if (!string.IsNullOrEmpty(revisionId) && !RepositoryHelper.IsValidRevision(repositoryFolderId, moduleName, branchName, revisionId))
                {
                    throw new BusinessRuleException(string.Format("Revision ID {0} does not exist in branch {1} of project {2}",
                        revisionId, branchName, moduleName));
                }

                string useRevision = string.IsNullOrEmpty(revisionId) ? RepositoryHelper.GetLastCheckin(branch).RevisionId : revisionId;
                RepositoryCheckoutHistory checkout = repositoryObjectsCreator.CreateCheckout(sessionInfo, branch.EntityId, useRevision);
                checkoutId = checkout.Id;

                checkoutDictionary.Add(checkoutId, checkout);
                return checkout.Id;
            }
            catch (Exception e)
            {
                // checkoutId is still empty if the failure came before the checkout was created,
                // and CancelCheckout then returns at once.
                CancelCheckout(context, checkoutId, e.Message);
                throw;
            }
        }

        /// <summary>
        /// When no revision is found for the date, the null id makes StartCheckout use the latest
        /// checkin, so a date before all revisions checks out the newest state.
        /// </summary>
        public string StartCheckoutOfDate(AbstractUserContext context, SessionClientInfo sessionInfo, string moduleName, string branchName,DateTime date)
        {
            string revisionId = RepositoryHelper.GetLastRevisionIdByDate(repositoryFolderId, moduleName, branchName, date);
            return StartCheckout(context, sessionInfo, moduleName, branchName, revisionId);
        }

        /// <summary>
        /// Marks the checkout Completed and removes it. On failure it is cancelled with the error
        /// text and the error is wrapped.
        /// </summary>
        public void CommitCheckout(AbstractUserContext context, string checkoutId)
        {
            try
            {
                EnsureCheckout(context, checkoutId);
                RepositoryCheckoutHistory checkout = checkoutDictionary[checkoutId];
                checkout.State = "Completed";
                checkout.Store();

                checkoutDictionary.Remove(checkoutId);
            }

            catch (Exception ex)
            {
                CancelCheckout(context, checkoutId, ex.Message);
                throw new LoggedException("Error in commit checkout", ex);
            }
        }

        /// <summary>
        /// Empty or unknown ids return quietly. Otherwise the checkout is stored as Cancelled
        /// together with the error message.
        /// </summary>
        public void CancelCheckout(AbstractUserContext context, string checkoutId, string errorMessage)
        {
            if (string.IsNullOrEmpty(checkoutId)) return;
            if (!checkoutDictionary.ContainsKey(checkoutId)) return;

            RepositoryCheckoutHistory checkout = checkoutDictionary[checkoutId];
            checkout.State = "Cancelled";
            checkout.ErrorMessage = errorMessage;
            checkout.Store();

            checkoutDictionary.Remove(checkoutId);
        }

        /// <summary>
        /// Mails the module's configured recipients after a commit. The checkin's folder is the
        /// branch, whose parent carries the RepositoryModule. The list is split on commas without
        /// trimming, so "a, b" yields " b" with a leading space. The subject reads "[Module/Branch]
        /// Commit [revision]: notes". Errors are only logged as warnings.
        /// </summary>
        private void NotifyUsers(AbstractUserContext userContext, RepositoryCheckin checkin)
        {
            try
            {
                RepositoryModule module = checkin.GetFolder().GetFolder().GetExtensionData<RepositoryModule>();
                if (module == null)
                {
                    return;
                }
                string toEmail = module.CheckinNotificationToEmails;
                if (string.IsNullOrEmpty(toEmail))
                {
                    return;
                }
                var toEmailArr = toEmail.Split(',');

                NotificationMessage notification = new NotificationMessage();
                notification.Subject = string.Format("[{0}/{3}] Commit [{2}]: {1}", module.ModuleName, checkin.Notes, checkin.RevisionId, checkin.GetFolder().EntityName);
                notification.Text = checkin.GetEntityDescription();
                NotificationService.Instance.QueueNotificationToEmail(userContext, toEmailArr, notification, null);
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Could not notify user");
            }
        }

        /// <summary>
        /// Remove empty folders in branch. parents must be removed before children.
        /// </summary>
        /// <param name="branch"></param>
        private void CleanUpFacadeFolders(RepositoryBranch branch)
        {
            // Runs at once under unit tests. Otherwise it is queued 60 seconds later on the
            // "Repository" queue, so empty folders can remain visible for that time.
            if (UnitTestController.IsRunningTest)
            {
                CleanupFacadeFoldersSync(branch);
            }
            else
            {
                var job = new DefaultThreadJob("Cleanup " + branch.FolderName, () => CleanupFacadeFoldersSync(branch));
                ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(60), job, "Repository");
            }
        }

        /// <summary>
        /// Deletes facade folders of a branch that hold nothing. Levels are pushed in ascending
        /// order, so Pop returns the deepest level first. When facade A at one level holds only
        /// empty facade B one level deeper, B is deleted first, and A can then be deleted on the
        /// next pass once B is gone. A folder-change event for the branch is sent at the end.
        /// </summary>
        public static void CleanupFacadeFoldersSync(RepositoryBranch branch)
        {
            Stack<List<Folder>> s = new Stack<List<Folder>>();

            Folder branchFolder = branch.GetEntity<Folder>();
            var parentFolders = FolderParentXref.GetAllChildrenOrderbyNestingLevel((branchFolder).FolderID).Where(s1 => s1.GetFolderBehavior() is RepositoryFolderFacadeBehavior).ToArray();
            if (parentFolders.IsEmpty()) return;
            foreach (var k in parentFolders.GroupBy(sub => sub.NestingLevel).ToDictionary(sub => sub.Key, sub => sub.ToList()).OrderBy(k => k.Key))
            {
                s.Push(k.Value); // Pushing parents to Stack, will ensure that the parents are deleted before children
            }

            var dORM = new DynamicORM();
            while (s.Count != 0)
            {
                // A new list for each popped level, so names are compared only among folders of
                // the same nesting level.
                var parentFolders1 = new List<Folder>();
                foreach (var f in s.Pop())
                {
                    // A folder is deleted when it has no child folders, no resource folders and is
                    // not itself a resource.
                    if (f.GetFolderObjects<Folder>().IsEmpty() && !RepositoryFolderFacadeBehavior.HasResourceFolders(f.FolderID)
                        && !RepositoryFolderFacadeBehavior.IsResource(f.FolderID))
                    {
                        dORM.Delete(f);
                    }
                    else
                    {
                        // Among non-empty facade folders of one level, the first folder with a
                        // given name is kept and later folders with the same name are deleted,
                        // even though they still have content.
                        var uniqueParentFolders = parentFolders1.Where(pf => f.EntityName.Equals(pf.EntityName));
                        if (!uniqueParentFolders.Any())
                            parentFolders1.Add(f);
                        else
                        {
                            dORM.Delete(f);
                        }
                    }
                }
            }
            ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderChangedMessage(branchFolder.FolderID));
        }

        /// <summary>
        /// Applies a committed resource name and path. The folder entity is renamed and stored only
        /// when the name differs. The path is assigned but this method does not call
        /// resource.Store() itself. For a folder resource whose full path changed, the paths of its
        /// descendant resources are rewritten and stored.
        /// </summary>
        private void UpdateResourceNameAndPath(RepositoryBranch branch, RepositoryResource resource, string newName, string newPath)
        {
            string oldFullPath = null;
            string newFullName = null;
            Folder resourceFolder = resource.GetEntity<Folder>();
            if (resource.TypeName == typeof(Folder).FullName)
            {
                // Full paths join the folder path and the name with "/", and an empty path gives
                // just the name.
                oldFullPath = string.IsNullOrEmpty(resource.ResourceFolderPath) ? resourceFolder.EntityName : string.Format("{0}/{1}", resource.ResourceFolderPath, resourceFolder.EntityName);
                newFullName = string.IsNullOrEmpty(newPath) ? newName : string.Format("{0}/{1}", newPath, newName);
            }

            //Update Folder entity path
            if (resourceFolder.EntityName != newName)
            {
                resourceFolder.EntityName = newName;
                resourceFolder.Store();
            }

            //Update full path
            resource.ResourceFolderPath = newPath;

            if (resource.TypeName == typeof(Folder).FullName && oldFullPath != newFullName)
            {
                // The "/" suffix limits matches to true descendants. When "Sales/Reports" is
                // renamed to "Sales/Billing", "Sales/Reports/Q1" becomes "Sales/Billing/Q1", while
                // "Sales/ReportsOld" is left alone.
                var res = branch.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>().Select(r => r.GetExtensionData<RepositoryResource>())
                          .Where(r => r.ResourceFolderPath != null && (r.ResourceFolderPath == oldFullPath || r.ResourceFolderPath.StartsWith(oldFullPath + "/", StringComparison.Ordinal))).ToArray();
                foreach (var r in res)
                {
                    r.ResourceFolderPath = newFullName + r.ResourceFolderPath.Substring(oldFullPath.Length);
                    r.Store();
                }
            }
        }

        /// <summary>
        /// Administrators skip the check. Other callers need perm, by default CanUse, on the module
        /// folder and, when a branch name is given, on the branch folder. Callers replace an empty
        /// branch name with the default branch first, so the branch is normally checked too.
        /// </summary>
        private void VerifyPermissions(AbstractUserContext context, string moduleName, string branchName = null, FolderPermission perm = FolderPermission.CanUse)
        {
            if (!context.GetAccount().IsAdministrator())
            {
                RepositoryModule module = RepositoryHelper.GetModule(repositoryFolderId, moduleName);
                FolderService.EnsureUserContextPermissions(context, module.EntityId, perm);
                if (!string.IsNullOrEmpty(branchName))
                {
                    RepositoryBranch branch = RepositoryHelper.GetBranch(repositoryFolderId, moduleName, branchName);
                    FolderService.EnsureUserContextPermissions(context, branch.EntityId, perm);
                }
            }
        }

        /// <summary>
        /// Keeps the entities whose effective permission, read with a system context, contains
        /// every bit of perm. Intersect returns them in the original order with duplicates removed,
        /// and an empty result becomes an empty array.
        /// </summary>
        private IEnumerable<T> FilterByPermission<T>(Account user, IEnumerable<T> extensions, FolderPermission perm)
            where T : AbstractEntityExtensionData
        {
            var filteredExtensions = new List<T>();
            foreach (var extension in extensions)
            {
                if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), extension.EntityId, user.AccountID) & perm) == perm)
                {
                    filteredExtensions.Add(extension);
                }
            }
            if (filteredExtensions.Count > 0)
            {
                return extensions.Intersect(filteredExtensions);
            }
            else
            {
                return new T[0];
            }
        }

        /// <summary>
        /// Same permission test as FilterByPermission, applied to folders by their FolderID.
        /// </summary>
        private IEnumerable<T> FilterFoldersByPermission<T>(Account user, IEnumerable<T> extensions, FolderPermission perm) where T : Folder
        {
            var filteredExtensions = new List<T>();
            foreach (var extension in extensions)
            {
                if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), extension.FolderID, user.AccountID) & perm) == perm)
                {
                    filteredExtensions.Add(extension);
                }
            }
            if (filteredExtensions.Count > 0)
            {
                return extensions.Intersect(filteredExtensions);
            }
            else
            {
                return new T[0];
            }
        }
    }
}
