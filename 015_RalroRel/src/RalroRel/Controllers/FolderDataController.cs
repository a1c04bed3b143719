/*
 * Provides JSON data for the folder tree and folder views: pinned, recent, root, home and child
 * folders, a folder's view data and a folder's icon URL. Each action queries FolderService or
 * AccountService with the user context taken at construction. Before serializing, it fills IconUrl
 * from each folder's Icon through ImageInfoExtension. The home folder is a regular folder reshaped
 * by GetMyHomeFolderInternal. GetSubFolderForTree reuses that reshaping when the requested id is
 * the user's home folder, so the node looks the same however it is fetched.
 */
#nullable  disable
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Controllers;

[Authorize]
public class FolderDataController : Controller
{
    static TorveNor.Log log = new TorveNor.Log(typeof(FolderDataController));
    private readonly FolderService folderService;
    private readonly AccountService accountService;
    private readonly AbstractUserContext userContext;
    private readonly ImageInfoExtension imageInfoExtension;
    private readonly PortalSettingsModel portalSettingsModel;

    public FolderDataController(FolderService folderService, ContextHolder contextHolder,
        PortalSettingsModel portalSettingsModel, AccountService accountService,
        ImageInfoExtension imageInfoExtension)
    {
        this.folderService = folderService;
        this.accountService = accountService;
        this.imageInfoExtension = imageInfoExtension;
        this.userContext = contextHolder.GetCurrentUserContext();
        this.portalSettingsModel = portalSettingsModel;
    }

    public JsonResult GetPinnedFolders()
    {
        var list = folderService.GetMyFavoritesForTree(userContext);
        SetIconUrl(list);
        return new JsonResult(list);
    }

    public JsonResult GetFolderViewData(string folderId)
    {
        // An empty action type array is passed; a null result is still serialized, as a JSON null.
        FolderViewData folderViewData = folderService.GetFolderViewData(userContext, folderId, new EntityActionType[0]);
        if (folderViewData != null)
        {
            foreach (SubFolderViewData subFolder in folderViewData.SubFolders)
            {
                // Subfolders without an icon keep whatever IconUrl they already had.
                if (subFolder.Icon != null)
                {
                    subFolder.IconUrl = imageInfoExtension.GetImage(subFolder.Icon, null);
                }
            }
        }
        return new JsonResult(folderViewData);
    }

    public JsonResult GetIconUrl(string folderId)
    {
        FolderLookAndFeelContext lookAndFeel = folderService.GetLookAndFeel(userContext, folderId);
        string iconUrl = imageInfoExtension.GetImage(lookAndFeel.Icon, null);

        return new JsonResult(iconUrl);
    }

    public JsonResult GetMyRecentFoldersForTree(string folderId)
    {
        var  folders = folderService.GetMyRecentFoldersForTree(userContext);
        SetIconUrl(folders);

        return new JsonResult(folders);
    }

    public JsonResult GetMyRootFoldersForTree()
    {
        var folders = folderService.GetMyRootFoldersForTree(userContext);
        SetIconUrl(folders);

        return new JsonResult(folders);
    }

    public JsonResult GetMyHomeFolder()
    {
        FolderForTree f = GetMyHomeFolderInternal();
        if (f != null)
        {
            // Wrapped in a one-element array because SetIconUrl takes a sequence.
            SetIconUrl(new[]{f});
        }

        return new JsonResult(f);
    }

    /// <summary>
    /// Returns null unless the portal settings show the home folder, the account has a home folder
    /// id, and that folder is found.
    /// </summary>
    private FolderForTree GetMyHomeFolderInternal()
    {
        var settings = portalSettingsModel.PortalSettings;
        var account = accountService.GetCurrentAccount(userContext);
        if (settings.ShowHomeFolder && !string.IsNullOrEmpty(account.HomeFolderID))
        {
            FolderForTree f = folderService.GetFolderForTreeById(userContext, account.HomeFolderID);
            if (f == null)
            {
                return null;
            }
            // The folder is renamed to the configured tasks node name, its subfolder flag is
            // recomputed for the tree, and its order number is set to -2.
            f.FolderName = settings.MyTasksNodeName;
            f.HasSubFolders = folderService.HasSubFoldersInTree(userContext, account.HomeFolderID);
            f.OrderNum = -2;
            return f; 
        }

        return null;
    }

    public JsonResult GetSubFoldersForTree(string folderId)
    {
        var folders = folderService.GetSubFoldersForTree(userContext, folderId);
        SetIconUrl(folders);

        return new JsonResult(folders);
    }

    public JsonResult GetSubFolderForTree(string folderId)
    {
        var account = accountService.GetCurrentAccount(userContext);
        FolderForTree folder = null;
        // Asking for the home folder's id yields the reshaped home node. If that returns null, for
        // example with the home folder hidden in settings, the plain folder lookup below takes
        // over.
        if (account.HomeFolderID == folderId)
        {
            folder = GetMyHomeFolderInternal();
        }

        if (folder == null)
        {
            folder = folderService.GetFolderForTreeById(userContext, folderId);
        }

        if (folder != null)
        {
            SetIconUrl(new[] { folder });
            return new JsonResult(folder);
        }

        // A missing folder returns a JSON null, as GetMyHomeFolder does.
        return new JsonResult(null);
    }

    /// <summary>
    /// Null entries in the sequence are skipped by the null-conditional check, and entries without
    /// an icon keep their IconUrl.
    /// </summary>
    private void SetIconUrl(IEnumerable<FolderForTree> folders)
    {
        foreach (FolderForTree folderForTree in folders)
        {
            if (folderForTree?.Icon != null)
            {
                folderForTree.IconUrl = imageInfoExtension.GetImage(folderForTree.Icon, null);
            }
        }
    }
}
