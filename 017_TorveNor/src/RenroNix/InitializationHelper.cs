/*
 * Runs install-time work through an external CLI host process. GetNewScripts lists the numbered
 * *.cli files in the configured scripts folder that have no stored record, or whose write time
 * differs from the stored one. TurnOn sets the service manager's initialization flag and returns a
 * SYSTEM session id. Callers pass that id to ExecuteScript, ExecuteScriptFile or
 * RegisterComponentsAssembly, and finally to TurnOff, which closes and clears the services, logs
 * the session out and resets the action-type cache. Every run goes through RunCLIHost, which finds
 * the host executable through a registry value, starts it and waits for it with a timeout taken
 * from settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.Utilities;
using Microsoft.Win32;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Ping;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Session;
using ZenreLia.Utilities;
using RenroNix.ServicesDomain;

namespace RenroNix
{
    public static class InitializationHelper
    {
        private static Log log = new Log("Utilities");

        private static Type[] adminServicesTypes = new Type[] {
            typeof(PingService),
            typeof(AccountService),
            typeof(GroupService),
            typeof(FolderService),
            typeof (CommonActionService),
            typeof (ConfigurationStorageService),
            typeof (ImportExportService),
        };

        #region  constants

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE that GetCLIHostAppPath opens; the executable's
        /// location is stored in the value named by CLI_HOST_APP_VALUE_KEY.
        /// </summary>
        private const string CLI_HOST_KEY = @"SOFTWARE\Decisions\CLI Host";

        private const string CLI_HOST_APP_VALUE_KEY = "DECISIONS_CLI_HOST_APP";

        #endregion

        /// <summary>
        /// Returns the scripts that still need running, in the order GetFiles yields them, since no
        /// sorting is applied here. A missing directory gives an empty array. A null setting, or a
        /// failure while reading the setting or listing the files, throws LoggedException with the
        /// cause attached.
        /// </summary>
        public static InstallScript[] GetNewScripts()
        {
            #region  get scripts' directory

            string scriptsLocation;
            try
            {
                scriptsLocation = InstanceSettings.InstallScriptsLocation; 
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error getting InstallScriptLocation from ManagerModuleSettings",
                    exception);
            }
            if (scriptsLocation == null)
            {
                throw new LoggedException(
                    @"ManagerModuleSettings.InstallScriptsLocation is null");
            }
            log.Debug(
                @"scripts directory = '{0}'",
                scriptsLocation);
            // A missing folder is treated as having no scripts rather than as a failure.
            if (!Directory.Exists(scriptsLocation))
            {
                log.Debug(
                    @"scripts directory '{0}' doesn't exist",
                    scriptsLocation);
                return new InstallScript[0];
            }

            #endregion

            var scriptsList = new List<InstallScript>();
            #region  filing new scripts to scriptsList

            var scriptsDirectory = new DirectoryInfo(scriptsLocation);
            FileInfo[] scriptFiles;
            log.Debug(
                @"looking all *.cli files in scripts directory '{0}'",
                scriptsLocation);
            try
            {
                // Only the folder itself is searched, not its subfolders, because GetFiles with a
                // pattern defaults to the top directory.
                scriptFiles = scriptsDirectory.GetFiles(@"*.cli");
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    string.Format(
                        @"error looking for *.cli files at '{0}'",
                        scriptsLocation),
                    exception);
            }

            #endregion

            foreach (var scriptFile in scriptFiles)
            {
                // Files whose names are not integers are skipped here, and so are files whose
                // stored record matches their write time.
                if (IsNewScript(scriptFile))
                {
                    scriptsList.Add(new InstallScript(scriptFile));
                }
            }

            return scriptsList.ToArray();
        }

        /// <summary>
        /// Sets the initialization flag that TurnOff clears, and returns a non-null SYSTEM session
        /// id. That id is the sessionId the script and assembly methods require, and it is the one
        /// TurnOff logs out.
        /// </summary>
        public static string TurnOn()
        {
            WCFServiceManager.IsInitilizationOn = true;
            #region  get system session

            log.Debug(
                @"getting session for SYSTEM account");
            string systemSessionId;
            try
            {
                systemSessionId = SessionService.GetInstance().GetOrCreateSessionForAccount(
                    @"SYSTEM ACCOUNT");
                // Both calls share one try block, so a failure in either one is wrapped as a
                // session error.
                SessionService.GetInstance().MarkSessionAsNoTimeTranslate(systemSessionId);
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error getting session for SYSTEM account",
                    exception);
            }
            if (systemSessionId == null)
            {
                throw new LoggedException(
                    @"session gotten for SYSTEM account is null");
            }

            #endregion

            ServicesHolder.ContainsService(typeof(IServiceFetcher));

            return systemSessionId;
        }

        /// <summary>
        /// Undoes TurnOn in a fixed order: clear the flag, close and drop every registered service,
        /// log out the given session, then invalidate the known-types cache. A step that fails
        /// throws, and the steps after it do not run.
        /// </summary>
        public static void TurnOff(string sessionId)
        {
            WCFServiceManager.IsInitilizationOn = false;
            #region  unregister services

            log.Debug(
                @"unregistering all services");
            try
            {
                ServiceLoader.Instance.CloseAllServices();
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error closing all services",
                    exception);
            }
            // Reached only if CloseAllServices returned without throwing.
            ServicesHolder.Clear();
 
            #endregion

            #region  logout SYSTEM ACCOUNT session

            log.Debug(
                @"logging out SYSTEM account session '{0}'",
                sessionId);
            try
            {
                SessionService.GetInstance().Logout(sessionId);
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    string.Format(
                        @"error logging out SYSTEM account session '{0}'",
                        sessionId),
                    exception);
            }

            #endregion

            log.Debug(
                @"invalidation BaseActionType known types cache");
            BaseActionType.InvalidateKnownTypesCacheBAT();
        }

        /// <summary>
        /// Runs one stored script by rebuilding its file name from its order number. For example,
        /// Order 12 gives '12.cli' in the scripts folder, which matches the numeric names that
        /// IsNewScript accepts.
        /// </summary>
        public static void ExecuteScript(InstallScript script, string sessionId)
        {
            #region  check arguments

            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
            if (sessionId == null)
            {
                throw new ArgumentNullException("sessionId");
            }

            #endregion

            #region  get scripts' directory

            // Unlike GetNewScripts, the setting is read here without a try block, so an exception
            // from reading it propagates unwrapped; only a null value is turned into
            // LoggedException.
            if (InstanceSettings.InstallScriptsLocation == null)
            {
                throw new LoggedException(
                    @"ManagerModuleSettings.InstallScriptsLocation is null");
            }
            log.Debug(
                @"scripts directory = '{0}'",
                InstanceSettings.InstallScriptsLocation);

            #endregion

            var scriptFileName = script.Order + @".cli";

            ExecuteScriptFile(Path.Combine(InstanceSettings.InstallScriptsLocation, scriptFileName), sessionId);
        }

        /// <summary>
        /// Checks that the file exists, then runs the host's executescript command with only the
        /// bare file name. The process's working directory is set to the file's folder to go with
        /// that name.
        /// </summary>
        public static void ExecuteScriptFile(string path, string sessionId)
        {
            #region  check arguments

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (sessionId == null)
            {
                throw new ArgumentNullException("sessionId");
            }

            #endregion

            #region  get script file info

            var scriptFileInfo = new FileInfo(path);
            if (!File.Exists(path))
            {
                throw new LoggedException(
                    string.Format(
                        @"script file {0} was not found",
                        path));
            }

            #endregion

            // The install-script command gets an empty service-fetcher value, so its argument
            // string ends with '-servicefetcher ' and nothing after it.
            var serviceFetcherUri = string.Empty;

            RunCLIHost(GetInstallScriptArguments(
                sessionId,
                scriptFileInfo.Name,
                serviceFetcherUri),
                scriptFileInfo.DirectoryName);
        }

        /// <summary>
        /// Runs the host's registercomponentsassembly command. It passes the assembly's full path,
        /// the named-pipe URL of the IServiceFetcher service as -servicefetcher, and the base
        /// directory as -shmdir.
        /// </summary>
        public static void RegisterComponentsAssembly(string path, string sessionId)
        {
            #region  check arguments

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (sessionId == null)
            {
                throw new ArgumentNullException("sessionId");
            }

            #endregion

            #region  get silverlight assembly file info

            var assemblyFileInfo = new FileInfo(path);
            if (!File.Exists(path))
            {
                throw new LoggedException(
                    string.Format(
                        @"silverlight assembly {0} was not found",
                        path));
            }

            #endregion

            // Looked up at call time from the running service manager with the NetNamedPipe
            // binding. Of the two RunCLIHost callers here, this is the one that supplies a
            // non-empty fetcher URI.
            var serviceFetcherUri = WCFServiceManager.GetInstance().GetServiceUrl(
                typeof(IServiceFetcher).FullName,
                BindingType.NetNamedPipe);

            RunCLIHost(GetRegisterComponentsArguments(
                sessionId,
                assemblyFileInfo.FullName,
                serviceFetcherUri,
                BaseDirectoryConstant.BaseDirectory),
                assemblyFileInfo.DirectoryName);
        }

        /// <summary>
        /// Shared runner for both commands. It resolves the host executable from the registry,
        /// appends the instance name when needed, and starts the process without a window and with
        /// redirected output. It then waits up to the configured minutes and throws if the wait
        /// times out or the exit code is non-zero.
        /// </summary>
        public static void RunCLIHost(string arguments, string workingDirectory)
        {
            #region  check arguments

            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }

            #endregion

            #region  get path to CLI Host app

            string cliHostAppPath;
            try
            {
                cliHostAppPath = GetCLIHostAppPath();
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error getting cli host application path",
                    exception);
            }
            // Null covers a missing key, a missing value and a registry read error, because
            // GetCLIHostAppPath returns null in all three cases.
            if (cliHostAppPath == null)
            {
                throw new LoggedException(
                    @"CLI Host App path was not found in registry. Make sure CLI Host is installed.");
            }
            if (!File.Exists(cliHostAppPath))
            {
                throw new LoggedException(
                    string.Format(
                        @"CLI Host executable was not found. Path = '{0}'" +
                            @"Make sure CLI Host is installed.",
                        cliHostAppPath));
            }
            log.Debug(
                @"CLI Host App path = '{0}'",
                cliHostAppPath);

            #endregion

            // For hosted instances the app domain name is appended as ' -instance <name>', unless
            // the text '-instance' already appears anywhere in arguments.
            if (InstanceSettings.TypeOfInstance == TorveNor.ServiceLayer.Utilities.InstanceType.HostedInstance
                && !arguments.Contains(@"-instance"))
            {
                arguments += @" -instance " + InstanceSettings.AppDomainName;
            }

            #region  run CLI Host process

            var start = new ProcessStartInfo(cliHostAppPath, arguments);
            start.WorkingDirectory = workingDirectory;
            start.CreateNoWindow = true;
            // UseShellExecute has to be false for RedirectStandardOutput to be allowed, and the
            // redirect is what makes process.StandardOutput readable below.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;

            Process process;
            try
            {
                process = Process.Start(start);
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error starting CLI Host process",
                    exception);
            }
            // Process.Start can return null instead of throwing, so both outcomes become a
            // LoggedException.
            if (process == null)
            {
                throw new LoggedException(
                    @"CLI Host process was not started");
            }
            log.Debug(
                @"maximum scripts execution timeout in minutes = {0}",
                Settings.GetSettings().InstallScriptsMaxTimeOutInMinutes);
            string output = null;
            System.Threading.Tasks.Task<string> outputReader = null;
            try
            {
                // Read in the background during WaitForExit: if the child fills the pipe buffer while
                // we wait, both sides block. The timeout below is not held up by this read.
                outputReader = process.StandardOutput.ReadToEndAsync();
            }
            catch (Exception exception)
            {
                log.Error(
                    exception,
                    @"CLI Host: error reading 'Standard Output Stream'");
            }
            try
            {
                // The setting is in minutes and WaitForExit takes milliseconds; for example, 5
                // minutes gives 5 * 1000 * 60 = 300000 ms. The timeout exception thrown inside is
                // caught below and wrapped again, so callers see it as the inner exception of the
                // 'error running cli host' one.
                if (!process.WaitForExit(
                    Settings.GetSettings().InstallScriptsMaxTimeOutInMinutes * 1000 * 60))
                {
                    throw new LoggedException(
                        @"script execution took longer than maximum timeout");
                }
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    @"error running cli host with arguments " + arguments,
                    exception);
            }
            try
            {
                // Result blocks until the background read reaches the end of the stream.
                // outputReader is null if starting the read failed, which leaves output null. Read
                // errors are only logged, so the exit-code check still runs.
                output = outputReader?.Result;
            }
            catch (Exception exception)
            {
                log.Error(
                    exception,
                    @"CLI Host: error reading 'Standard Output Stream'");
            }
            // The exit code alone decides success. The captured output, or an empty string if it
            // could not be read, is attached to the exception text.
            if (process.ExitCode != 0)
            {
                throw new LoggedException(string.Format(
                    @"cli host execution ended with errors. look at logs." +
                        "\r\noutput: \r\n{0}",
                    output ?? @""));
            }

            #endregion
        }

        /// <summary>
        /// The script name is passed unquoted and relative, for example '12.cli'. The session id
        /// and fetcher URI follow as given, and a null URI formats as empty.
        /// </summary>
        private static string GetInstallScriptArguments(
            string sessionId,
            string scriptFileName,
            string serviceFetcherUri)
        {
            #region  check arguments

            if (sessionId == null)
            {
                throw new ArgumentNullException("sessionId");
            }
            if (scriptFileName == null)
            {
                throw new ArgumentNullException("scriptFileName");
            }

            #endregion

            return string.Format(
                @"executescript -source {0} -sessionid {1} -servicefetcher {2}",
                scriptFileName,
                sessionId,
                serviceFetcherUri);
        }

        private static string GetRegisterComponentsArguments(
            string sessionId,
            string assemblyPath,
            string serviceFetcherUri,
            string zalvovexDir)
        {
            #region  check arguments

            if (sessionId == null)
            {
                throw new ArgumentNullException("sessionId");
            }
            if (assemblyPath == null)
            {
                throw new ArgumentNullException("assemblyPath");
            }

            #endregion

            // Both paths are quoted so that a path containing spaces stays a single argument; the
            // session id and fetcher URI are left unquoted.
            return string.Format(
                @"registercomponentsassembly -source ""{0}"" -sessionid {1} -servicefetcher {2} -shmdir ""{3}""",
                assemblyPath,
                sessionId,
                serviceFetcherUri,
                zalvovexDir);
        }

        /// <summary>
        /// Returns the host executable path from HKEY_LOCAL_MACHINE, or null when the key or value
        /// is absent or reading fails. Once the key is open, the finally block closes it on every
        /// path.
        /// </summary>
        private static string GetCLIHostAppPath()
        {
            #region  open installation key in registry

            RegistryKey key = Registry.LocalMachine.OpenSubKey(CLI_HOST_KEY);
            if (key == null)
            {
                return null;
            }

            #endregion

            try
            {
                // A non-string value makes the cast throw InvalidCastException, which is logged
                // and ends in the null return below. A missing value yields null directly.
                return (string) key.GetValue(CLI_HOST_APP_VALUE_KEY);
            }
            catch (Exception exception)
            {
                log.Error(exception);
            }
            finally
            {
                try
                {
                    key.Close();
                }
                catch (Exception exception)
                {
                    log.Error(
                        exception,
                        string.Format(
                            @"error closing registry key '{0}'",
                            CLI_HOST_KEY));
                }
            }

            return null;
        }

        /// <summary>
        /// Decides whether a .cli file still needs running. The name without its extension has to
        /// parse as an int: '12.cli' gives 12, while 'setup.cli' is rejected. With no stored
        /// InstallScript for that number the file is new. With a stored one, it is new only if the
        /// file's write time differs from the stored time by more than a second.
        /// </summary>
        private static bool IsNewScript(FileInfo fileInfo)
        {
            #region  check arguments

            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            #endregion

            int orderNumber;
            if (!int.TryParse(
                    Path.GetFileNameWithoutExtension(fileInfo.Name),
                    out orderNumber))
            {
                log.Debug(
                    string.Format(
                        @"invalid script file name '{0}'",
                        fileInfo.Name));
                return false;
            }

            InstallScript fetchedItem;
            try
            {
                var orm = new TorveNor.Data.ORMapper.ORM<InstallScript>();
                // The lookup key is the number's string form, so '012.cli' and '12.cli' both fetch
                // record '12'.
                fetchedItem = orm.Fetch(orderNumber.ToString(), false, false);
            }
            catch (Exception exception)
            {
                throw new LoggedException(
                    string.Format(
                        @"error looking for script #{0} in orm",
                        orderNumber),
                    exception);
            }
            if (fetchedItem != null)
            {
                // One second is 10,000,000 ticks. A stored time of 10:00:00.0 against a file time
                // of 10:00:00.6 counts as unchanged, while against 10:00:02 it counts as changed.
                // Math.Abs makes older and newer file times count alike.
                return Math.Abs(
                    fetchedItem.FileLastModifiedOn.Ticks - fileInfo.LastWriteTime.Ticks)
                        > TimeSpan.FromSeconds(1).Ticks;
            }

            return true;
        }
    }
}
