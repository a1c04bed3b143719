/*
 * Serves the folder tree and folder pages as JSON. Each tree action asks the folder service for
 * FolderForTree items under the current user context, fills IconUrl from each item's Icon through
 * SetIconUrl, and wraps the result in a DecisionsJsonResult that allows GET. The home folder node
 * is built from the cached portal settings and current account, not from a tree query, and
 * GetSubFolderForTree reuses that path when the requested ID is the home folder's. SaveFolderData
 * checks write permission, commits changed folder data, refreshes the session cache and returns
 * the refreshed view data.
 */
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.DataTransferObjects;
using System;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Tagging;
using System.Collections.Generic;
using TorveNor.Data.Caching;
using System.Linq;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Security;
using TorveNor.ServiceLayer.Services.Accounts;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public class FolderDataController : DecisionsController
    {
        /// <summary>
        /// Shared by all instances of the controller; only SaveFolderData writes to it, when a save
        /// throws.
        /// </summary>
        private static TorveNor.Log log = new TorveNor.Log(typeof(FolderDataController));

        public JsonResult GetPinnedFolders()
        {
            FolderForTree[] favorites = ServiceHolder.FolderService.GetMyFavoritesForTree(ContextHolder.GetCurrentUserContext());
            SetIconUrl(favorites);
            return new DecisionsJsonResult
            {
                Data = favorites,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Sub-folders get IconUrl set the same way as tree items, but the view data's own Icon is
        /// returned as the service gave it, unlike SaveFolderData, which converts and then clears
        /// it.
        /// </summary>
        public JsonResult GetFolderViewData(string folderId)
        {
            var viewData = ServiceHolder.FolderService.GetFolderViewData(ContextHolder.GetCurrentUserContext(), folderId, new EntityActionType[1]);
            foreach (var subFolder in viewData.SubFolders)
            {
                if (subFolder.Icon != null)
                {
                    subFolder.IconUrl = subFolder.Icon.GetImage();
                }
            }
            
            return new DecisionsJsonResult
            {
                Data = viewData,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Relies on the look-and-feel and its Icon being present; if either is null, the call
        /// throws instead of returning an empty URL.
        /// </summary>
        public JsonResult GetIconUrl(string folderId)
        {
            var lookAndFeel = ServiceHolder.FolderService.GetLookAndFeel(ContextHolder.GetCurrentUserContext(), folderId);
            string iconUrl = lookAndFeel.Icon.GetImage();
            
            return new DecisionsJsonResult
            {
                Data = iconUrl,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        public JsonResult GetMyRecentFoldersForTree(string folderId)
        {
            var recentFolders = ServiceHolder.FolderService.GetMyRecentFoldersForTree(ContextHolder.GetCurrentUserContext());
            SetIconUrl(recentFolders);
            return new DecisionsJsonResult
            {
                Data = recentFolders,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        public JsonResult GetMyRootFoldersForTree()
        {
            var recentFolders = ServiceHolder.FolderService.GetMyRootFoldersForTree(ContextHolder.GetCurrentUserContext());
            SetIconUrl(recentFolders);
            return new DecisionsJsonResult
            {
                Data = recentFolders,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Returns JSON null when the portal hides the home folder or the account has none;
        /// otherwise one tree node with its icon URL filled in.
        /// </summary>
        public JsonResult GetMyHomeFolder()
        {
            var homeFolder = GetMyHomeFolderInternal();
            if (homeFolder != null)
            {
                SetIconUrl(new[] { homeFolder });
            }

            return new DecisionsJsonResult
            {
                Data = homeFolder,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Builds the node only when ShowHomeFolder is on and the account has a non-empty
        /// HomeFolderID; for example, HomeFolderID "" gives null even when the setting is on.
        /// </summary>
        private static FolderForTree GetMyHomeFolderInternal()
        {
            PortalSettings settings = ServerCache.GetPortalSettings();
            Account account = UserSpecificCache.GetCurrentAccount();

            if (settings.ShowHomeFolder && !string.IsNullOrEmpty(account.HomeFolderID))
            {
                var homeFolderForTree = UserSpecificCache.GetUserHomeFolder(account.HomeFolderID);
                // The node is relabelled with the portal's MyTasksNodeName instead of the folder's
                // own name, and whether it has sub-folders is asked of the folder service for the
                // current user.
                homeFolderForTree.FolderName = settings.MyTasksNodeName;
                homeFolderForTree.HasSubFolders = ServiceHolder.FolderService.HasSubFoldersInTree(ContextHolder.GetCurrentUserContext(), account.HomeFolderID);
                homeFolderForTree.OrderNum = -2;
                return homeFolderForTree;
            }

            return null;
        }

        public ActionResult GetSubFoldersForTree(string folderId)
        {
            var subFolders = ServiceHolder.FolderService.GetSubFoldersForTree(ContextHolder.GetCurrentUserContext(), folderId);
            SetIconUrl(subFolders);

            return new DecisionsJsonResult
            {
                Data = subFolders,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        public ActionResult GetSubFolderForTree(string folderId)
        {
            FolderForTree folder;
            // A request for the home folder's ID goes through GetMyHomeFolderInternal, so the node
            // gets the same name and order number as in GetMyHomeFolder. When the portal hides the
            // home folder, that path gives null and no normal folder lookup is made.
            if (folderId == UserSpecificCache.GetCurrentAccount().HomeFolderID) {
                folder = GetMyHomeFolderInternal();
            } else
            {
                folder = ServiceHolder.FolderService.GetFolderForTreeById(ContextHolder.GetCurrentUserContext(), folderId);
            }
            if (folder != null)
            {
                SetIconUrl(new[] { folder });
            }

            return new DecisionsJsonResult
            {
                Data = folder,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Returns null when the user lacks write permission; when any step throws, the error is logged
        /// and a server error status is returned instead.
        /// </summary>
        public ActionResult SaveFolderData(string folderId)
        {
            try
            {
                // The permission check runs first, so a user without write access causes no commit
                // and no cache refresh.
                var verifyPermissions = ServiceHolder.FolderService.VerifyIHavePermissionToFolder(UserContextHolder.GetCurrentUserContext(), folderId, FolderPermission.Write);
                if (!verifyPermissions)
                {
                    return null;
                }
                var changedDataPair = FolderDataHelper.GetChangedData(folderId);
                // Nothing is committed when there are no changed pairs, but the cache is still
                // refreshed and the view data still returned.
                if (changedDataPair != null && changedDataPair.Length > 0)
                    ServiceHolder.FolderService.CommitAdditionalFolderData(ContextHolder.GetCurrentUserContext(), folderId, changedDataPair);

                //do a full refresh to inlude any other changes, aside from the data like description, etc
                SessionSpecificCache.RefreshFolderViewData(folderId);
                FolderViewData data = SessionSpecificCache.GetFolderViewData(folderId);
                // If the cache holds no view data for the folder, this line throws and the catch
                // answers with status 500.
                data.IconUrl = HtmlHelperExtensions.GetImage(data.Icon);
                //make sure the original icon isn't sent back over the wire
                data.Icon = null;
                return new DecisionsJsonResult(data);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to save folder data for folder " + folderId);
                return new HttpStatusCodeResult(500);
            }
        }

        /// <summary>
        /// Updates the items in place. Items with no Icon keep whatever IconUrl they already had,
        /// and a null sequence throws from the foreach.
        /// </summary>
        private void SetIconUrl(IEnumerable<FolderForTree> folders)
        {
            foreach (var folder in folders)
            {
                if (folder.Icon != null)
                {
                    folder.IconUrl = folder.Icon.GetImage();
                }
            }
        }
    }
}
