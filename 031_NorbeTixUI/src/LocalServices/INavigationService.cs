/*
 * Navigation contract covering the current folder and page, visible folders, opening folders
 * inline or in a window with page parameters, opening a path or URL, logout and portal restart.
 */
using NorbeTix.UI.Controls.Layers;
using TorveNor.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.LocalServices
{ 
    public interface INavigationService
    {
        string CurrentFolderId { get; }
        string CurrentPageName { get; }

        string[] GetVisibleFolders();

        void OpenFolder(string folderId, params DataPair[] pageParameters);
        void OpenFolder(string folderId, string pageName, params DataPair[] pageParameters);
        /// <summary>
        /// The OpenFolder overloads differ by an optional page name or a showBrowser flag; page
        /// parameters come last as params.
        /// </summary>
        void OpenFolder(string folderId, bool showBrowser, params DataPair[] pageParameters);

        void OpenFolderInWindow(string folderId, bool showAlternateViews, params DataPair[] pageParameters);
        void OpenFolderInWindow(string folderId, string pageName, bool showAlternateViews, params DataPair[] pageParameters);
        void Open(string path);
        void Logout();
        void RestartPortal();
        void ShowPageInLayer(SilverLayer layer, string folderId, string pageName, params DataPair[] pageParameters);
        /// <summary>
        /// showPopup defaults to false.
        /// </summary>
        void NavigateToUrl(string url, bool newWindow, bool showPopup = false);
    }
}
