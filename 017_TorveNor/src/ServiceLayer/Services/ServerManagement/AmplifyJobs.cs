/*
 * Starts, stops and restarts a server instance through ServerInstanceService, with each job's Run
 * delegating to a static method that can also be called directly. Each static method sends the
 * command, then a private CheckStatus polls the instance status once per second until it leaves a
 * transitional state, sends a success or failure notification and calls RefreshFolder. Polling
 * runs on the calling thread by default, or on a new thread when checkStatusAsync is true.
 * Exceptions raised on the calling thread are logged and turned into an error notification rather
 * than rethrown. When polling runs on its own thread, that catch block does not cover it.
 */
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Threading;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Job that restarts an instance only if it is currently Started or Starting.
    /// </summary>
    public class RestartServerInstanceJob : AbstractServerInstanceJob
    {
        public RestartServerInstanceJob(ServerInstance serverInstance, AbstractUserContext userContext)
            : base(serverInstance, userContext)
        {
        }

        public override void Run()
        {
            // Uses the default checkStatusAsync of false, so Run returns only after polling has
            // finished and the result notification is sent.
            RestartServerInstanceJob.Restart(UserContext, serverInstance);
        }

        /// <summary>
        /// Any exception here, including the status check below and a synchronous CheckStatus, ends
        /// in the catch block, so callers never see it thrown.
        /// </summary>
        internal static void Restart(AbstractUserContext userContext, ServerInstance serverInstance, bool checkStatusAsync = false)
        {
            try
            {
                // Example: an instance whose status is Stopped throws here, the restart command is
                // never sent, and the user gets an "Error restarting instance" notification with
                // this message.
                if(serverInstance.Status != InstanceStatus.Started && serverInstance.Status != InstanceStatus.Starting)
                    throw new Exception(string.Format("Instance can not be restarted at '{0}' since it's status is {1}", serverInstance.Server, serverInstance.Status));

                ServerInstanceService.Instance.RestartServerInstance(userContext, serverInstance);

                // With true, the method returns right after the command is issued and the status
                // polling continues on a separate thread.
                if (checkStatusAsync)
                    new Thread(delegate() { CheckStatus(userContext, serverInstance); }).Start();
                else
                    CheckStatus(userContext, serverInstance);
            }
            catch (Exception ex)
            {
                AbstractServerInstanceJob.log.LogError(typeof(RestartServerInstanceJob), ex, "Restarting instance failed");
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Error restarting instance",
                                                             String.Format("Instance '{0}' could not be restarted at server '{1}' due to an error: {2}",
                                                                           serverInstance.InstanceName,
                                                                           serverInstance.ServerName,
                                                                           ex.Message),
                                                             NotificationMessageType.Error);
            }
        }

        /// <summary>
        /// Reads the status once before looping. If it is already Started at that point, no waiting
        /// happens and success is reported at once.
        /// </summary>
        private static void CheckStatus(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            InstanceStatus status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
            // Has no attempt limit; the loop ends only when the service reports a status other
            // than Starting.
            while (status == InstanceStatus.Starting) // wait until the instance stops initializing
            {
                Thread.Sleep(1000);
                status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
                // Logs the status after each poll, one line per second while starting.
                AbstractServerInstanceJob.log.LogDebug(typeof(ServerInstanceActionsHelper), "Instance {0} status: {1}", serverInstance.Instance.EntityName, status);
            }

            // Any final status other than Started, such as Stopped, is reported as a failure. The
            // success action is keyed by HostInstanceId, the failure action by ServerInstanceId.
            if (status == InstanceStatus.Started)
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance ReStarted",
                                                             string.Format("Instance '{0}' restarted successfully", serverInstance.InstanceName),
                                                             NotificationMessageType.Information,
                                                             new Design.Report.EntityReportAction(typeof(InstanceStartedNotification), serverInstance.HostInstanceId));
            else
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Failed",
                                                             String.Format("Instance '{0}' failed to be restarted at '{1}'", serverInstance.InstanceName, serverInstance.ServerName),
                                                             NotificationMessageType.Error,
                                                             new Design.Report.EntityReportAction(typeof(InstanceFailedNotification), serverInstance.ServerInstanceId));
            // Runs after either notification, so the folder is refreshed whether the restart
            // succeeded or failed.
            RefreshFolder(userContext, serverInstance);
        }
    }

    /// <summary>
    /// Job that starts an instance. Unlike restart, it does not check the current status first.
    /// </summary>
    public class StartServerInstanceJob : AbstractServerInstanceJob
    {
        public StartServerInstanceJob(ServerInstance serverInstance, AbstractUserContext userContext)
            : base(serverInstance, userContext)
        {
        }

        public override void Run()
        {
            Start(UserContext, serverInstance);
        }

        /// <summary>
        /// Requires serverInstance.Instance to be set; Server must also be non-null, because the
        /// log and notification lines below read its ServerName and DefaultAddress.
        /// </summary>
        internal static void Start(AbstractUserContext userContext, ServerInstance serverInstance, bool checkStatusAsync = false)
        {
            try
            {
                // Checked before logging because the next lines dereference Instance.EntityName.
                if (serverInstance.Instance == null)
                    throw new Exception("Instance is not specified");

                AbstractServerInstanceJob.log.LogDebug("Starting instance '{0}' on '{1}'({2})...", serverInstance.Instance.EntityName, serverInstance.Server.ServerName, serverInstance.Server.DefaultAddress);
                // Progress notification goes out before the command, so the user sees it even when
                // StartServerInstance throws.
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Starting Instance", string.Format("Starting instance '{0}' on server '{1}'({2})...", serverInstance.Instance.EntityName, serverInstance.Server.ServerName, serverInstance.Server.DefaultAddress),
                                                             NotificationMessageType.Information);
                ServerInstanceService.Instance.StartServerInstance(userContext, serverInstance);

                // Same choice as in Restart: poll on a new thread and return, or block until
                // polling ends.
                if (checkStatusAsync)
                    new Thread(delegate() { CheckStatus(userContext, serverInstance); }).Start();
                else
                    CheckStatus(userContext, serverInstance);
            }
            catch (Exception ex)
            {
                AbstractServerInstanceJob.log.LogError(typeof(StartServerInstanceJob), ex, "Error starting instance");
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Error starting instance",
                                                             String.Format("Instance '{0}' could not be started at server '{1}' due to an error: {2}",
                                                                           serverInstance.InstanceName,
                                                                           serverInstance.ServerName,
                                                                           ex.Message),
                                                             NotificationMessageType.Error);
            }
        }
        /// <summary>
        /// Same polling as the restart check, but it also writes an Info log line for the outcome.
        /// </summary>
        private static void CheckStatus(AbstractUserContext userContext, ServerInstance serverInstance)
        {
            InstanceStatus status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
            // Waits only while the status is Starting, with no limit on the number of one-second
            // polls.
            while (status == InstanceStatus.Starting) // wait until the instance stops initializing
            {
                Thread.Sleep(1000);
                status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
                AbstractServerInstanceJob.log.LogDebug(typeof(StartServerInstanceJob), "Instance {0} status: {1}", serverInstance.Instance.EntityName, status);
            }

            // Only Started counts as success. Any other status that ends the loop leads to the
            // failure branch.
            if (status == InstanceStatus.Started)
            {
                AbstractServerInstanceJob.log.LogInfo(typeof(StartServerInstanceJob), String.Format("Instance '{0}' started successfully at '{1}'", serverInstance.InstanceName, serverInstance.Server));
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Started",
                                                             String.Format("Instance '{0}' started successfully at '{1}'", serverInstance.InstanceName, serverInstance.Server),
                                                             NotificationMessageType.Information,
                                                             new Design.Report.EntityReportAction(typeof(InstanceStartedNotification), serverInstance.HostInstanceId));
            }
            else
            {
                AbstractServerInstanceJob.log.LogInfo(typeof(StartServerInstanceJob), String.Format("Instance '{0}' failed to start at '{1}'", serverInstance.InstanceName, serverInstance.Server));
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Failed",
                                                             String.Format("Instance '{0}' failed to start at '{1}'", serverInstance.InstanceName, serverInstance.ServerName),
                                                             NotificationMessageType.Error,
                                                             new Design.Report.EntityReportAction(typeof(InstanceFailedNotification), serverInstance.ServerInstanceId));
            }
            // Refreshes after the notification, in both outcomes.
            RefreshFolder(userContext, serverInstance);
        }
    }

    /// <summary>
    /// Job that stops an instance and can delete it once it has stopped.
    /// </summary>
    public class StopServerInstanceJob : AbstractServerInstanceJob
    {
        public StopServerInstanceJob(ServerInstance serverInstance, AbstractUserContext userContext)
            : base(serverInstance, userContext)
        {
        }

        /// <summary>
        /// Passed by Run to Stop. Deletion happens only when polling ends with Stopped, so a failed
        /// stop leaves the instance in place.
        /// </summary>
        public bool DeleteAfter { get; set; }

        public override void Run()
        {
            // Runs synchronously, so Run returns after the stop is confirmed or has failed, and
            // after any deletion.
            StopServerInstanceJob.Stop(UserContext, serverInstance, DeleteAfter);
        }

        /// <summary>
        /// Has no status precondition. Both flags default to false, so direct callers get a plain
        /// blocking stop.
        /// </summary>
        internal static void Stop(AbstractUserContext userContext, ServerInstance serverInstance, bool deleteAfter = false, bool checkStatusAsync = false)
        {
            try
            {
                // Dereferences Instance and Server. If either is null, the exception goes to the
                // catch below and the stop command is never sent.
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Stopping Instance", string.Format("Stopping instance '{0}' on server '{1}'({2})...", serverInstance.Instance.EntityName, serverInstance.Server.ServerName, serverInstance.Server.DefaultAddress),
                                                             NotificationMessageType.Information);
                ServerInstanceService.Instance.StopServerInstance(userContext, serverInstance);

                // deleteAfter is captured by the thread delegate, so deletion still follows
                // polling when it runs asynchronously.
                if (checkStatusAsync)
                    new Thread(delegate() { CheckStatus(userContext, serverInstance, deleteAfter); }).Start();
                else
                    CheckStatus(userContext, serverInstance, deleteAfter);
            }
            catch (Exception ex)
            {
                // Logs under StopServerInstanceJob, then reports the exception message to the
                // user.
                AbstractServerInstanceJob.log.LogError(typeof(StopServerInstanceJob), ex, "Stopping instance failed");
                ServerInstanceActionsHelper.SendNotification(userContext,
                                                             "Error stopping instance",
                                                             String.Format("Instance '{0}' could not be stopped at server '{1}' due to an error: {2}",
                                                                           serverInstance.InstanceName,
                                                                           serverInstance.ServerName,
                                                                           ex.Message),
                                                             NotificationMessageType.Error);
            }
        }
        /// <summary>
        /// Waits while the status is still Started, unlike start and restart, which wait on
        /// Starting. Any other status ends the loop.
        /// </summary>
        private static void CheckStatus(AbstractUserContext userContext, ServerInstance serverInstance, bool deleteAfter)
        {
            InstanceStatus status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
            // No attempt limit: an instance that keeps reporting Started keeps this loop polling
            // once per second.
            while (status == InstanceStatus.Started) // wait until the instance stops
            {
                Thread.Sleep(1000);
                status = ServerInstanceService.Instance.GetServerInstanceStatus(userContext, serverInstance.ServerInstanceId);
                AbstractServerInstanceJob.log.LogDebug(typeof(ServerInstanceActionsHelper), "Instance {0} status: {1}", serverInstance.Instance.EntityName, status);
            }

            // Only Stopped counts as success. Any other status that ended the loop is reported as
            // "could not be stopped".
            if (status == InstanceStatus.Stopped)
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Stopped", string.Format("Instance '{0}' stopped successfully", serverInstance.InstanceName), NotificationMessageType.Information);
            else
                ServerInstanceActionsHelper.SendNotification(userContext, "Instance Failed", string.Format("Instance '{0}' could not be stopped", serverInstance.InstanceName), NotificationMessageType.Error);

            // Refresh happens before the optional delete.
            RefreshFolder(userContext, serverInstance);

            // Runs after the notification and the folder refresh, only when the instance stopped.
            if (deleteAfter && status == InstanceStatus.Stopped)
                serverInstance.Delete();
        }
    }
}
