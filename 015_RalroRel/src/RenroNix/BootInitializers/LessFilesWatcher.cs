/*
 * Keeps compiled theme styles in step with the LESS sources while the User and Unmanaged hosts
 * run. At boot it installs and compiles the LESS files once, then watches
 * ThemeService.LessFileDirectory and its subfolders for created or changed *.less files. Each
 * event restarts a one-second timer, so a burst of saves ends in one recompile a second after the
 * last event. When the timer fires, it stops itself and, unless a manual compile is under way,
 * recompiles and syncs the styles to the server resources.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using System.IO;
using System.Timers;

namespace RenroNix.BootInitializers
{
    public class LessFilesWatcher : IBootInitializable
    {
        private FileSystemWatcher watcher;

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Unmanaged
                };
            }
        }

        public string Name { get { return "Less Files Watcher"; } }

        public InitializablePhase Phase { get { return InitializablePhase.ApplicationBoot; } }

        public string LessFileDirectory
        {
            get
            {
                return ThemeService.LessFileDirectory;
            }
        }

        public void Initialize()
        {
            // run once on application load
            LessFileUtilities.InstallAndCompileLessFiles();

            watcher = new FileSystemWatcher();
            watcher.IncludeSubdirectories = true;
            watcher.Path = LessFileDirectory;
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
            watcher.Filter = "*.less";
            watcher.Created += LocalFileAdded;
            watcher.Changed += LocalFileAdded; 
            watcher.EnableRaisingEvents = true;

            // The timer is created but not started here; only LocalFileAdded starts it.
            notificationTimer = new Timer();
            notificationTimer.Elapsed += NotificationTimer_Elapsed;
            notificationTimer.Interval = 1000; // 1 second
        }
        
        private void NotificationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so stopping it first makes each burst of
            // file events give one compile.
            notificationTimer.Stop();

            // A change seen during a manual compile is dropped, not queued for later.
            if (ThemeService.CompilingLessManually)
            {
                return;
            }

            LessFileUtilities.CompileLessFiles();
            ServerResourcesUtilitites.SyncLessStyles();
        }

        Timer notificationTimer;

        private void LocalFileAdded(object sender, FileSystemEventArgs e)
        {
            // Stop then Start resets the countdown: saves at 0.0s and 0.6s compile once, at about
            // 1.6s.
            notificationTimer.Stop();
            notificationTimer.Start();
        }

        public int Ordinal { get { return 1080; } }
    }
}
