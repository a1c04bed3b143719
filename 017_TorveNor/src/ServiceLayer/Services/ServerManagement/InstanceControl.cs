/*
 * Drives the lifecycle of a server instance on this host: starting, stopping, restarting and
 * uninstalling it through the shared instances manager. Each operation reads the instance
 * parameters, runs the matching Before hook, then hands the work to the manager. When an operation
 * fails inside its try block, the instance is marked Failed with a message and AfterFailed runs.
 * Only Start can rethrow such a failure, and only when throwError is set; a null instance throws
 * ArgumentNullException before any work.
 */
using System;
using System.IO;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    internal class InstanceControl
    {
        private static Log log = new Log(typeof(InstanceControl));

        /// <summary>
        /// Errors are recorded on the instance and swallowed by default; pass throwError to receive
        /// a LoggedException that wraps the cause.
        /// </summary>
        internal static void Start(ServerInstance serverInstance, bool throwError = false, bool stopOnError = true)
        {
            if (serverInstance == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            // This check sits outside the try, so an instance assigned to another server throws
            // without being marked Failed.
            if (!serverInstance.IsOnCurrentServer())
            {
                throw new LoggedException(string.Format("ServerInstance {0} is not assigned to current server {1}", serverInstance, Settings.GetSettings().ServerName));
            }

            try
            {
                // Runs inside the try, so an unreachable database server marks the instance Failed
                // just like a start error. Settings can skip this step.
                if (!Settings.GetSettings().SkipEnforceDBExistsStep)
                {
                    DatabaseDriversHelper.TestConnection(Settings.GetSettings().DataBaseType, serverInstance.InstanceData.GetDatabaseServerConnectionString(), null);
                }

                var parameters = serverInstance.InstanceData.GetInstanceParameters();

                try
                {
                    serverInstance.BeforeStarted();
                    InstancesManagerHolder.GetManager().StartUserInstance(parameters);
                }
                catch
                {
                    // A start that fails partway may leave the AppDomain running, so it is stopped
                    // here. Errors from this cleanup are swallowed, which lets the rethrow below
                    // carry the original exception.
                    if (stopOnError)
                    {
                        try
                        {
                            if (InstancesManagerHolder.GetManager().IsInstanceRunning(parameters.AppDomainName))
                            {
                                InstancesManagerHolder.GetManager().StopUserInstance(parameters);
                            }
                        }
                        catch
                        {
                        }
                    }

                    throw;
                }
            }
            catch (Exception e)
            {
                var exc = new LoggedException(
                    string.Format("error starting instance '{0}' at server '{1}'", serverInstance.InstanceName,
                        serverInstance.Server), e);

                // The message embeds the whole exception text, including its stack, whereas Stop
                // and Uninstall record only e.Message.
                serverInstance.SetStatus(InstanceStatus.Failed, true,
                    string.Format("Failed to start at server '{0}' due to an error: {1}", serverInstance.ServerName, e));

                serverInstance.AfterFailed();

                if (throwError)
                {
                    throw exc;
                }
            }
        }

        internal static void Stop(ServerInstance serverInstance)
        {
            if (serverInstance == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            try
            {
                var instanceParameters = serverInstance.InstanceData.GetInstanceParameters();

                log.Info("stopping instance '{0}'", serverInstance);

                // Unlike Start, there is no server-assignment or is-running check here. Manager
                // errors are logged and recorded on the instance, never rethrown.
                serverInstance.BeforeStopped();
                InstancesManagerHolder.GetManager().StopUserInstance(instanceParameters);
            }
            catch (Exception e)
            {
                log.Error(e,
                    string.Format("error stopping instance '{0}' at server '{1}'", serverInstance.InstanceName,
                        serverInstance.ServerName));

                serverInstance.SetStatus(InstanceStatus.Failed, true,
                    string.Format("Failed to stop instance at server '{0}' due to an error: {1}", serverInstance.ServerName, e.Message));

                serverInstance.AfterFailed();
            }
        }

        /// <summary>
        /// Stop swallows its own failures, so Start always runs afterwards, even when stopping
        /// failed. Start uses its defaults, so a failed restart is not rethrown. A null instance
        /// throws from Stop.
        /// </summary>
        internal static void Restart(ServerInstance serverInstance)
        {
            Stop(serverInstance);

            serverInstance.SetStatus(InstanceStatus.Starting, true, null);

            Start(serverInstance);
        }

        internal static void Uninstall(ServerInstance serverInstance)
        {
            if (serverInstance == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            try
            {
                var instanceBasePath =
                    Path.Combine(
                        Settings.GetSettings().InstanceBaseDirectory, serverInstance.InstanceName);

                var instanceParameters = serverInstance.InstanceData.GetInstanceParameters();

                log.Info("uninstalling instance '{0}'", serverInstance.InstanceName);
                serverInstance.BeforeDisabled();

                // If the AppDomain is installed, the manager uninstalls it and this method sets no
                // status. Otherwise nothing remains to remove, so the instance is marked Disabled
                // directly and AfterDisabled runs.
                if (
                    InstancesManagerHolder.GetManager().IsInstanceInstalled(instanceParameters.AppDomainName))
                {
                    InstancesManagerHolder.GetManager().UninstallUserInstance(instanceParameters);
                }
                else
                {
                    serverInstance.SetStatus(InstanceStatus.Disabled, true, null);
                    serverInstance.AfterDisabled();
                }
            }
            catch (Exception e)
            {
                log.Error(e,
                    string.Format("error uninstalling instance '{0}' at server '{1}'", serverInstance.InstanceName,
                        serverInstance.ServerName));

                serverInstance.SetStatus(InstanceStatus.Failed, true,
                    string.Format("Failed to uninstall instance at server '{0}' due to an error: {1}", serverInstance.ServerName, e.Message));

                serverInstance.AfterFailed();
            }
        }
    }
}
