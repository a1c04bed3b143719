/*
 * Connects a designer's local design store to a remote designer repository server and keeps a
 * local journal of which entities belong to which module and at which server revision. Checkout
 * starts a server session, stored locally as a CheckoutSession. GetCheckoutResources compares the
 * server's file list with the local ModuleResource journal and sorts entries into update, merge
 * and delete lists. StartImportResources writes one marker file per resource and starts background
 * download workers; callers poll for completion, add merge and removal issues, then
 * FinishImportResources applies deletions, finishes the import and rewrites the journal. Checkin
 * runs the other way: GetCheckinInfos works out what changed locally, and Checkin or StartCheckin
 * upload marker files through worker threads before committing the server revision. The static
 * proxy, the in-memory checkin sessions and the per-session credential cache are shared by every
 * instance and thread.
 */
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.Profiler;
using RenroNix;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Decisions.DesignerRepository.Client.Service
{
    /// <summary>
    /// Registered as the implementation of IDesignerRepositoryClientService. Every instance shares
    /// the static proxy, ORM, log, checkin session map and credential cache declared below. Most
    /// public methods turn the caller's local user context into a repository context through
    /// GetRepositoryUserContext before calling the server.
    /// </summary>
    [AutoRegisterService("DesignerRepositoryClientService", typeof(IDesignerRepositoryClientService))]
   [RegisterUser]
    public class DesignerRepositoryClientService : AuthenticatedService, IDesignerRepositoryClientService
    {
        /// <summary>
        /// Shared DynamicORM used by methods that declare no local orm of their own, such as
        /// GetMissingParents, AddExtraResourceToModule and CalculateDifferences. Methods that
        /// declare a local variable named orm hide this field.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();
        /// <summary>
        /// Lazily created by the Proxy property from the URL that GetURL returns at first use.
        /// Later changes to the repository settings take effect only after
        /// ClearDesignerRepositoryProxy sets this back to null.
        /// </summary>
        private static IDesignerRepositoryService _proxy;
        /// <summary>
        /// Maps the GUID string returned by StartCheckin to the CheckinSession that holds the
        /// revision id, export directory, resource list and collected errors. It is internal, so
        /// other code in the assembly can look sessions up by that id.
        /// </summary>
        internal static ConcurrentDictionary<string, CheckinSession> checkinSessions = new ConcurrentDictionary<string, CheckinSession>();
        /// <summary>
        /// Log channel used by most methods of this class. Many failures are only written here at
        /// Info or Warn level and are not rethrown.
        /// </summary>
        private static Log log = new Log("RemoteRepositoryService");
        /// <summary>
        /// Returns the service registered in ServicesHolder. If none is registered yet, a new
        /// instance is registered first, so the first call creates the service and later calls
        /// return that same one.
        /// </summary>
        public static IDesignerRepositoryClientService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IDesignerRepositoryClientService)))
                {
                    ServicesHolder.RegisterService(typeof(IDesignerRepositoryClientService), new DesignerRepositoryClientService());
                }
                return ServicesHolder.GetService<IDesignerRepositoryClientService>();
            }
        }

        #region Client Queries

        /// <summary>
        /// Gets all modules from the repository.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [UserCheck]
        public string[] GetModules(AbstractUserContext context)
        {
            // GetRepositoryUserContext can throw a LoggedException when no repository credentials
            // can be found for the caller, so this and the other remote queries fail before any
            // server call in that case.
            return Proxy.GetModules(GetRepositoryUserContext(context));
        }

        /// <summary>
        /// Lists the branch names the server reports for one module, using the caller's repository
        /// credentials.
        /// </summary>
        [UserCheck]
        public string[] GetBranches(AbstractUserContext context, string moduleName)
        {
            return Proxy.GetBranches(GetRepositoryUserContext(context), moduleName);
        }

        /// <summary>
        /// Checks if entity id is in module
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        [UserCheck]
        public bool IsEntityFromModule(string entityId, string moduleName)
        {
            // Reads only the local journal table; no server call is made. A single journal row
            // with both this entity id and this module name is enough to return true.
            var moduleOrm = new ORM<ModuleResource>();
            var results = moduleOrm.Fetch(
                new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId),
                new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName)).FirstOrDefault();

            return results != null;
        }

        /// <summary>
        /// Checks if database has records that module is checked out.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        [UserCheck]
        public bool IsModuleCheckout(AbstractUserContext context, string moduleName)
        {
            // The context is not used. Any ModuleClientInfo row with this module name counts, on
            // any branch. StoreModuleInfo writes that row after both checkouts and checkins, so a
            // module that was only ever checked in also reports true.
            var moduleOrm = new ORM<ModuleClientInfo>();
            var results = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName)).FirstOrDefault();

            return results != null;
        }

        /// <summary>
        /// Gets the branch for the module. If no module found then 'Trunk' is returned. The module may not actually be checkout but this will 
        /// return the last branch worked with
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        [UserCheck]
        public string GetBranchForModule(AbstractUserContext context, string moduleName)
        {
            // Uses the first ModuleClientInfo row for the module. Since StoreModuleInfo keeps one
            // row per module name and overwrites its branch, this is the branch of the most recent
            // checkout or checkin.
            var moduleOrm = new ORM<ModuleClientInfo>();
            var results = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName)).FirstOrDefault();

            // A module with no client row, for example one never checked out on this machine,
            // falls back to the branch named "Trunk".
            if (results == null) return "Trunk";

            return results.BranchName;
        }

        /// <summary>
        /// Checks if the module exists on the server. Currently this is just a name call on the module names.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        [UserCheck]
        public bool ModuleExistsOnServer(AbstractUserContext context, string moduleName)
        {
            // Exact, case-sensitive string comparison against every module name the server
            // returns. Each call makes a full GetModules round trip.
            return GetModules(context).Any(m => m == moduleName);
        }

        [UserCheck]
        public ModuleInfoFile[] GetInfoFiles(AbstractUserContext userContext, string moduleName, string branchName)
        {
            // Returns the file list at the branch tip. The ByDate and ByRevision variants below
            // ask for the same list as it stood at a given time or revision.
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            return Proxy.GetModuleResources(remoteContext, moduleName, branchName);
        }
        [UserCheck]
        public ModuleInfoFile[] GetInfoFilesByDate(AbstractUserContext userContext, string moduleName, string branchName, DateTime date)
        {
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            // Asks the server for the module's files as they stood at the given date on the
            // branch.
            return Proxy.GetModuleResourcesAsOfDate(remoteContext, moduleName, branchName, date);
        }
        [UserCheck]
        public ModuleInfoFile[] GetInfoFilesByRevision(AbstractUserContext userContext, string moduleName, string branchName, string revision)
        {
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            // Asks the server for the module's files as they stood at the given revision on the
            // branch.
            return Proxy.GetModuleResourcesAsOfRevision(remoteContext, moduleName, branchName, revision);
        }

        /// <summary>
        /// This should be quicker than calling GetInfoFiles and checking ArrayUtilities.IsEmpty(res)
        /// because it doesn't load up the file data/contents
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="branchName"></param>
        /// <returns></returns>
        [UserCheck]
        public int GetInfoFileCount(AbstractUserContext userContext, string moduleName, string branchName)
        {
            // The count is the Length of the array the server returns for the branch tip. The
            // ByDate and ByRevision variants count the matching historical lists.
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            return Proxy.GetModuleResources(remoteContext, moduleName, branchName).Length;
        }
        [UserCheck]
        public int GetInfoFileCountByDate(AbstractUserContext userContext, string moduleName, string branchName, DateTime date)
        {
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            return Proxy.GetModuleResourcesAsOfDate(remoteContext, moduleName, branchName, date).Length;
        }
        [UserCheck]
        public int GetInfoFileCountByRevision(AbstractUserContext userContext, string moduleName, string branchName, string revision)
        {
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            return Proxy.GetModuleResourcesAsOfRevision(remoteContext, moduleName, branchName, revision).Length;
        }

        /// <summary>
        /// Calculates counts for the checkout ID's resources
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="checkoutId"></param>
        /// <returns></returns>
        [UserCheck]
        public CheckoutResourceCounts GetCheckoutResourceCounts(AbstractUserContext userContext, string checkoutId)
        {
            // The checkout id is the primary key of the local CheckoutSession row written by
            // StartCheckout or StartCheckoutofDate. An unknown id becomes a BusinessRuleException.
            ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
            CheckoutSession session = orm.Fetch(checkoutId);
            if (session == null)
            {
                throw new BusinessRuleException("Invalid Checkout ID");
            }
            ModuleInfoFile[] remoteResources = null;
            // Picks which server snapshot to compare against. A stored revision id wins over a
            // stored date, and with neither the branch tip is used. For example, a session with
            // revisionId "12" and an asOfDate set is compared against revision 12 only.
            if (!String.IsNullOrEmpty(session.revisionId))
            {
                remoteResources = GetInfoFilesByRevision(userContext, session.moduleName, session.branchName, session.revisionId);
            }
            else if (session.asOfDate.HasValue)
            {
                remoteResources = GetInfoFilesByDate(userContext, session.moduleName, session.branchName, session.asOfDate.Value);
            }
            else
            {
                remoteResources = GetInfoFiles(userContext, session.moduleName, session.branchName);
            }
            // GetCheckoutResources catches its own errors and returns three empty arrays, so a
            // failure while classifying shows up here as counts of 0, 0 and 0 and not as an
            // exception.
            CheckoutResources cr = GetCheckoutResources(userContext, session.moduleName, remoteResources);

            return new CheckoutResourceCounts { ToUpdate = cr.ToUpdate.Length, ToMerge = cr.ToMerge.Length, ToDelete = cr.ToDelete.Length };
        }

        /// <summary>
        /// This gets all the ModuleInfoFiles and converts them into ResourceCheckoutInfos
        /// The Id, ServerRevisionId, TypeName and Name are set for each where the ServerRevisionId
        /// is the revision id at which the ModuleInfoFile is at i.e. where last modified
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="checkoutId"></param>
        /// <returns></returns>
        [UserCheck]
        public CheckoutResources GetCheckoutResourcesForCheckout(AbstractUserContext userContext, string checkoutId)
        {
            // Uses the same snapshot choice as GetCheckoutResourceCounts: revision id first, then
            // date, then the branch tip. It returns the full classified lists and not just their
            // lengths.
            ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
            CheckoutSession session = orm.Fetch(checkoutId);
            if (session == null)
            {
                throw new BusinessRuleException("Invalid Checkout ID");
            }
            ModuleInfoFile[] remoteResources = null;
            if (!String.IsNullOrEmpty(session.revisionId))
            {
                remoteResources = GetInfoFilesByRevision(userContext, session.moduleName, session.branchName, session.revisionId);
            }
            else if (session.asOfDate.HasValue)
            {
                remoteResources = GetInfoFilesByDate(userContext, session.moduleName, session.branchName, session.asOfDate.Value);
            }
            else
            {
                remoteResources = GetInfoFiles(userContext, session.moduleName, session.branchName);
            }
            return GetCheckoutResources(userContext, session.moduleName, remoteResources);
        }

        /// <summary>
        /// This gets all the ModuleInfoFiles and converts them into ResourceCheckoutInfos
        /// The Id, ServerRevisionId, TypeName and Name are set for each where the ServerRevisionId
        /// is the revision id at which the ModuleInfoFile is at i.e. where last modified
        /// 
        /// This also uses the local database (ModuleResource) to see if the resource was edited locally or not. This is used 
        /// to see what resources could be overwritten on download and if there are conflicts
        /// 
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="moduleFiles"></param>
        /// <returns></returns>
        [UserCheck]
        public CheckoutResources GetCheckoutResources(AbstractUserContext userContext, string moduleName, ModuleInfoFile[] repositoryResources)
        {
            // Sorts every server file into one of three lists by comparing it with the local
            // journal and the current local entity. Any exception is logged and turned into three
            // empty arrays, so a caller cannot tell a failure from a module with nothing to
            // download.
            try
            {
                var moduleOrm = new ORM<ModuleResource>();
                // Journal rows for this module only. They record which server revision each local
                // entity was last synced at; a row with an empty revision id was never checked in
                // or out.
                ModuleResource[] clientResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));

                List<ResourceCheckoutInfo> toUpdate = new List<ResourceCheckoutInfo>();
                List<ResourceCheckoutInfo> toMerge = new List<ResourceCheckoutInfo>();

                List<ResourceCheckoutInfo> toDelete = new List<ResourceCheckoutInfo>();

                var orm = new DynamicORM();

                foreach (ModuleInfoFile res in repositoryResources)
                {
                    // Server files are matched to journal rows by entity id. A server file with no
                    // journal row is new to this client.
                    ModuleResource clientRes = clientResources.FirstOrDefault(r => r.EntityId == res.Id);
                    // ShortTypeName uses the local entity if one exists; GetShortTypeNameByEntity
                    // falls back to the CLR type name, or to an empty string when the type name
                    // cannot be resolved.
                    ResourceCheckoutInfo ri = new ResourceCheckoutInfo
                    {
                        Id = res.Id,
                        ServerRevisionId = res.ModifiedOnRevisionId,
                        TypeName = res.TypeName,
                        Name = res.Name,
                        Path = res.Path,
                        ShortTypeName = GetShortTypeNameByEntity(TypeUtilities.FindTypeByFullName(res.TypeName), res.Id)
                    };

                    // No journal row means the resource never reached this client for this module,
                    // so it is downloaded as a new item.
                    if (clientRes == null)
                    {
                        ri.IsNew = true;
                        ri.Action = "Added";
                        toUpdate.Add(ri);
                    }
                    else
                    {
                        Type type = TypeUtilities.FindTypeByFullName(clientRes.TypeName);
                        // A type name that no longer resolves locally gives a null entity, which
                        // the checks below treat as missing locally.
                        IORMEntity entity = type == null ? null : orm.Fetch(type, clientRes.EntityId);

                        // Same revision on both sides. The resource is only downloaded again when
                        // the local entity is missing or logically deleted. Otherwise nothing is
                        // listed, even if the local copy was edited, because the server has
                        // nothing newer.
                        if (clientRes.RevisionId == res.ModifiedOnRevisionId)
                        {
                            if (entity == null || (entity is ILogicalDeleteEntity && ((ILogicalDeleteEntity)entity).Deleted))
                            {
                                ri.IsNew = true;
                                ri.Action = "Added";
                                toUpdate.Add(ri);
                            }
                        }
                        else
                        {
                            // Revision ids differ, so the server has a newer version. If the local
                            // entity is unchanged it is simply replaced. If IsChangedForRepository
                            // reports local edits it goes to ToMerge. For example, a journal
                            // revision of "3", a server ModifiedOnRevisionId of "5" and a locally
                            // edited entity give the action "Need merge".
                            ri.IsUpdated = true;
                            ri.LocalRevisionId = clientRes.RevisionId;
                            if (!ModuleResource.IsChangedForRepository(entity))
                            {
                                ri.Action = "Updated";
                                toUpdate.Add(ri);
                            }
                            else
                            {
                                ri.Action = "Need merge";
                                toMerge.Add(ri);
                            }
                        }
                    }
                }

                // Deletion candidates are journal rows that were synced before (their revision id
                // is not empty) and whose id no longer appears in the server list. Rows with an
                // empty revision id are local additions that never reached the server, so they are
                // left out here.
                var localResources = clientResources.Where(local => !String.IsNullOrEmpty(local.RevisionId) && repositoryResources.All(r => r.Id != local.EntityId));
                foreach (ModuleResource r in localResources)
                {
                    Type type = TypeUtilities.FindTypeByFullName(r.TypeName);
                    IORMEntity entity = type == null ? null : orm.Fetch(type, r.EntityId);

                    ResourceCheckoutInfo ri = new ResourceCheckoutInfo
                    {
                        Id = r.EntityId,
                        LocalRevisionId = r.RevisionId,
                        IsDeleted = true,
                        TypeName = r.TypeName,
                        Name = r.EntityName,
                        Path = GetFolderPathByEntity(type, r.EntityId),
                        ShortTypeName = GetShortTypeNameByEntity(type, r.EntityId)
                    };
                    // Both branches add to ToDelete; only the Action text differs, so the user can
                    // see which deletions would discard local edits.
                    if (!ModuleResource.IsChangedForRepository(entity))
                    {
                        ri.Action = "Deleted";
                        toDelete.Add(ri);
                    }
                    else
                    {
                        ri.Action = "Deleted (local resource changed)";
                        toDelete.Add(ri);
                    }
                }

                return new CheckoutResources
                {
                    ToUpdate = toUpdate.ToArray(),
                    ToDelete = toDelete.ToArray(),
                    ToMerge = toMerge.ToArray()
                };
            }
            catch (Exception ex)
            {
                // The exception goes only to the log at Info level. The caller still gets a usable
                // object with empty arrays, never null lists.
                log.Info(ex);
                return new CheckoutResources
                {
                    ToUpdate = new ResourceCheckoutInfo[0],
                    ToDelete = new ResourceCheckoutInfo[0],
                    ToMerge = new ResourceCheckoutInfo[0]
                };
            }
        }
        #endregion

        #region Client Checkout

        /// <summary>
        /// Builds the marker file name from the resource id. Each character that
        /// Path.GetInvalidFileNameChars reports is replaced with a dot, and ".toImport" is
        /// appended. For example, an id of "folder/item" becomes "folder.item.toImport".
        /// </summary>
        private string GetImportFileName(ResourceCheckoutInfo resource)
        {
            return String.Format("{0}{1}",
                                 Path.GetInvalidFileNameChars().Aggregate(resource.Id,
                                                                          (current, c) =>
                                                                          current.Replace(c.ToString(),
                                                                                          ".")), ".toImport");
        }

        /// <summary>
        /// Marker content is Id, TypeName, ServerRevisionId and Name joined by pipes, in that
        /// order. The download job reads these files, so the field order is the contract between
        /// the two.
        /// </summary>
        private string GetImportFileContents(ResourceCheckoutInfo resource)
        {
            return string.Format("{0}|{1}|{2}|{3}", resource.Id, resource.TypeName, resource.ServerRevisionId, resource.Name);
        }

        /// <summary>
        /// Same sanitising as GetImportFileName, but with the ".toCheckIn" suffix used for upload
        /// markers in the history directory.
        /// </summary>
        private string GetExportFileName(ResourceCheckinInfo resource)
        {
            return String.Format("{0}{1}",
                                 Path.GetInvalidFileNameChars().Aggregate(resource.Id,
                                                                          (current, c) =>
                                                                          current.Replace(c.ToString(),
                                                                                          ".")), ".toCheckIn");
        }

        /// <summary>
        /// Upload marker content is Id, TypeName, Name, RevisionId and Path joined by pipes. This
        /// is a different field order from the import marker, so the two formats must not be mixed.
        /// </summary>
        private string GetExportFileContents(ResourceCheckinInfo resource)
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}", resource.Id, resource.TypeName, resource.Name, resource.RevisionId, resource.Path);
        }

        [UserCheck]
        public bool IsCheckoutCompleted(AbstractUserContext userContext, string importSessionId)
        {
            // Completion is tracked by the download job per import session id. ForceCheckout polls
            // this until it returns true.
            return CheckoutRepositoryResourcesJob.IsCheckoutCompleted(importSessionId);
        }

        [UserCheck]
        public CheckoutRepositoryResourcesStats GetCheckoutRepositoryResourcesStats(AbstractUserContext userContext, string importSessionId)
        {
            // Returns the download job's statistics for the given import session.
            return CheckoutRepositoryResourcesJob.GetCheckoutStatsForImportSession(importSessionId);
        }
        [UserCheck]
        public CheckoutRepositoryResourcesStats GetCheckoutRepositoryResourcesCounts(AbstractUserContext userContext, string importSessionId)
        {
            // Returns the download job's counts for the given import session.
            return CheckoutRepositoryResourcesJob.GetCheckoutCountsForImportSession(importSessionId);
        }

        [UserCheck]
        public void RetryCheckoutResources(AbstractUserContext userContext, string importSessionId, string moduleName, string branchName, AbstractRepositoryProxyAccessInfo accessInfo = null)
        {
            // Without explicit access info, a client access info is built from the configured
            // repository URL and the caller's context. GetURL throws when the service location is
            // not configured.
            if (accessInfo == null)
            {
                accessInfo = new RepositoryClientProxyAccessInfo(GetURL(), userContext);
            }

            try
            {
                CheckoutRepositoryResourcesJob.RetryCheckoutRepositoryResources(importSessionId, moduleName, branchName, accessInfo);
            }
            catch (Exception ex)
            {
                // Any failure from the retry is wrapped in a LoggedException with a fixed message;
                // the original is kept as the inner exception.
                throw new LoggedException("Error in RetryCheckoutResources", ex);
            }
        }

        [UserCheck]
        public string StartImportResourcesForCheckout(AbstractUserContext userContext, string destinationFolderId, string checkoutId)
        {
            // Resolves the stored session, computes what needs downloading for it, starts the
            // import, and saves the new import session id on the session row so that later steps
            // can be tied to this checkout.
            ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
            CheckoutSession session = orm.Fetch(checkoutId);
            if (session == null)
            {
                throw new BusinessRuleException("Invalid Checkout ID");
            }
            CheckoutResources cr = GetCheckoutResourcesForCheckout(userContext, checkoutId);
            session.importSessionId = StartImportResources(userContext, session.moduleName, session.branchName, destinationFolderId, cr);
            orm.Store(session);
            return session.importSessionId;
        }

        [UserCheck]
        public string StartImportResources(AbstractUserContext userContext, string moduleName, string branchName,
            string destinationFolderId, CheckoutResources resources, AbstractRepositoryProxyAccessInfo accessInfo = null)
        {
            // Starts an asynchronous download and returns the import session id at once. Callers
            // must poll IsCheckoutCompleted before adding issues or finishing the import.
            string importSessionId;
            if (accessInfo == null)
            {
                accessInfo = new RepositoryClientProxyAccessInfo(GetURL(), userContext);
            }

            try
            {
                // Order matters here: the import session must exist and have its destination
                // folder set before its import directory is looked up and the marker files are
                // written into it.
                importSessionId = ImportExportSteps.StartImportSession();
                ImportExportSteps.SetParentFolderId(importSessionId, destinationFolderId);
                string importDirectory = ImportExportSteps.GetImportDirectory(importSessionId);

                if (resources != null)
                {
                    // Only ToUpdate and ToMerge entries get marker files, so only they are
                    // downloaded. ToDelete entries are handled later by FinishImportResources.
                    if (resources.ToUpdate != null)
                    {
                        foreach (ResourceCheckoutInfo r in resources.ToUpdate)
                        {
                            string fileName = GetImportFileName(r);
                            string theFilePath = Path.Combine(importDirectory, fileName);
                            string contents = GetImportFileContents(r);
                            File.WriteAllText(theFilePath, contents);
                        }
                    }

                    if (resources.ToMerge != null)
                    {
                        foreach (ResourceCheckoutInfo r in resources.ToMerge)
                        {
                            string fileName = GetImportFileName(r);
                            string theFilePath = Path.Combine(importDirectory, fileName);
                            string contents = GetImportFileContents(r);
                            File.WriteAllText(theFilePath, contents);
                        }
                    }

                    // Start up 10 background threads
                    for (int i = 0; i < 10; i++)
                    {
                        // Ten background threads each call the same download job with the same
                        // session, module, branch and access info. An exception in a thread is
                        // only logged. Because IsBackground is set, these threads do not keep the
                        // process alive. With a null resources object no marker files are written
                        // and no threads start.
                        Thread t = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                using (ProfilerService.StartProfile(ProfilerType.Method, "Repository Download", "", 0))
                                    CheckoutRepositoryResourcesJob.CheckoutRepositoryResources(importSessionId, moduleName, branchName, accessInfo);
                            }
                            catch (Exception ex)
                            {
                                log.Info(ex);
                            }
                        }));
                        t.IsBackground = true;
                        t.Start();
                    }
                }
                // Returned before the worker threads finish.
                return importSessionId;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed marker-file write, is wrapped in a
                // LoggedException with the original as inner exception.
                throw new LoggedException("Error in StartImportResources", ex);
            }
        }

        [UserCheck]
        public void AddMergedIssues(AbstractUserContext userContext, string importSessionId, CheckoutResources resources)
        {
            // Must run after the download has completed, because the import session entities
            // produced by the download are searched by export id here.
            ImportSessionEntity[] importEntities = ImportExportSteps.GetImportSessionEntities(importSessionId);

            if (resources != null && resources.ToMerge != null)
            {
                // For each non-deleted merge entry that has an import entity, a merge issue is
                // added unless the entity already carries an ImportAbstractEntityValidationIssue.
                // Existing issues are kept and the new one appended, so calling this twice adds no
                // duplicate.
                foreach (ResourceCheckoutInfo res in resources.ToMerge.Where(r => !r.IsDeleted))
                {
                    ImportSessionEntity ent = importEntities.FirstOrDefault(e => e.DescriptionInfo.ExportDescription.Id == res.Id);
                    if (ent != null)
                    {
                        bool addMergeIssue;
                        List<ImportValidationIssue> importValidationIssues = new List<ImportValidationIssue>();

                        if (ArrayUtilities.IsEmpty(ent.Issues))
                        {
                            addMergeIssue = true;
                        }
                        else
                        {
                            addMergeIssue = ent.Issues.FirstOrDefault(i => i is ImportAbstractEntityValidationIssue) == null;
                            if (addMergeIssue)
                            {
                                importValidationIssues.AddRange(ent.Issues);
                            }
                        }
                        if (addMergeIssue)
                        {
                            string issueReason = res.IsDeleted
                                ? string.Format(@"The resource ""{0}"" was removed from Repository. You changed the local version of it.", res.Name)
                                : string.Format(@"There is a newer version of ""{0}"".", res.Name);

                            // OVERRIDE_IMPORT_ISSUE_ID marks the issue so that a resolution can be
                            // attached to it. FinishImportResources later looks for a
                            // KeepLocalVersionResolution on issues of this type to decide whether
                            // the local copy wins.
                            importValidationIssues.Add(new ImportAbstractEntityValidationIssue
                            {
                                ErrorResolution = null,
                                EntityName = res.Name,
                                Id = res.Id,
                                ShortTypeName = res.ShortTypeName,
                                TypeName = res.TypeName,
                                ModuleName = ent.DescriptionInfo.ExportDescription.ModuleName,
                                MissingItemId = ImportAbstractEntityValidationIssue.OVERRIDE_IMPORT_ISSUE_ID,
                                MissingItemName = string.Format(@"There is a newer version of ""{0}"".", res.Name),
                                Reason = issueReason
                            });
                            // The issue array is replaced as a whole with the kept issues plus the
                            // new merge issue.
                            ent.Issues = importValidationIssues.ToArray();
                        }
                    }
                }
                // Deleted merge entries that the download did not produce an entity for get a
                // synthetic RemovedSessionEntity with one removal issue, so the user can still
                // decide whether to keep the local copy.
                foreach (ResourceCheckoutInfo res in resources.ToMerge.Where(r => r.IsDeleted))
                {
                    if (importEntities.FirstOrDefault(en => en.DescriptionInfo.ExportDescription.Id == res.Id) == null)
                    {
                        var removedSessionEntity = new RemovedSessionEntity(importSessionId, new ExportDescriptionInfo
                        {
                            ExportDescription = new ExportDescription
                            {
                                Id = res.Id,
                                Name = res.Name,
                                TypeName = res.TypeName,
                                ShortTypeName = res.ShortTypeName
                            }
                        }, new[]
                         {
                             new RemoveEntityValidationIssue
                             {
                                 ErrorResolution = null, EntityName = res.Name, Id = res.Id, ShortTypeName = res.ShortTypeName, TypeName = res.TypeName,
                                 MissingItemId = RemoveEntityValidationIssue.REMOVE_ENTITY_ISSUE_ID,
                                 MissingItemName = res.Name,
                                 MissingItemTypeName = res.TypeName,
                                 MissingItemShortTypeName = res.ShortTypeName,
                                 Reason = string.Format(@"The resource ""{0}"" was removed from Repository. The local version of it was changed.", res.Name)
                             }
                         });
                        // Added one entity at a time, unlike AddRemovedIssues, which collects its
                        // entities and adds them in one call.
                        ImportExportSteps.AddExtraEntities(importSessionId, new ImportSessionEntity[] { removedSessionEntity });
                    }
                }
            }
        }

        [UserCheck]
        public void AddRemovedIssues(AbstractUserContext userContext, string importSessionId, CheckoutResources resources)
        {
            // Collects removal entities for ToDelete entries whose deletion is blocked and adds
            // them to the import session in one batch at the end.
            ImportSessionEntity[] importEntities = ImportExportSteps.GetImportSessionEntities(importSessionId);

            List<ImportSessionEntity> sessionEntities = new List<ImportSessionEntity>();
            if (resources != null && resources.ToDelete != null)
            {
                DynamicORM orm = new DynamicORM();
                // All ids in the delete list are registered with DefinedDataStructure before any
                // per-resource check runs.
                DefinedDataStructure.AddEntitiesBeingDeleted(resources.ToDelete.Select(res => res.Id).ToArray());
                foreach (ResourceCheckoutInfo res in resources.ToDelete)
                {
                    Type type = TypeUtilities.FindTypeByFullName(res.TypeName);
                    // Resources whose type cannot be resolved, or whose entity is not found, get
                    // no issue and are deleted later without asking.
                    IORMEntity entity = type == null ? null : orm.Fetch(type, res.Id, false);
                    if (entity != null)
                    {
                        bool canDelete = true;
                        string reason = String.Empty;
                        // For data structures and enum types, a BusinessRuleException from the
                        // deletion check blocks the deletion and its message becomes the reason.
                        // Any other exception from that check is swallowed and leaves the deletion
                        // allowed.
                        if (entity is DefinedDataStructure || entity is EnumDataType)
                        {
                            try
                            {
                                (entity as DefinedDataStructure).CheckIfDataStructureCanBeDeleted();
                            }
                            catch (Exception ex)
                            {
                                if (ex is BusinessRuleException)
                                {
                                    canDelete = false;
                                    reason = ex.Message;
                                }
                            }
                        }
                        // ResourceDependencyHelper returns messages describing what depends on
                        // this resource, with the rest of the delete list passed in; a null result
                        // counts as none. Any dependency blocks the deletion.
                        string[] deps = ResourceDependencyHelper.CanDelete(res, resources.ToDelete) ?? new string[0];
                        if (deps.Length > 0)
                        {
                            canDelete = false;
                        }
                        else if (ModuleResource.IsChangedForRepository(entity))
                        {
                            deps = new[] { "Resource was changed since last checkin/checkout" };
                            canDelete = false;
                        }

                        // An entity is only added when deletion is blocked and the import session
                        // has no entity with this id yet, so an id never appears twice.
                        if (!canDelete && importEntities.FirstOrDefault(en => en.DescriptionInfo.ExportDescription.Id == res.Id) == null)
                        {
                            var removedSessionEntity = new RemovedSessionEntity(importSessionId, new ExportDescriptionInfo
                            {
                                ExportDescription = new ExportDescription
                                {
                                    Id = res.Id,
                                    Name = res.Name,
                                    TypeName = res.TypeName,
                                    ShortTypeName = res.ShortTypeName
                                }
                            }, new ImportValidationIssue[]{});

                            // The data-structure reason, when present, becomes the first issue;
                            // side-effect issues are appended after it.
                            if (!String.IsNullOrEmpty(reason))
                            {
                                removedSessionEntity.Issues = new ImportValidationIssue[]
                                    {
                                        new RemoveEntityValidationIssue
                                        {
                                            ErrorResolution = null,
                                            EntityName = res.Name,
                                            Id = res.Id,
                                            ShortTypeName = res.ShortTypeName,
                                            TypeName = res.TypeName,
                                            MissingItemId = RemoveEntityValidationIssue.REMOVE_ENTITY_ISSUE_ID,
                                            MissingItemName = res.Name,
                                            MissingItemTypeName = res.TypeName,
                                            MissingItemShortTypeName = res.ShortTypeName,
                                            Reason = reason
                                        }
                                    };
                            }

                            //Loop here over all sideeffect issues
                            if (deps.Length > 0)
                            {
                                // Each dependency message becomes a DeletionSideEffectIssue whose
                                // MissingItemId is REMOVE_ENTITY_ISSUE_ID followed by a counter
                                // starting at 1. For example, two dependency messages give the
                                // suffixes "1" and "2", so each issue can be resolved separately.
                                List<ImportValidationIssue> s = new List<ImportValidationIssue>(removedSessionEntity.Issues);
                                int cnt = 1;
                                foreach (string dep in deps)
                                {
                                    s.Add( new DeletionSideEffectIssue
                                    {
                                        ErrorResolution = null,
                                        EntityName = res.Name,
                                        Id = res.Id,
                                        ShortTypeName = res.ShortTypeName,
                                        TypeName = res.TypeName,
                                        MissingItemId = RemoveEntityValidationIssue.REMOVE_ENTITY_ISSUE_ID + (cnt).ToString(),
                                        MissingItemName = res.Name,
                                        MissingItemTypeName = res.TypeName,
                                        MissingItemShortTypeName = res.ShortTypeName,
                                        Reason = dep
                                    });
                                    cnt++;
                                }

                                removedSessionEntity.Issues = s.ToArray();
                            }
                            sessionEntities.Add(removedSessionEntity);
                        }
                    }
                }
                // Nothing is sent to the import session when no deletion was blocked.
                if (sessionEntities.Count > 0)
                {
                    ImportExportSteps.AddExtraEntities(importSessionId, sessionEntities.ToArray());
                }
            }
        }

        [UserCheck]
        public ImportResult FinishImportResourcesForCheckout(AbstractUserContext userContext, string checkoutId,
            string importSessionId)
        {
            // Reloads the checkout session and recomputes its lists from the server and the
            // journal, so the lists used here reflect the current state and not the ones computed
            // when the import started.
            ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
            CheckoutSession session = orm.Fetch(checkoutId);
            if (session == null)
            {
                throw new BusinessRuleException("Invalid Checkout ID");
            }
            CheckoutResources cr = GetCheckoutResourcesForCheckout(userContext, checkoutId);
            ImportSessionEntity[] importEntities = ImportExportSteps.GetImportSessionEntities(importSessionId);
            // Only update and merge entries that have an import entity without a skip resolution
            // are kept, so items the user skipped are neither imported nor journaled. ToDelete is
            // passed on unchanged.
            cr.ToUpdate = cr.ToUpdate.Where(r => importEntities.Any(ent => ent.DescriptionInfo.ExportDescription.Id == r.Id && !ent.HasSkipResolution)).ToArray();
            cr.ToMerge = cr.ToMerge.Where(r => importEntities.Any(ent => ent.DescriptionInfo.ExportDescription.Id == r.Id && !ent.HasSkipResolution)).ToArray();

            // The session's destinationDirectory value is passed as the destination folder id of
            // the result.
            return FinishImportResources(userContext, importSessionId, session.moduleName, session.branchName, session.destinationDirectory, cr);
        }

        [UserCheck]
        public ImportResult FinishImportResources(AbstractUserContext userContext, string importSessionId,
            string moduleName, string branchName, string destinationFolderId, CheckoutResources resources)
        {
            try
            {
                // This flag stays set for the whole finish, including the deletions and the
                // import, and the finally block always clears it.
                ObjectsImporter.IsInImportSession = true;

                // Turns the user's resolutions into flags on the lists. A
                // KeepLocalVersionResolution on a removal issue, a merge issue or a deletion
                // side-effect issue sets UseLocalVersion on the matching entry, which later stops
                // that entry from being deleted or overwritten.
                ImportValidationIssue[] issues = ImportExportSteps.GetImportValidationIssues(importSessionId);
                foreach (ImportValidationIssue issue in issues)
                {
                    //for RemoveEntityValidationIssue set the UseLocalVersion=true 
                    if (issue is RemoveEntityValidationIssue && issue.ErrorResolution is KeepLocalVersionResolution)
                    {
                        // Removal issues can belong to a ToDelete entry or to a deleted ToMerge
                        // entry, so both are searched and the first entry with this id is flagged.
                        ResourceCheckoutInfo currentresourceInfo = resources.ToDelete.Concat(resources.ToMerge.Where(r => r.IsDeleted)).FirstOrDefault(r => r.Id == issue.Id);
                        if (currentresourceInfo != null)
                        {
                            currentresourceInfo.UseLocalVersion = true;
                        }
                    }
                    if (issue is ImportAbstractEntityValidationIssue && issue.ErrorResolution is KeepLocalVersionResolution)
                    {
                        ResourceCheckoutInfo currentresourceInfo = resources.ToMerge.FirstOrDefault(r => r.Id == issue.Id);
                        if (currentresourceInfo != null)
                        {
                            currentresourceInfo.UseLocalVersion = true;
                        }
                    }
                    if (issue is DeletionSideEffectIssue && issue.ErrorResolution is KeepLocalVersionResolution)
                    {
                        ResourceCheckoutInfo currentresourceInfo = resources.ToDelete.FirstOrDefault(r => r.Id == issue.Id);
                        if (currentresourceInfo != null)
                        {
                            currentresourceInfo.UseLocalVersion = true;
                        }
                    }
                }

                var orm = new ORM<ModuleResource>();
                List<string> errors = new List<string>();
                // This query is evaluated lazily, at the ToArray call below. The resolution loop
                // above must therefore run first, because the Where clause reads UseLocalVersion.
                var entityIdsToExclude = resources.ToDelete.Concat(
                    resources.ToMerge.Where(r => r.IsDeleted)).Where(r => !r.UseLocalVersion).Select(res => res.Id);
                DefinedDataStructure.AddEntitiesBeingDeleted(entityIdsToExclude.ToArray());
                // Code bucket compilation is turned off during the deletes and turned back on
                // after the loop, so data structures are rebuilt at most once, below, and not once
                // per deleted item.
                ResourcesDirectoriesHelper.DoNotCompileCodeBuckets = true;
                bool rebuildDataStructures = false;
                foreach (ResourceCheckoutInfo res in resources.ToDelete.Concat(resources.ToMerge.Where(r => r.IsDeleted)).Where(r => !r.UseLocalVersion))
                {
                    try
                    {
                        var orm1 = new DynamicORM();
                        Type t = TypeUtilities.FindTypeByFullName(res.TypeName);
                        // Deleting any DefinedDataStructure subtype or an EnumDataType marks the
                        // data structure code buckets for one rebuild after all deletes.
                        if (typeof(DefinedDataStructure).IsAssignableFrom(t) || t == typeof(EnumDataType))
                        {
                            rebuildDataStructures = true;
                        }
                        // A type that cannot be resolved skips the entity delete and the CSV log
                        // line, but the journal row below is still removed.
                        if (t != null)
                        {
                            orm1.Delete(t, res.Id);
                            LogDeleteAction(importSessionId, $"{res.Id},\"{res.Name}\",{res.TypeName},{res.ShortTypeName}");
                        }

                        // The journal row is removed by module name and entity id. An exception
                        // for one resource is recorded as "Error:" plus its message and the loop
                        // moves on to the next.
                        orm.Delete(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName), new FieldWhereCondition("entity_id", QueryMatchType.Equals, res.Id));
                    }
                    catch (Exception ex)
                    {
                        errors.Add($"Error:{ex.Message}");
                    }
                }
                ResourcesDirectoriesHelper.DoNotCompileCodeBuckets = false;

                string[] importErrors = new string[0];
                try
                {
                    // The rebuild runs before the import is finished. A failure in either is
                    // collected as an error and does not stop the journal update that follows.
                    if (rebuildDataStructures)
                    {
                        DataStructureService.UpdateDataStructureCodeBuckets();
                    }
                    importErrors = ImportExportSteps.FinishImportAndGetErrorList(importSessionId);
                }
                catch (Exception ex)
                {
                    errors.Add($"Error:{ex.Message}");
                }

                // One timestamp is used for every journal row touched by this finish.
                DateTime date = DateUtilities.FastNow();
                // Journal rows are written for all updates, for merges that were not deletions or
                // were kept locally, and for deletions the user chose to keep.
                foreach (ResourceCheckoutInfo res in resources.ToUpdate.Concat(resources.ToMerge.Where(r => !r.IsDeleted || r.UseLocalVersion)).Concat(resources.ToDelete.Where(r => r.UseLocalVersion)))
                {
                    var needStore = false;

                    var moduleResource = orm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName), new FieldWhereCondition("entity_id", QueryMatchType.Equals, res.Id)).FirstOrDefault();
                    if (moduleResource == null)
                    {
                        // Rows created here are stored in full. Existing rows are written below
                        // with only the three listed columns.
                        moduleResource = new ModuleResource { Type = ResourceType.ImportObject, ModuleName = moduleName, EntityId = res.Id, TypeName = res.TypeName, EntityName = res.Name };
                        needStore = true;
                    }

                    if (String.IsNullOrEmpty(moduleResource.EntityName))
                    {
                        moduleResource.EntityName = res.Name;
                    }
                    // For ToDelete entries built by GetCheckoutResources, ServerRevisionId is
                    // never set. A kept-local deletion therefore leaves the row without a revision
                    // id, and GetCheckinInfos will then list that entity as new.
                    moduleResource.RevisionId = res.ServerRevisionId;
                    // The download date is only updated when the server version was actually
                    // applied.
                    if (!res.UseLocalVersion)
                    {
                        moduleResource.LastDateDownload = date;
                    }

                    // Only create a new object in the database if it doesn't exist
                    if (needStore)
                    {
                        moduleResource.Store();
                    }
                    else
                    {
                        orm.Store(moduleResource, false, false, "revision_id", "last_date_download", "entity_name");
                    }
                }

                // The newest server revision among the applied changes becomes the revision
                // recorded for this checkout. When the lists are empty, nothing is logged and the
                // ModuleClientInfo row is left as it was.
                IEnumerable<ResourceCheckoutInfo> latest = resources.ToDelete.Concat(resources.ToUpdate).Concat(resources.ToMerge.Where(r => !r.UseLocalVersion)).ToArray();
                if (latest.Any())
                {
                    // Ordering uses RevisionComparer and not plain string order, and First takes
                    // the top entry after the descending sort.
                    ResourceCheckoutInfo newest = latest.OrderByDescending(r => r.ServerRevisionId, new RevisionComparer()).First();
                    RepositoryActionsLog repositoryActions = new RepositoryActionsLog
                    {
                        ModuleName = moduleName,
                        BranchName = branchName,
                        RevisionId = newest.ServerRevisionId,
                        Date = DateUtilities.FastNow(),
                        Action = "Checkout",
                        UserEmail = userContext.GetAccount().EmailAddress
                    };
                    repositoryActions.Store();
                    // Also updates the per-module client row, with branch, checkout date and
                    // revision, from this log entry.
                    StoreModuleInfo(repositoryActions);
                }

                // Import errors are listed after any deletion or rebuild errors.
                errors.AddRange(importErrors);

                // The result is Imported even when the error list is not empty; ForceCheckout only
                // cancels the checkout when the result differs from Imported.
                return new ImportResult(ImportResults.Imported, destinationFolderId, errors.ToArray());
            }
            catch (Exception ex)
            {
                // Only an exception outside the per-step handlers reaches here. It is reported as
                // ImportedNeedsRestart with its message.
                log.Info(ex);
                return new ImportResult(ImportResults.ImportedNeedsRestart, destinationFolderId, new string[] { ex.Message });
            }
            finally
            {
                ObjectsImporter.IsInImportSession = false;
            }
        }

        /// <summary>
        /// Appends one line to DeletedResourcesLog.csv in the import session's directory, creating
        /// the file if needed. FinishImportResources writes the line as id, quoted name, type name
        /// and short type name. A failure to write is only logged.
        /// </summary>
        internal void LogDeleteAction(string importSessionId, string logEntry)
        {
            string logFileName = Path.Combine(ImportExportSteps.GetImportDirectory(importSessionId), "DeletedResourcesLog.csv");
            try
            {
                StreamWriter sw = File.AppendText(logFileName);
                sw.WriteLine(logEntry);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                log.Info(ex, $"Error writing to import log file {logFileName}");
            }
        }
        /// <summary>
        /// Keeps one ModuleClientInfo row per module name, whatever the branch. Each call
        /// overwrites the branch and revision. The action "Checkout" sets the last checkout date;
        /// any other action sets the last checkin date.
        /// </summary>
        internal static void StoreModuleInfo(RepositoryActionsLog repositoryActions)
        {
            ORM<ModuleClientInfo> orm = new ORM<ModuleClientInfo>();
            ModuleClientInfo clientInfo = orm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, repositoryActions.ModuleName)).FirstOrDefault();
            if (clientInfo == null)
            {
                clientInfo = new ModuleClientInfo { ModuleName = repositoryActions.ModuleName };
            }
            clientInfo.BranchName = repositoryActions.BranchName;
            if (repositoryActions.Action == "Checkout")
            {
                clientInfo.LastCheckoutDate = repositoryActions.Date;
            }
            else
            {
                clientInfo.LastCheckinDate = repositoryActions.Date;
            }
            clientInfo.RevisionId = repositoryActions.RevisionId;
            clientInfo.Store();
        }

        /// <summary>
        /// With explicit access info, its own user context and proxy are used in place of the
        /// cached static Proxy. A null revisionId means the branch tip. The server's checkout id
        /// becomes the key of the local CheckoutSession row.
        /// </summary>
        public string StartCheckout(AbstractUserContext context, string moduleName, string branchName, string revisionId = null, AbstractRepositoryProxyAccessInfo accessInfo = null)
        {

            if (accessInfo == null)
            {
                accessInfo = new RepositoryClientProxyAccessInfo(GetURL(), context);
            }

            AbstractUserContext userContext = accessInfo.GetUserContext();
            IDesignerRepositoryService proxy = accessInfo.GetProxy();
            try
            {
                string checkoutId = proxy.StartCheckout(userContext, GetClientSessionInfo(), moduleName, branchName, revisionId);
                CheckoutSession session = new CheckoutSession
                {
                    checkoutId = checkoutId,
                    moduleName = moduleName,
                    branchName = branchName,
                    revisionId = revisionId
                };
                ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
                orm.Store(session);
                return checkoutId;
            }
            catch (Exception ex)
            {
                // Known server errors are recognised by a case-insensitive substring of the inner
                // exception message and rethrown as BusinessRuleException with a readable text.
                // For example, an inner message containing "does not exist in project" becomes
                // "Branch X does not exist in project Y.". Anything else is wrapped in a
                // LoggedException.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException.Message.Contains("does not exist in the repository",
                            StringComparison.OrdinalIgnoreCase))
                            throw new BusinessRuleException("A project with name " + moduleName +
                                                            " does not exist in the repository");
                        if (ex.InnerException.Message.Contains("does not exist in project",
                            StringComparison.OrdinalIgnoreCase))
                            throw new BusinessRuleException("Branch " + branchName + " does not exist in project " + moduleName + ".");
                        if (ex.InnerException.Message.Contains("does not exist in branch",
                            StringComparison.OrdinalIgnoreCase))
                            throw new BusinessRuleException("Revision Id " + revisionId + " does not exist in branch " +
                                                            branchName + " of project " + moduleName + ".");
                    }
                }
                throw new LoggedException("Error in StartCheckout", ex);
            }
        }

        /// <summary>
        /// Always uses the cached static Proxy. The date is stored on the session, so
        /// GetCheckoutResourcesForCheckout later asks for the date-based file list.
        /// </summary>
        public string StartCheckoutofDate(AbstractUserContext context, string moduleName, string branchName, DateTime date)
        {
            try
            {
                AbstractUserContext userContext = GetRepositoryUserContext(context);
                string checkoutId = Proxy.StartCheckoutOfDate(userContext, GetClientSessionInfo(), moduleName, branchName, date);
                CheckoutSession session = new CheckoutSession
                {
                    checkoutId = checkoutId,
                    moduleName = moduleName,
                    branchName = branchName,
                    asOfDate = date
                };
                ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
                orm.Store(session);
                return checkoutId;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error in StartCheckoutofDate", ex);
            }
        }

        /// <summary>
        /// The server commit happens first. The local session row is deleted only after it
        /// succeeds, so a failed commit leaves the row in place.
        /// </summary>
        public void CommitCheckout(AbstractUserContext context, string checkoutId, AbstractRepositoryProxyAccessInfo accessInfo = null)
        {

            if (accessInfo == null)
            {
                accessInfo = new RepositoryClientProxyAccessInfo(GetURL(), context);
            }

            AbstractUserContext userContext = accessInfo.GetUserContext();
            IDesignerRepositoryService proxy = accessInfo.GetProxy();
            try
            {
                proxy.CommitCheckout(userContext, checkoutId);
                ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
                CheckoutSession session = orm.Fetch(checkoutId);
                if (session != null)
                {
                    orm.Delete(session);
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error in CommitCheckout", ex);
            }
        }

        /// <summary>
        /// The error message is passed to the server with the cancel. As with commit, the local
        /// session row is removed only after the server call succeeds.
        /// </summary>
        public void CancelCheckout(AbstractUserContext context, string checkoutId, string errorMessage, AbstractRepositoryProxyAccessInfo accessInfo = null)
        {
            if (accessInfo == null)
            {
                accessInfo = new RepositoryClientProxyAccessInfo(GetURL(), context);
            }

            AbstractUserContext userContext = accessInfo.GetUserContext();
            IDesignerRepositoryService proxy = accessInfo.GetProxy();

            try
            {
                proxy.CancelCheckout(userContext, checkoutId, errorMessage);
                ORM<CheckoutSession> orm = new ORM<CheckoutSession>();
                CheckoutSession session = orm.Fetch(checkoutId);
                if (session != null)
                {
                    orm.Delete(session);
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error in CancelCheckout", ex);
            }
        }

        /// <summary>
        /// Runs a whole checkout without user interaction: download, automatic issue resolution,
        /// finish, and then commit or cancel. An empty or missing remote file list returns a
        /// default ImportResult and starts no server checkout.
        /// </summary>
        public ImportResult ForceCheckout(AbstractUserContext userContext, string moduleName, string branchName,
            string destinationFolderId, string revision = "")
        {
            ModuleInfoFile[] resources = String.IsNullOrEmpty(revision)
                ? GetInfoFiles(userContext, moduleName, branchName)
                : GetInfoFilesByRevision(userContext, moduleName, branchName, revision);
            if (resources == null || resources.Length == 0)
            {
                return new ImportResult();
            }
            ImportResult res = new ImportResult();
            // Opens the server checkout session that is committed or cancelled at the end of this
            // method.
            string checkoutId = StartCheckout(userContext, moduleName, branchName, null);
            try
            {
                CheckoutResources cr = GetCheckoutResources(userContext, moduleName, resources);
                string importSessionId = StartImportResources(userContext, moduleName, branchName, destinationFolderId, cr);
                // Polls every two seconds until the download job reports the session complete;
                // there is no timeout.
                bool completed = IsCheckoutCompleted(userContext, importSessionId);
                while (!completed)
                {
                    Thread.Sleep(2000);
                    completed = IsCheckoutCompleted(userContext, importSessionId);
                }
                // Issues can only be added once the download has produced its import entities,
                // which is why this follows the polling loop.
                AddMergedIssues(userContext, importSessionId, cr);
                AddRemovedIssues(userContext, importSessionId, cr);

                ImportValidationIssue[] issues = ImportExportSteps.GetImportValidationIssues(importSessionId);
                // Resolves every issue automatically: a missing folder moves the item into the
                // destination folder, a merge issue takes the server version, a removal issue
                // keeps the local copy, and any other issue is ignored.
                foreach (ImportValidationIssue issue in issues)
                {
                    ImportSessionResolution r = null;
                    if (issue is FolderMissingForEntityIssue || issue is FolderMissingForFolderIssue)
                    {
                        r = new ChangeFolderResolution { NewFolderId = destinationFolderId };
                    }
                    else if (issue is ImportAbstractEntityValidationIssue)
                    {
                        r = new OverrideImportResolution();
                    }
                    else if (issue is RemoveEntityValidationIssue)
                    {
                        r = new KeepLocalVersionResolution();
                    }
                    else
                    {
                        r = new IgnoreImportResolution();
                    }
                    if (r != null)
                    {
                        ImportExportSteps.ResolveIssue(importSessionId, issue.Id, issue.MissingItemId, r, false);
                    }
                }
                res = FinishImportResources(userContext, importSessionId, moduleName, branchName, destinationFolderId, cr);
                // A result other than Imported cancels the server checkout, with the joined error
                // texts as the message, and is returned as is.
                if (res.Result != ImportResults.Imported)
                {
                    CancelCheckout(userContext, checkoutId, String.Join("; ", res.Errors ?? new string[0]), null);
                    return res;
                }
                // Reaching this point commits the server checkout; the session row is removed by
                // CommitCheckout.
                CommitCheckout(userContext, checkoutId, null);
                res.Result = ImportResults.Imported;
            }
            catch (Exception ex)
            {
                // Any exception cancels the server checkout with its message and is reported as
                // ImportedNeedsRestart.
                log.Info(ex);
                res.Errors = new[] { ex.Message };
                res.Result = ImportResults.ImportedNeedsRestart;
                CancelCheckout(userContext, checkoutId, ex.Message, null);
                checkoutId = null;
            }
            return res;
        }

        #endregion

        #region Export

        /// <summary>
        /// Gets the module data for an entire folder without actually adding it to the module. 
        /// This is used for checkin on the client where we need to see what would be exported before adding and calculating anything
        /// else that needs to be added to the module.
        /// NOTE: This is not used for checking in the module data. it is just for info about whats actually being exported. 
        /// It will be passed to CheckinModuleData
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="moduleName"></param>
        /// <param name="folderId"></param>
        /// <param name="includeSubFolders"></param>
        /// <param name="excludeHistoryFolders"></param>
        /// <param name="excludeHiddenItems"></param>
        /// <returns></returns>
        [UserCheck]
        public ExportModuleData[] GetModuleDataForFolder(AbstractUserContext userContext, string moduleName, string folderId, bool includeSubFolders = true,
                                                bool excludeHistoryFolders = true, bool excludeHiddenItems = true)
        {
            // Passes all options straight through to the export step for the folder; the module is
            // not changed here.
            return ImportExportSteps.GetExportDataForFolder(folderId, moduleName, includeSubFolders, excludeHistoryFolders, excludeHiddenItems, true);
        }

        /// <summary>
        /// this get the resource information for a module based on all resources locally known instead of checking the file system for resources
        /// This is more reliable as it uses what the client has downloaded to determine the potential checkin list. This also accounts for the item being
        /// deleted and what folder it is in and what changed about it.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public ResourceCheckinInfo[] GetCheckinInfos(AbstractUserContext userContext, string moduleName, string branchName)
        {
            // Builds the checkin list from the local journal. Each row becomes a new, updated or
            // deleted entry according to whether it has a revision id, whether the entity still
            // exists, whether it is logically deleted and whether it was changed.
            var orm = new DynamicORM();
            List<ResourceCheckinInfo> res = new List<ResourceCheckinInfo>();
            var moduleOrm = new ORM<ModuleResource>();
            ModuleResource[] localResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));

            if (ArrayUtilities.IsEmpty(localResources))
            {
                return new ResourceCheckinInfo[0];
            }

            // Settings are read once, and their exclusion flags apply to every row in this call.
            DesignerRepositorySettings settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();

            //add check for Generated Structures
            List<string> jsonStructureIds = null;
           

            foreach (var localResource in localResources)
            {
                // Rows without an entity id or a type name are skipped entirely.
                if (localResource.EntityId != null && localResource.TypeName != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(localResource.TypeName);
                    IORMEntity entity = type == null
                                            ? null
                                            : orm.Fetch(type, localResource.EntityId);
                    string shortTypeName = type == null ? "" : type.Name;
                    // The fallback name joins the short type name and the id with an underscore.
                    // For example, type name "Flow" and id "abc" give "Flow_abc".
                    string entityName = localResource.EntityName ??
                                        string.Format("{0}_{1}", shortTypeName, localResource.EntityId);

                    // With unit tests excluded, rows are skipped by id suffix or by the unit test
                    // type name, so they never show in the checkin list.
                    if (settings.ExcludeUnitTestsFromRepository
                        && (localResource.EntityId.EndsWith(".unittestfolder") ||
                            localResource.EntityId.EndsWith("-UnitTests") ||
                            localResource.EntityId.EndsWith(".unit_test_rule") ||
                                localResource.TypeName.Equals("TorveNor.Design.Flow.Service.Debugging.UnitTest")))
                    {
                        continue;
                    }
                    if (settings.ExcludeGeneratedDataStructuresFromRepository) 
                    {
                        // Only SimpleDataStructure and SimpleFlowStructure rows are tested. They
                        // are excluded when any JsonDataStructure or JsonSchemaDataStructure lists
                        // their id among its defined structure ids.
                        if (localResource.TypeName.Equals("TorveNor.Design.DataStructure.SimpleDataStructure") || localResource.TypeName.Equals("TorveNor.Design.DataStructure.SimpleFlowStructure"))
                        {
                            if(jsonStructureIds == null)
                            {
                                jsonStructureIds = new List<string>();
                                ORM<JsonDataStructure> ormJson = new ORM<JsonDataStructure>();
                                var jsonDataStructures = ormJson.Fetch(false); 
                                foreach(var jsonDataStructure in jsonDataStructures)
                                {
                                    if(jsonDataStructure.DefinedDataStructureIds !=null && jsonDataStructure.DefinedDataStructureIds.Length > 0)
                                    {
                                        jsonStructureIds.AddRange(jsonDataStructure.DefinedDataStructureIds);
                                    }
                                }
                                ORM<JsonSchemaDataStructure> ormSchema = new ORM<JsonSchemaDataStructure>();
                                var schemaDataStructures = ormSchema.Fetch(false);
                                foreach (var jsonDataStructure in schemaDataStructures)
                                {
                                    if (jsonDataStructure.DefinedDataStructureIDs != null && jsonDataStructure.DefinedDataStructureIDs.Length > 0){
                                        jsonStructureIds.AddRange(jsonDataStructure.DefinedDataStructureIDs);
                                    }
                                }
                            }//if we have found this localResource is generated data
                            if (jsonStructureIds.Contains(localResource.EntityId)) {
                                continue;// generated structures are not shown in the check-in list
                            }
                        }
                    }
                    // A missing entity is a local deletion. It is only reported when the row has a
                    // revision id, because an entity that never reached the server has nothing to
                    // delete there.
                    if (entity == null)
                    {
                        if (!String.IsNullOrEmpty(localResource.RevisionId))
                        {
                            // It was deleted locally. If this is empty we could just remove it from the repository full stop as it was checked in and
                            // not checked back out
                            res.Add(new ResourceCheckinInfo { Id = localResource.EntityId, Name = entityName, TypeName = localResource.TypeName, ShortTypeName = shortTypeName, IsDeleted = true, Path = "", ModuleName = moduleName, BranchName = branchName });
                        }
                    }
                    else
                    {
                        bool deleted = false;
                        System.Nullable<DateTime> modifyDate;
                        modifyDate = null;
                        string modifyBy = "";
                        // Who and when come from the entity, from its delete info if logically
                        // deleted, or from the first AbstractEntity that depends on it; see
                        // GetWhoWhenModifiedEntity.
                        GetWhoWhenModifiedEntity(type, localResource.EntityId, out modifyBy, out modifyDate, true);

                        //Update the shortTypeName as it may have changed to the interface object now
                        if (entity is AbstractEntity)
                        {
                            AbstractEntity en = (AbstractEntity)(object)entity;
                            shortTypeName = en.GetEntityShortName();
                            entityName= en.EntityName;
                        }
                        // The path is looked up with deleted entities excluded, since
                        // includeDeleted keeps its default value of false.
                        string path = GetFolderPathByEntity(type, localResource.EntityId);
                        if (entity is ILogicalDeleteEntity)
                        {
                            deleted = ((ILogicalDeleteEntity)(object)entity).Deleted;
                        }
                        // A row without a revision id is a local addition. It is sent as new
                        // unless it is already logically deleted, in which case nothing is sent.
                        if (String.IsNullOrEmpty(localResource.RevisionId))
                        {
                            // Wasn't committed before. May have been deleted or added or changed or nothing
                            if (!deleted)
                            {
                                res.Add(new ResourceCheckinInfo { Id = localResource.EntityId, Name = entityName, TypeName = localResource.TypeName, ShortTypeName = shortTypeName, IsNew = true, Path = path, ModifiedBy = modifyBy, ModifiedDate = modifyDate, ModuleName = moduleName, BranchName = branchName
                                });
                            }
                        }
                        else
                        {
                            // A synced, logically deleted entity becomes a server deletion.
                            if (deleted)
                            {
                                res.Add(new ResourceCheckinInfo { Id = localResource.EntityId, Name = entityName, TypeName = localResource.TypeName, ShortTypeName = shortTypeName, IsDeleted = true, Path = path, ModifiedBy = modifyBy, ModifiedDate = modifyDate, ModuleName = moduleName, BranchName = branchName
                                });
                            }
                            else
                            {
                                // A synced entity that still exists is only listed when
                                // IsChangedForRepository reports local edits; otherwise it is left
                                // out.
                                if (ModuleResource.IsChangedForRepository(entity))
                                {
                                    res.Add(new ResourceCheckinInfo
                                    {
                                        Id = localResource.EntityId,
                                        Name = entityName,
                                        TypeName = localResource.TypeName,
                                        ShortTypeName = shortTypeName,
                                        IsUpdated = true,
                                        RevisionId = localResource.RevisionId,
                                        Path = path,
                                        ModifiedBy = modifyBy,
                                        ModifiedDate = modifyDate,
                                        ModuleName = moduleName,
                                        BranchName = branchName
                                    });
                                }
                            }
                        }
                    }
                }
            }
            // OrderBy is stable, so entries with the same Action keep their journal order.
            return res.OrderBy(info => info.Action).ToArray();
        }
        /// <summary>
        /// this get the resource types and their counts information for a module based on all resources locally known instead of checking the file system for resources
        /// This is more reliable as it uses what the client has downloaded to determine the potential checkin list. This also accounts for the item being
        /// deleted or changed.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public CheckinTypeStats GetCheckinInfoStats(AbstractUserContext userContext, string moduleName, string branchName)
        {
            // Counts the same cases GetCheckinInfos lists, grouped by short type name, without
            // building the full entries. Generated data structure exclusion is not applied here.
            // For example, three changed rows whose short name is "Flow" give one statistic with
            // Count 3 and add 3 to Total.
            var orm = new DynamicORM();
            CheckinTypeStats stats = new CheckinTypeStats() { TypeStats = new CheckinTypeStatistic[0] };

            Dictionary<string, CheckinTypeStatistic> typeStats = new Dictionary<string, CheckinTypeStatistic>();

            var moduleOrm = new ORM<ModuleResource>();
            ModuleResource[] localResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));

            // An empty journal returns a stats object with an empty TypeStats array and the
            // default Total, not null.
            if (ArrayUtilities.IsEmpty(localResources))
            {
                return stats;
            }

            DesignerRepositorySettings settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();

            foreach (ModuleResource localResource in localResources)
            {
                if (localResource.EntityId != null && localResource.TypeName != null)
                {
                    // A type name that does not resolve gives a null entity and an empty short
                    // name, so such rows are counted under the "" key.
                    Type type = TypeUtilities.FindTypeByFullName(localResource.TypeName);
                    IORMEntity entity = type == null
                                            ? null
                                            : orm.Fetch(type, localResource.EntityId);
                    string shortTypeName = type == null ? "" : type.Name;

                    if (settings.ExcludeUnitTestsFromRepository
                        && (localResource.EntityId.EndsWith(".unittestfolder") ||
                            localResource.EntityId.EndsWith("-UnitTests") ||
                            localResource.EntityId.EndsWith(".unit_test_rule") ||
                                localResource.TypeName.Equals("TorveNor.Design.Flow.Service.Debugging.UnitTest")))
                    {
                        continue;
                    }

                    if (entity == null)
                    {
                        if (!String.IsNullOrEmpty(localResource.RevisionId))
                        {
                            // It was deleted locally. If this is empty we could just remove it from the repository full stop as it was checked in and
                            // not checked back out
                            if (typeStats.ContainsKey(shortTypeName))
                            {
                                typeStats[shortTypeName].Count = typeStats[shortTypeName].Count + 1;
                            }
                            else
                            {
                                // The key is the short type name, but the statistic keeps the full
                                // type name of the first row counted under that key.
                                typeStats.Add(shortTypeName, new CheckinTypeStatistic() { TypeName = localResource.TypeName, Count = 1 });
                            }
                            stats.Total += 1;
                        }
                    }
                    else
                    {
                        bool deleted = false;
                        if (entity is AbstractEntity)
                        {
                            shortTypeName = ((AbstractEntity)(object)entity).GetEntityShortName();
                        }
                        if (entity is ILogicalDeleteEntity)
                        {
                            deleted = ((ILogicalDeleteEntity)(object)entity).Deleted;
                        }
                        if(String.IsNullOrEmpty(localResource.RevisionId))
                        {
                            // Wasn't committed before. May have been deleted or added or changed or nothing
                            if (!deleted)
                            {
                                if (typeStats.ContainsKey(shortTypeName))
                                {
                                    typeStats[shortTypeName].Count = typeStats[shortTypeName].Count + 1;
                                }
                                else
                                {
                                    typeStats.Add(shortTypeName, new CheckinTypeStatistic() { TypeName = localResource.TypeName, Count = 1 });
                                }
                                stats.Total += 1;
                            }
                        }
                        else
                        {
                            if (deleted)
                            {
                                if (typeStats.ContainsKey(shortTypeName))
                                {
                                    typeStats[shortTypeName].Count = typeStats[shortTypeName].Count + 1;
                                }
                                else
                                {
                                    typeStats.Add(shortTypeName, new CheckinTypeStatistic() { TypeName = localResource.TypeName, Count = 1 });
                                }
                                stats.Total += 1;
                            }
                            else
                            {
                                if (ModuleResource.IsChangedForRepository(entity))
                                {
                                    if (typeStats.ContainsKey(shortTypeName))
                                    {
                                        typeStats[shortTypeName].Count = typeStats[shortTypeName].Count + 1;
                                    }
                                    else
                                    {
                                        typeStats.Add(shortTypeName, new CheckinTypeStatistic() { TypeName = localResource.TypeName, Count = 1 });
                                    }
                                    stats.Total += 1;
                                }
                            }
                        }
                    }
                }
            }

            // The dictionary values become the result array after all rows are counted.
            stats.TypeStats = typeStats.Values.ToArray();
            return stats;
        }

        public ExportModuleData[] GetMissingParents(AbstractUserContext userContext, ResourceCheckinInfo[] infos)
        {
            // Only new or updated entries can have parents missing from the module; deleted
            // entries are ignored.
            var resources = infos.Where(r => r.IsNew || r.IsUpdated).ToArray();
            if (ArrayUtilities.IsEmpty(resources))
            {
                return new ExportModuleData[0];
            }
            List<ExportModuleData> missingParents = new List<ExportModuleData>();
            foreach (ResourceCheckinInfo res in resources)
            {
                if (res.Id != null && res.TypeName != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(res.TypeName);
                    IORMEntity entity = type == null
                                            ? null
                                            : orm.Fetch(type, res.Id);
                    if (entity != null)
                    {
                        // A parent that the export step reports as not attached to any module is
                        // collected once, deduplicated by Id across all entries.
                        ExportModuleData data = ImportExportSteps.GetUnattachedParentForEntity(entity);
                        if (data != null)
                        {
                            if (!missingParents.Exists(p => p.Id == data.Id))
                            {
                                missingParents.Add(data);
                            }
                        }
                    }
                }
            }
            return missingParents.ToArray();
        }

        /// <summary>
        /// Adds extra dependencies to a module, all the resources added are set to IsNew = true and are updated on the server as well
        /// </summary>
        /// <param name="data"></param>
        /// <param name="clientInfos"></param>
        /// <returns></returns>
        public ResourceCheckinInfo[] AddExtraResourceToModule(AbstractUserContext userContext, ExportModuleData[] data, string moduleName, string branchName)
        {
            // Each item is attached to the module before its entity is looked up. Items whose
            // entity cannot be loaded are still attached but are not returned.
            List<ResourceCheckinInfo> newItemInfos = new List<ResourceCheckinInfo>();
            foreach (ExportModuleData dt in data)
            {
                ImportExportSteps.AttachToModule(dt, moduleName);

                // Add it to the list so we get info back to tell the client side to add it to their list
                Type type = TypeUtilities.FindTypeByFullName(dt.ClassName);
                IORMEntity entity = type == null
                                        ? null
                                        : orm.Fetch(type, dt.Id);
                if (entity != null)
                {
                    string shortTypeName = type == null ? "" : type.Name;
                    // Uses the export data's name, or the short type name joined to the id by an
                    // underscore, until an AbstractEntity supplies its own name below.
                    string entityName = dt.Name ??
                                        string.Format("{0}_{1}", shortTypeName, dt.Id);
                    System.Nullable<DateTime> modifyDate;
                    modifyDate = null;
                    string modifyBy = "";
                    GetWhoWhenModifiedEntity(type, dt.Id, out modifyBy, out modifyDate, true);
                    //Update the shortTypeName as it may have changed to the interface object now
                    if (entity is AbstractEntity)
                    {
                        AbstractEntity en = (AbstractEntity)(object)entity;
                        shortTypeName = en.GetEntityShortName();
                        entityName = en.EntityName;
                    }
                    string path = GetFolderPathByEntity(type, dt.Id);
                    // The new entries are flagged IsNew so the caller can add them to its checkin
                    // list as additions.
                    newItemInfos.Add(new ResourceCheckinInfo { Id = dt.Id, Name = entityName, TypeName = dt.ClassName, ShortTypeName = shortTypeName, IsNew = true, Path = path, ModifiedBy = modifyBy, ModifiedDate = modifyDate, ModuleName = moduleName, BranchName = branchName });
                }
            }

            return newItemInfos.ToArray();
        }

        public ResourceCheckinInfo[] GetRecentChanges(AbstractUserContext userContext)
        {
            // For every known module the branch last recorded by StoreModuleInfo is used, or
            // "Trunk" when none is recorded, and the checkin lists are joined into one array.
            var allModuleNames = ImportExportSteps.GetAllModuleNames();
            List<ResourceCheckinInfo> changes = new List<ResourceCheckinInfo>();
            foreach (var moduleName in allModuleNames)
            {
                var branch = GetBranchForModule(userContext, moduleName);
                changes.AddRange(GetCheckinInfos(userContext, moduleName, branch));
            }
            return changes.ToArray();
        }

        /// <summary>
        /// Checks in resources. This finds the storage directory info, calls ModuleManager for New or Updated resources, calls ModuleManager for Deleted resources
        /// then wraps it all up
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="resources"></param>
        /// <param name="notes"></param>
        /// <returns></returns>
        public CheckinResult Checkin(AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes)
        {
            // Checkin and ForceCheckin differ only in the force flag passed to the upload job.
            return internalCheckin(userContext, moduleName, branchName, infos, notes, false);
        }

        public CheckinResult ForceCheckin(AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes)
        {
            return internalCheckin(userContext, moduleName, branchName, infos, notes, true);
        }

        /// <summary>
        /// Synchronous checkin: opens a server revision, uploads through parallel workers, deletes
        /// files, commits, then updates the journal. Any failure returns a result with collected
        /// errors and a null revision id and resource list, not an exception.
        /// </summary>
        internal CheckinResult internalCheckin(AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes, bool forceCheckin)
        {
            // Upload marker files and error detail files live in the history folder directory;
            // both this method and StartCheckin use it.
            string directory = ExportDescription.GetHistoryFolderDirectory().FullName;
            try
            {
                AbstractUserContext repositoryUserContext = GetRepositoryUserContext(userContext);

                // A module unknown to the server is created before the revision is opened.
                if (!Proxy.GetModules(repositoryUserContext).Any(name => name == moduleName))
                {
                    Proxy.CreateModule(repositoryUserContext, GetClientSessionInfo(), moduleName);
                }

                string revisionId = Proxy.StartCheckin(repositoryUserContext, GetClientSessionInfo(), moduleName, branchName, notes);

                // Only new and updated entries are uploaded through marker files. Deletions are
                // sent directly after the uploads finish.
                foreach (ResourceCheckinInfo info in infos.Where(inf => inf.IsNew || inf.IsUpdated))
                {
                    String theFilePath = Path.Combine(directory, GetExportFileName(info));
                    string contents = GetExportFileContents(info);
                    File.WriteAllText(theFilePath, contents);
                }

                // Runs nine iterations, indexes 0 to 8. Each registers a system user context on
                // its thread and always unregisters it. Parallel.For returns only when all
                // iterations are done and wraps any exception in an AggregateException, which the
                // catch below unpacks.
                Parallel.For(0, 9,
                                             i =>
                                             {
                                                 TorveNor.ServiceLayer.Utilities.SystemUserContext suc =
                                                     new TorveNor.ServiceLayer.Utilities.SystemUserContext();
                                                 TorveNor.ServiceLayer.Utilities.UserContextHolder.Register(
                                                     suc);
                                                 try
                                                 {
                                                     CheckinRepositoryResourcesJob.CheckinResources(userContext,
                                                         repositoryUserContext, directory, revisionId, moduleName, forceCheckin);
                                                 }
                                                 finally
                                                 {
                                                     TorveNor.ServiceLayer.Utilities.UserContextHolder.UnRegister(
                                                         suc, true);
                                                 }
                                             });

                // Polls every 250 ms until the upload job reports this directory as complete.
                while (!CheckinRepositoryResourcesJob.IsCheckinCompleted(directory))
                {
                    Thread.Sleep(250);
                }

                // Any ".details" file left in the directory means an upload failed. The server
                // revision is cancelled and the catch block reads those files to build the error
                // list.
                if (Directory.EnumerateFiles(directory, "*.details").ToList().Count > 0)
                {
                    Proxy.Cancel(repositoryUserContext, revisionId);
                    throw new LoggedException("Errors");
                }

                // Deletions go into the same revision after the uploads and before the commit, so
                // the commit includes both.
                foreach (ResourceCheckinInfo info in infos.Where(inf => inf.IsDeleted))
                {
                    Proxy.DeleteModuleFile(repositoryUserContext, revisionId, info.TypeName, info.Id);
                }

                Proxy.Commit(repositoryUserContext, revisionId);

                // Update the journal

                var orm = new ORM<ModuleResource>();
                var date = DateUtilities.FastNow();
                // After commit, new and updated rows take the new revision id and upload date, and
                // rows for deleted entries are removed from the journal. Entries without a journal
                // row are skipped.
                foreach (ResourceCheckinInfo info in infos)
                {
                    ModuleResource moduleResource = orm.Fetch(new FieldWhereCondition("entity_id", QueryMatchType.Equals, info.Id), new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName)).FirstOrDefault();

                    if (moduleResource != null)
                    {
                        if (info.IsNew || info.IsUpdated)
                        {
                            moduleResource.RevisionId = revisionId;
                            moduleResource.LastDateUpload = date;
                        }
                        else if (info.IsDeleted)
                        {
                            moduleResource.Delete();
                            continue;
                        }
                        if (String.IsNullOrEmpty(moduleResource.EntityName))
                        {
                            moduleResource.EntityName = info.Name;
                        }

                        orm.Store(moduleResource, false, false, "revision_id", "last_date_upload", "entity_name");
                    }
                }

                // The checkin is logged with the user's notes, then the module's client row is
                // updated through StoreModuleInfo.
                RepositoryActionsLog repositoryActions = new RepositoryActionsLog
                {
                    ModuleName = moduleName,
                    BranchName = branchName,
                    RevisionId = revisionId,
                    Message = notes,
                    Date = DateUtilities.FastNow(),
                    Action = "Checkin",
                    UserEmail = userContext.GetAccount().EmailAddress
                };
                repositoryActions.Store();
                StoreModuleInfo(repositoryActions);

                return new CheckinResult { Errors = new string[0], RevisionId = revisionId, Resources = infos };
            }
            catch (Exception ex)
            {

                List<string> errors = new List<string>();
                // Messages are taken from every inner exception of an AggregateException. For
                // other exceptions the message and, if not empty, the inner exception's message
                // are used.
                if (ex is AggregateException)
                {
                    foreach (Exception exception in ((AggregateException)ex).InnerExceptions)
                    {
                        errors.Add(exception.Message);
                    }
                }
                else
                {
                    errors.Add(ex.Message);
                    if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                    {
                        errors.Add(ex.InnerException.Message);
                    }
                }
                // Each ".details" file holds a name and an error message separated by a pipe. The
                // messages are merged into the error list; Union drops exact duplicates.
                IEnumerable<ResourceDownloadStatus> statuses =
                    Directory.EnumerateFiles(directory, "*.details").Select(f => File.ReadAllText(f))
                        .Select(fData => new ResourceDownloadStatus
                        {
                            Name = fData.Split('|')[0],
                            Status = "Error",
                            ErrorMessage = fData.Split('|')[1]
                        });
                if (statuses != null)
                {
                    errors = errors.Union(statuses.Select(s => s.ErrorMessage)).ToList();
                }
                return new CheckinResult { Errors = errors.ToArray(), RevisionId = null, Resources = null };
            }
        }

        /// <summary>
        /// Asynchronous checkin. It registers a CheckinSession under a new GUID, writes upload
        /// markers, starts nine upload threads and one delete thread, and returns the session id at
        /// once. Callers poll IsCheckinCompleted and then call CommitCheckin or CancelCheckin.
        /// </summary>
        [UserCheck]
        public string StartCheckin(AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes, bool forceCheckin)
        {
            string revisionId = "";
            string checkinSessionId = "";
            CheckinSession session = null;
            try
            {
                AbstractUserContext repositoryUserContext = GetRepositoryUserContext(userContext);
                string directory = ExportDescription.GetHistoryFolderDirectory().FullName;

                if (!Proxy.GetModules(repositoryUserContext).Any(name => name == moduleName))
                {
                    Proxy.CreateModule(repositoryUserContext, GetClientSessionInfo(), moduleName);
                }

                revisionId = Proxy.StartCheckin(repositoryUserContext, GetClientSessionInfo(), moduleName, branchName, notes);

                // The session is added to the shared map before any worker starts, so the job can
                // find it by this id.
                checkinSessionId = Guid.NewGuid().ToString();
                session = new CheckinSession
                {
                    revisionId = revisionId,
                    exportDirectory = directory,
                    moduleName = moduleName,
                    branchName = branchName,
                    infos = infos,
                    notes = notes,
                    forceCheckin = forceCheckin,
                    errors = new List<string>()
                };
                checkinSessions.TryAdd(checkinSessionId, session);

                foreach (ResourceCheckinInfo info in infos.Where(inf => inf.IsNew || inf.IsUpdated))
                {
                    String theFilePath = Path.Combine(directory, GetExportFileName(info));
                    string contents = GetExportFileContents(info);
                    File.WriteAllText(theFilePath, contents);
                }

                // Nine background threads each run the upload job for the same directory and
                // revision. Each registers its own system user context, and exceptions are only
                // logged.
                for (int i = 0; i < 9; i++)
                {
                    Thread t = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            using (ProfilerService.StartProfile(ProfilerType.Method, "Repository Upload", "", 0))
                            {
                                SystemUserContext suc =
                                    new TorveNor.ServiceLayer.Utilities.SystemUserContext();
                                UserContextHolder.Register(
                                    suc);
                                try
                                {
                                    CheckinRepositoryResourcesJob.CheckinResources(userContext,
                                        repositoryUserContext, directory, revisionId, moduleName, forceCheckin);
                                }
                                finally
                                {
                                    UserContextHolder.UnRegister(
                                        suc, true);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Info(ex);
                        }
                    }));
                    t.IsBackground = true;
                    t.Start();
                }
                // Server deletions run on their own background thread at the same time as the
                // uploads, using the cached static Proxy.
                Thread delete = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        using (ProfilerService.StartProfile(ProfilerType.Method, "Repository Delete", "", 0))
                        {
                            foreach (ResourceCheckinInfo info in infos.Where(inf => inf.IsDeleted))
                            {
                                Proxy.DeleteModuleFile(repositoryUserContext, revisionId, info.TypeName, info.Id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Info(ex);
                    }
                }));
                delete.IsBackground = true;
                delete.Start();
            }
            catch (Exception ex)
            {
                // On failure the server revision is cancelled if one was opened, and messages go
                // into the session's error list if the session exists. The return value is an
                // empty string when the failure came before the session id was created.
                if (!String.IsNullOrEmpty(revisionId))
                {
                    Proxy.Cancel(userContext, revisionId);
                }
                if (ex is AggregateException)
                {
                    foreach (Exception exception in ((AggregateException)ex).InnerExceptions)
                    {
                        log.Info(exception);
                        if (session != null)
                        {
                            session.errors.Add(exception.Message);
                        }
                    }
                }
                else
                {
                    log.Info(ex);
                    if (session != null)
                    {
                        session.errors.Add(ex.Message);
                        if (ex.InnerException != null && !String.IsNullOrEmpty(ex.InnerException.Message))
                        {
                            session.errors.Add(ex.InnerException.Message);
                        }
                    }
                }
            }
            return checkinSessionId;
        }

        [UserCheck]
        public bool IsCheckinCompleted(AbstractUserContext userContext, string checkinSessionId)
        {
            // Completion is checked by checkin session id, not by directory as in internalCheckin.
            return CheckinRepositoryResourcesJob.IsCheckinCompleted(checkinSessionId);
        }

        [UserCheck]
        public CheckinRepositoryResourcesStats GetCheckinRepositoryResourcesStats(AbstractUserContext userContext, string checkinSessionId)
        {
            return CheckinRepositoryResourcesJob.GetCheckinStatsForImportSession(checkinSessionId);
        }

        [UserCheck]
        public void RetryCheckinResources(AbstractUserContext userContext, string checkinSessionId)
        {
            try
            {
                AbstractUserContext repositoryUserContext = GetRepositoryUserContext(userContext);
                // The retry runs under freshly resolved repository credentials for the same
                // checkin session.
                CheckinRepositoryResourcesJob.RetryCheckinRepositoryResources(userContext, repositoryUserContext, checkinSessionId);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error in RetryCheckinResources", ex);
            }
        }

        public CheckinResultStats CommitCheckin(AbstractUserContext userContext, string checkinSessionId)
        {
            // Commit and the journal update for the asynchronous flow are done by the checkin job.
            return CheckinRepositoryResourcesJob.CommitCheckin(userContext, checkinSessionId);
        }

        public CheckinResult CancelCheckin(AbstractUserContext userContext, string checkinSessionId)
        {
            // The checkin job cancels the session and returns its result.
            return CheckinRepositoryResourcesJob.CancelCheckin(userContext, checkinSessionId);
        }

        #endregion

        #region Revert

        [UserCheck]
        public ResourceCheckinInfo[] GetResourcesToRevert(AbstractUserContext userContext, string moduleName, string branchName)
        {
            // Lists entries that could be reverted to their synced server version: entities
            // missing locally, synced entities that are logically deleted, and synced entities
            // with local changes. Unsynced local additions are left out.
            var orm = new DynamicORM();
            List<ResourceCheckinInfo> res = new List<ResourceCheckinInfo>();
            var moduleOrm = new ORM<ModuleResource>();
            ModuleResource[] localResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));

            if (ArrayUtilities.IsEmpty(localResources))
            {
                return new ResourceCheckinInfo[0];
            }

            foreach (var localResource in localResources)
            {
                if (localResource.EntityId != null && localResource.TypeName != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(localResource.TypeName);
                    IORMEntity entity = type == null
                                            ? null
                                            : orm.Fetch(type, localResource.EntityId);
                    // The path is looked up before the missing-entity test; missing entities are
                    // reported with an empty path anyway.
                    string path = GetFolderPathByEntity(type, localResource.EntityId);
                    // When the type cannot be resolved the short name is null, and string.Format
                    // treats it as empty, so the fallback name for id "abc" becomes "_abc".
                    string shortTypeName = type == null ? null : type.Name;
                    string entityName = localResource.EntityName ??
                                        string.Format("{0}_{1}", shortTypeName, localResource.EntityId);
                    if (entity == null)
                    {
                        // A missing entity is listed whatever its revision id.
                        // ModifiedOnRevisionId carries the journal revision so that Revert can
                        // fetch exactly that version.
                        res.Add(new ResourceCheckinInfo { Id = localResource.EntityId, Name = entityName, TypeName = localResource.TypeName, ShortTypeName = shortTypeName, IsDeleted = true, Path = "", ModifiedOnRevisionId = localResource.RevisionId });
                    }
                    else
                    {
                        bool deleted = false;
                        //first get on who last modified it...
                        System.Nullable<DateTime> modifyDate;
                        modifyDate = null;
                        string modifyBy = null;
                        GetWhoWhenModifiedEntity(type, localResource.EntityId, out modifyBy, out modifyDate, true);
                        //Update the shortTypeName as it may have changed to the interface object now
                        if (entity is AbstractEntity)
                        {
                            AbstractEntity en = (AbstractEntity)(object)entity;
                            shortTypeName = en.GetEntityShortName();
                            entityName = en.EntityName;
                        }
                        //see if the resource got deleted
                        if (entity is ILogicalDeleteEntity)
                        {
                            deleted = ((ILogicalDeleteEntity)(object)entity).Deleted;
                        }
                        if (!String.IsNullOrEmpty(localResource.RevisionId))
                        {
                            if (deleted)
                            {
                                res.Add(new ResourceCheckinInfo { Id = localResource.EntityId, Name = entityName, TypeName = localResource.TypeName, ShortTypeName = shortTypeName, IsDeleted = true, Path = path, ModifiedOnRevisionId = localResource.RevisionId, ModifiedBy = modifyBy, ModifiedDate = modifyDate });
                            }
                            else if (ModuleResource.IsChangedForRepository(entity))
                            {
                                res.Add(new ResourceCheckinInfo
                                {
                                    Id = localResource.EntityId,
                                    Name = entityName,
                                    TypeName = localResource.TypeName,
                                    ShortTypeName = shortTypeName,
                                    IsUpdated = true,
                                    RevisionId = localResource.RevisionId,
                                    Path = path,
                                    ModifiedOnRevisionId = localResource.RevisionId,
                                    ModifiedBy = modifyBy,
                                    ModifiedDate = modifyDate
                                });
                            }
                        }
                    }
                }
            }
            return res.OrderBy(info => info.Action).ToArray();
        }

        /// <summary>
        /// Downloads each listed file at its ModifiedOnRevisionId and imports them all in one
        /// importer run, then records those revisions in the journal. Any exception returns
        /// ImportedNeedsRestart with its message.
        /// </summary>
        [UserCheck]
        public ImportResult Revert(AbstractUserContext userContext, string moduleName, string branchName, string destinationFolderId, ModuleInfoFile[] resources)
        {
            try
            {
                AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
                // Items whose parent folder is missing are placed in the destination folder.
                ObjectsImporter importer = new ObjectsImporter
                {
                    ParentFolderId = destinationFolderId,
                    ImportOptions = ImportOptions.ImportInCurrentFolderIfParentMissing
                };
                // StartImport and FinishImport bracket every AddObjectsFromFileData call; a file
                // the server returns as null is skipped.
                importer.StartImport();

                foreach (ModuleInfoFile file in resources)
                {
                    TorveNor.Data.DataTypes.FileData fileData = Proxy.GetModuleFileAsOfRevision(remoteContext,
                                                                               moduleName, branchName, file.TypeName,
                                                                               file.Id, file.ModifiedOnRevisionId);
                    if (fileData != null)
                    {
                        importer.AddObjectsFromFileData(fileData);
                    }
                }

                importer.FinishImport();

                // The journal is updated for every file in the list. New rows are stored in full;
                // existing rows only get revision, download date and name.
                var orm = new ORM<ModuleResource>();
                var date = DateUtilities.FastNow();
                foreach (ModuleInfoFile file in resources)
                {
                    bool needStore = false;
                    ModuleResource moduleResource = orm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName), new FieldWhereCondition("entity_id", QueryMatchType.Equals, file.Id)).FirstOrDefault();
                    if (moduleResource == null)
                    {
                        moduleResource = new ModuleResource { Type = ResourceType.ImportObject, ModuleName = moduleName, EntityId = file.Id, TypeName = file.TypeName, EntityName = file.Name };
                        needStore = true;
                    }
                    moduleResource.RevisionId = file.ModifiedOnRevisionId;
                    moduleResource.LastDateDownload = date;
                    if (String.IsNullOrEmpty(moduleResource.EntityName))
                    {
                        moduleResource.EntityName = file.Name;
                    }
                    // Only create a new object in the database if it doesn't exist
                    if (needStore)
                    {
                        moduleResource.Store();
                    }
                    else
                    {
                        orm.Store(moduleResource, false, false, "revision_id", "last_date_download", "entity_name");
                    }
                }

                // Importer error messages are returned with an Imported result.
                return new ImportResult(ImportResults.Imported, destinationFolderId, importer.ErrorMessageList.ToArray());
            }
            catch (Exception ex)
            {
                log.Info(ex);
                return new ImportResult(ImportResults.ImportedNeedsRestart, destinationFolderId, new string[] { ex.Message });
            }
        }

        #endregion

        [UserCheck]
        public ModuleCheckinInfo[] GetChekinLogs(AbstractUserContext userContext, string moduleName, string branchName, int count)
        {
            try
            {
                // Any failure, including missing credentials, is logged and turns into an empty
                // array.
                AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
                return Proxy.GetCheckinInfos(remoteContext, moduleName, branchName, count);
            }
            catch (Exception ex)
            {
                log.Info(ex);
                return new ModuleCheckinInfo[0];
            }
        }

        [UserCheck]
        public void CalculateDifferences(AbstractUserContext userContext, string moduleName)
        {
            try
            {
                // The previous result is cleared first. On any failure, no new differences are
                // stored.
                ModuleDifferencesHandler.Clear();
                // The comparison uses the branch last recorded for the module, or "Trunk".
                AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
                string branchName = GetBranchForModule(userContext, moduleName);
                ModuleInfo moduleInfo = Proxy.GetModuleInfo(remoteContext, moduleName, branchName);
                ORM<ModuleResource> moduleOrm = new ORM<ModuleResource>();
                // Journal rows for the module, matched to server files by entity id below.
                ModuleResource[] clientResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));

                List<DiffResourceClientInfo> clientInfos = new List<DiffResourceClientInfo>();

                // The early returns below store clientInfos before leaving. A null moduleInfo
                // adds no server files.
                if (ArrayUtilities.IsEmpty(clientResources))
                {
                    // Client doesn't know about these at all
                    if (moduleInfo != null && !ArrayUtilities.IsEmpty(moduleInfo.Files))
                    {
                        clientInfos.AddRange(moduleInfo.Files.Select(f => new DiffResourceClientInfo(f) { OnlyOnServer = true, OnlyOnClient = false }).ToArray());
                    }
                    StoreModuleDifferences(moduleName, branchName, moduleInfo, clientInfos);
                    return;
                }
                if (moduleInfo == null || ArrayUtilities.IsEmpty(moduleInfo.Files))
                {
                    // Server doesn't know of these at all
                    clientInfos.AddRange(clientResources.Select(res => new DiffResourceClientInfo
                    {
                        Name = res.EntityName,
                        Id = res.EntityId,
                        OnlyOnClient = true,
                        OnlyOnServer = false,
                    }));
                    StoreModuleDifferences(moduleName, branchName, moduleInfo, clientInfos);
                    return;
                }

                // Client knows about these based on Id
                foreach (string id in moduleInfo.Files.Select(f => f.Id).Intersect(clientResources.Select(r => r.EntityId)))
                {
                    // Ids come from the intersection, so both First calls find a match.
                    ModuleInfoFile file = moduleInfo.Files.First(f => f.Id == id);
                    ModuleResource res = clientResources.First(r => r.EntityId == id);

                    Type type = TypeUtilities.FindTypeByFullName(res.TypeName);
                    // Uses the class-wide shared ORM, since no local orm is declared in this
                    // method.
                    IORMEntity entity = type == null
                                            ? null
                                            : orm.Fetch(type, res.EntityId);

                    string shortTypeName = type == null ? "" : type.Name;
                    string entityName = res.EntityName ??
                                        string.Format("{0}_{1}", shortTypeName, res.EntityId);

                    // This starts as true only when the entity is missing. It is recomputed for
                    // logical-delete entities.
                    bool deleted = entity == null;
                    System.Nullable<DateTime> modifyOnClient;
                    modifyOnClient = null;
                    string modifyBy = "";
                    System.Nullable<DateTime> deletedOn;

                    // The client-side modification info comes from the entity itself when it is an
                    // AbstractEntity; otherwise from the first AbstractEntity that depends on it.
                    if (entity != null && entity is AbstractEntity)
                    {
                        AbstractEntity en = (AbstractEntity)(object)entity;
                        entityName = en.EntityName;
                        modifyOnClient = en.ModifiedDate;
                        modifyBy = en.ModifiedBy;
                    }
                    else if (entity != null)
                    {
                        foreach (ModuleResourceDependency dep in ModuleResourceDependency.GetDependenciesToObject(entity.GetType().FullName, entity.GetPrimaryKeyValue()))
                        {
                            Type toType = TypeUtilities.FindTypeByFullName(dep.FromEntityType);
                            IORMEntity toEntity = toType == null
                                                      ? null
                                                      : orm.Fetch(toType, dep.FromEntityId);
                            if(toEntity!=null && toEntity is AbstractEntity)
                            {
                                modifyOnClient = ((AbstractEntity)toEntity).ModifiedDate;
                                modifyBy = ((AbstractEntity)toEntity).ModifiedBy;
                                break;
                            }
                        }
                    }
                     deletedOn = null;
                    // For any logical-delete entity, the deleted flag and date come from the
                    // entity and modifyBy is replaced by DeletedBy, even when the entity is not
                    // deleted.
                    if (entity != null && entity is ILogicalDeleteEntity)
                    {
                        ILogicalDeleteEntity la = (ILogicalDeleteEntity)(object)entity;
                        deleted = la.Deleted;
                        deletedOn = la.DeletedOn;
                        modifyBy = la.DeletedBy;
                    }

                    bool changedOnClient = ModuleResource.IsChangedForRepository(entity);
                    string status = "N/A";

                    // Status decision, checked in order: same revision and unchanged gives
                    // "Equals"; same revision with local edits gives "Changed On Client"; same
                    // revision and deleted gives "Deleted On Client"; a different revision without
                    // local edits gives "Changed On Server"; anything else needs a merge. For
                    // example, a journal revision of "4", a server revision of "6" and no edits
                    // give "Changed On Server (should be updated)".
                    if (res.RevisionId.Equals(file.ModifiedOnRevisionId) && !deleted && !changedOnClient)
                    {
                        status = "Equals";
                    }
                    else if (res.RevisionId.Equals(file.ModifiedOnRevisionId) && !deleted && changedOnClient)
                    {
                        status = "Changed On Client (should be committed)";
                    }
                    else if (res.RevisionId.Equals(file.ModifiedOnRevisionId) && deleted)
                    {
                        status = "Deleted On Client";
                    }
                    else if (!res.RevisionId.Equals(file.ModifiedOnRevisionId) && !changedOnClient)
                    {
                        status = "Changed On Server (should be updated)";
                    }
                    else
                    {
                        status = "Changed On Server and On Client (should be merged)";
                    }

                    // For deleted entities the shown modification date is the delete date, which
                    // stays null when the entity is missing altogether.
                    DiffResourceClientInfo deffResource = new DiffResourceClientInfo(file)
                    {
                        RevisionIdOnClient = res.RevisionId,
                        NameOnClient = entityName,
                        Status = status,
                        DeletedOnClient = deleted,
                        ModifiedDateOnClient = deleted ? deletedOn : modifyOnClient,
                        ModifiedByOnClient = modifyBy,
                        UploadDateOnClient = res.LastDateUpload,
                        DownloadDateOnClient = res.LastDateDownload,
                        PathOnClient = GetFolderPathByEntity(type, file.Id, true),
                        OnBothSides = true
                    };
                    clientInfos.Add(deffResource);
                }

                // new on Client Only
                foreach (ModuleResource cR in clientResources.Where(r => String.IsNullOrEmpty(r.RevisionId) && !r.LastDateUpload.HasValue))
                {
                    if (moduleInfo.Files.All(f => f.Id != cR.EntityId))
                    {
                        Type type = TypeUtilities.FindTypeByFullName(cR.TypeName);
                        clientInfos.Add(new DiffResourceClientInfo { OnlyOnClient = true, RevisionIdOnClient = "", NameOnClient = cR.EntityName, TypeName = cR.TypeName, Id = cR.EntityId, PathOnClient = GetFolderPathByEntity(type, cR.EntityId) });
                    }
                }
                // new on Server Only
                foreach (ModuleInfoFile file in moduleInfo.Files.Where(f => clientResources.All(cR => cR.EntityId != f.Id)))
                {
                    clientInfos.Add(new DiffResourceClientInfo(file) { OnlyOnServer = true });
                }
                StoreModuleDifferences(moduleName, branchName, moduleInfo, clientInfos);
            }
            catch (Exception ex)
            {
                log.Info(ex);
            }
        }

        /// <summary>
        /// Builds one DiffModuleClientInfo and hands it to ModuleDifferencesHandler, which
        /// GetLastModuleDifferences reads back. Server revision data is filled in only when
        /// moduleInfo is not null.
        /// </summary>
        private void StoreModuleDifferences(string moduleName, string branchName, ModuleInfo moduleInfo, List<DiffResourceClientInfo> clientInfos)
        {
            DiffModuleClientInfo diffInfo = new DiffModuleClientInfo { CalculatedDate = DateUtilities.Now(), ModuleName = moduleName, BranchName = branchName, ResourcesDifferences = clientInfos.ToArray() };
            if (moduleInfo != null)
            {
                diffInfo.RevisionIdOnServer = moduleInfo.LastRevisionId;
                diffInfo.LastCheckinByOnServer = moduleInfo.LastRevisionBy;
                diffInfo.LastCheckinDateOnServer = moduleInfo.LastRevisionDate;
            }
            ORM<ModuleClientInfo> clientOrm = new ORM<ModuleClientInfo>();
            // Client revision and dates come from the ModuleClientInfo row matching both module
            // and branch; if there is none, those fields stay unset.
            ModuleClientInfo clientInfo = clientOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName), new FieldWhereCondition("branch_name", QueryMatchType.Equals, branchName)).FirstOrDefault();
            if (clientInfo != null)
            {
                diffInfo.RevisionIdOnClient = clientInfo.RevisionId;
                diffInfo.LastCheckinDate = clientInfo.LastCheckinDate;
                diffInfo.LastCheckoutDate = clientInfo.LastCheckoutDate;
            }
            ModuleDifferencesHandler.SetModuleDifferences(diffInfo);
        }

        /// <summary>
        /// Sends a pop-up notification to the caller when the server holds a newer revision of this
        /// resource than the local journal. Modules whose name starts with "Decisions." are
        /// skipped, and any failure is only logged as a warning.
        /// </summary>
        public void NotifyOnNewerRevision(AbstractUserContext userContext, string resourceId)
        {
            try
            {
                var moduleResource = ModuleResource.GetModuleResources(resourceId);
                if (moduleResource != null && !moduleResource.ModuleName.StartsWith("Decisions."))
                {
                    // When the server cannot be reached, a warning is logged and the check stops
                    // without an error.
                    if (!IsRepositoryServerAccessible(userContext))
                    {
                        log.Warn("Unable to contact Repository when looking for newer revision of " + moduleResource.EntityLogicalTypeName + " '" + moduleResource.EntityName + "' in module " + moduleResource.ModuleName);
                        return;
                    }
                    AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
                    string branchName = GetBranchForModule(userContext, moduleResource.ModuleName);
                    if (Proxy.GetModules(remoteContext).Contains(moduleResource.ModuleName))
                    {
                        ModuleInfo moduleInfo = Proxy.GetModuleInfo(remoteContext, moduleResource.ModuleName, branchName);
                        if (moduleInfo != null && !ArrayUtilities.IsEmpty(moduleInfo.Files))
                        {
                            var serverRevision =
                                moduleInfo.Files.FirstOrDefault(f => f.Id == moduleResource.EntityId);
                            // A notification is sent only when the server revision is not less
                            // than or equal to the local one under RevisionComparer. For example,
                            // local "7" and server "9" send a notification, while local "9" and
                            // server "9" do not.
                            if (serverRevision != null && !RevisionComparer.XLessOrEqualsY(serverRevision.ModifiedOnRevisionId, moduleResource.RevisionId))
                            {
                                NotificationMessage message = new NotificationMessage
                                {
                                    Subject = moduleResource.EntityName,
                                    Text =
                                        "<html><body><p><span>Warning: A newer version of this " +
                                        moduleResource.EntityLogicalTypeName +
                                        " is available on the Repository Server.</span></p></body></html>",
                                    NotificationMessageType = NotificationMessageType.Information,
                                };
                                NotificationService.Instance.SendNotificationToAccount(userContext,
                                    userContext.GetAccount().AccountID, UserIdentifierType.AccountID,
                                    NotificationCommunicationType.PopUp, message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Problem contacting Repository when looking for newer revision of " + resourceId, ex);
                // Do nothing!
            }
        }

        [UserCheck]
        public DiffModuleClientInfo GetLastModuleDifferences(AbstractUserContext userContext)
        {
            // Returns whatever CalculateDifferences last stored through StoreModuleDifferences.
            return ModuleDifferencesHandler.GetModuleDifferences();
        }

        #region Helpers

        /// <summary>
        /// Sends the host name and the first address IPVerifier reports, or null when there is
        /// none, with server calls that open sessions.
        /// </summary>
        internal SessionClientInfo GetClientSessionInfo()
        {
            return new SessionClientInfo
            {
                MachineName = Dns.GetHostName(),
                IpAddress = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString(),
                PlatformVersionNumber = "7.8.0.68420"
            };
        }

        /// <summary>
        /// The proxy is created on first use and reused across all instances and threads.
        /// </summary>
        internal static IDesignerRepositoryService Proxy
        {
            get
            {
                if (_proxy == null)
                {
                    _proxy = RepositoryProxyHelper.GetProxy(GetURL());
                }
                return _proxy;
            }
        }

        /// <summary>
        /// Use this only for unit tests. It destroys the current proxy
        /// so that a unit test can change the instance name being used by the proxy
        /// </summary>
        internal static void ClearDesignerRepositoryProxy()
        {
            // Setting the field to null makes the next Proxy access build a new proxy from the
            // current URL.
            _proxy = null;
        }

        /// <summary>
        /// On a repository server the portal base URL and the default instance name are joined with
        /// a slash. Elsewhere the remote URL comes from the module settings, and an empty
        /// ServiceLocation throws a LoggedException.
        /// </summary>
        private static String GetURL()
        {
            if (TorveNor.ServiceLayer.Settings.GetSettings().GetServerType() == ServerType.Repository)
            {
                return TorveNor.ServiceLayer.Settings.GetSettings().PortalBaseUrl + "/" +
                       TorveNor.ServiceLayer.Settings.GetSettings().DefaultInstanceName;
            }
            else
            {
                DesignerRepositorySettings module = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
                if (String.IsNullOrEmpty(module.ServiceLocation))
                {
                    throw new LoggedException("Service URL missing on Repository Settings");
                }
                return module.GetRemoteServiceUrl();
            }
        }

        /// <summary>
        /// Both a non-blank service location and the ShowRepositoryActions setting are required.
        /// </summary>
        public bool IsRepositoryServerConfigured(AbstractUserContext userContext)
        {
            DesignerRepositorySettings settings =
                ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
            return
                !string.IsNullOrWhiteSpace(settings.ServiceLocation) &&
                settings.ShowRepositoryActions;
        }
        /// <summary>
        /// A blank service location returns false without trying the network. If the first check
        /// throws and the location does not end with that suffix, the check is retried with the
        /// default instance name appended. When the retry succeeds, the corrected location is saved
        /// to the settings.
        /// </summary>
        public bool IsRepositoryServerAccessible(AbstractUserContext userContext)
        {
            bool isServerAccessible = false;
            DesignerRepositorySettings settings =
                ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
            if (String.IsNullOrWhiteSpace(settings.ServiceLocation))
            {
                return false;
            }
            try
            {
                // The check uses the cached static Proxy together with the configured location.
                isServerAccessible = RepositoryProxyHelper.IsServerAccessible(Proxy, settings.ServiceLocation);
            }
            catch (Exception ex)
            {
                log.Warn("Repository is not accessible at " + GetURL() + " because of error: " + ex.ToString());
                if (!settings.ServiceLocation.EndsWith("rimary"))
                { // should be something like 'Primary'
                    log.Warn("Repository Service Location doesn't end with /Primary so trying it in case instance name was accidentally omitted.");
                    var slTriedAgain = settings.ServiceLocation + "/" + TorveNor.ServiceLayer.Settings.GetSettings().DefaultInstanceName;
                    isServerAccessible = RepositoryProxyHelper.IsServerAccessible(Proxy, slTriedAgain);
                    if (isServerAccessible)
                    {
                        log.Warn("Adding instance name works, updating Designer Repository Settings.");
                        settings.ServiceLocation = slTriedAgain;
                        ModuleSettingsAccessor<DesignerRepositorySettings>.SaveSettings();
                        return isServerAccessible;
                    }
                }
            }

            return isServerAccessible;
        }
        public bool UserHasValidCredentialsForRepository(AbstractUserContext userContext)
        {
            // When no credentials can be found, the LoggedException from GetRepositoryUserContext
            // propagates; a false result means the ping to the server failed.
            AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
            return remoteContext != null && InternalPing(remoteContext);
        }
        /// <summary>
        /// Any exception from the ping is logged and reported as false.
        /// </summary>
        private static bool InternalPing(AbstractUserContext userContext)
        {
            try
            {
                Proxy.Ping(userContext);
                return true;
            }
            catch (Exception ex)
            {
                log.Info(ex, "Error calling remote repository");
                return false;
            }
        }

        public void ResetCachedCredentials(AbstractUserContext userContext)
        {
            string universalSessionId = SessionService.GetInstance().GetSessionForUserContext(userContext);
            // Only the cached copy is dropped. Credentials stored on the account are read again on
            // the next call. A context without a session has nothing cached.
            if (universalSessionId != null)
                RepositoryCredentialsCache.Remove(universalSessionId);
        }
        /// <summary>
        /// Holds user name and password pairs keyed by universal session id. Both time spans passed
        /// to TimeBoundCache come from TIMEOUT_KEEP_CREDENTIALS_MINUTES, which is 10 minutes.
        /// </summary>
        private static readonly TimeBoundCache<string, Tuple<string, string>> RepositoryCredentialsCache =
            new TimeBoundCache<string, Tuple<string, string>>(TimeSpan.FromMinutes(TIMEOUT_KEEP_CREDENTIALS_MINUTES), TimeSpan.FromMinutes(TIMEOUT_KEEP_CREDENTIALS_MINUTES));
        private const double TIMEOUT_KEEP_CREDENTIALS_MINUTES = 10;

        /// <summary>
        /// Looks up the account's contacts under a system context and uses the first one of the
        /// repository contact type. Its Account and Password become the user name and password;
        /// null when there is none.
        /// </summary>
        internal static KeyValuePair<string, string>? GetCredentials(string accountId)
        {
            OtherContact clientRepo = OtherContactService.Instance.GetAllOtherContactsForOwner(new SystemUserContext(), accountId)
                                                               .FirstOrDefault(o => o.OtherContactTypeId == "CONTACTTYPE.REPOSITORY");
            if (clientRepo == null)
            {
                return null;
            }
            return new KeyValuePair<string, string>(clientRepo.Account, clientRepo.Password);
        }

        /// <summary>
        /// Resolution order: the credentials stored on the account, then the context itself when it
        /// carries a password, then the root context, then the context the top non-system session
        /// context was created from. Null when none of these holds credentials.
        /// </summary>
        internal static KeyValuePair<string, string>? GetCredentials(AbstractUserContext userContext)
        {
            KeyValuePair<string, string>? accountCreds = GetCredentials(userContext.GetAccount().AccountID);
            if(accountCreds.HasValue)
            {
                return accountCreds;
            }

            AbstractUserContext foundContext;
            if (userContext is PasswordCredentialsUserContext)
            {
                PasswordCredentialsUserContext cred = userContext as PasswordCredentialsUserContext;
                return new KeyValuePair<string, string>(cred.UserID, cred.Password);
            }

            foundContext = UserContextHolder.GetRootUserContext() as PasswordCredentialsUserContext;
            if (foundContext == null && UserContextHolder.GetTopNonSystemUserContext() is SessionUserContext)
            {
                SessionUserContext sUC = UserContextHolder.GetTopNonSystemUserContext() as SessionUserContext;
                if (sUC != null)
                    foundContext = sUC.CreatedFromContext as PasswordCredentialsUserContext;
            }

            if (foundContext != null)
            {
                PasswordCredentialsUserContext cred = (PasswordCredentialsUserContext)foundContext;
                return new KeyValuePair<string, string>(cred.UserID, cred.Password);
            }

            return null;
        }


        /// <summary>
        /// With SSO enabled, a wrapping SSO context is returned and the cache is not used.
        /// Otherwise the cache is read by session id; on a miss the credentials are resolved,
        /// cached for that session, and returned as a new password context. No credentials at all
        /// throws.
        /// </summary>
        internal static AbstractUserContext GetRepositoryUserContext(AbstractUserContext userContext)
        {
            if (ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings().UseSSOAuthenticationProxy)
            {
                return new RepositoryServerSSOUserContext(userContext);
            }
            string sessionId = SessionService.GetInstance().GetSessionForUserContext(userContext);
            var foundCredentials = RepositoryCredentialsCache[sessionId];
            if(foundCredentials!=null)
            {
                return new PasswordCredentialsUserContext
                {
                    UserID = foundCredentials.Item1,
                    Password = foundCredentials.Item2
                };
            }
            var userGiven = GetCredentials(userContext);
            if (userGiven == null)
            {
                throw new LoggedException("User doesn't have credentials for remote server");
            }
            var toReturn = new PasswordCredentialsUserContext()
            {
                UserID = userGiven.Value.Key,
                Password = userGiven.Value.Value
            };

            RepositoryCredentialsCache[sessionId] = new Tuple<string, string>(userGiven.Value.Key,
                                                                              userGiven.Value.Value);
            return toReturn;
        }

        /// <summary>
        /// The cache entry for the caller's session is always replaced. Only with updateAccount is
        /// the account's repository contact updated, or a new one created with RequiresPassword
        /// set.
        /// </summary>
        public void UpdateUserCredentials(AbstractUserContext userContext, String email,
                                        String password,
                                        bool updateAccount)
        {
            string sessionId = SessionService.GetInstance().GetSessionForUserContext(userContext);
            RepositoryCredentialsCache[sessionId] = new Tuple<string, string>(email, password);

            if (!updateAccount)
            {
                return;
            }
            var accountId = userContext.GetAccount().AccountID;
            OtherContact clientRepo = OtherContactService.Instance.GetAllOtherContactsForOwner(new SystemUserContext(), accountId)
                                                                .FirstOrDefault(o => o.OtherContactTypeId == "CONTACTTYPE.REPOSITORY");
            if (clientRepo == null)
            {
                clientRepo = new OtherContact()
                {
                    OtherContactTypeId = "CONTACTTYPE.REPOSITORY",
                    RequiresPassword = true
                };
            }
            clientRepo.Password = password;
            clientRepo.Account = email;
            OtherContactService.Instance.UpdateOtherContact(userContext, clientRepo, accountId);
        }

        /// <summary>
        /// Returns only the user name from the resolved credentials and never reads the cache; null
        /// when none are found.
        /// </summary>
        public string GetRepositoryUser(AbstractUserContext userContext)
        {
            var user = GetCredentials(userContext);
            return user == null ? null : user.Value.Key;
        }

        /// <summary>
        /// True only when a journal row names a non-empty module for this entity.
        /// </summary>
        internal static bool IsEntityInModule(string entityId)
        {
            return !String.IsNullOrEmpty(GetModuleNameForEntity(entityId));
        }

        /// <summary>
        /// Returns an empty string, not null, when no journal row exists for the entity.
        /// </summary>
        internal static string GetModuleNameForEntity(string entityId)
        {
            ModuleResource res = ModuleResource.GetModuleResources(entityId);
            if (res == null)
            {
                return String.Empty;
            }
            return res.ModuleName;
        }

        /// <summary>
        /// This will find the client folder -- a complete path -- for the type and entity id
        /// This is used, mostly for UI debugging, to see what folder the resource was, is or should be in.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="entityId"></param>
        /// <param name="includeDeleted"></param>
        /// <returns></returns>
        internal string GetFolderPathByEntity(Type type, string entityId, bool includeDeleted = false)
        {
            // A folder entity returns its own folder's full path. Other entities use the folder of
            // the first dependent folder entity whose folder can be loaded. Every other case
            // returns an empty string.
            if (type == null) return "";
            TorveNor.Data.ORMapper.DynamicORM orm = new TorveNor.Data.ORMapper.DynamicORM();
            TorveNor.Data.ORMapper.IORMEntity entity = orm.Fetch(type, entityId, includeDeleted);
            if (entity == null) return "";
            if (entity is AbstractFolderEntity)
            {
                AbstractFolderEntity af = (AbstractFolderEntity)(object)entity;
                if (af.EntityFolderID != null)
                {
                    if (af.GetFolder() != null)
                    {
                        return af.GetFolder().FullPath;
                    }
                }
            }
            else
            {
            //find modules dependencies and see if any of them are AbstractFolderEntity so you can get their parent folder
            foreach (ModuleResourceDependency dep in ModuleResourceDependency.GetDependenciesToObject(entity.GetType().FullName, entity.GetPrimaryKeyValue()))
            {
                Type toType = TypeUtilities.FindTypeByFullName(dep.FromEntityType);
                    IORMEntity toEntity = toType == null
                                              ? null
                                              : orm.Fetch(toType, dep.FromEntityId);
                    if (toEntity != null && toEntity is AbstractFolderEntity)
                {
                        string folderId = ((AbstractFolderEntity)toEntity).EntityFolderID;
                        if (((AbstractFolderEntity)toEntity).GetFolder() != null)
                        {
                            return ((AbstractFolderEntity)toEntity).GetFolder().FullPath;
                        }
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// This will find who modified a given type and id..
        /// This is used to find out who modified so we can better keep track of who merged a resource in.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="entityId"></param>
        /// <param name="includeDeleted"></param>
        /// <returns></returns>
        internal void GetWhoWhenModifiedEntity(Type type, string entityId, out string modifyBy, out System.Nullable<DateTime> modifyDate, bool includeDeleted = false)
        {
            // Sets both out values on every path. A logically deleted entity reports its delete
            // info, an AbstractEntity its modification info, and any other entity that of the
            // first dependent AbstractEntity; otherwise an empty string and null.
            if (type == null)
            {
                modifyBy = "";
                modifyDate = null;
                return;
            }
            TorveNor.Data.ORMapper.DynamicORM orm = new TorveNor.Data.ORMapper.DynamicORM();
            TorveNor.Data.ORMapper.IORMEntity entity = orm.Fetch(type, entityId, includeDeleted);
            if (entity == null)
            {
                modifyBy = "";
                modifyDate = null;
                return;
            }
            if (entity is ILogicalDeleteEntity)
            {
                if (((ILogicalDeleteEntity)entity).Deleted)
                {
                    ILogicalDeleteEntity dte = (ILogicalDeleteEntity)(object)entity;
                    modifyBy = dte.DeletedBy;
                    modifyDate = dte.DeletedOn;
                    return;
                }
            }
            if (entity is AbstractEntity)
            {
                AbstractEntity ae = (AbstractEntity)(object)entity;
                modifyBy = ae.ModifiedBy;
                modifyDate = ae.ModifiedDate;
                return;
            }
            //find modules dependencies and take the modification info of the first AbstractEntity among them
            foreach (ModuleResourceDependency dep in ModuleResourceDependency.GetDependenciesToObject(entity.GetType().FullName, entity.GetPrimaryKeyValue()))
            {
                Type toType = TypeUtilities.FindTypeByFullName(dep.FromEntityType);
                IORMEntity toEntity = toType == null
                                          ? null
                                          : orm.Fetch(toType, dep.FromEntityId);
                if (toEntity != null && toEntity is AbstractEntity)
                {
                    modifyBy = ((AbstractEntity)toEntity).ModifiedBy;
                    modifyDate = ((AbstractEntity)toEntity).ModifiedDate;
                    return;
                }

            }
            modifyBy = "";
            modifyDate = null;
            return;
        }

        /// <summary>
        /// Returns an empty string for a null type. An existing AbstractEntity supplies its own
        /// short name; in every other case, including an entity that is not found, the CLR type
        /// name is used.
        /// </summary>
        internal string GetShortTypeNameByEntity(Type type, string entityId)
        {
            if (type == null) return "";
            var orm = new DynamicORM();
            IORMEntity entity = orm.Fetch(type, entityId, false);

            if (entity is AbstractEntity)
            {
                return ((AbstractEntity)(object)entity).GetEntityShortName();
            }
            else
            {
                return type.Name;
            }
        }
        #endregion

        /// <summary>
        /// Turns journal rows that were synced, with a non-empty revision id, into delete entries
        /// with their current local folder path; rows without a revision id are left out.
        /// </summary>
        public ResourceCheckinInfo[] GetServerRemovedResources(AbstractUserContext userContext, ModuleResource[] resources)
        {
            List<ResourceCheckinInfo> removedFromServerResources = new List<ResourceCheckinInfo>();

            foreach (ModuleResource res in resources)
            {
                if (!String.IsNullOrEmpty(res.RevisionId))
                {
                    removedFromServerResources.Add(new ResourceCheckinInfo
                    {
                        Id = res.EntityId,
                        Name = res.EntityName,
                        TypeName = res.TypeName,
                        IsDeleted = true,
                        ShortTypeName = res.EntityLogicalTypeName,
                        Path = GetFolderPathByEntity(TypeUtilities.FindTypeByFullName(res.TypeName), res.EntityId)
                    });
                }
            }

            return removedFromServerResources.ToArray();
        }

        /// <summary>
        /// Returns the journal row for the entity first, followed by the journal rows of its
        /// dependencies that belong to the same module, each entity id only once.
        /// </summary>
        public ModuleResource[] GetClientRemovedResources(AbstractUserContext userContext, string entityId, string typeName)
        {
            var orm = new DynamicORM();
            Type type = TypeUtilities.FindTypeByFullName(typeName);
            IORMEntity entity = orm.Fetch(type, entityId, false);
            List<ModuleResource> deps = new List<ModuleResource>();
            ModuleResource currentRes = ModuleResource.GetModuleResources(entityId, typeName);
            deps.Add(currentRes);
            ExportModuleData[] data = ImportExportSteps.GetDependenciesForEntity(entity, currentRes.ModuleName, false);

            if (data != null)
            {
                foreach (ExportModuleData d in data)
                {
                    ModuleResource resDep = ModuleResource.GetModuleResources(d.Id, d.ClassName);
                    if (resDep != null)
                    {
                        if (resDep.ModuleName == currentRes.ModuleName && !deps.Exists(r => r.EntityId == resDep.EntityId))
                        {
                            deps.Add(resDep);
                        }
                    }
                }
            }
            return deps.ToArray();
        }

        /// <summary>
        /// Deletes each given journal row. Folder entities are stored again after their row is
        /// removed. For flows and rules, the journal rows of their unit tests, of the element
        /// registrations in their unit test folder, and of that folder are removed too, unless
        /// resources.Contains reports the row as already in the list.
        /// </summary>
        public void RemoveFromClient(AbstractUserContext userContext, ModuleResource[] resources)
        {
            var orm = new DynamicORM();
            var elementOrm = new ORM<ElementRegistration>();

            foreach (ModuleResource res in resources)
            {
                Type t = TypeUtilities.FindTypeByFullName(res.TypeName);
                IORMEntity entity = t == null ? null : orm.Fetch(t, res.EntityId, false);
                res.Delete();
                if(entity!=null && entity is AbstractFolderEntity)
                {
                    ((AbstractFolderEntity)(object)entity).Store();
                }
                if (res.TypeName.Equals(typeof(ElementRegistration).FullName))
                {
                    ElementRegistration elementReg = elementOrm.Fetch(res.EntityId);
                    if (elementReg != null)
                    {
                        UnitTest[] unitTests = new UnitTest[0];
                        if (elementReg.IsFlow)
                        {
                            unitTests = FlowDebugService.Instance.GetUnitTestsForFlow(UserContextHolder.GetCurrent(),
                                                                                       res.EntityId);
                        }
                        else if (elementReg.IsRule)
                        {
                            unitTests = RuleDebugService.Instance.GetUnitTestsForRule(UserContextHolder.GetCurrent(),
                                                                                      res.EntityId);
                        }
                        foreach (var unitTest in unitTests)
                        {
                            var unitTestModuleResource = ModuleResource.GetModuleResources(unitTest.Id);
                            if (unitTestModuleResource != null && !resources.Contains(unitTestModuleResource))
                            {
                                unitTestModuleResource.Delete();
                            }
                        }
                        
                        //Delete unit test folder if no more unit tests
                        if (elementReg.IsFlow || elementReg.IsRule)
                        {
                            var parentFolderId = UnitTestHelper.GetUnitTestFolderId(res.EntityId);
                            //Delete the unit test registrations
                            if (parentFolderId != null)
                            {
                                foreach (var currentElementReg in elementOrm.Fetch(
                                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, parentFolderId) { FieldConverter = new KeyFieldConverter() })
                                    ?? new ElementRegistration[]{})
                                {
                                    ModuleResource unitTestModuleResource =
                                        ModuleResource.GetModuleResources(currentElementReg.GetEntityId());
                                    if (unitTestModuleResource != null && !resources.Contains(unitTestModuleResource))
                                    {
                                        unitTestModuleResource.Delete();
                                    }
                                }

                                var unitTestModuleResourceFolder =
                                    ModuleResource.GetModuleResources(parentFolderId);
                                if (unitTestModuleResourceFolder != null && !resources.Contains(unitTestModuleResourceFolder))
                                {
                                    unitTestModuleResourceFolder.Delete();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the module locally and also asks the server to remove it.
        /// </summary>
        public void RemoveModule(AbstractUserContext userContext, string moduleClientInfoId)
        {
            internalRemoveModule(userContext, moduleClientInfoId);
        }
        /// <summary>
        /// Removes only the local journal rows and client row; the server module is untouched.
        /// </summary>
        public void RemoveModuleLocalOnly(AbstractUserContext userContext, string moduleClientInfoId)
        {
            internalRemoveModule(userContext, moduleClientInfoId,true);
        }
        /// <summary>
        /// Deletes every journal row of the module and its client row inside one read-committed
        /// transaction. A failed server removal is only logged, so the local removal still commits;
        /// a failure in the local deletes rolls back and rethrows. An unknown client info id throws
        /// before anything is deleted.
        /// </summary>
        internal void internalRemoveModule(AbstractUserContext userContext, string moduleClientInfoId, bool localOnly = false)
        {
            var orm = new ORM<ModuleClientInfo>();
            ModuleClientInfo clientInfo = orm.Fetch(moduleClientInfoId);

            if (clientInfo == null)
            {
                throw new LoggedException("Module Client Info not found " + moduleClientInfoId);
            }

            var moduleOrm = new ORM<ModuleResource>();
            ModuleResource[] moduleResources = moduleOrm.Fetch(new FieldWhereCondition("module_name", QueryMatchType.Equals, clientInfo.ModuleName));
            DynamicORM dynOrm = new DynamicORM();
            dynOrm.StartTransaction(IsolationLevel.ReadCommitted);
            try
            {
                foreach (ModuleResource res in moduleResources)
                {
                    dynOrm.Delete(res);
                }
                dynOrm.Delete(clientInfo);
                if (!localOnly)
                {
                    AbstractUserContext remoteContext = GetRepositoryUserContext(userContext);
                    try
                    {
                        Proxy.RemoveModule(remoteContext, clientInfo.ModuleName);
                    }
                    catch(Exception ex)
                    {
                        log.Warn("Unable to remove the module from server. Message: {0}", ex.Message);
                    }
                }
                dynOrm.Commit();
            }
            catch(Exception)
            {
                dynOrm.Rollback();
                throw;
            }
        }
        /// <summary>
        /// Returns the configured detail display limit, or 0 when no settings object is available.
        /// </summary>
        public int GetDetailDisplayLimit(AbstractUserContext context)
        {
            DesignerRepositorySettings settings = ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings();
            if(settings != null)
            {
                return settings.DetailDisplayLimit;
            }

            return 0;
        }

        /// <summary>
        /// Exception type with the three standard constructors, passing message and inner exception
        /// to Exception.
        /// </summary>
        public class DownloadFileException : Exception
        {
            public DownloadFileException()
            {
            }

            public DownloadFileException(string message) : base(message)
            {
            }

            public DownloadFileException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }
    }
}
