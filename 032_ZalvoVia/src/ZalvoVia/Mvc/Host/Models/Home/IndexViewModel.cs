using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.Portal;
using NorbeTix.UI.Forms;
using Silverdark.Core;
using ZalvoVia.MVC.Host.Controllers;

namespace ZalvoVia.MVC.Host.Models.Home {
    /// <summary>
    /// Data for the home page: what chrome to show, the folder tree and the current page.
    /// </summary>
    public class IndexViewModel {

        /// <remarks>
        /// This is important because we get the current folder, really shouldn't need that twice.
        /// </remarks>
        public bool UpdateChromeBar = true;

        /// <summary>
        /// Starts as an empty array rather than null, so views can enumerate it without a check.
        /// </summary>
        public IFormComponent[] DateRangeAwareComponents { get; internal set; } = new IFormComponent[0];

        public UserPortalSetupInfo PortalSetupInfo = null;

        public IndexViewModel() {}

        /// <summary>
        /// Null chromeSetting gives the full default chrome: folder tree, top bar and user info
        /// bar. Any flag a case does not set stays false.
        /// </summary>
        public IndexViewModel( ChromeSetting? chromeSetting ) {
            if( chromeSetting.HasValue ) {
                switch( chromeSetting.Value ) {
                    case ChromeSetting.Extended:
                        // Extended hides the left bar by default but shows the top bar and user
                        // info bar; the folder tree stays off.
                        HideLeftBar = ShowTopBar = ShowUserInfoBar = true;
                    break;
                    case ChromeSetting.ShowOnlyFolderTree:
                        ShowFolderTree = true;
                    break;
                    case ChromeSetting.ShowFooterBar:
                        ShowTopBar = ShowUserInfoBar = true;
                    break;
                    case ChromeSetting.NoChrome:
                        // Already false by default; set explicitly so NoChrome shows only the
                        // hidden left bar.
                        ShowUserInfoBar = false;
                        HideLeftBar = true;
                    break;
                    case ChromeSetting.Minimal:
                        // Minimal differs from NoChrome only in keeping the user info bar.
                        HideLeftBar = ShowUserInfoBar = true;
                        break;
                }
            } else {
                ShowFolderTree = ShowTopBar = ShowUserInfoBar = true;
            }
        }
        public UserPortalSettingInformation PortalSetup { get; set; }
        public IEnumerable<FolderForTreeViewModel> Folders { get; set; }
        public FolderForTree HomeFolder { get; set; }
        public FolderForTree CurrentFolder { get; set; }
        public FolderViewData CurrentFolderView { get; set; }
        public string CurrentPageName { get; set; }
        public string CurrentPageId { get; set; }
        public bool UseGPUAcceleration { get; set; }
        public string InitParams { get; set; }
        public string XAPSource { get; set; }
        public ActionsWrapper[] Actions { get; set; }
        public bool IsSLPage { get; set; }
        public string ThemeFilePath { get; set; }
        public ViewPageData[] FilteredPages { get; set; }

        /// <summary>
        /// Should the user be given the ability to access the top bar (toolbar with actions and such)
        /// </summary>
        public bool ShowTopBar { get; set; }

        /// <summary>
        /// Should the user see the user tree?
        /// </summary>
        public bool ShowFolderTree { get; set; }

        /// <summary>
        /// Should the user be given the ablity to hide the left bar (not the same as hiding the bar!)
        /// This basically sets the bar to be hidden by default.
        /// </summary>
        public bool HideLeftBar { get; set; }

        /// <summary>
        /// Should the user be have controls to disconnect their session
        /// </summary>
        public bool ShowUserInfoBar { get; set; }

        public string MessageToShow { get; set; }

        public HomeIndexParameters UrlParameters { get; set; }
    }
}
