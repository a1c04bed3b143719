/*
 * Renders the mobile tile layout of a report: tiles for the model's report context are fetched
 * through the report service with the current user context, wrapped together with the incoming
 * model in a CompactTileViewModel and passed to the mobile tile partial.
 */
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RenderMobileTilesView : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly ReportViewService reportViewService;

        public RenderMobileTilesView(ContextHolder contextHolder, ReportViewService reportViewService)
        {
            this.contextHolder = contextHolder;
            this.reportViewService = reportViewService;
        }

        public async Task<IViewComponentResult> InvokeAsync(ReportViewerPartCompactModel model)
        {
            // model must not be null, since its ContextId is read before anything else.
            CompactTileViewModel compactReportViewModel = new CompactTileViewModel(reportViewService.GetTiles(contextHolder.GetCurrentUserContext(), model.ContextId), "NoSort", model);
            return View("~/Areas/HtmlPage/Views/Page/_TileReportViewerView.mobile.cshtml", compactReportViewModel);
        }
    }
}
