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
using System;
using System.Linq;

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
        /// Renders a folder into a portlet: its pages, with the named page (matched ignoring case)
        /// or else the folder's default page selected.
        /// </summary>
        public IViewComponentResult Invoke(string folderId, string pageName = null)
        {
            FolderViewData folderViewData = folderService.GetFolderViewData(contextHolder.GetCurrentUserContext(), folderId, new TorveNor.ServiceLayer.Actions.EntityActionType[0]);
            ViewPageData selectedPageData = string.IsNullOrWhiteSpace(pageName) ? null : folderViewData.Pages.FirstOrDefault(p => string.Equals(pageName, p.ViewPageName, StringComparison.OrdinalIgnoreCase));
            return View(new TabbedFolderModel(folderViewData, folderId, selectedPageData?.ViewPageName ?? folderViewData.DefaultPageName));
        }
    }
}
