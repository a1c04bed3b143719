using System.Threading.Tasks;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Execution;
using Microsoft.AspNetCore.Http;
using RalroRel.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host;
using RalroRel.Utilities;

namespace RalroRel.ViewComponents
{
    public class PageViewComponent: ViewComponent
    {
        private readonly Helpers.ContextHolder contextHolder;
        private readonly Models.UserSpecificCache userSpecificCache;
        private readonly FolderService folderService;
        private readonly PageIndexViewComponent pageIndexViewComponent;

        public PageViewComponent(Helpers.ContextHolder contextHolder, Models.UserSpecificCache userSpecificCache, FolderService folderService, PageIndexViewComponent pageIndexViewComponent)
        {
            this.contextHolder = contextHolder;
            this.userSpecificCache = userSpecificCache;
            this.folderService = folderService;
            this.pageIndexViewComponent = pageIndexViewComponent;
        }

        /// <summary>
        /// Delegates every argument unchanged to the injected PageIndexViewComponent. Its ViewBag
        /// settings are made on that instance, not on this one, so the two rendering contexts
        /// differ.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync(string folderId, string defaultPageName, bool isSLPage = false, string navigationBehavior = "Default", bool isDrillView = false, bool isFromDialog = false)
        {
            return await this.pageIndexViewComponent.InvokeAsync(folderId, defaultPageName, isSLPage, navigationBehavior, isDrillView, isFromDialog);
        }
    }
}
