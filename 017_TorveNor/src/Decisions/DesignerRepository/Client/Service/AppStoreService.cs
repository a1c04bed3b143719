  /*
   * Exposes app store operations as a registered service, including pulling module resources from
   * a remote repository, browsing app stores, copying project folders and installing modules.
   * Browsing keeps per-caller state in a static map of AppStorageSession objects keyed by a GUID:
   * StartInstallApplicationSession must run first, every session-keyed method reads from that map,
   * and FinishSession removes the entry. Each selected-node method turns a tree node into a module
   * name and a storage name, then loads the ModuleDetails through GetModuleWithDescription.
   * Copying is a two-step protocol: GetProjectCopyContextId registers a copy provider, and
   * CopyAppFolderByContextId runs it and unregisters it. ResourceDependencyHelper builds readable
   * messages explaining what deleting a resource would affect.
   */
  using System;
using System.IO;
using System.Collections.Generic;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using NVelocity.App;
using TorveNor;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using TorveNor.Data.ORMapper;
using CustomSteps;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Design.ConfigurationStorage;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.DesignerRepository.Client.Service
{
    [RegisterUser()]
    [AutoRegisterService("AppStoreService", typeof(IAppStoreService))]
    public class AppStoreService : AuthenticatedService, IAppStoreService
    {
        /// <summary>
        /// Registers a new AppStoreService on first access if none is registered, then always
        /// returns whatever instance the services holder has registered under IAppStoreService.
        /// </summary>
        public static IAppStoreService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IAppStoreService)))
                {
                    ServicesHolder.RegisterService(typeof(IAppStoreService), new AppStoreService());
                }
                return ServicesHolder.GetService<IAppStoreService>();
            }
        }

        /// <summary>
        /// Written to only by the catch block in GetModuleResources.
        /// </summary>
        Log log = new Log("AppStoreService");

        /// <summary>
        /// Looks up the storage configuration by name, reaches its remote repository with the
        /// configuration's named session key, and turns each Trunk resource into a
        /// ResourceCheckoutInfo marked as new and "Added". If no configuration matches, the storage
        /// is null and the first member access inside the try throws, which is then logged and
        /// rethrown.
        /// </summary>
        public CheckoutResources GetModuleResources(AbstractUserContext context, string storageName, string appName)
        {
            var storage = GetStorageEntity(context, storageName);

            var result = new CheckoutResources();
            List<ResourceCheckoutInfo> files = new List<ResourceCheckoutInfo>();

            try
            {
                // The remote call authenticates with the storage's named session key rather than
                // the caller's context.
                SessionUserContext accessViaContext = new SessionUserContext()
                {
                    SessionValue = storage.NamedSessionKey
                };

                // The branch is fixed to "Trunk"; GetInfoFiles reads the same branch through app
                // store access info.
                foreach (ModuleInfoFile info in RepositoryProxyHelper.GetProxy(storage.URL).GetModuleResources(accessViaContext, appName, "Trunk")) {
                    ResourceCheckoutInfo res = new ResourceCheckoutInfo()
                    {
                        Id = info.Id,
                        ServerRevisionId = info.ModifiedOnRevisionId,
                        TypeName = info.TypeName,
                        Name = info.Name,
                        Path = info.Path,
                        IsNew = true,
                        Action = "Added"
                    };
                    files.Add(res);
                }

                // Any entries CheckoutResources already holds in ToUpdate are kept and appended
                // after the remote ones.
                if (result.ToUpdate != null)
                {
                    files.AddRange(result.ToUpdate);
                }

                result.ToUpdate = files.ToArray();
            }
            catch(Exception ex)
            {
                // A bare throw rethrows the original exception with its stack trace once the
                // warning is logged.
                log.Warn(ex, "Error getting module resources");
                throw;
            }
            return result;
        }

        /// <summary>
        /// Static, so sessions are shared by every instance and every caller. Keys are the GUID
        /// strings returned by StartInstallApplicationSession, and in this code an entry is removed
        /// only by FinishSession.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, AppStorageSession> appStorageSessions = new System.Collections.Concurrent.ConcurrentDictionary<string, AppStorageSession>();

        /// <summary>
        /// A null or empty id and an unknown id both raise BusinessRuleException. The result of
        /// TryRemove is ignored, so if another call removes the same id between the check and the
        /// removal, nothing is reported.
        /// </summary>
        public void FinishSession(String sessionId)
        {
            if (String.IsNullOrEmpty(sessionId))
            {
                throw new BusinessRuleException("Session Id must be provided");
            }
            if (!appStorageSessions.ContainsKey(sessionId))
            {
                throw new BusinessRuleException("Session Id not found");
            }

            AppStorageSession session;
            appStorageSessions.TryRemove(sessionId, out session);
        }

        public string[] GetRequiredProjects(AbstractUserContext userContext, string sessionId, string storageName, string moduleName)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown or already
            // finished session id; every session-keyed method below behaves the same way.
            var session = appStorageSessions[sessionId];
            string[] requiredProjects = session.GetDependencies(storageName, moduleName);

            return requiredProjects;
        }

        /// <summary>
        /// Loads the application storage data folder and returns the first AppStoreConfiguration
        /// whose EntityName equals storageName, or null when none does.
        /// </summary>
        private AppStoreConfiguration GetStorageEntity(AbstractUserContext userContext, string storageName)
        {
            Folder applicationStorageFolder = FolderService.Instance.GetByID(userContext, ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID);
            return applicationStorageFolder.GetFolderObjects<AppStoreConfiguration>().FirstOrDefault(st => st.EntityName == storageName);
        }

        /// <summary>
        /// Creates a session over the configurations found in the application storage data folder
        /// at this moment. The returned id must be passed to each session-keyed method and finally
        /// to FinishSession.
        /// </summary>
        public string StartInstallApplicationSession(AbstractUserContext userContext)
        {
            string sessionId = Guid.NewGuid().ToString();

            Folder applicationStorageFolder = FolderService.Instance.GetByID(userContext,
                    ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID);

            // The set indexer adds or overwrites, so a repeated id would replace the earlier
            // session.
            appStorageSessions[sessionId] = new AppStorageSession(applicationStorageFolder.GetFolderObjects<AppStoreConfiguration>());

            return sessionId;
        }

        /// <summary>
        /// Returns the tree node names the session builds from its configurations; these are the
        /// selectedNode values the methods below accept.
        /// </summary>
        public string[] GetModulesNameForTree(AbstractUserContext userContext, string sessionId)
        {
            var session = appStorageSessions[sessionId];
            string[] modules = session.GetModuleNamesForTree();

            return modules;
        }

        public string GetDescriptionUrl(AbstractUserContext userContext, string sessionId, string storageName, string moduleName)
        {
            var session = appStorageSessions[sessionId];
            string description = session.GetModuleDescriptionUrl(storageName, moduleName);
            return description;
        }

        public string GetModuleNameBySelectedNode(AbstractUserContext userContext, string sessionId, string selectedModuleNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedModuleNode);
            return moduleName;
        }

        public string GetStorageNameBySelectedNode(AbstractUserContext userContext, string sessionId, string selectedModuleNode)
        {
            var session = appStorageSessions[sessionId];
            string storageName = session.GetStorageName(selectedModuleNode);
            return storageName;
        }

        public ModuleDetails GetModuleWithDescription(AbstractUserContext userContext, string sessionId, string storageName, string moduleName)
        {
            var session = appStorageSessions[sessionId];
            ModuleDetails module = session.GetModule(storageName, moduleName);
            return module;
        }


        /// <summary>
        /// The pattern used by the next several methods is to resolve the node to a module name and
        /// a storage name, then call GetModuleWithDescription, which looks the session up again.
        /// When no module matches, a neutral value is returned instead of throwing, here an empty
        /// string.
        /// </summary>
        public String GetDescriptionURLBySelectedNode(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.DescriptionURL;
            }
            return "";
        }

        public String GetDescriptionBySelectedNode(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.Description;
            }
            return "";
        }

        /// <summary>
        /// Returns an empty string when the node does not resolve to a module.
        /// </summary>
        public String GetModuleCreatedBy(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.CreatedBy;
            }
            return "";
        }

        /// <summary>
        /// Returns null rather than a default date when no module matches, so callers can tell that
        /// no module was found.
        /// </summary>
        public DateTime? GetModuleCreatedOn(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.CreatedOn;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty array, not null, when no module matches.
        /// </summary>
        public string[] GetRequiredProjectsBySelectedNode(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.RequiredProjects;
            }
            return new string[0];
        }

        /// <summary>
        /// Returns false when no module matches, the same value as a module that does not require a
        /// forced copy.
        /// </summary>
        public bool ForceCopy(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return module.ForceCopy;
            }
            return false;
        }

        /// <summary>
        /// An empty module name means the node is the root, so the module lookup is skipped.
        /// Otherwise the module must exist, must not be a category and must hold at least one
        /// resource; for example, Category false with ResourcesCount 3 gives true, while
        /// ResourcesCount 0 gives false.
        /// </summary>
        public bool CanInstall(AbstractUserContext userContext, string sessionId, string selectedNode)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            if (String.IsNullOrEmpty(moduleName))
            {
                return false;  //trying to install root node
            }
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module != null)
            {
                return !module.Category && module.ResourcesCount > 0;
            }
            return false;
        }

        /// <summary>
        /// Fetches the module's root folder by RootFolderId and registers a CopyContextProvider
        /// that targets targetFolderId. It returns null when either the module or the folder is
        /// missing. The returned id is what CopyAppFolderByContextId expects.
        /// </summary>
        public String GetProjectCopyContextId(AbstractUserContext userContext, string sessionId, string selectedNode, string targetFolderId)
        {
            var session = appStorageSessions[sessionId];
            string moduleName = session.GetModuleName(selectedNode);
            string storageName = session.GetStorageName(selectedNode);
            var module = GetModuleWithDescription(userContext, sessionId, storageName, moduleName);
            if (module == null)
            {
                return null;
            }
            string rootFolderId = module.RootFolderId;
            ORM<Folder> projectFolderOrm = new ORM<Folder>();
            Folder projectFolder = projectFolderOrm.Fetch(rootFolderId);
            if (projectFolder == null)
            {
                return null;
            }
            string contextId = Guid.NewGuid().ToString();
            // Removes any provider already registered under this id, so RegisterContext always
            // starts from an empty slot.
            if (ContextProviderRegistration.IsRegistered(contextId))
            {
                ContextProviderRegistration.UnregisterProvider(contextId);
            }
            CopyContextProvider contextProvider = new CopyContextProvider(projectFolder, targetFolderId, false, false);
            // The id returned by RegisterContext is passed back to the caller, rather than the
            // locally generated GUID.
            string id = ContextProviderRegistration.RegisterContext(contextId, contextProvider);
            return id;
        }

        /// <summary>
        /// Throws LoggedException when no provider is registered under the id or the one registered
        /// is not a CopyContextProvider.
        /// </summary>
        public void CopyAppFolderByContextId(AbstractUserContext userContext, string contextId)
        {
            var provider = ContextProviderRegistration.Get(contextId, true) as CopyContextProvider;
            if (provider == null)
            {
                throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
            }
            // The copy is started by sending the provider a Saved edit-complete event. It has to
            // run before the editor is unregistered, because the provider's ContextID is read
            // afterwards.
            provider.DoDeepCopy(provider, new ContextProviderEditCompleteEventArgs(EditCompleteType.Saved));
            ContextProviderService.Instance.UnregisterEditor(userContext, provider.ContextID);
        }

        /// <summary>
        /// Uses the configuration's URL as stored, whereas GetAppClientProxyInternal first converts
        /// the URL through AppStorageSession.GetRemoteServiceUrl. As in GetModuleResources, an
        /// unknown storage name leaves the storage null.
        /// </summary>
        public AbstractRepositoryProxyAccessInfo GetAccessInfo(AbstractUserContext context, string storageName)
        {
            var storage = GetStorageEntity(context, storageName);
            return new AppClientProxyAccessInfo(storage.URL, storage.NamedSessionKey);
        }


        /// <summary>
        /// The app store listing methods delegate to static helpers, and the user context is not
        /// passed on to them.
        /// </summary>
        public AppStoreConfiguration[] GetAppStores(AbstractUserContext userContext)
        {
            return AppStoreHelper.GetAppStoreConfigurations();
        }

        public ModuleDetails[] GetAppsFromAppStore(AbstractUserContext userContext)
        {
            return AppStorage.GetAllApps();
        }

        public void StartInstallApp(AbstractUserContext userContext, string appStoreId, string moduleName, string destinationFolderId)
        {
            AppInstallation.StartInstallApp(appStoreId, moduleName, destinationFolderId);
        }

        /// <summary>
        /// Returns the context id that AppStoreContext creates; it is later completed through
        /// EditCompleteAppContext.
        /// </summary>
        public string CreateInstallAppContext(AbstractUserContext userContext, string appStoreId, string moduleName, string targetFolderId)
        {
            return AppStoreContext.CreateInstallAppContext(appStoreId, moduleName, targetFolderId);
        }

        public void EditCompleteAppContext(AbstractUserContext userContext, string contextId, EditCompleteType editCompleteType)
        {
            ContextProviderService.Instance.EditComplete(userContext, contextId, editCompleteType);
        }

        /// <summary>
        /// Throws FolderNotFoundException carrying the id when the folder is missing. Otherwise it
        /// returns one ModuleDetails for each subfolder whose behavior type full name is
        /// DesignerProjectFolder.
        /// </summary>
        public ModuleDetails[] GetMyApps(AbstractUserContext userContext, string folderId)
        {
            Folder folder = FolderService.Instance.GetByID(userContext, folderId);
            if (folder == null)
            {
                throw new FolderNotFoundException()
                {
                    FolderID = folderId
                };
            }
            // The first ToArray materializes the filtered folders before each one is projected
            // into a ModuleDetails.
            return folder.GetSubFolder().Where(f => f.FolderBehaviorType == typeof(DesignerProjectFolder).FullName).ToArray().Select(f => new ModuleDetails(f)).ToArray();
        }

        public AppClientProxyAccessInfo GetAppClientProxy(AbstractUserContext userContext, string appStoreId)
        {
            return GetAppClientProxyInternal(appStoreId);
        }

        /// <summary>
        /// Finds the app store configuration by Id and throws LoggedException when none matches.
        /// The access info combines the remote service URL derived from the stored URL with the
        /// store's named session key.
        /// </summary>
        private AppClientProxyAccessInfo GetAppClientProxyInternal(string appStoreId)
        {

            AppStoreConfiguration appStore = AppStoreHelper.GetAppStoreConfigurations().FirstOrDefault(appstore => appstore.Id == appStoreId);
            if (appStore == null)
            {
                throw new LoggedException("AppStore configuration is not found by Id: " + appStoreId);
            }

            return new AppClientProxyAccessInfo(AppStorageSession.GetRemoteServiceUrl(appStore.URL), appStore.NamedSessionKey);
        }

        /// <summary>
        /// The checkout runs under the current user context from UserContextHolder, not the
        /// userContext argument. The method returns whatever StartCheckout returns for the project
        /// name and the store's access info.
        /// </summary>
        public string CheckoutFromAppStore(AbstractUserContext userContext, String projectName, string appStoreId)
        {
            AppClientProxyAccessInfo accessInfo = GetAppClientProxyInternal(appStoreId);

            return DesignerRepositoryClientService.Instance.StartCheckout(UserContextHolder.GetCurrent(), projectName, null, null, accessInfo);
        }

        /// <summary>
        /// Authenticates with the user context the access info supplies and reads resources from
        /// the "Trunk" branch.
        /// </summary>
        public ModuleInfoFile[] GetInfoFiles(AbstractUserContext userContext, String projectName, string appStoreId)
        {
            AppClientProxyAccessInfo accessInfo = GetAppClientProxyInternal(appStoreId);
            return accessInfo.GetProxy().GetModuleResources(accessInfo.GetUserContext(), projectName, "Trunk");
        }

        /// <summary>
        /// Picks the configuration whose Id matches, lists its modules through AppStorage, and
        /// returns the first one with that ModuleName, or null when none matches.
        /// </summary>
        public ModuleDetails GetModuleDetailInfo(AbstractUserContext context, string appStoreID, string moduleName)
        {
            return AppStorage.GetFromAppstore(AppStoreHelper.GetAppStoreConfigurations().FirstOrDefault(appstore => appstore.Id == appStoreID)).FirstOrDefault(m => m.ModuleName == moduleName);
        }

        public TorveNor.ServiceLayer.Services.Module.ModuleInfo[] GetModules(AbstractUserContext userContext)
        {
            return RenroNix.Modules.ModulesHelper.GetModuleInfos();
        }

        /// <summary>
        /// The module name is passed as both of the helper's name arguments. The change message is
        /// sent only after InstallModule returns, so an exception during installation sends
        /// nothing.
        /// </summary>
        public void InstallModule(AbstractUserContext userContext, string moduleName)
        {
            RenroNix.Modules.ModulesHelper.InstallModule(userContext, moduleName, moduleName);
            AppStorageChangedMessage.SendMe();
        }
    }

    /// <summary>
    /// Holds static checks that produce one readable message per reason a resource's deletion would
    /// have further effects or conflict with current use.
    /// </summary>
    public class ResourceDependencyHelper
    {
        /// <summary>
        /// An empty array means no objections were found. Dependent entities are reported only when
        /// their Id is not already in toDelete; for example, for a folder holding flows A and B
        /// with A selected, only B gets a message.
        /// </summary>
        internal static string[] CanDelete(ResourceCheckoutInfo res, ResourceCheckoutInfo[] toDelete)
        {
            //The user is given the option to either delete the whole folder, or select just the resources they want deleted
            //Dependencies:
            //   The folder that is selected for deletion, a child also has to be selected for deletion for that child to be able to be deleted.
            List<String> dependencies = new List<String>();
            //  If a folder is selected, it could contain a flow,  that the flow can also be selected for deletion
            var dependentEntities = GetDependentEntities(res).Where(r => !Array.Exists(toDelete, new Predicate<ResourceCheckoutInfo>(el => el.Id.Equals(r.Id))));
            if (dependentEntities != null && dependentEntities.Count() > 0)
            {
                // Adds one message per remaining dependent, combining its short type name with its
                // entity name in quotes.
                foreach (var dep in dependentEntities)
                {
                    dependencies.Add(String.Format("{0} \"{1}\" would also be deleted.", dep.ShortTypeName, dep.EntityName));
                }
            }
            //  You cannot delete a flow that is being used for an Assignment
            //  You cannot delete a flow that is running
            if (res.TypeName.Equals("TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration") && res.ShortTypeName.Contains("Flow"))
            {
                // This branch runs only for element registrations whose short type name contains
                // "Flow". Every engine returned by GetFlowEngines(true) is checked, and each
                // engine whose top flow id equals the resource id, while that registration still
                // exists, adds a message, so two running instances give two identical messages.
                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                foreach (FlowEngine fe in FlowEngine.GetFlowEngines(true))
                {
                    PrimaryFlowTrackingData rootTrackingData = fe.GetTopFlowTrackingData();
                    if (rootTrackingData.FlowId.Equals(res.Id) && orm.Exists(rootTrackingData.FlowId))
                    {
                        dependencies.Add(String.Format("Flow \"{0}\" is currently running.", res.Name));
                    }
                }
                // Counts assignments whose flow_id equals the resource id. One assignment is named
                // with its entity name and assignment id, several are reported by count only, and
                // none adds nothing.
                ORM<TorveNor.ServiceLayer.Services.Assignments.Assignment> assORM = new ORM<TorveNor.ServiceLayer.Services.Assignments.Assignment>();
                var assignments = assORM.Fetch(new WhereCondition[] { new FieldWhereCondition("flow_id", QueryMatchType.Equals, res.Id) });
                if(assignments.Length == 1)
                {
                    dependencies.Add(String.Format("Flow is in use by assignment {0} ({1}).", assignments[0].EntityName, assignments[0].AssignmentId));
                }
                else if(assignments.Length > 1)
                {
                    dependencies.Add(String.Format("Flow is in use by {0} assignments.", assignments.Length));
                }
            }
            //  You cannot delete a group that has assignments
            if (res.TypeName.Equals("TorveNor.ServiceLayer.Services.Accounts.Group"))
            {
                // For groups, only current assignments count, as returned by
                // GetCurrentAssignmentsForGroup.
                var groupAssignments = GetCurrentAssignmentsForGroup(res.Id);
                if (groupAssignments != null && groupAssignments.Length > 0)
                {
                    dependencies.Add(String.Format("Group has {0} assignments.", groupAssignments.Length));
                }
            }
            //  You cannot delete a role that has assignments
            if(res.TypeName.Equals("TorveNor.ServiceLayer.Services.Accounts.AssignmentRole"))
            {
                // For assignment roles, each AssignedToRole row that references the role id is
                // counted.
                var roleAssignments = GetCurrentAssignmentsForRole(res.Id);
                if(roleAssignments != null && roleAssignments.Length > 0)
                {
                    dependencies.Add(String.Format("Assignment Role has {0} assignments.", roleAssignments.Length));
                }
            }
            return dependencies.ToArray();
        }

        /// <summary>
        /// Only folders have dependents here; any other type gives an empty array. The folder's
        /// entities are read under a SystemUserContext rather than the caller's context, and hidden
        /// or deleted ones are dropped.
        /// </summary>
        internal static EntityHeaderData[] GetDependentEntities(ResourceCheckoutInfo res)
        {
            List<EntityHeaderData> dependencies = new List<EntityHeaderData>();
            if (res.TypeName.Equals("TorveNor.ServiceLayer.Services.Folder.Folder"))
            {
                var all = FolderService.Instance.GetAllEntities(new SystemUserContext(), res.Id);
                dependencies = all.Where(e => !e.Hidden && !e.Deleted).ToList();
            }
            return dependencies.ToArray();
        }
        /// <summary>
        /// Selects all assignment fields under the alias "assign", inner-joined to
        /// assigned_to_group on assignment_id, filtered to rows with is_current true and the given
        /// group_id, read with NoLock.
        /// </summary>
        private static TorveNor.ServiceLayer.Services.Assignments.Assignment[] GetCurrentAssignmentsForGroup(string groupId)
        {
            CompositeSelectStatement stmnt =
                new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(TorveNor.ServiceLayer.Services.Assignments.Assignment)).TableName) { AllFields = true, AliasName = "assign" }) { NoLock = true };
            CompositeSelectStatement.TableDefinition groupTable = new CompositeSelectStatement.TableDefinition("assigned_to_group", "assigngroup");
            WhereCondition[] joinConditions = new WhereCondition[] { new FieldToFieldWhereCondition("assign.assignment_id", "assigngroup.assignment_id", QueryMatchType.Equals) };
            stmnt.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, groupTable, new AndWhereSet(joinConditions)));
            stmnt.WhereConditions.WhereConditions.Add(new FieldWhereCondition("is_current", QueryMatchType.Equals, true));
            stmnt.WhereConditions.WhereConditions.Add(new FieldWhereCondition("assigngroup.group_id", QueryMatchType.Equals, groupId));
            ORM<TorveNor.ServiceLayer.Services.Accounts.Group> groupOrm = new ORM<TorveNor.ServiceLayer.Services.Accounts.Group>();
            // The query goes through a Group ORM but asks for the Assignment type, so the untyped
            // result is cast to Assignment[] through object.
            return (TorveNor.ServiceLayer.Services.Assignments.Assignment[])(object)groupOrm.Fetch(typeof(TorveNor.ServiceLayer.Services.Assignments.Assignment), stmnt, false, false);
        }
        /// <summary>
        /// Fetches AssignedToRole rows whose assigned_to_role field equals roleId, with
        /// KeyFieldConverter applied to the compared value. Unlike the group query, it has no
        /// is_current filter.
        /// </summary>
        private static TorveNor.ServiceLayer.Services.Assignments.AssignedToRole[] GetCurrentAssignmentsForRole(string roleId)
        {
            DynamicORM orm = new DynamicORM();
            return (TorveNor.ServiceLayer.Services.Assignments.AssignedToRole[])(object)orm.Fetch(typeof(TorveNor.ServiceLayer.Services.Assignments.AssignedToRole), new WhereCondition[] { new FieldWhereCondition("assigned_to_role", QueryMatchType.Equals, roleId) { FieldConverter = new KeyFieldConverter() } }, false, false, false);
        }
    }
}
