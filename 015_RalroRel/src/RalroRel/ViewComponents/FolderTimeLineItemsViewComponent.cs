/*
 * Renders timeline list items for a folder. The user context is captured once when the component
 * is built. On invoke, summaries are loaded only for a non-empty folder id that exists, and
 * TimelineResultModel.Create combines them with the incoming model.
 */
using System.Threading.Tasks;
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;

namespace RalroRel.ViewComponents;

public class FolderTimeLineItemsViewComponent : ViewComponent
{
    private readonly FolderService folderService;
    private readonly AbstractUserContext userContext;

    public FolderTimeLineItemsViewComponent(FolderService folderService, ContextHolder contextHolder)
    {
        this.folderService = folderService;
        this.userContext = contextHolder.GetCurrentUserContext();
    }

    public async Task<IViewComponentResult> InvokeAsync(FolderTimelineModel model)
    {
        // Starts empty so a missing, empty or unknown folder still yields a model with no items;
        // the model argument itself must not be null.
        var folderEntitySummaryData = new FolderEntitySummaryData[0];
        if (!string.IsNullOrEmpty(model.FolderId) && this.folderService.Exists(this.userContext, model.FolderId))
        {
            folderEntitySummaryData = this.folderService.GetFolderEntitySummaries(this.userContext, model.FolderId);
        }
        var itemData = TimelineResultModel.Create(model, folderEntitySummaryData);

        return View("~/Areas/HtmlPage/Views/Page/FolderTimeLineListItemsView.cshtml", itemData);
    }
}
