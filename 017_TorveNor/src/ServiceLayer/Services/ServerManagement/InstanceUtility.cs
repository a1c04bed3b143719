/*
 * Manages hosted instances: it decides which accounts belong to a contract folder, assigns
 * accounts and owners to instances by name, lists the instances a user may log into, backs up
 * instance databases, refreshes auto-start instance status and builds portal URLs for a server.
 * Account changes go to ObjectSynchronizer only on a multi-tenant server, and the direction
 * depends on whether this is the control or a hosted instance.
 * PrototypeInstanceController.Instance lazily picks an Azure or MSSQL controller from the database
 * type. Initialize creates and registers the prototype instance, starts it only when its stored
 * platform version is older than the running one, and then calls AfterInitialize. CopyDatabase
 * later seeds new instance databases from the prototype, by a direct copy on Azure or by restoring
 * a backup file on MSSQL. The prototype folder, its data and its backup path are cached in static
 * fields after the first successful lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.IO;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer.Services.ServerManagement;
using System.Web;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Stateless helper: every member except the constructor is static, and all lookups run under
    /// the user context currently registered in UserContextHolder unless a context is passed in.
    /// </summary>
    public class InstanceUtility
    {
        private static Log log = new Log(typeof(InstanceUtility));
        public InstanceUtility() { }

        /// <summary>
        /// Loads the folder by ID and compares its parent entity folder with one fixed ID; a folder
        /// that is not found gives false rather than an exception.
        /// </summary>
        internal static bool IsContractFolder(string folderId)
        {
            var folder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>().Fetch(folderId, false, false);
            return folder != null && folder.EntityFolderID == "44B0F1A8-EC0A-4269-9F56-D39E57C105C7";
        }

        internal static bool IsCurrentUserAdminForInstance(string instanceId)
        {

            // The account comes from the current user context, so the answer is always about the
            // caller and never about an arbitrary account.
            var current = UserContextHolder.GetCurrent().GetAccount().AccountID;

            var instanceUserJoin = InstanceUserJoin.Get(instanceId, current);

            // A missing join row and a join row without the admin flag both give false.
            return instanceUserJoin != null && instanceUserJoin.IsAdmin;
        }

        internal static bool IsHostingAccount(TorveNor.ServiceLayer.Services.Accounts.Account account)
        {
            // An account is a hosting account if its own entity folder passes IsContractFolder, or
            // if at least one HostingAccountReference of any contract folder points at it.
            return IsContainedUser(account) || IsReferencedUser(account);
        }

        private static bool IsReferencedUser(TorveNor.ServiceLayer.Services.Accounts.Account account)
        {
            HostingAccountReference[] hostingAccountReferences = HostingAccountReference.GetByAccount(account.AccountID);

            // One reference anywhere is enough; the folder the reference names is not checked
            // here.
            return ArrayUtilities.IsNotEmpty(hostingAccountReferences);
        }

        private static bool IsContainedUser(TorveNor.ServiceLayer.Services.Accounts.Account account)
        {
            return IsContractFolder(account.EntityFolderID);
        }

        internal static bool IsContractUser(TorveNor.ServiceLayer.Services.Accounts.Account account, string contractFolderId)
        {
            // Unlike IsHostingAccount, this checks one given contract folder: either the account's
            // entity folder is that folder, or a reference for that folder and account exists.
            return account.EntityFolderID == contractFolderId || HostingAccountReference.Exists(contractFolderId, account.AccountID);
        }

        public static IEnumerable<TorveNor.ServiceLayer.Services.Accounts.Account> GetContractAccounts(string contractFolderId)
        {
            // Validation comes before any lookup; an empty ID throws ArgumentNullException, just
            // as null does.
            if (string.IsNullOrEmpty(contractFolderId))
            {
                throw new ArgumentNullException("contractFolderId");
            }

            // Existence is checked through FolderService with the current context, so the caller's
            // view of the folder decides between FolderNotFoundException and a result.
            if (!FolderService.Instance.Exists(UserContextHolder.GetCurrent(), contractFolderId))
            {
                throw new FolderNotFoundException { FolderID = contractFolderId };
            }

            List<TorveNor.ServiceLayer.Services.Accounts.Account> hostingAccounts = new List<TorveNor.ServiceLayer.Services.Accounts.Account>();

            // Accounts stored directly in the contract folder come first in the result.
            TorveNor.ServiceLayer.Services.Accounts.Account[] containedAccounts = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<TorveNor.ServiceLayer.Services.Accounts.Account>(contractFolderId);

            if (ArrayUtilities.IsNotEmpty(containedAccounts))
            {
                hostingAccounts.AddRange(containedAccounts);
            }

            // References to accounts that are already contained are dropped, so an account that is
            // both contained and referenced appears only once, under its contained entry.
            IEnumerable<HostingAccountReference> references = HostingAccountReference.GetByFolder(contractFolderId).Where(accRef => !hostingAccounts.Any(a => a.AccountID == accRef.AccountId));

            // Each remaining reference is turned into its account through GetAccount; these follow
            // the contained accounts in the reference order that GetByFolder returns.
            hostingAccounts.AddRange(references.Select(href => href.GetAccount()));

            return hostingAccounts;
        }

        public static void AddHostingAccountReference(string accountId, string contractFolderId)
        {
            // Stores a new reference row that links the account to the contract folder through
            // EntityFolderID; the accounts linked by these rows are the ones IsReferencedUser and
            // IsContractUser count.
            new HostingAccountReference(accountId) { EntityFolderID = contractFolderId }.Store();
        }

        public static void AssignAccountToInstances(string accountId, string[] instanceNames, bool isAdmin)
        {
            // A null array is treated as empty, so no assignment happens at all.
            foreach (string instanceName in instanceNames ?? new string[0])
            {
                var instance = InstanceData.GetByName(instanceName);

                // Unknown instance names are skipped silently, without an error, and the remaining
                // names are still processed.
                if (instance == null)
                {
                    continue;
                }

                // Each instance gets the same admin flag; the assignment runs under the current
                // user context.
                InstanceService.Instance.AssignAccountToInstanceAndSetAdmin(UserContextHolder.GetCurrent(), instance.EntityId, accountId, isAdmin);
            }
        }

        /// <summary>
        /// Returns the server instance belonging to the specified server and instance names.
        /// </summary>
        /// <param name="serverName">Server name</param>
        /// <param name="instanceName">Instance name</param>
        /// <returns>Null if instance does is not started for the specified server, otherwise the server instance.</returns>
        /// <exception cref="LoggedException">If instance name does not exist.</exception>
        internal static ServerInstance GetStartedServerInstance(string serverName, string instanceName)
        {
            var instanceData = InstanceData.GetByName(instanceName);
            if (instanceData == null)
            {
                throw new LoggedException("Instance is not found by name: " + instanceName);
            }

            // Started server instances are looked up for the instance entity ID across all
            // servers; the server name only filters them afterwards.
            var startedServerInstances = ServerInstanceService.Instance.GetStartedServerInstances(UserContextHolder.GetCurrent(), instanceData.EntityId);
            if (ArrayUtilities.IsEmpty(startedServerInstances))
            {
                return null;
            }

            // The first started server instance whose server identifies itself as serverName
            // through IsMe is returned; if none matches, the result is null, just as when nothing
            // is started.
            return startedServerInstances.FirstOrDefault(si => si.Server != null && si.Server.IsMe(serverName));
        }

        /// <summary>
        /// Handles the database backup for the instance database type. If the database exists, it backups. Othervise it skips
        /// </summary>
        /// <param name="userContext">User context</param>
        /// <param name="entityID">Entity ID</param>
        public static void BackupAllInstancesDatabase(AbstractUserContext userContext, string entityID)
        {
            InstanceData[] insData = InstanceData.GetAll();
            // Every instance is visited, started or not; an instance whose database does not exist
            // is skipped rather than failing the loop.
            foreach (InstanceData inData in insData)
            {
                if (InstanceDatabaseHelper.DatabaseExists(inData))
                {
                    InstanceService.Instance.BackupInstanceDatabaseToFile(userContext, inData.EntityId, true);
                }
            }
        }

        public static void BackupStartedInstancesDatabase(AbstractUserContext userContext, string entityID)
        {
            // Several server instances can point at one instance (the same instance started on two
            // servers), so the folder IDs already handled are kept to back each instance database
            // up at most once.
            List<string> backedUp = new();
            // Only server instances whose status reads Started are considered.
            foreach (ServerInstance instance in ServerInstanceService.Instance.GetAll(userContext).Where(si => si.Status == InstanceStatus.Started))
            {
                if (instance.Instance != null && !backedUp.Contains(instance.Instance.FolderID))
                {
                    InstanceData inData = InstanceData.GetFromFolder(instance.Instance);
                    // The folder ID is recorded before the database check, so an instance without
                    // a database is also not looked at again for its other server instances.
                    backedUp.Add(instance.Instance.FolderID);

                    if (InstanceDatabaseHelper.DatabaseExists(inData))
                    {
                        InstanceService.Instance.BackupInstanceDatabaseToFile(userContext, inData.EntityId, true);
                    }
                }
            }
        }

        public static void ChangeOwnerOnInstances(string accountId, string[] instanceNames)
        {
            // The account is validated once, before the loop, so a bad account ID throws before
            // any instance is touched.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            if (!BaseORMEntity.Exists<Account>(accountId))
            {
                throw new AccountNotFoundException { AccountID = accountId };
            }

            // A null name list is treated as empty, and names without a matching instance are
            // skipped.
            foreach (string instanceName in instanceNames ?? new string[0])
            {
                var instance = InstanceData.GetByName(instanceName);
                if (instance != null)
                {
                    InstanceService.Instance.ChangeInstanceOwner(UserContextHolder.GetCurrent(), instance.EntityId, accountId);
                }
            }
        }

        public static TorveNor.ServiceLayer.Services.Accounts.Account GetInstanceOwner(InstanceData instanceData)
        {
            // The owner is taken to be the first join that has both the admin and portal flags; if
            // several joins qualify, the order from GetByInstance decides.
            InstanceUserJoin ownerJoin = InstanceUserJoin.GetByInstance(instanceData.EntityId).FirstOrDefault(iu => iu.IsAdmin && iu.CanUsePortal);

            // This should not happen ordinarily
            if (ownerJoin == null)
            {
                return null;
            }

            return ownerJoin.Account;
        }

        public static string[] GetRunningInstancesUserCanLogin(string userId)
        {
            // GetAccount throws AccountNotFoundException when the ID matches neither an email nor
            // a user identifier, so an unknown user is never returned as an empty list.
            TorveNor.ServiceLayer.Services.Accounts.Account account = GetAccount(userId);
            if (!IsHostingAccount(account))
            {
                return new string[0];
            }

            var returnVal = new List<string>();

            // Referenced accounts with portal access get the default instance name at the head of
            // the list, ahead of the sorted entries.
            if (IsReferencedUser(account) && account.CanUsePortal)
            {
                returnVal.Add(Settings.GetSettings().DefaultInstanceName);
            }

            List<string> instances = new List<string>();
            foreach (InstanceUserJoin instanceUserJoin in InstanceUserJoin.GetByAccount(account.AccountID))
            {
                // Only joins with loaded instance data, portal access and a started instance
                // count. Example: joins to started "beta", started "alpha" and stopped "gamma"
                // give [default, alpha, beta] for a referenced account.
                if (instanceUserJoin.InstanceData != null && instanceUserJoin.CanUsePortal && instanceUserJoin.InstanceData.IsStarted())
                {
                    instances.Add(instanceUserJoin.InstanceName);
                }
            }

            // Only the instance names are sorted; the default name added above stays first.
            returnVal.AddRange(instances.OrderBy((string i) => { return i; }));

            return returnVal.ToArray();
        }

        internal static TorveNor.ServiceLayer.Services.Accounts.Account GetAccount(string userId)
        {
            // The ID is first treated as an email and only then as a user identifier.
            var account = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), userId);
            if (account == null)
            {
                // Try by username if no email use is specified.
                log.Debug("Trying to get account by user identifier because could not find the user by email address.");
                account = AccountService.Instance.GetByUserIdentifier(UserContextHolder.GetCurrent(), userId, false);
                if (account == null)
                {
                    throw new AccountNotFoundException(String.Format("account not found by e-mail - {0}'", userId));
                }
            }
            return account;
        }

        //account is not synced when sent to control instance
        private static readonly string[] neverSyncingAccounts = {
            "SYSTEM ACCOUNT"
            , "ADMINISTRATOR ACCOUNT"
            , Constants.GUEST_ACCOUNT_ID
            , "DESIGNER ACCOUNT"
            , "ALL USER ACCOUNT"
            , "INFRASTRUCTURE ADMIN ACCOUNT"
            , "EXTERNAL_SYSTEM_ACCOUNT"
        };

        internal static void SyncAccount(TorveNor.ServiceLayer.Services.Accounts.Account account, SyncType syncType)
        {
            // Synchronization is a no-op unless instance settings exist and the server runs
            // multi-tenant, so single-tenant setups never sync.
            if (Settings.InstanceSettings == null || ! Settings.GetSettings().IsMultiTenantServer)
            {
                return;
            }

            // Built-in accounts in neverSyncingAccounts are skipped by an exact, case-sensitive
            // match on AccountID.
            if (neverSyncingAccounts.Contains(account.AccountID))
            {
                return;
            }
            
            // The options carry the account ID, the account type's full name, the sync type and
            // this instance's ID.
            var opts = new SyncOptions(
                account.AccountID,
                typeof(TorveNor.ServiceLayer.Services.Accounts.Account).FullName,
                syncType,
                Settings.InstanceSettings.InstanceId);

            if (Settings.InstanceSettings.TypeOfInstance == InstanceType.Control) // We don't allow hosted instances to overwrite non-contract accounts since those are supposed to be generic.
            {
                // The control instance rejects permission syncs for an account; every other sync
                // type is pushed out through SyncObject.
                if (syncType == SyncType.SetPermissions)
                {
                    throw new NotSupportedException("Permissions can not be synchronized based on account");
                }
                ObjectSynchronizer.SyncObject(account, opts);
            }
            else if (Settings.InstanceSettings.TypeOfInstance == InstanceType.HostedInstance)
            {
                if (syncType == SyncType.SetPermissions)
                {
                    // A hosted instance sends only a HostingAccountPermissions built from
                    // IsAdministrator (with false as its second value) for permission syncs, and
                    // the whole account for every other type; an instance of any other type does
                    // nothing.
                    ObjectSynchronizer.SyncToControl(new HostingAccountPermissions(account.IsAdministrator(), false), opts);
                }
                else
                {
                    ObjectSynchronizer.SyncToControl(account, opts);
                }
            }
        }

        public static void RefreshAutoStartInstancesStatus(AbstractUserContext userContext)
        {
            // Picks this server's server instances that are not prototypes, are set to auto-start
            // and read Started, ordered by instance name. ToArray materializes the list, so status
            // changes in the loop cannot disturb the enumeration.
            foreach (var serverInstance in ServerInstanceService.Instance.GetByServer(userContext, Settings.GetSettings().ServerName).Where(si => !si.InstanceData.IsPrototype() && si.InstanceData.AutoStart && si.Status == InstanceStatus.Started).OrderBy(si => si.Instance?.EntityName).ToArray())
            {
                // Entries without an instance or a server are logged and skipped, so one bad row
                // does not stop the rest.
                if (serverInstance.Instance == null)
                {
                    log.Warn("Instance is not set on " + serverInstance);
                    continue;
                }
                if (serverInstance.Server == null)
                {
                    log.Warn("Server is not set on " + serverInstance);
                    continue;
                }

                try
                {
                    ServerInstanceService.Instance.RefreshServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
                }
                catch
                {
                    // Any refresh failure marks the entry Failed with a reason and then Stopped;
                    // the check skips both updates when the object already reads Stopped.
                    if (serverInstance.Status != InstanceStatus.Stopped)
                    {
                        serverInstance.SetStatus(InstanceStatus.Failed, true, "The instance was not available");
                        serverInstance.SetStatus(InstanceStatus.Stopped, true, null);
                    }
                }
            }
        }

        internal static string BuildServerInstanceSecuredURL(ServerInstance serverInstance, string userEmail)
        {
            try
            {
                string SecuredUserKeyQueryString = null;

                // The key is derived from the user's email and the instance name, so a URL made
                // for one instance carries a key for that instance only.
                string SecuredUserKey = AccountService.CreateSecuredUserContextKey(userEmail, serverInstance.InstanceName);
                // Only the key is URL-encoded; the instance name goes into the query string as it
                // is. Example: a key "a+b" becomes "a%2bb".
                SecuredUserKeyQueryString = string.Format("?{0}={1}&{2}={3}", "SecuredUserKey", HttpUtility.UrlEncode(SecuredUserKey), "InstanceName", serverInstance.InstanceName);

                return InstanceUtility.MakePortalUrlOnServer(serverInstance, SecuredUserKeyQueryString);
            }
            catch (Exception e)
            {
                // Every failure, including the instance and server lookups inside
                // MakePortalUrlOnServer, surfaces as a LoggedException that wraps the original.
                throw new LoggedException("Error building server", e);
            }
        }

        internal static string MakePortalUrlOnServer(ServerInstance serverInstance, string relativeUrl = null)
        {
            if (serverInstance == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            // Passes the Server object on, so the overload that looks a server up by name is not
            // used here.
            return MakePortalUrlOnServer(serverInstance.Server, serverInstance.InstanceName, relativeUrl);
        }

        internal static string MakePortalUrlOnServer(string serverName, string instanceName, string relativeUrl = null)
        {
            // Resolves the server by name under the current context, and throws when it is
            // unknown.
            var server = ServersService.Instance.GetServerByName(UserContextHolder.GetCurrent(), serverName);
            if (server == null)
            {
                throw new LoggedException("Server is not found by name: " + serverName);
            }

            return MakePortalUrlOnServer(server, instanceName, relativeUrl);
        }

        internal static string MakePortalUrlOnServer(Server server, string instanceName, string relativeUrl = null)
        {
            if (server == null)
            {
                throw new LoggedException("Server is not specified on server instance");
            }

            // baseURL is used only for the fallback and the warnings below; the returned URL is
            // always built from GroupUrl.
            string baseURL = InterServerCommunicationProxy.GetPortalBaseUrl(server);

            // Workaround to fix logout issue when this method returns empty base URL when HA server requests.
            if (string.IsNullOrEmpty(baseURL))
            {
                // This should not normally happen. It also would have caused the logout issue
                // if invoked from HA server because that makes InterServerCommunicationProxy to give empty base URL
                // by detecting that the URL is mine. However, the server does not actually know anything about
                // its HA address. The group URL should point to HA in such a case. That will solve the logout problem.
                baseURL = server.DefaultAddress;

                log.Warn(String.Format("PortalBaseUrl could not be retrieved for the instance '{0}' from the server '{1}'", instanceName, server));
            }

            // A mismatch between GroupUrl and the portal base URL is only logged and never stops
            // the call.
            if (server.GroupUrl != baseURL)
            {
                log.Warn("Server's group url '" + server.GroupUrl + "' is different than it's PortalBaseUrl '" + baseURL + "'");
            }

            // An empty name falls back to the default instance. The default name, matched
            // case-insensitively, needs no lookup, while any other name must exist or the call
            // throws.
            if (string.IsNullOrEmpty(instanceName))
            {
                instanceName = Settings.GetSettings().DefaultInstanceName;
            }
            else if (!string.Equals(instanceName, Settings.GetSettings().DefaultInstanceName, StringComparison.OrdinalIgnoreCase)
                         && InstanceData.GetByName(instanceName) == null)
            {
                throw new LoggedException("Instance is not found by name: " + instanceName);
            }

            // Trailing slashes on GroupUrl are trimmed, so "G/" and "G" both give "G/acme/" for
            // instance "acme" with a null relativeUrl; a null relativeUrl still leaves a trailing
            // slash.
            return string.Format("{0}/{1}/{2}", server.GroupUrl.TrimEnd('/'), instanceName, relativeUrl ?? "");
        }
    }
    /// <summary>
    /// Azure variant: needs no backup image, because each new database is copied straight from the
    /// prototype database.
    /// </summary>
    public class AzurePrototypeInstanceController : PrototypeInstanceController
    {
        private Log log = new Log("AzurePrototypeInstanceController");

        public override void AfterInitialize(bool isStarted)
        {
            // do nothing here
        }

        public override void CopyDatabase(string instanceName, string databaseName)
        {
            CreateDatabaseFromPrototype(instanceName, databaseName);
        }

        internal void CreateDatabaseFromPrototype(string instanceName, string databaseName)
        {
            try
            {
                log.Debug("Restoring database from Prototype database for instance '{0}'...", instanceName);
                InstanceData prototypeIndtanceData = GetPrototypeInstanceData();
                // Copies from the prototype's connection string to a database with the new name;
                // any failure is wrapped in a LoggedException.
                DatabaseDriver.CopyDatabase(prototypeIndtanceData.GetDatabaseConnectionString(), databaseName);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Failed to copy prototype database", ex);
            }
        }
    }
    /// <summary>
    /// MSSQL variant: keeps a backup file of the prototype database and creates new instance
    /// databases by restoring that file under a new name.
    /// </summary>
    public class MSSQLPrototypeInstanceController : PrototypeInstanceController
    {
        private Log log = new Log(typeof(MSSQLPrototypeInstanceController));

        public override void AfterInitialize(bool isStarted)
        {
            // Missing prototype data is an error here; it is checked before any file work.
            InstanceData prototypeIndtanceData = GetPrototypeInstanceData();
            if (prototypeIndtanceData == null)
            {
                throw new LoggedException("Prototype instance data does not exist");
            }

            // A new image is written when the prototype was just started (its database was brought
            // up to the running version) or when no image file exists yet; otherwise the existing
            // file is kept.
            if (isStarted || !File.Exists(GetPrototypeInstanceBackupFilePath()))
            {
                string prototypeDatabaseFilePath = InstanceDatabaseHelper.BackupDatabaseToFile(prototypeIndtanceData, false, false);
                log.Debug("Prototype database image created at {0}", prototypeDatabaseFilePath);
            }
            else
            {
                log.Warn("Prototype database image not created, because it already exists and is the correct version.");
            }
        }

        public override void CopyDatabase(string instanceName, string databaseName)
        {
            RestoreDatabaseFromPrototype(instanceName, databaseName);
        }

        internal void RestoreDatabaseFromPrototype(string instanceName, string databaseName)
        {
            try
            {
                log.Debug("Restoring database from backup for instance '{0}'...", instanceName);
                InstanceData prototypeInstanceData = GetPrototypeInstanceData();

                string prototypeDatabaseFilePath = GetPrototypeInstanceBackupFilePath();
                // The image is created on demand when the file is missing, for example if
                // AfterInitialize was skipped or the file was deleted.
                if (!File.Exists(prototypeDatabaseFilePath))
                {
                    InstanceDatabaseHelper.BackupDatabaseToFile(prototypeInstanceData, false, false);
                }

                // The file is checked again after the backup because the backup call's returned
                // path is ignored; if the file still is not at the cached path, nothing is
                // restored and only a warning is logged, so the caller gets no error.
                if (File.Exists(prototypeDatabaseFilePath))
                {
                    DatabaseDriver.RestoreDatabaseWithNewName(prototypeInstanceData.GetDatabaseConnectionString(), prototypeDatabaseFilePath, databaseName);
                }
                else
                {
                    log.Warn("The database {0} is not restored from file {1} as file does not exist", databaseName, prototypeDatabaseFilePath);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
    public abstract class PrototypeInstanceController : IPrototypeInstanceController
    {
        private static Log log = new Log(typeof(PrototypeInstanceController));

        /// <summary>
        /// The caches are static, shared by both controller types and kept for the life of the
        /// process; once set they are never refreshed.
        /// </summary>
        private static TorveNor.ServiceLayer.Services.Folder.Folder prototypeInstanceFolder = null;
        private static InstanceData prototypeInstanceData = null;
        private static string prototypeInstanceBackupFilePath = null;
        private static IPrototypeInstanceController instance = null;

        public static IPrototypeInstanceController Instance
        {
            get
            {
                // The controller is created on first access from the database type at that moment;
                // later changes to the setting do not switch it.
                if (instance == null)
                {
                    if (Settings.GetSettings().DataBaseType == DataBaseTypeEnum.AZURE) 
                        instance = new AzurePrototypeInstanceController();
                    else
                        instance = new MSSQLPrototypeInstanceController();

                }
                return instance;
            }
        }


        public bool ShouldBeStarted()
        {
            // Starting is the default; only a fully verifiable, up-to-date prototype turns it off.
            bool shouldStart = true;
            InstanceData prototypeIndtanceData = GetPrototypeInstanceData();

            if (prototypeIndtanceData == null)
            {
                throw new LoggedException("Prototype instance data does not exist");
            }

            // The version is compared only when both the prototype database and the prototype base
            // directory exist; otherwise the method returns true.
            if (InstanceDatabaseHelper.DatabaseExists(prototypeIndtanceData) && System.IO.Directory.Exists(Settings.GetSettings().PrototypeInstanceBaseDirectory))
            {
                Version currentVersion = ZenriVia.FULL_VERSION;
                string prototypeVersionId = GetPrototypeVersionId(prototypeIndtanceData.GetDatabaseConnectionString());
                if (!string.IsNullOrEmpty(prototypeVersionId))
                {
                    Version prototypeVersion = new Version(prototypeVersionId);
                    // Starts only when the running version is newer. Example: running 9.1.0
                    // against a stored "9.0.0" gives true, and equal versions give false; an ID
                    // that Version cannot parse throws.
                    shouldStart = currentVersion > prototypeVersion;
                }
            }

            return shouldStart;
        }

        private string GetPrototypeVersionId(string prototypeConnectionString)
        {
            string prototypeVersionId = null;

            // The driver is always created as MSSQL, whatever database type is set.
            ExternalDatabaseServer s = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.MSSQL, prototypeConnectionString, null), prototypeConnectionString);
            try
            {
                SimpleSelectStatement selectVersionStatement = new SimpleSelectStatement("platform_version");
                selectVersionStatement.Fields.Add("id");
                // Ordering by version_date descending makes the first row the newest recorded
                // version.
                selectVersionStatement.OrderBy.Add(new ORMOrderBy("version_date", ORMResultOrder.Descending));

                System.Data.DataSet results = s.RunQuery(selectVersionStatement);
                if (results != null && results.Tables.Count > 0 && results.Tables[0].Rows.Count > 0)
                {
                    // An empty table, or an id that is not a string, leaves the result null, which
                    // ShouldBeStarted treats as needing a start.
                    prototypeVersionId = results.Tables[0].Rows[0]["id"] as string;
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Could not get prototype platform version", e);
            }

            return prototypeVersionId;
        }

        public abstract void CopyDatabase(string instanceName, string databaseName);

        public abstract void AfterInitialize(bool isStarted);

        /// <summary>
        /// Returns the Prototype Instance Folder by assuming it to be "PROTOTYPE_INSTANCE"
        /// </summary>
        /// <returns>Prototype Instance Folder</returns>
        public static TorveNor.ServiceLayer.Services.Folder.Folder GetPrototypeInstanceFolder()
        {
            // Only a non-null result is cached, so a missing prototype folder is looked up again
            // on every call.
            if (prototypeInstanceFolder == null)
            {
                prototypeInstanceFolder = InstanceService.Instance.GetByID(UserContextHolder.GetCurrent(), "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B");
            }
            return prototypeInstanceFolder;
        }

        public static InstanceData GetPrototypeInstanceData()
        {
            // Stays null while the prototype folder is missing; once found, the data is kept for
            // the life of the process.
            if (prototypeInstanceData == null && GetPrototypeInstanceFolder() != null)
            {
                prototypeInstanceData = InstanceData.GetFromFolder(GetPrototypeInstanceFolder());
            }

            return prototypeInstanceData;
        }

        public static string GetPrototypeInstanceBackupFilePath()
        {
            // Both null and empty strings trigger the path lookup; the computed path is then
            // cached.
            if (string.IsNullOrEmpty(prototypeInstanceBackupFilePath))
            {
                prototypeInstanceBackupFilePath = InstanceDatabaseHelper.GetBackupDatabaseFilePath(GetPrototypeInstanceData(), false, true);
            }
            return prototypeInstanceBackupFilePath;
        }

        public static ServerInstance GetServerInstance()
        {
            // Uses a fresh system context instead of the current one, so this works before any
            // user context is registered.
            SystemUserContext userContext = new SystemUserContext();

            ServerInstance instance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B");

            if (instance == null)
            {
                // When the prototype is not yet assigned to this server, it is assigned and then
                // looked up again to return the new server instance.
                ServerInstanceService.Instance.AssignInstanceToServer(userContext, Settings.GetSettings().ServerName, "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B");

                instance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B");
            }

            return instance;
        }



        /// <summary>
        /// Initialize Prototype instance folder and assign servers to it.
        /// </summary>
        public static void Initialize()
        {
            SystemUserContext userContext = new SystemUserContext();
            // Registers a system context so calls inside that read UserContextHolder.GetCurrent
            // run as the system; the finally block always unregisters it, even when the start
            // fails.
            UserContextHolder.Register(userContext);
            try
            {
                // Creates the prototype instance only when its fixed ID is not found, so repeated
                // starts reuse the existing one.
                if (InstanceService.Instance.GetByID(userContext, "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B") == null)
                {
                    InstanceService.Instance.CreateInstance(UserContextHolder.GetCurrent(), "PROTOTYPE_INSTANCE_85F93B4F-7FC3-47E9-B437-CC59CA47336B", "PROTOTYPE_CONTRACT_97C035FC-258F-4BD7-A63B-F1EA713FD163", "InstanceDefaultSetupPrototype", "DecisionsInstancePrototype",
                        ServersService.Instance.GetCurrentDatabaseServerName(userContext), "Default prototype instance");
                }

                ServerInstance serverInstance = GetServerInstance();

                // Forces the status to Stopped first, so the state is known whether or not the
                // instance is started below.
                serverInstance.SetStatus(InstanceStatus.Stopped, false, null);

                if (Instance.ShouldBeStarted())
                {
                    // GetServerInstance is called again for the start, but the wait below runs on
                    // the object fetched earlier.
                    InstanceControl.Start(GetServerInstance(), true, false);
                    serverInstance.WaitForStatus(InstanceStatus.Started, 10, true);

                    // True tells the controller that the prototype was just started; the MSSQL
                    // controller then always rebuilds its backup image.
                    Instance.AfterInitialize(true);
                }
                else
                {
                    Instance.AfterInitialize(false);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sequence is wrapped in one LoggedException naming the
                // prototype setup.
                throw new LoggedException(String.Format("Error starting prototype instance '{0}'", "InstanceDefaultSetupPrototype"), ex);
            }
            finally
            {
                UserContextHolder.UnRegister(userContext, true);
            }
        }
    }

    /// <summary>
    /// Base for migrators: subclasses implement Immigrate and read the instance data given to the
    /// constructor; the parameterless constructor leaves _instanceData null.
    /// </summary>
    public abstract class AbstractMigrator
    {
        protected readonly InstanceData _instanceData;
        protected Log log = new Log("Migrator");
        public abstract void Immigrate();

        public AbstractMigrator()
        {
        }
        public AbstractMigrator(InstanceData instanceData)
        {
            _instanceData = instanceData;
        }
    }
}
