using System;
using System.Linq;
using NorbeTix.UI.Forms;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using RalroRel.Models;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Http;

namespace RalroRel.ViewComponents
{
    [ViewComponent(Name = "TabbedFolders")]
    public class TabbedFolders : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly FolderService folderService;

        public TabbedFolders(ContextHolder contextHolder, FolderService folderService)
        {
            this.contextHolder = contextHolder;
            this.folderService = folderService;
        }

        /// <summary>
        /// A folder's pages as tabs. The page name is matched ignoring case; a blank or unknown name
        /// falls back to the folder's default page.
        /// </summary>
        public IViewComponentResult Invoke(string folderId, string pageName = null)
        {
            FolderViewData folderViewData = folderService.GetFolderViewData(contextHolder.GetCurrentUserContext(), folderId, null);
            ViewPageData selectedPageData = string.IsNullOrWhiteSpace(pageName) ? null : folderViewData.Pages?.FirstOrDefault(p => string.Equals(pageName, p.ViewPageName, StringComparison.OrdinalIgnoreCase));
            string selectedPageName = selectedPageData != null ? selectedPageData.ViewPageName : folderViewData.DefaultPageName;
            return View(new TabbedFolderModel(folderViewData, folderId, selectedPageName));
        }
    }
}
