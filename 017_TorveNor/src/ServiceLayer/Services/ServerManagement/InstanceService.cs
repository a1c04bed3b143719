/*
 * Manages instances stored as folders that carry InstanceData extension data, on behalf of portal
 * administrators. It covers creating, cloning, starting, stopping, restarting, moving,
 * uninstalling and deleting instances, and linking accounts to them. Most public methods follow
 * one path: validate arguments, load the instance folder through the inherited GetByID, confirm it
 * carries InstanceData, then fetch the ServerInstance that pairs it with the server name from
 * settings. Slow work is queued as thread jobs on named queues or handed to
 * InstanceStartupController, so callers return before it finishes. Account links are
 * InstanceUserJoin records keyed by instance folder ID and account ID.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{

    /// <summary>
    /// Service to manage instances
    /// </summary>
    [AutoRegisterService("InstanceService", typeof(IInstanceService))]
    [RegisterUser]
    public class InstanceService : SecuredBaseExtensibleFolderService<InstanceData, InstanceFolderBehavior, PortalAdministratorModuleRight>, IInstanceService
    {
        /// <summary>
        /// Gives every caller one shared service object. The first access registers a new
        /// InstanceService in ServicesHolder, and every later access returns the registered one.
        /// The account methods further down go through this property rather than through this, so
        /// they always reach whichever object ServicesHolder holds.
        /// </summary>
        public static IInstanceService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IInstanceService)))
                {
                    ServicesHolder.RegisterService(typeof(IInstanceService), new InstanceService());
                }
                return ServicesHolder.GetService<IInstanceService>();
            }
        }

        public const string REFRESH_CURRENT_INSTANCES_EVENTS = "RefreshCurrentInstances";


        /// <summary>
        /// Names of the ThreadJobService queues this service writes to. Stop jobs and uninstall
        /// jobs both go to STOP_QUEUE, so they share one queue rather than having one each.
        /// </summary>
        private const string STOP_QUEUE = "STOP_INSTANCE";
        private const string BACKUP_QUEUE = "BACKUP_INSTANCE";
        private const string CLONE_QUEUE = "CLONE_INSTANCE";


        #region lifecycle

        /// <summary>
        /// Always runs base initialization first. Only on a control instance does it then register
        /// notification fetchers, refresh and store every instance record, and create the default
        /// local hosting database. On unmanaged or hosted instances, only the base work runs.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (CurrentInstanceIsControl())
            {
                // Each of the three instance notification types gets its own fetcher registered
                // with PlatformEntityFetcher. A notification type that is not listed here gets no
                // fetcher from this service.
                PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(InstanceDatabaseBackupNotification),new InstanceDatabaseBackupNotificationEntityFetcher());
                PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(InstanceStartedNotification),new InstanceStartedNotificationEntityFetcher());
                PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(InstanceFailedNotification),new InstanceFailedNotificationEntityFetcher());
                
                // Update instances connection strings
                InstanceData[] allInstances = InstanceData.GetAll();
                // Every stored instance is updated and stored again on each control startup, so
                // the cost grows with the number of instances. An exception from one instance
                // stops the loop and propagates out of Initialize, which means
                // HostingDatabase.CreateDefaultLocal is then never reached.
                foreach (var instance in allInstances)
                {
                    instance.UpdateAllInfoAndStore();
                }

                // Runs only after the refresh loop has completed for all instances.
                HostingDatabase.CreateDefaultLocal();
            }
        }

        /// <summary>
        /// All three checks compare the same setting against a different InstanceType value, so at
        /// most one of them is true at a time. If the setting holds some other value, all three
        /// return false.
        /// </summary>
        public static bool CurrentInstanceIsUnManaged()
        {
            return Settings.InstanceSettings.TypeOfInstance == InstanceType.Unmanaged;
        }

        public static bool CurrentInstanceIsControl()
        {
            return Settings.InstanceSettings.TypeOfInstance == InstanceType.Control;
        }

        public static bool CurrentInstanceIsHosted()
        {
            return Settings.InstanceSettings.TypeOfInstance == InstanceType.HostedInstance;
        }




        #endregion


        /// <summary>
        /// Shared logger for all the methods below, including the static ones.
        /// </summary>
        private static Log log = new Log(typeof(InstanceService));


        #region basic crud

        /// <summary>
        /// Gets all instances.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <returns></returns>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public InstanceData[] GetAllInstances(AbstractUserContext userContext)
        {
            // Returns every stored instance. The userContext argument is not read in the body;
            // access is gated only by the CanManageInstances attribute.
            return InstanceData.GetAll();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceName">Name of the instance to get</param>
        /// <returns></returns>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public InstanceData GetInstanceByName(AbstractUserContext userContext, string instanceName)
        {
            // A null name and an empty name both raise ArgumentNullException before any lookup is
            // made.
            if (string.IsNullOrEmpty(instanceName))
            {
                throw new ArgumentNullException("instanceName");
            }

            // Whatever GetByName returns for an unknown name, possibly null, is passed straight
            // back to the caller.
            return InstanceData.GetByName(instanceName);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="databaseName">Name of the instance database.</param>
        /// <returns></returns>
        internal static InstanceData GetInstanceByDatabaseName(AbstractUserContext userContext, string databaseName)
        {
            // An empty database name is rejected in the same way as a null one.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentNullException("databaseName");
            }

            // Queries the database_name column directly through the ORM instead of loading all
            // instances into memory.
            ORM<InstanceData> orm = new ORM<InstanceData>();
            InstanceData[] instances = orm.Fetch(new FieldWhereCondition("database_name", QueryMatchType.Equals, databaseName));
            // If no instance matches, the result is null. If several instances share the database
            // name, only the first row the ORM returns is used.
            return instances.FirstOrDefault();
        }
        #endregion

        #region Create / Delete

        /// <summary>
        /// Adds an instance folder to the given customer folder id
        /// </summary>
        /// <param name="context">The user context.</param>
        /// <param name="folderId">The folder's id.</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <param name="dbName">Name of the db.</param>
        /// <param name="dbServerName">Name of the db server.</param>
        /// <param name="description">Instance description</param>
        /// <returns>
        /// The resulting folder with the database ID.
        /// </returns>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public string AddInstance(AbstractUserContext context, string folderId, string instanceName, string dbName, string dbServerName, string description)
        {
            // InstanceCreator performs the actual creation. Here the customer folder ID is passed
            // as CustomerId, and only the new folder's ID is returned to the caller.
            Folder.Folder folder = InstanceCreator.Create(new CreateInstanceInfo
            {
                CustomerId = folderId,
                Name = instanceName,
                DatabaseName = dbName,
                DatabaseServerName = dbServerName,
                Description = description,
            });

            return folder.FolderID;
        }

        /// <summary>
        /// Works the same way as AddInstance, but also passes a hosting configuration ID through to
        /// InstanceCreator.
        /// </summary>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public string AddInstanceFromHostingConfiguration(AbstractUserContext context, string folderId, string instanceName, string dbName, string dbServerName, string description, string hostingConfigurationId)
        {
            Folder.Folder folder = InstanceCreator.Create(new CreateInstanceInfo
            {
                CustomerId = folderId,
                Name = instanceName,
                DatabaseName = dbName,
                DatabaseServerName = dbServerName,
                Description = description,
                HostingConfigurationId = hostingConfigurationId
            });

            return folder.FolderID;
        }

        /// <summary>
        /// Unlike the two Add methods, the caller chooses the new folder's own ID, which becomes
        /// Id, and the parent folder goes into CustomerId. The whole folder is returned rather than
        /// just its ID.
        /// </summary>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public Folder.Folder CreateInstance(AbstractUserContext context, string folderId, string parentFolderId, string instanceName, string dbName, string dbServerName, string description)
        {
            Folder.Folder folder = InstanceCreator.Create(new CreateInstanceInfo{
                Id = folderId,
                CustomerId = parentFolderId,
                Name = instanceName,
                DatabaseName = dbName,
                DatabaseServerName = dbServerName,
                Description = description
            });
            return folder;
        }
        #endregion

        /// <summary>
        /// The three names are checked in the order shown. instanceBaseUrl is not validated and is
        /// passed to the clone job as given.
        /// </summary>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void CloneInstance(AbstractUserContext userContext, string instanceId, string newInstanceName, string newDatabaseName, string instanceBaseUrl)
        {
            if (string.IsNullOrEmpty(newInstanceName))
            {
                throw new ArgumentNullException("newInstanceName");
            }
            if (string.IsNullOrEmpty(newDatabaseName))
            {
                throw new ArgumentNullException("newDatabaseName");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // The folder is loaded under the caller's context. A missing folder raises
            // LoggedException, which carries the requested ID.
            Folder.Folder folder = GetByID(userContext, instanceId);
            if(folder == null)
            {
                throw new LoggedException("Instance not found with Id: " + instanceId);
            }
            InstanceData instanceData  = InstanceData.GetFromFolder(folder);


            // The clone job is queued to run now on CLONE_QUEUE, and this method returns as soon
            // as it is queued. Failures during cloning therefore surface inside the job, never to
            // this caller.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new CloneInstanceJob(instanceData, newInstanceName, newDatabaseName, instanceBaseUrl, userContext), CLONE_QUEUE);
        }
        
        
        #region validation / get instance info


        /// <summary>
        /// Determines whether an instance can be created.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceName">Name of the instance to create</param>
        /// <param name="dbName">Name of the instance database.</param>
        /// <param name="dbServerName">Name of the db server.</param>
        /// <returns></returns>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public bool CanCreateInstance(AbstractUserContext userContext, string instanceName, string dbName, string dbServerName)
        {
            string failureReason;
            // The failure reason is only ever written to the debug log. Callers see just true or
            // false and never the reason.
            bool success = InstanceValidation.Validate(instanceName, dbName, dbServerName, out failureReason, false);
            if (!success && !string.IsNullOrEmpty(failureReason))
            {
                log.Debug("The instance can not be created due to an error: " + failureReason);
            }
            return success;
        }

        /// <summary>
        /// Rejects a null or empty ID. Otherwise it returns whatever InstanceData.GetByFolderID
        /// yields for that folder ID.
        /// </summary>
        public InstanceData GetInstanceDataByFolderId(AbstractUserContext user, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            return InstanceData.GetByFolderID(instanceId);
        }
        #endregion


        /// <summary>
        /// Lookups run under a freshly registered SystemUserContext instead of the caller's
        /// context. The finally block unregisters that context whether the method returns normally
        /// or throws.
        /// </summary>
        public InstanceData[] GetUserInstances(AbstractUserContext userContext, string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                throw new ArgumentNullException("email");
            }

            var systemUserContext = new SystemUserContext();
            UserContextHolder.Register(systemUserContext);
            try
            {
                Account account = AccountService.Instance.GetByEmail(systemUserContext, email);
                if (account == null)
                {
                    log.Debug("Trying to get account by user identifier because could not find the user by email address.");
                    // The same string is tried a second time as a user identifier, because no
                    // account matched it as an email address.
                    account = AccountService.Instance.GetByUserIdentifier(systemUserContext, email, false);
                    if (account == null)
                    {
                        // Reached only when both the email lookup and the user identifier lookup
                        // have failed.
                        throw new AccountNotFoundException(string.Format("account not found by e-mail - {0}'", email));
                    }
                }

                List<InstanceData> instances = new List<InstanceData>();
                // Links whose instance folder is missing are skipped, and so are folders that
                // carry no InstanceData. The returned array can therefore be shorter than the
                // number of links, and it is empty when none of them is usable.
                foreach (var iu in InstanceUserJoin.GetByAccount(account.AccountID))
                {
                    if (iu.Instance != null)
                    {
                        InstanceData instance = iu.Instance.GetExtensionData<InstanceData>();
                        if (instance != null)
                        {
                            instances.Add(instance);
                        }
                    }
                }

                return instances.ToArray();
            }
            finally
            {
                UserContextHolder.UnRegister(systemUserContext, true);
            }
        }

        /// <summary>
        /// Rejects a null or empty contract folder ID before querying its subfolders.
        /// </summary>
        public InstanceData[] GetInstancesInFolder(AbstractUserContext context, string contractFolderId)
        {
            if (string.IsNullOrEmpty(contractFolderId))
            {
                throw new ArgumentNullException("contractFolderId");
            }

            // Keeps only direct subfolders whose behavior type name equals
            // InstanceFolderBehavior's full name. The query is deferred and runs when ToArray is
            // called.
            var instances = from f in FolderService.Instance.GetSubFolders(context, contractFolderId)
                            where f.FolderBehaviorType == typeof(InstanceFolderBehavior).FullName
                            select InstanceData.GetFromFolder(f);

            return instances.ToArray();
        }

        #region actions

        /// <summary>
        /// Starts an instance
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceId">Folder ID of the instance.</param>
        /// <remarks>
        /// Only starts an instance if the instance is assigned to the running server.
        /// </remarks>
        /// <exception cref="System.ArgumentNullException">instanceId</exception>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void StartInstance(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // StartInstance, StopInstance, UninstallInstance and RestartInstance all begin with
            // the same checks: the folder must exist, carry InstanceData and be assigned to this
            // server.
            Folder.Folder folder = GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by id: {0}", instanceId));
            }
            if (folder.GetExtensionData<InstanceData>() == null)
            {
                throw new LoggedException(string.Format("Instance data is not set for folder id: {0}", instanceId));
            }
            // The server name comes from settings, so only an assignment to the current server
            // counts. An instance assigned only to another server raises LoggedException.
            ServerInstance serverInstance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, instanceId);
            if (serverInstance == null)
            {
                throw new LoggedException(string.Format("Instance {0} is not assigned to current server {1}", folder.EntityName, Settings.GetSettings().ServerName));
            }
            else if (serverInstance.Status == InstanceStatus.Started)
            {
                throw new LoggedException(string.Format("Instance {0} is running already", serverInstance.Instance.EntityName));
            }
            else if (serverInstance.Status == InstanceStatus.Starting)
            {
                throw new LoggedException(string.Format("Instance {0} is starting already", serverInstance.Instance.EntityName));
            }
            
            // Resets the status to Stopped before queuing. For example, a Failed instance is reset
            // to Stopped, so the start queue always receives a record in Stopped status.
            serverInstance.SetStatus(InstanceStatus.Stopped, false, null);

            log.Info("starting instance '{0}'", serverInstance.Instance.EntityName);

            // Only queues the start. The actual start happens later inside
            // InstanceStartupController.
            InstanceStartupController.AddToStartQueue(serverInstance);
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void StopInstance(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            Folder.Folder folder = GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by id: {0}", instanceId));
            }
            if (folder.GetExtensionData<InstanceData>() == null)
            {
                throw new LoggedException(string.Format("Instance data is not set for folder id: {0}", instanceId));
            }
            ServerInstance serverInstance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, instanceId);
            if (serverInstance == null)
            {
                throw new LoggedException(string.Format("Instance {0} is not assigned to current server {1}", folder.EntityName, Settings.GetSettings().ServerName));
            }
            // Whether stopping is allowed depends entirely on CanBeStopped for the current status.
            if (!serverInstance.CanBeStopped())
            {
                throw new LoggedException(string.Format("Instance can not be stopped in status " + serverInstance.Status.ToString(), serverInstance.InstanceName));
            }

            // The lambda captures this serverInstance, so the job stops the record as it was
            // loaded here. The job runs on STOP_QUEUE after this method has returned.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() => InstanceControl.Stop(serverInstance)), STOP_QUEUE);

        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void UninstallInstance(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            Folder.Folder folder = GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by id: {0}", instanceId));
            }
            if (folder.GetExtensionData<InstanceData>() == null)
            {
                throw new LoggedException(string.Format("Instance data is not set for folder id: {0}", instanceId));
            }

            ServerInstance serverInstance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, instanceId);
            if (serverInstance == null)
            {
                throw new LoggedException(string.Format("Instance {0} is not assigned to current server {1}", folder.EntityName, Settings.GetSettings().ServerName));
            }
            // Only Stopped or Failed instances can be uninstalled. For example, a Started or
            // Starting instance raises LoggedException here.
            if (serverInstance.Status != InstanceStatus.Stopped && serverInstance.Status != InstanceStatus.Failed)
            {
                throw new LoggedException(string.Format("Instance can not be uninstalled in status " + serverInstance.Status.ToString(), serverInstance.InstanceName));
            }

            // The uninstall job goes to STOP_QUEUE, the same queue the stop jobs use.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() => InstanceControl.Uninstall(serverInstance)), STOP_QUEUE);
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void RestartInstance(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            Folder.Folder folder = GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by id: {0}", instanceId));
            }
            if (folder.GetExtensionData<InstanceData>() == null)
            {
                throw new LoggedException(string.Format("Instance data is not set for folder id: {0}", instanceId));
            }
            // Unlike StartInstance, this method applies no status check. Any assigned instance,
            // including a Stopped one, is handed to the restart queue.
            ServerInstance serverInstance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, instanceId);
            if (serverInstance == null)
            {
                throw new LoggedException(string.Format("Instance {0} is not assigned to current server {1}", folder.EntityName, Settings.GetSettings().ServerName));
            }

            log.Info("restarting instance '{0}'", folder.EntityName);

            InstanceStartupController.AddToReStartQueue(serverInstance);
        }

        /// <summary>
        /// Moves the instance to the specified server.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceId">ID of the instance.</param>
        /// <param name="serverId">ID of the server.</param>
        /// <exception cref="System.ArgumentNullException">
        /// instanceId
        /// or
        /// serverId
        /// </exception>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void MoveInstanceToServer(AbstractUserContext userContext, string instanceId, string serverId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (string.IsNullOrEmpty(serverId))
            {
                throw new ArgumentNullException("serverId");
            }

            // The steps must run in order. BeforeMoved runs while the old assignments still exist.
            // Then every ServerInstance of the instance is deleted, on all servers, not only this
            // one. Then the instance is assigned to and started on the target server, and
            // AfterMoved runs last.
            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            instanceData.BeforeMoved();

            ServerInstanceService.DeleteByInstance(instanceId);

            // If assignment or start throws here, AfterMoved is skipped, and the old assignments
            // have already been deleted.
            ServerInstanceService.Instance.AssignAndStartInstanceOnServer(userContext, instanceId, serverId);

            instanceData.AfterMoved();
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void StopInstanceOnAllServers(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // A null result is treated as an empty list. Each stop goes through
            // ServerInstanceService.StopServerInstance rather than through the local STOP_QUEUE.
            var instances = ServerInstanceService.Instance.GetStartedServerInstances(userContext, instanceId) ?? new ServerInstance[0];
            foreach (var inst in instances)
            {
                ServerInstanceService.Instance.StopServerInstance(userContext, inst);
            }
        }

        public void StartAllInstances(AbstractUserContext userContext)
        {
            // Selects this server's instances that are Stopped, marked AutoStart and not
            // prototypes, ordered by instance name. For example, with B and A both Stopped with
            // AutoStart, and C Failed, the queue receives A then B, and C is excluded. The lookup
            // uses the context from UserContextHolder.
            var serverInstances = ServerInstanceService.Instance.GetByServer(UserContextHolder.GetCurrent(), Settings.GetSettings().ServerName).Where(si => si.Status == InstanceStatus.Stopped && si.InstanceData.AutoStart && !si.InstanceData.IsPrototype()).OrderBy(si => si.Instance.EntityName).ToArray();
            foreach (var instance in serverInstances)
            {
                // Instances that fail IsValid are only logged as a warning and never queued.
                if (instance.IsValid())
                {
                    InstanceStartupController.AddToStartQueue(instance);
                }
                else
                {
                    log.Warn(string.Format("{0} is not valid", instance));
                }
            }
        }

        public void StopAllInstances(AbstractUserContext userContext)
        {
            // The lookup is made by status alone, with no server name passed, unlike
            // StartAllInstances, which filters by this server.
            var instances = ServerInstanceService.Instance.GetServerInstancesByStatus(userContext, InstanceStatus.Started).OrderBy(si => si.Instance.EntityName).ToArray();
            for (int i = 0; i < instances.Length; i++)
            {
                var instance = instances[i];
                // Records with no instance or no server are logged and skipped. Every other record
                // gets its own stop job.
                if (instance.Instance == null)
                {
                    log.Warn("Instance is not set on " + instance?.ToString());
                }
                else if (instance.Server == null)
                {
                    log.Warn("Server is not set on " + instance?.ToString());
                }
                else
                {
                    // The lambda captures the variable declared inside the loop body, not the
                    // index, so each queued job stops its own record.
                    ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() => InstanceControl.Stop(instance)), STOP_QUEUE);
                }
            }
        }

        #endregion

        #region platform and notification servers

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void SetupInstancePlatformServer(AbstractUserContext userContext, string instanceId, PlatformServerSettings platformServerSettings)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (platformServerSettings == null)
            {
                throw new ArgumentNullException("platformServerSettings");
            }

            // This lookup sits outside the try block, so a failure here propagates to the caller
            // instead of producing a failure notification.
            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            try
            {
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Setting platform server settings",
                                                             string.Format("Platform server setup started for the instance '{0}'...", instanceData.InstanceName),
                                                             NotificationMessageType.Information);

                var serverInstances = ServerInstanceService.Instance.GetStartedServerInstances(userContext, instanceId);
                foreach (var serverInstance in serverInstances)
                {
                    // Pushes the settings to each started server instance of this instance in
                    // turn, through inter-server calls.
                    InterServerCommunicationProxy.SetupPlatformServerToInstance(serverInstance, platformServerSettings);
                }

                // Only WorkQueueWorker is copied from the settings into the stored instance data,
                // and it is stored only after every server has accepted the settings.
                instanceData.WorkQueueWorker = platformServerSettings.WorkQueueWorker;
                instanceData.Store();

                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Setup Platform Server Settings Completed",
                                                             string.Format("Platform server setup completed for the instance '{0}'", instanceData.InstanceName),
                                                              NotificationMessageType.Information);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as an error notification, not rethrown.
                // Servers updated before the failing one keep the new settings, while the stored
                // WorkQueueWorker value stays unchanged.
                log.Error(ex, "Platform server setup failed");


                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Platform server setup failed",
                                                             string.Format("Platform server setup on instance '{0}' failed due to an error: {1}", instanceData.InstanceName, ex.Message),
                                                             NotificationMessageType.Error);
            }
        }

        #endregion

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public InstanceStatus? GetInstanceStatusOnCurrentServer(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // Returns null when the instance has no assignment on this server, so null is a
            // different answer from any real status.
            ServerInstance serverInstance = ServerInstanceService.Instance.GetServerInstance(userContext, Settings.GetSettings().ServerName, instanceId);
            if (serverInstance != null)
            {
                return serverInstance.Status;
            }
            return null;
        }


        /// <summary>
        /// tests the database connection with the instance's connection string
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceId">ID of the instance.</param>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void TestInstanceDatabaseConnection(AbstractUserContext userContext, string instanceId, bool serverOnly)
        {
            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            // When serverOnly is true, only the database server connection is tested; otherwise
            // the instance's full database connection is tested. The database type comes from the
            // global settings.
            DatabaseDriversHelper.TestConnection(Settings.GetSettings().DataBaseType, serverOnly ? instanceData.GetDatabaseServerConnectionString() : instanceData.GetDatabaseConnectionString(), null);
        }


        #region account management

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void ActivateInstanceAccounts(AbstractUserContext userContext, string instanceId)
        {
            // Each linked account's email address, as produced by GetInstanceAccountEmails, is
            // what gets passed to ActivateAccount.
            var accountIds = GetInstanceAccountEmails(userContext, instanceId);
            foreach (string id in accountIds)
            {
                AccountService.Instance.ActivateAccount(userContext, id);
            }
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void DeactivateInstanceAccounts(AbstractUserContext userContext, string instanceId)
        {
            // Works like activation: each linked account's email address is passed to
            // DeactivateAccount.
            var accountIds = GetInstanceAccountEmails(userContext, instanceId);
            foreach (string id in accountIds)
            {
                AccountService.Instance.DeactivateAccount(userContext, id);
            }
        }

        public string[] GetInstanceAccountEmails(AbstractUserContext user, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // Produces one email address per InstanceUserJoin link of the instance, in the order
            // GetByInstance returns them. Duplicates are kept.
            return (from iu in InstanceUserJoin.GetByInstance(instanceId) select iu.Account.EmailAddress).ToArray();
        }

        public string[] GetAccountInstances(AbstractUserContext abstractUserContext, string accountID)
        {
            if (string.IsNullOrEmpty(accountID))
            {
                throw new ArgumentNullException("accountID");
            }

            // Returns the entity names of the linked instances, not their folder IDs.
            return (from iu in InstanceUserJoin.GetByAccount(accountID) select iu.Instance.EntityName).ToArray();
        }

        public void SetInstanceAdminAccount(AbstractUserContext userContext, string instanceId, string accountEmail)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (string.IsNullOrEmpty(accountEmail))
            {
                throw new ArgumentNullException("accountEmail");
            }

            // The instance folder must exist, the account must be found by email, and a link
            // between them must already exist. This method never creates a link; it only sets the
            // admin flag on the existing one.
            var f = Instance.GetByID(userContext, instanceId);
            if (f == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            var account = AccountService.Instance.GetByEmail(userContext, accountEmail);
            if (account == null)
            {
                throw new AccountNotFoundException("not found by email: " + accountEmail);
            }

            var iu = InstanceUserJoin.Get(instanceId, account.AccountID);
            if (iu == null)
            {
                throw new LoggedException(string.Format("The account '{0}' is not associated with instance '{1}'", account.AccountID, instanceId));
            }

            // Passing true marks the linked account as admin. UnSetInstanceAdminAccount does
            // exactly the same work with false.
            InstanceUserJoin.ManageInstanceAdmin(iu.InstanceUserId, true);
        }

        public void UnSetInstanceAdminAccount(AbstractUserContext userContext, string instanceId, string accountEmail)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (string.IsNullOrEmpty(accountEmail))
            {
                throw new ArgumentNullException("accountEmail");
            }

            var f = Instance.GetByID(userContext, instanceId);
            if (f == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            var account = AccountService.Instance.GetByEmail(userContext, accountEmail);
            if (account == null)
            {
                throw new AccountNotFoundException("not found by email: " + accountEmail);
            }

            var iu = InstanceUserJoin.Get(instanceId, account.AccountID);
            if (iu == null)
            {
                throw new LoggedException(string.Format("The account '{0}' is not associated with instance '{1}'", account.AccountID, instanceId));
            }

            // Clears the admin flag and leaves the link itself in place.
            InstanceUserJoin.ManageInstanceAdmin(iu.InstanceUserId, false);
        }

        public void BackupInstanceDatabaseToFile(AbstractUserContext userContext, string instanceId, bool makeUniqueFileName)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // The lookup goes through the shared Instance. A missing record raises LoggedException
            // instead of queuing a job for null data.
            InstanceData instanceData = Instance.GetInstanceDataByFolderId(userContext, instanceId);
            if (instanceData == null)
            {
                throw new LoggedException("No instance data for folder with Id: " + instanceId);
            }

            // Queues the backup on BACKUP_QUEUE and returns straight away; the backup itself runs
            // inside the job.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new BackupInstanceDatabaseJob(instanceData, userContext), BACKUP_QUEUE);
        }

        public bool AccountIsInstanceUser(AbstractUserContext userContext, string userEmail)
        {
            if (string.IsNullOrEmpty(userEmail))
            {
                throw new ArgumentNullException("userEmail");
            }

            // An unknown email raises AccountEmailNotFoundException carrying the address, rather
            // than returning false.
            Account account = InstanceUtility.GetAccount(userEmail);
            if (account == null)
            {
                throw new AccountEmailNotFoundException { EmailAddress = userEmail };
            }

            // Returns whether InstanceUtility counts the found account as a hosting account.
            return InstanceUtility.IsHostingAccount(account);
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void SetInstanceAccounts(AbstractUserContext userContext, string instanceId, string[] accounts)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (accounts == null)
            {
                throw new ArgumentNullException("accounts");
            }

            Folder.Folder folder = Instance.GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            // Reconciles the instance's links with the requested list of emails. For example,
            // current {a, b} and requested {b, c} give toAssign {c} and toUnassign {a}, while b is
            // left untouched. Except uses the default comparer, so emails that differ only in
            // letter case count as different.
            string[] oldAccounts = GetInstanceAccountEmails(userContext, folder.FolderID);
            string[] toAssign = accounts.Except(oldAccounts).ToArray();
            string[] toUnassign = oldAccounts.Except(accounts).ToArray();

            // Assignments run before unassignments. If one call throws, the earlier changes stay
            // in place and the user count below is not refreshed.
            foreach (string account in toAssign)
            {
                AssignAccountToInstanceByEmail(userContext, instanceId, account);
            }

            foreach (string account in toUnassign)
            {
                UnassignAccountFromInstanceByEmail(userContext, instanceId, account);
            }

            // The user count is recomputed from the links after all changes, and the instance data
            // is then stored.
            InstanceData instance = InstanceData.GetFromFolder(folder);
            instance.UpdateNumberOfUsers();
            instance.Store();
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void SetAccountToInstances(AbstractUserContext userContext, string accountId, string[] instanceIds)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            // Unlike SetInstanceAccounts, an account that is not found raises
            // AccountNotFoundException with its ID.
            var account = AccountService.Instance.GetByID(userContext, accountId);
            if (account == null)
            {
                throw new AccountNotFoundException { AccountID = accountId };
            }

            string[] oldInstances = (from iu in InstanceUserJoin.GetByAccount(accountId) select iu.Instance.FolderID).ToArray();

            // Folder IDs are compared ordinally, ignoring case. For example, old {X1, x2} and
            // requested {X2, X3} give assign {X3} and unassign {X1}, while x2 stays. A null
            // request unassigns the account from every instance.
            var toAssign = instanceIds != null ? instanceIds.Except(oldInstances, StringComparer.OrdinalIgnoreCase).ToArray() : new string[] { };
            var toUnassign = instanceIds != null ? oldInstances.Except(instanceIds, StringComparer.OrdinalIgnoreCase).ToArray() : oldInstances.ToArray();

            foreach (string instance in toAssign)
            {
                AssignAccountToInstance(userContext, instance, accountId);
            }
            foreach (var instance in toUnassign)
            {
                UnassignAccountFromInstance(userContext, instance, accountId);
            }
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void AssignAccountToInstanceByEmail(AbstractUserContext userContext, string instanceId, string accountEmail)
        {
            if (string.IsNullOrEmpty(accountEmail))
            {
                throw new ArgumentNullException("accountEmail");
            }

            // An unknown email raises LoggedException here, not AccountNotFoundException.
            var account = AccountService.Instance.GetByEmail(userContext, accountEmail);
            if (account == null)
            {
                throw new LoggedException(string.Format("Account not found by email {0}", accountEmail));
            }

            AssignAccountToInstance(userContext, instanceId, account.AccountID);
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void AssignAccountToInstance(AbstractUserContext userContext, string instanceId, string accountId)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }


            Folder.Folder folder = Instance.GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            Account account = AccountService.Instance.GetByID(userContext, accountId);
            if (account == null)
            {
                throw new LoggedException(string.Format("Account not found by Id {0}", accountId));
            }

            // The account must be a contract user of the folder that holds the instance folder.
            // Otherwise BusinessRuleException is raised before anything is stored.
            if (!InstanceUtility.IsContractUser(account, folder.EntityFolderID))
            {
                throw new BusinessRuleException("The account can not be assigned to the instance");
            }
            // An existing link is logged and left as it is, so calling this again for the same
            // pair changes nothing.
            if (InstanceUserJoin.Exists(instanceId, account.AccountID))
            {
                log.Info(string.Format("Account '{0}' assigned to instance '{1}' already", accountId, instanceId));
                return;
            }

            log.Info(string.Format("Assigning account '{0}' to instance '{1}'", accountId, instanceId));

            // The new link gets only Instance and Account set; its other flags keep the defaults
            // of InstanceUserJoin.
            InstanceUserJoin iu = new InstanceUserJoin
            {
                Instance = folder,
                Account = account
            };
            iu.Store();
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void AssignAccountToInstanceAndSetAdmin(AbstractUserContext userContext, string instanceId, string accountId, bool isAdmin)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }


            Folder.Folder folder = Instance.GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            Account account = AccountService.Instance.GetByID(userContext, accountId);
            if (account == null)
            {
                throw new LoggedException(string.Format("Account not found by Id {0}", accountId));
            }

            // This method does not apply the contract-user rule used by AssignAccountToInstance.
            // An existing link only has its IsAdmin changed, and a new link is also given portal
            // access.
            InstanceUserJoin iu = InstanceUserJoin.Get(instanceId, accountId);
            if (iu != null)
            {
                iu.IsAdmin = isAdmin;
            }
            else
            {
                log.Info(string.Format("Assigning account '{0}' to instance '{1}'", accountId, instanceId));
                iu = new InstanceUserJoin
                {
                    Instance = folder,
                    Account = account,
                    IsAdmin = isAdmin,
                    CanUsePortal = true
                };
            }
            iu.Store();
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void UnassignAccountFromInstanceByEmail(AbstractUserContext userContext, string instanceId, string accountEmail)
        {
            if (string.IsNullOrEmpty(accountEmail))
            {
                throw new ArgumentNullException("accountEmail");
            }

            // Resolves the email to an account ID and delegates, so an unknown email fails here
            // before any instance check.
            var account = AccountService.Instance.GetByEmail(userContext, accountEmail);
            if (account == null)
            {
                throw new LoggedException(string.Format("Account not found by email {0}", accountEmail));
            }

            UnassignAccountFromInstance(userContext, instanceId, account.AccountID);
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void UnassignAccountFromInstance(AbstractUserContext userContext, string instanceId, string accountId)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            Folder.Folder folder = Instance.GetByID(userContext, instanceId);
            if (folder == null)
            {
                throw new LoggedException(string.Format("Instance not found by Id {0}", instanceId));
            }

            Account account = AccountService.Instance.GetByID(userContext, accountId);
            if (account == null)
            {
                throw new LoggedException(string.Format("Account not found by Id {0}", accountId));
            }

            // A missing link is logged and the method returns, so unassigning twice is harmless.
            InstanceUserJoin iu = InstanceUserJoin.Get(folder.FolderID, account.AccountID);
            if (iu == null)
            {
                log.Info(string.Format("Account '{0}' is not assigned to instance '{1}'", accountId, instanceId));
                return;
            }

            log.Info(string.Format("Unassigning account '{0}' from instance '{1}'", accountId, instanceId));

            iu.Delete();
        }
        #endregion

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void DeleteInstance(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            // The instance data is loaded before the folder is deleted, and the data record is
            // deleted after it. If DeleteFolder throws, the data record stays.
            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            DeleteFolder(userContext, instanceId, true);
            instanceData.Delete();
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void DeleteInstanceWithDatabase(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            // Sets the flag on the in-memory record before the folder deletion and before that
            // record's own Delete call.
            instanceData.DropDatabaseAfterDelete = true;
            DeleteFolder(userContext, instanceId, true);
            instanceData.Delete();
        }


        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public bool CheckInstanceDatabaseExists(AbstractUserContext userContext, string dbServerName, string dbName)
        {
            if (string.IsNullOrEmpty(dbServerName))
            {
                throw new ArgumentNullException("dbServerName");
            }
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("dbName");
            }

            // Builds a server-level connection string from a template and the server name, then
            // asks the driver whether dbName exists on that server.
            return DatabaseDriver.CheckDatabaseExists(InstanceDatabaseConnectionHelper.BuildServerConnectionStringFromTemplate(dbServerName), dbName);
        }


        /// <summary>
        /// Syncs all the accounts of the instance.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instanceId">ID of the instance.</param>
        /// <exception cref="System.ArgumentNullException">instanceId</exception>
        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void SyncAccounts(AbstractUserContext userContext, string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }

            InstanceData instanceData = InstanceData.GetByFolderID(instanceId);
            // Only a start notification is sent; no completion notification follows.
            ServerInstanceActionsHelper.SendNotification(userContext,
                                                         "Accounts Sync",
                                                         string.Format("Synchronizing accounts for the instance '{0}'", instanceData.InstanceName),
                                                         NotificationMessageType.Information);

            var accounts = InstanceUserJoin.GetByInstance(instanceId);
            // A null link list is treated as empty. An exception from one link's SyncMe stops the
            // remaining ones.
            foreach (InstanceUserJoin account in accounts ?? new InstanceUserJoin[0])
            {
                account.SyncMe(true);
            }
        }

        [CheckAuthorizationSettingIsTrue("CanManageInstances")]
        public void ChangeInstanceOwner(AbstractUserContext userContext, string instanceId, string accountId)
        {
            if (string.IsNullOrEmpty(instanceId))
            {
                throw new ArgumentNullException("instanceId");
            }
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }

            // Lookups here use the context from UserContextHolder rather than the userContext
            // argument.
            Folder.Folder folder = Instance.GetByID(UserContextHolder.GetCurrent(), instanceId);
            if (folder == null)
            {
                throw new LoggedException("Instance not found with Id: " + instanceId);
            }

            Account account = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), accountId);
            if (account == null)
            {
                throw new AccountNotFoundException { AccountID = accountId };
            }

            // Make sure a hosting reference exists for all hosting accounts
            if (account.EntityFolderID == "ACCOUNTS FOLDER" && !InstanceUtility.IsContractUser(account, folder.EntityFolderID))
            {
                InstanceUtility.AddHostingAccountReference(account.AccountID, folder.EntityFolderID);
            }

            // Other admins are never demoted, so ownership is granted, not moved.
            InstanceUserJoin instanceUser = InstanceUserJoin.GetByInstance(instanceId).FirstOrDefault(iu => iu.Account.AccountID == accountId);
            if (instanceUser != null)
            {
                // A link that is already admin is left unchanged, including its CanUsePortal
                // value. A non-admin link is promoted and given portal access.
                if (!instanceUser.IsAdmin)
                {
                    instanceUser.CanUsePortal = true;
                    instanceUser.IsAdmin = true;
                    instanceUser.Store();
                }
            }
            else
            {
                // No link exists yet, so a new one is created as admin with portal access.
                new InstanceUserJoin
                {
                    Account = account,
                    Instance = folder,
                    CanUsePortal = true,
                    IsAdmin = true
                }.Store();
            }
        }

        /// <summary>
        /// <para>Returns all accounts which are available to be assigned to an instance.</para>
        /// <para>This is typically all accounts in the contract folder where the instances are located.</para>
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contractFolderId"></param>
        /// <returns></returns>
        public EntityHeaderData[] GetContractAccounts(AbstractUserContext userContext, string contractFolderId)
        {
            if (string.IsNullOrEmpty(contractFolderId))
            {
                throw new ArgumentNullException("instanceFolderId");
            }

            // The contract folder must exist. Each account InstanceUtility returns for it is
            // wrapped in an EntityHeaderData.
            Folder.Folder contractFolder = GetByID(userContext, contractFolderId);
            if (contractFolder == null)
            {
                throw new LoggedException("Contract folder is not found by Id: " + contractFolderId);
            }

            return (from account in InstanceUtility.GetContractAccounts(contractFolder.FolderID) select new EntityHeaderData(account)).ToArray();
        }
    }
}
