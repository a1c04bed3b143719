using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Browser;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.SL;
using TorveNor.Utilities;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Summary description for ISilverApplication
    /// </summary>
    public interface ISilverApplication : IAssemblyResolver, IThreadPoolProvider
    {
        /// <summary>
        /// Startup parameters, looked up with the key names given below.
        /// </summary>
        IDictionary<string, string> InitParameters { get; }
        string ElementRegistrationIdKey { get; }
        string FolderIdKey { get; }

        string ApplicationName { get; }
        string CurrentUICultureName { get; }

        IDesignerService DesignerService { get; }
        IPortalSettingsService PortalSettingsService { get; }
        IDesignerSettingsService DesignerSettingsService { get; }
        LocalServices.IAccountService AccountService { get; }
        INavigationService NavigationService { get; }
        ICachingService CachingService { get; }
		IEditObjectService EditObjectService { get; }
		ILocalStorageService LocalStorageService { get; }
        ILocalSettingsService LocalSettingsService { get; }
        ILocalPagesService LocalPagesService { get; }
        IFormsCacheService FormsCacheService { get; }
        ILocalTranslationService TranslationService { get; }
        ILocalHintsService HintsService { get; }

        /// <summary>
        /// Named thread pools keep reporting work and remote-context work separate.
        /// </summary>
        IThreadPool ReportingThreadPool { get; }
        IThreadPool RemoteContextPool { get; }

        IThreadPool GetNamedPool(string poolName);

        bool RunInPortal { get; }
        bool UseIsolatedStorage { get; }
        bool IsHosted { get; }


        /// <summary>
        /// This will contain an instruction to run a flow if there was one found as a run parameter.
        /// </summary>
        FlowExecutionStateInstruction RunFlowInstruction { get; }

        SystemInformation SystemInformation { get; }
        Version PortalVersion { get; }

        /// <summary>
        /// Settable flags that startup code flips once the related state is known.
        /// </summary>
        bool IsZALVOVEXAvailable { get; set; }
        bool PortalInitializationCompleted { get; set; }
        bool IsShutingDown { get; }
        /// <summary>
        /// Seconds since the last Wakeup communication event.
        /// </summary>
        int SecondsSinceLastWakeup { get; }

        ApplicationManifestInfo ApplicationManifest { get; }

        /// <summary>
        /// This will determine if the app will need to scroll to accommodate the need for a larger space to display
        /// If the useZoomFactor is true it will also factor in the zoom factor in the calculation
        /// if there is not a need to scroll, the contentSpaceSize will be set to the same size as contentVisibleSize
        /// </summary>
        void UpdateSurfaceConstraints(double minWidth, double minHeight, bool useZoomFactor);

		/// <summary>
		/// LockPortal locks the portal. RefreshLock renews the lock.
		/// </summary>
		void LockPortal();
        void RefreshLock();

        void Logout();

        Rect GetApplicationContentRect();

        Account GetCurrentAccount();
    }
}
