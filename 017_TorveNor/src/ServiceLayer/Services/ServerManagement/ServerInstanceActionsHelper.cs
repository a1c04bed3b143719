/*
 * Builds the list of actions shown for a server instance and implements the handlers those actions
 * invoke. GetActions gates everything on portal administrator rights or edit permission on the
 * hosting folder. It then gathers unassign and navigation actions, plus open, control and log
 * download actions, each chosen from the instance's current status. Start, Stop, Restart,
 * RefreshStatus and Move wrap ServerInstanceService and InstanceService calls and report progress
 * or errors to the calling account as pop-up notifications. When clustering is enabled, each
 * action's Name becomes the server name and a per-operation sub-category groups the servers
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Actions;
using System.Diagnostics;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using System.Resources;
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Implements all service methods for ServerInstance, if user is logged in as Administrator. To provide all available actions generates GetActions method.
    /// </summary>
    public class ServerInstanceActionsHelper
    {
        /// <summary>
        /// Category names that group actions on the client. The open, control and download groups
        /// use the first three, and the sign-in actions use SIGNIN_ACTIONS_CATEGORY.
        /// </summary>
        internal static string OPEN_ACTIONS_CATEGORY = "Open Instance"; 
        internal static string STATUS_ACTIONS_CATEGORY = "Control Instance";
        internal static string DOWNLOAD_ACTIONS_CATEGORY = "Download Logs";
        internal const string SIGNIN_ACTIONS_CATEGORY = "Sign In";

        /// <summary>
        /// Builds the list of available actions for ServerInstance for the current user as logged-in as Administrator
        /// </summary>
        public static BaseActionType[] GetActions(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            List<BaseActionType> actionsList = new List<BaseActionType>();
            // The account comes from UserContextHolder's current context, not from the userContext
            // parameter.
            Account account = UserContextHolder.GetCurrent().GetAccount();
            bool isAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            // The effective permission on the folder named "HOSTING FOLDER" is queried under a new
            // SystemUserContext rather than the caller's context.
            FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), "HOSTING FOLDER", account.AccountID);
            //If user has write permission for the hosting folder he has permission to check the ServerInstance stats for the actions. 
            //Since only visible actions are fetched for the client side, not checking any other permission on ServerInstance.
            if (isAdmin || (folderPermission & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                // Unassign is offered only when CanBeDeleted allows it. So prototype instances and
                // Starting instances never show it.
                if (serverInstance.CanBeDeleted())
                {
                    string areYouSureStr = string.Format("Are you sure you want to unassign and disable the instance at server '{0}'?", serverInstance.Server);
                    actionsList.Add(new YesNoAction(
                        "Unassign",
                        "Unassigns instance from server",
                        delegate(AbstractUserContext context, string id)
                        {
                            // The delegate deletes by the id handed to it at run time, not by the
                            // captured serverInstance.
                            ServerInstanceService.Instance.Delete(context, id);
                        },
                        "Unassign Instance From Server",
                        areYouSureStr)
                        {
                            RefreshScope = ActionRefreshScope.OwningFolder
                        });
                }
                // Instance is non-null here because ServerInstance.GetActions returns nothing when
                // it is missing.
                actionsList.Add(new NavigateToFolderAction("Go To Instance", "Opens instance folder", null, serverInstance.Instance.FolderID));

                // The groups are appended in this order (open, control, download). Each action's
                // Order value then ranks it inside its group.
                actionsList.AddRange(GetOpenActions(serverInstance));
                actionsList.AddRange(GetControlActions(serverInstance));
                actionsList.AddRange(GetDownloadLogActions(serverInstance));
            }
            return actionsList.ToArray();
        }

        private static IEnumerable<BaseActionType> GetDownloadLogActions(ServerInstance serverInstance)
        {
            var actionsList = new List<BaseActionType>();

            // Both download actions are added whenever the permission check passes, whatever the
            // status. The FileInfo is built from the bare name, such as "Sales.log", and the
            // Request callbacks are the service methods RequestLogFile and RequestUsageFile.
            actionsList.Add(
                new DownloadFileAction("Log File", "Download log file", DOWNLOAD_ACTIONS_CATEGORY,
                    ServerInstanceService.Instance.RequestLogFile,
                    new FileInfoData(new FileInfo(serverInstance.LogFileName)))
                );
            actionsList.Add(
                new DownloadFileAction("Usage File", "Download Usage file", DOWNLOAD_ACTIONS_CATEGORY,
                    ServerInstanceService.Instance.RequestUsageFile,
                    new FileInfoData(new FileInfo(serverInstance.UsageFileName)))
                );
            return actionsList;
        }


        /// <summary>
        /// Creates list of actions to open instance: with current credentials and, for instance administrators, as administrator
        /// </summary>
        internal static IEnumerable<BaseActionType> GetOpenActions(ServerInstance serverInstance)
        {
            List<BaseActionType> actionsList = new List<BaseActionType>();
            // Open actions exist only for a Started instance; otherwise an empty list is returned.
            if (serverInstance.Status != InstanceStatus.Started)
                return actionsList;
            // A null EnableClustering counts as false.
            bool isClustering = serverInstance.InstanceData.EnableClustering.GetValueOrDefault();
            // With clustering on server "srv1", this action is named "srv1" under the sub-category
            // "Open [Use Current Credentials] At". Without clustering, it keeps its own name and
            // has no sub-category.
            actionsList.Add(
                new OpenUrlAction("Open [Use Current Credentials]", "Opens instance in new window",
                    OPEN_ACTIONS_CATEGORY,
                    InstanceUtility.MakePortalUrlOnServer(serverInstance), false, false
                    )
                {
                    Name = isClustering ? serverInstance.ServerName : "Open [Use Current Credentials]",
                    SubCategory = isClustering ? "Open [Use Current Credentials] At" : null,
                    DisplayType = ActionDisplayType.Primary,
                    Order = 0
                });
            // The administrator open action needs admin rights on the host instance. It is also
            // skipped when the secured URL for the current account's email comes back null or
            // empty.
            if (InstanceUtility.IsCurrentUserAdminForInstance(serverInstance.HostInstanceId))
            {
                string logInUrl = InstanceUtility.BuildServerInstanceSecuredURL(serverInstance, UserContextHolder.GetCurrent().GetAccount().EmailAddress);
                if (!String.IsNullOrEmpty(logInUrl))
                {
                    actionsList.Add(
                        new OpenUrlAction("Open By Administrator", "Opens instance by administrator",
                            OPEN_ACTIONS_CATEGORY,
                            logInUrl, false, false
                            )
                        {
                            Name = isClustering ? serverInstance.ServerName : "Open By Administrator",
                            SubCategory = isClustering ? "Open By Administrator At" : null,
                            DisplayType = ActionDisplayType.Primary,
                            Order = 1
                        });
                }
            }
            // An array is returned as the IEnumerable, as in the other builders.
            return actionsList.ToArray();
        }




        /// <summary>
        /// Creates list of actions to start, restart, stop instance and refresh instance status
        /// </summary>  
        internal static IEnumerable<BaseActionType> GetControlActions(ServerInstance serverInstance)
        {
            var actionsList = new List<BaseActionType>();
            // Start and Start (Automatically Restart) are offered only for Stopped or Failed
            // instances; the two differ only in the autoStart flag passed to Start. Each lambda
            // captures this serverInstance object and ignores the id argument.
            bool isClustering = serverInstance.InstanceData.EnableClustering.GetValueOrDefault();
            // can be started
            if (serverInstance.Status == InstanceStatus.Stopped || serverInstance.Status == InstanceStatus.Failed)
            {
                // to start manually
                actionsList.Add(new SimpleAction("Start", "Starts an instance", STATUS_ACTIONS_CATEGORY, (context, id) => Start(context, serverInstance, false))
                    {
                        Name = isClustering ? serverInstance.ServerName : "Start",
                        RefreshScope = ActionRefreshScope.OwningFolder,
                        SubCategory = isClustering ? "Start At" : null,
                        DisplayType = ActionDisplayType.Primary,
                        Order = 1
                    });

                // to start automatically (should be started during server startup
                actionsList.Add(new SimpleAction("Start (Automatically Restart)", "Starts an instance with auto restart", STATUS_ACTIONS_CATEGORY, (context, id) => Start(context, serverInstance, true))
                    {
                        Name = isClustering ? serverInstance.ServerName : "Start (Automatically Restart)",
                        RefreshScope = ActionRefreshScope.OwningFolder,
                        SubCategory = isClustering ? "Start (Automatically Restart) At" : null,
                        DisplayType = ActionDisplayType.Primary,
                        Order = 2
                    });
            }
            // can be stopped            
            if (serverInstance.CanBeStopped())
            {
                // Stop and Restart share the CanBeStopped condition, so whether a Starting
                // instance gets them depends on the SplitInstancesToProcesses setting. Both ask
                // for confirmation with a message built from ToString, such as "Are you sure you
                // want to stop Sales at srv1?".
                actionsList.Add
                    (new YesNoAction("Stop", "Stops an instance", STATUS_ACTIONS_CATEGORY, (context, id) => Stop(context, serverInstance),
                        "Stop Instance",
                        String.Format("Are you sure you want to stop {0}?", serverInstance)
                    )
                    {
                        Name = isClustering ? serverInstance.ServerName : "Stop",
                        RefreshScope = ActionRefreshScope.OwningFolder,
                        SubCategory = isClustering ? "Stop At" : null,
                        DisplayType = ActionDisplayType.Primary,
                        Order = 3
                    });
                // restart
                actionsList.Add
                    (new YesNoAction("Restart", "Restarts an instance", STATUS_ACTIONS_CATEGORY, (context, id) => Restart(context, serverInstance),
                        "Restart Instance",
                        String.Format("Are you sure you want to restart {0}?", serverInstance)
                    )
                    {
                        Name = isClustering ? serverInstance.ServerName : "Restart",
                        RefreshScope = ActionRefreshScope.OwningFolder,
                        SubCategory = isClustering ? "Restart At" : null,
                        DisplayType = ActionDisplayType.Primary,
                        Order = 4
                    });
            }
            // refresh status
            actionsList.Add
                (new SimpleAction("Refresh Status", "Updates the instance status", STATUS_ACTIONS_CATEGORY, (context, id) => RefreshStatus(context, serverInstance))
                {
                    Name = isClustering ? serverInstance.ServerName : "Refresh Status",
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    SubCategory = isClustering ? "Refresh Status At" : null,
                    DisplayType = ActionDisplayType.Primary,
                    Order = 5
                });
            // Refresh Status is added for every status and is the only control action with
            // TreeAndOwningFolder scope. Orders run from 1 for Start to 5 for Refresh Status.
            return actionsList.ToArray();
        }

        /// <summary>
        /// Sends notification to the current user with given subject and message/notification
        /// </summary>
        internal static void SendNotification(AbstractUserContext userContext, String subject, String notification, NotificationMessageType type, params EntityReportAction[] actions)
        {
            // The pop-up goes to the account of the given userContext. Any report actions passed
            // in are attached as ActionEntities.
            NotificationService.Instance.SendNotificationToAccount(userContext, userContext.GetAccount().AccountID,
            UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, new NotificationMessage(subject, notification, type)
            {
                ActionEntities = actions
            });
        }

        /// <summary>
        /// Refreshes status of the instance running at server
        /// </summary>
        internal static void RefreshStatus(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            try
            {
                // The service refreshes the status by id. Status is then read from the entity
                // cache rather than from the passed object, and a cache miss throws into the catch
                // below.
                ServerInstanceService.Instance.RefreshServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
                string serverInstanceId = serverInstance.ServerInstanceId;
                ServerInstance cachedInstance = EntityCache<ServerInstance>.GetCache().GetById(serverInstanceId);
                if (cachedInstance == null)
                    throw new LoggedException("ServerInstance is not found by Id: " + serverInstanceId);
                // Reassigning makes the success message show the cached Instance, Server and
                // Status.
                serverInstance = cachedInstance;

                SendNotification(userContext, "Status Refreshed", String.Format("Status refreshed for instance '{0}' on server '{1}' - {2}",
                    serverInstance.Instance.EntityName, serverInstance.Server, serverInstance.Status), NotificationMessageType.Information);
            }
            catch
            {
                // In the warning branch serverInstance may be the original argument or the cached
                // object.
                SendNotification(userContext, "Not able to refresh instance status", string.Format("Instance '{0}' is not accessible at server '{1}'",
                    serverInstance.InstanceName, serverInstance.ServerName), NotificationMessageType.Warning);
            }
        }
        /// <summary>
        /// Starts instance at server.
        /// </summary>
        internal static void Start(AbstractUserContext userContext, ServerInstance serverInstance, bool autoStart)
        {
            try
            {
                // Instance.EntityName throws when Instance is missing. That exception, like one
                // from the service calls below, becomes an error notification.
                var startingMessage = String.Format("Starting instance '{0}' on '{1}' initiated by {2}",
                    serverInstance.Instance.EntityName, serverInstance.Server, userContext.GetCurrentUserString());

                SendNotification(userContext, "Starting Instance" + (autoStart ? " (Automatical Restart)" : String.Empty),
                    startingMessage, NotificationMessageType.Information);

                // The auto start flag is written before the start request. So a plain Start clears
                // it, and the flag keeps its new value even if starting then fails.
                serverInstance.InstanceData.SetAutoStart(autoStart);
                // actions are registered as types, so all methods should be static to appear as actions
                ServerInstanceService.Instance.StartServerInstance(userContext, serverInstance);
            }
            catch (Exception exc)
            {
                SendNotification(userContext, "Error starting instance",
                    String.Format("Instance '{0}' could not be started on server '{1}' due to an error: {2}",
                        serverInstance.InstanceName, serverInstance.Server, exc.Message), NotificationMessageType.Error);
            }
        }
        /// <summary>
        /// Stops instance at server.
        /// </summary>
        internal static void Stop(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            try
            {
                // The notification is sent before the auto start flag is changed and before the
                // stop request.
                SendNotification(userContext, "Stopping Instance",
                    String.Format("Stopping instance '{0}' on server '{1}' initiated by {2}",
                        serverInstance.Instance.EntityName, serverInstance.Server, userContext.GetCurrentUserString()), NotificationMessageType.Information);
                // Stop always clears auto start before requesting the stop, even when the stop
                // itself then fails.
                serverInstance.InstanceData.SetAutoStart(false);
                // actions are registered as types, so all methods should be static to appear as actions
                ServerInstanceService.Instance.StopServerInstance(userContext, serverInstance);
            }
            catch (Exception exc)
            {
                SendNotification(userContext, "Error stopping instance Failed",
                    String.Format("Instance '{0}' could not be stopped at server '{1}' due to an error: {2}",
                        serverInstance.InstanceName, serverInstance.Server, exc.Message), NotificationMessageType.Error);
            }
        }

        /// <summary>
        /// Stops instance at server and starts it again.
        /// </summary>
        internal static void Restart(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            try
            {
                // The status check uses the object captured when the actions were built. Its
                // LoggedException is caught below and reported as an error notification.
                if (serverInstance.Status != InstanceStatus.Started && serverInstance.Status != InstanceStatus.Starting)
                    throw new LoggedException(string.Format("Instance can not be restarted at '{0}' since it's status is {1}", serverInstance.Server, serverInstance.Status));

                SendNotification(userContext, "Restarting Instance",
                    String.Format("Restarting instance '{0}' on server '{1}' initiated by {2}",
                        serverInstance.Instance.EntityName, serverInstance.Server, userContext.GetCurrentUserString()), NotificationMessageType.Information);
                // actions are registered as types, so all methods should be static to appear as actions
                ServerInstanceService.Instance.RestartServerInstance(userContext, serverInstance);
            }
            catch (Exception exc)
            {
                SendNotification(userContext, "Eror restarting instance",
                    String.Format("Instance '{0}' could not be restarted at server '{1}' due to an error: {2}",
                        serverInstance.InstanceName, serverInstance.ServerName, exc.Message), NotificationMessageType.Error);
            }
        }
        /// <summary>
        /// Moves instance to another server
        /// </summary>
        internal static void Move(AbstractUserContext userContext, InstanceData instanceData, string serverId)
        {
            // The server lookup sits outside the try block. So a missing server throws to the
            // caller instead of producing a notification.
            var server = ServersService.Instance.GetByID(userContext, serverId);
            if (server == null)
                throw new LoggedException("Server is not found with Id: " + serverId);
            try
            {
                SendNotification(userContext, "Moving Instance",
                    String.Format("Moving instance '{0}' on server '{1}' initiated by {2}",
                        instanceData.InstanceName, server, userContext.GetCurrentUserString()), NotificationMessageType.Information);
                // actions are registered as types, so all methods should be static to appear as actions
                InstanceService.Instance.MoveInstanceToServer(userContext, instanceData.EntityId, serverId);
                // The success notification is sent only after MoveInstanceToServer returns without
                // throwing.
                SendNotification(userContext, "Instance Moved",
                    String.Format("Instance '{0}' moved and starting on server '{1}'",
                        instanceData.InstanceName, server), NotificationMessageType.Information);
            }
            catch (Exception exc)
            {
                SendNotification(userContext, "Error moving instance",
                    String.Format("Instance '{0}' could not be moved at server '{1}' due to an error: {2}",
                        instanceData.InstanceName, server, exc.Message), NotificationMessageType.Error);
            }
        }

        internal static IEnumerable<BaseActionType> GetSignInUserActions(ServerInstance serverInstance, string userEmail)
        {
            // Sign-in actions exist only for users who are admins of the host instance; everyone
            // else gets an empty list.
            List<BaseActionType> actions = new List<BaseActionType>();
            bool isClustering = serverInstance.InstanceData.EnableClustering.GetValueOrDefault();
            if (!InstanceUtility.IsCurrentUserAdminForInstance(serverInstance.HostInstanceId))
                return actions;
            // The secured URL for userEmail is built separately for each of the three actions.
            actions.Add(new OpenUrlAction("Open Instance", "Opens instance as this user", SIGNIN_ACTIONS_CATEGORY,
                InstanceUtility.BuildServerInstanceSecuredURL(serverInstance, userEmail), false, false)
            {
                Name = isClustering ? serverInstance.ServerName : "Open Instance",
                SubCategory = isClustering ? "Open Instance At" : null
            });
            // Shows the login URL as short text, with an OK button labelled "DONE" and no cancel
            // button.
            actions.Add(new GetStringAction("Get Login URL", "Get URL to sign-in to instance by the user",
                SIGNIN_ACTIONS_CATEGORY, null, "Instance Login URL", "Instance Sign-in URL",
                InstanceUtility.BuildServerInstanceSecuredURL(serverInstance, userEmail), GetTextType.ShortText, true)
            {
                Name = isClustering ? serverInstance.ServerName : "Get Login Url",
                SubCategory = isClustering ? "Get Login Url At" : null,
                OkActionName = "DONE",
                CancelActionName = null
            });
            // The link is titled with the instance and user, for example "Open Instance [Sales] as
            // " followed by the email.
            actions.Add(new SendPortalUrlAction(
                "Send Login URL",
                "Sends Instance Login URL",
                SIGNIN_ACTIONS_CATEGORY,
                InstanceUtility.BuildServerInstanceSecuredURL(serverInstance, userEmail),
                false)
            {
                Name = isClustering ? serverInstance.ServerName : "Send Login Url",
                SubCategory = isClustering ? "Send Login Url At" : null,
                LinkName = $"Open Instance [{serverInstance.InstanceName}] as {userEmail}"
            });
            // Unlike the other builders, this one returns the list itself rather than an array.
            return actions;
        }
    }
}
