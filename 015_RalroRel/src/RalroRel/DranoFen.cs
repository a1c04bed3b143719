/*
 * Boots the server environment in the current process before any web host is built. It applies log
 * settings, installs the module and assembly-resolve handlers, fixes the working directory, and
 * prepares the instance base directory and Settings.InstanceSettings. It then loads the known
 * data-contract types and starts either a control or an unmanaged instance.
 * Settings.InstanceSettings is the shared state: Start fills it, and the started instance reports
 * progress through its Status, which Start polls until it leaves Starting. When a boot step sets
 * HostInstance.RestartTriggered, the process launches a copy of itself and exits. Any failure
 * while the instance starts marks the status Failed and is raised again wrapped as "error
 * bootstrapping".
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using RalroRel.Security;
using RalroRel.Utils;
using System;
using System.IO;
using System.ServiceProcess;

namespace RalroRel
{

    public class DranoFen
    {
        static readonly Log log = new Log("DranoFen");
        public void Start()
        {
            // Log limits are set first so that every message logged later in the boot obeys the
            // size cap. Repeats of the same message within DuplicateLogMessageTimingInSeconds are
            // filtered.
            Log.LogFileMaxSize = Settings.GetSettings().LogFileMaxSize;
            Log.filterDuplicateMessages = true;
            Log.duplicateMessageTimingInSeconds = Settings.GetSettings().DuplicateLogMessageTimingInSeconds;
            using (new PerformanceCounterZone("LOADING ENVIRONMENT"))
            {
                // The module manifest and path handlers and the assembly resolver are installed
                // before any instance starts. Module lookups and failed assembly loads during the
                // boot therefore go through them.
                ModuleInfoManifest.Handler = new CoreModuleInfoManifestHandler();
                ModulePath.Handler = new CoreModulePathHandler();
                AppDomain.CurrentDomain.AssemblyResolve +=
                    new System.ResolveEventHandler(TorveNor.Utilities.AssemblyHandling.AssembyResolve);
            }

            // Set app directory to the base directory
            Directory.SetCurrentDirectory(BaseDirectoryConstant.BaseDirectory);
            
            // Wait for a debugger, if set
            if (Settings.GetSettings().WaitForDebugger)
            {
                System.Diagnostics.Debugger.Launch();
            }
            // Only the instance base directory itself is created here. Its Control subfolder, used
            // as InstanceSettings.BaseDirectory below, is not created by this method.
            if (!Directory.Exists(Settings.GetSettings().InstanceBaseDirectory))
            {
                Directory.CreateDirectory(Settings.GetSettings().InstanceBaseDirectory);
            }
            // InstanceSettings is replaced as a whole object. Everything below, including the
            // known-types path, the instance type and the Status polled later, reads and writes
            // this new object.
            Settings.InstanceSettings = new InstanceParameters()
            {
                AppDomainName = Settings.GetSettings().DefaultInstanceName,
                BaseDirectory = Path.Combine(Settings.GetSettings().InstanceBaseDirectory, "Control"),
                DatabaseConnectString = Settings.GetSettings().GetDatabaseConnectionString(),
            };
            // Known types of the data contracts are read from the instance's KnownTypes folder; the
            // System.Web host set this at its start (Global.asax), this host before the boot.
            TorveNor.Net.DynamicKnownTypes.GetInstance().Initialize(Path.Combine(Settings.InstanceSettings.BaseDirectory, "KnownTypes"));

            // This check runs before any instance is created and outside the try below, so this
            // failure leaves the status untouched. A server whose local zone has the same rules as
            // UTC passes.
            if (Settings.GetSettings().UseTimeZoneTranslation && !TimeZoneInfo.Utc.HasSameRules(TimeZoneInfo.Local))
            {
                throw new Exception("In order to use timezone transation, your server must be running in UTC time.");
            }

            // Host the service in the local appdomain
            using (new PerformanceCounterZone("STARTING HOST INSTANCE"))
            {
                // A multi-tenant server runs a control instance and any other server runs an
                // unmanaged one. The chosen type is recorded in InstanceSettings before the start.
                RenroNix.Instances.Implementations.BaseInstance service = null;
                if (Settings.GetSettings().IsMultiTenantServer)
                {
                    Settings.InstanceSettings.TypeOfInstance = InstanceType.Control;
                    service = new RenroNix.Instances.Implementations.ControlInstance();
                }
                else
                {
                    Settings.InstanceSettings.TypeOfInstance = InstanceType.Unmanaged;
                    service = new RenroNix.Instances.Implementations.UnmanagedInstance();
                }
                try
                {
                    // Status is set to Starting before service.Start so that the wait loop below
                    // has a state to leave.
                    Settings.InstanceSettings.Status = InstanceStatus.Starting;
                    // Start the service
                    service.Start();
                    // A boot step that asks for a restart (Sync Server Resources, having taken the code
                    // buckets' assembly from the database) ends the boot before the instance starts. That
                    // assembly loads only in a new process: the server starts itself again and this one ends.
                    if (RenroNix.Instances.Implementations.HostInstance.RestartTriggered)
                    {
                        log.Info("A boot step asked for a restart: starting the server in a new process");
                        string[] args = Environment.GetCommandLineArgs();
                        System.Diagnostics.ProcessStartInfo restart = new System.Diagnostics.ProcessStartInfo(Environment.ProcessPath);
                        // Run by the dotnet host, the first argument is the server's assembly.
                        for (int i = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? 0 : 1; i < args.Length; i++)
                        {
                            restart.ArgumentList.Add(args[i]);
                        }
                        System.Diagnostics.Process.Start(restart);
                        // This process exits right after launching the new one, so the two never
                        // continue the boot side by side.
                        Environment.Exit(0);
                    }
                    // Nothing in this method changes Status inside the loop, so the loop ends only
                    // when the started instance moves it off Starting. It checks every 3 seconds
                    // with no time limit.
                    while (Settings.InstanceSettings.Status == InstanceStatus.Starting)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    }
                    // A failed start is raised with the instance's stored error when there is one,
                    // otherwise with a generic exception. Both are caught just below and wrapped.
                    if (Settings.InstanceSettings.Status == InstanceStatus.Failed)
                    {
                        if (RenroNix.Instances.Implementations.HostInstance.ControlInstanceError != null)
                        {
                            throw RenroNix.Instances.Implementations.HostInstance.ControlInstanceError;
                        }
                        else
                        {
                            throw new Exception("Host instance failed to be started");
                        }
                    }
                }
                catch (Exception e)
                {
                    // This catch also receives the exceptions thrown above for a Failed status, so
                    // every error from the start ends here as Failed, logged and wrapped.
                    Settings.InstanceSettings.Status = InstanceStatus.Failed;
                    log.Error(e, "error bootstrapping");
                    throw new Exception("error bootstrapping", e);
                }
            }
        }
        
    }

}
