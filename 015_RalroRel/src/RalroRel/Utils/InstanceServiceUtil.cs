using TorveNor;
using TorveNor.Utilities;
using RenroNix;
using RenroNix.Instances;
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace RalroRel.Utils
{
    public static class InstanceServiceUtil
    {
        public static InstanceWindowsServiceInfo InstallInfo { get; private set; }

        static private Log log = new Log(typeof(InstanceServiceUtil));
        static private readonly string[] SYSTEM_ACCOUNT_NAMES = new[] { "NT Authority\\System", "SYSTEM", "Local System" };
        static private readonly string _exePath = Process.GetCurrentProcess().MainModule.FileName;
        static private Object lockInstall = new Object();
        static private Object lockUnInstall = new Object();

        /// <summary>
        /// Install windows service
        /// </summary>
        public static void Install(string instanceName, params string[] servicesDependedOn)
        {
            // only allow one installable at a time
            lock (lockInstall)
            {
                InstallInfo = new InstanceWindowsServiceInfo(instanceName, servicesDependedOn);


                try
                {
                    CreateApplicationService(_exePath, instanceName);
                }
                catch (Exception ex)
                {
                    log.Error(ex, String.Format("Error Installing windows service for instance '{0}'", instanceName));
                    throw;
                }
            }
        }

        /// <summary>
        /// Uninstalls windows service
        /// </summary>
        public static void Uninstall(string instanceName)
        {
            // only allow one installable at a time
            lock (lockUnInstall)
            {
                InstallInfo = new InstanceWindowsServiceInfo(instanceName, null);

                try
                {
                    DeleteApplicationService(GetInstanceServiceName(instanceName));
                }
                catch (Exception ex)
                {
                    log.Error(ex, String.Format("Error Uninstalling windows service for instance '{0}'", instanceName));
                    throw;
                }
            }
        }

        /// <summary>
        /// Starts the instance
        /// </summary>
        public static void Start(string instanceName)
        {
            ServiceController scService = null;
            try
            {
                string serviceName = GetInstanceServiceName(instanceName);
                scService = new ServiceController(serviceName);
                scService.Start();
            }
            catch (Exception e)
            {
                log.Error(e, "Error starting service for instance: " + instanceName);
                throw;
            }
        }

        /// <summary>
        /// Stop the instance
        /// </summary>
        public static void Stop(string instanceName, bool waitForStopped = false)
        {
            ServiceController scService = null;
            try
            {
                string serviceName = GetInstanceServiceName(instanceName);
                scService = new ServiceController(serviceName);
                scService.Stop();
                if (waitForStopped)
                {
                    scService.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Error stopping service for instance: " + instanceName);
                throw;
            }
        }

        /// <summary>
        /// Determines whether the service is installed.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the specified my application is installed; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsInstalled(string instanceName)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName == GetInstanceServiceName(instanceName));
        }

        internal static ServiceControllerStatus GetStatus(string instanceName)
        {
            ServiceController service = new ServiceController(GetInstanceServiceName(instanceName));
            return service.Status;
        }

        public static string GetInstanceServiceName(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                throw new ArgumentNullException("instanceName");
            }
            return "DranoFen$" + instanceName;
        }

        internal static bool IsSystemAccount(string accountName)
        {
            return SYSTEM_ACCOUNT_NAMES.Any(name => string.Equals(accountName, name, StringComparison.OrdinalIgnoreCase));
        }



        public static void CreateApplicationService(string binPath, string instanceName)
        {
            if (instanceName != null && instanceName.IndexOfAny(new[] { '"', ' ', '\t', '\r', '\n' }) >= 0)
            {
                throw new ArgumentException("Instance name contains invalid characters.", "instanceName");
            }

            // default command
            StringBuilder command = new StringBuilder();

            string serviceName = GetInstanceServiceName(instanceName);
            if (IsInstalled(instanceName))
            {
                command.AppendFormat("{0} {1} ", "Config", serviceName);
            }
            else
            {
                command.AppendFormat("{0} {1} ", "Create", serviceName);
            }
            string binPathWithInstance = "\\\"" + binPath + "\\\" --service --instance " + instanceName;
            command.AppendFormat("binPath= \"{0}\" ", binPathWithInstance);
            command.AppendFormat("displayName= \"{0}\"  ", serviceName);
            command.Append("start= \"auto\"  ");

            int? returnValue = ExecuteApplicationServiceCommand(command.ToString());

            if (returnValue != null && returnValue == 0)
            {
                return;
            }

            throw new Exception("Unable to create service with name " + serviceName);
        }

        /// <summary>
        /// Remove a service given the service name
        /// </summary>
        /// <param name="serviceName"></param>
        public static void DeleteApplicationService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException("serviceName");
            }
            try
            {
                int? returnValue = ExecuteApplicationServiceCommand("delete " + serviceName);

                if (returnValue != null && returnValue == 0)
                {
                    return;
                }

                throw new Exception("Unable to delete service with name " + serviceName);
            }
            catch (Exception ex)
            {
                log.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Execute command to install Windows Application service
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static int? ExecuteApplicationServiceCommand(string command)
        {
            if (!string.IsNullOrEmpty(command))
            {
                try
                {
                    using (Process p = new Process())
                    {
                        p.StartInfo.FileName = "sc.exe";
                        p.StartInfo.Arguments = command;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        p.Start();
                        while (!p.HasExited)
                        {
                            Thread.Sleep(300);
                        }
                        return p.ExitCode;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, ex.Message);
                }
            }
            return null;
        }
    }
}
