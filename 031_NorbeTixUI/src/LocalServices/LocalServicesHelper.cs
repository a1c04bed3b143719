namespace NorbeTix.UI.LocalServices
{
    using System.Windows;
    using NorbeTix.UI.Core;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.SL;

    /// <summary>
    /// The Local Services Helper exposes all of the local services that our SilverApplication exposes. This allows 
    /// us to easily grab the services that we might need from whereever in the application.
    /// </summary>
    public static class LocalServicesHelper
    {
        /// <summary>
        /// Gets the Local Portal Setting Cache.
        /// </summary>
        public static IPortalSettingsService PortalSettingsService
        {
            get
            {
                // Application.Current is cast rather than assumed, so every member here returns
                // null (or a fallback) when the running application does not implement
                // ISilverApplication, such as at design time; callers must check for null.
                var silverApplication = Application.Current as ISilverApplication;

                // Each call re-reads Application.Current, so nothing is cached here and a replaced
                // service instance is always the one returned.
                return silverApplication == null ? null : silverApplication.PortalSettingsService;
            }
        }

        /// <summary>
        /// Gets the Designer Setting Cache.
        /// </summary>
        public static IDesignerSettingsService DesignerSettingsService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.DesignerSettingsService;
            }
        }

        /// <summary>
        /// Gets the Local Designer Service
        /// </summary>
        public static IDesignerService DesignerService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.DesignerService;
            }
        }

        /// <summary>
        /// Gets the Local Account Service
        /// </summary>
        public static IAccountService AccountService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.AccountService;
            }
        }

        /// <summary>
        /// Gets the Local Navigation Service
        /// </summary>
        public static INavigationService NavigationService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.NavigationService;
            }
        }

        /// <summary>
        /// Gets the Local Caching Service
        /// </summary>
        public static ICachingService CachingService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.CachingService;
            }
        }

        /// <summary>
        /// Gets the Local Translation Service
        /// </summary>
        public static ILocalTranslationService TranslationService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.TranslationService;
            }
        }

        /// <summary>
        /// Gets the System Information for the SilverApplication
        /// </summary>
        public static SystemInformation SystemInformation
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.SystemInformation;
            }
        }

        /// <summary>
        /// Gets the Portal's Current Version
        /// </summary>
        public static System.Version PortalVersion
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.PortalVersion;
            }
        }

        /// <summary>
        /// Gets the local Reporting Thread Pool.
        /// </summary>
        public static IThreadPool ReportingThreadPool
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.ReportingThreadPool;
            }
        }

        /// <summary>
        /// Gets the local Thread Pool.
        /// </summary>
        public static IThreadPool ThreadPool
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.ThreadPool;
            }
        }

        /// <summary>
        /// Gets the local Remote Context Thread Pool.
        /// </summary>
        public static IThreadPool RemoteContextPool
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.RemoteContextPool;
            }
        }

        /// <summary>
        /// Gets a named pool by the given name.  If the pool is not found or has not been created yet, it will spawn and name a new pool.
        /// </summary>
        /// <param name="poolName">The name of the pool.</param>
        /// <returns>The IThreadPool interface for the named pool.</returns>
        public static IThreadPool GetNamedPool(string poolName)
        {
            var silverApplication = Application.Current as ISilverApplication;

            // A null or unknown pool name is passed straight through; whatever
            // ISilverApplication.GetNamedPool does with it decides the result.
            return silverApplication == null ? null : silverApplication.GetNamedPool(poolName);
        }

        /// <summary>
        /// Gets the local Edit Object Service
        /// </summary>
        public static IEditObjectService EditObjectService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.EditObjectService;
            }
        }

        /// <summary>
        /// Gets the Local HTML5 Local Storage service
        /// </summary>
        public static ILocalStorageService LocalStorageService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.LocalStorageService;
            }
        }

        /// <summary>
        /// Gets the Local Settings Service
        /// </summary>
        public static ILocalSettingsService LocalSettingsService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.LocalSettingsService;
            }
        }

        /// <summary>
        /// Gets the Local Pages service
        /// </summary>
        public static ILocalPagesService LocalPagesService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.LocalPagesService;
            }
        }

        /// <summary>
        /// Gets the Local Forms Cache Service
        /// </summary>
        public static IFormsCacheService FormsCacheService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.FormsCacheService;
            }
        }

        /// <summary>
        /// Gets the Local Hints Cache Service
        /// </summary>
        public static ILocalHintsService HintService
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.HintsService;
            }
        }

        /// <summary>
        /// Gets the Local application manifest object.  This object provides information about the css theme to be applied and
        /// any installer information.
        /// </summary>
        public static ApplicationManifestInfo ApplicationManifest
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication == null ? null : silverApplication.ApplicationManifest;
            }
        }

        /// <summary>
        /// Gets the current silver application.
        /// </summary>
        public static ISilverApplication SilverApplication
        {
            get
            {
                var silverApplication = Application.Current as ISilverApplication;

                // The conditional always yields the cast result itself, so this is null exactly
                // when the cast fails.
                return silverApplication == null ? null : silverApplication;
            }
        }

        /// <summary>
        /// Gets the boolean value that determines whether the application is connected to the server.
        /// </summary>
        public static bool IsApplicationConnected
        {
            get
            {
                // Connected means the ZALVOVEX channel is available and the app is not shutting down;
                // both must hold.
                var silverApplication = Application.Current as ISilverApplication;

                // With no ISilverApplication this reports false rather than throwing, so callers
                // treat a missing application as offline.
                return silverApplication != null ? silverApplication.IsZALVOVEXAvailable && !silverApplication.IsShutingDown : false;
            }
        }

        /// <summary>
        /// Gets the amount of time since the server notified the application that it just went down and
        /// came back up.
        /// </summary>
        public static int SecondsSinceLastWakeup
        {
            get
            {
                // -1 is the sentinel for no ISilverApplication; real values are never negative in
                // the shown code, so test for -1 before doing arithmetic on the result.
                var silverApplication = Application.Current as ISilverApplication;

                return silverApplication != null ? silverApplication.SecondsSinceLastWakeup : -1;
            }
        }
    }
}
