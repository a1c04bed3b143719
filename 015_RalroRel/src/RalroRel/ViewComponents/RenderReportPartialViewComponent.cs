/*
 * Prepares a compact report viewer model and renders the report viewer partial. A report view
 * context is resolved in priority order: an existing context id is refreshed, otherwise an
 * explicit report id or the viewer part's default report id builds a new one, all with the same
 * paging and filter configuration. When a context results, its name, id, runtime-filter flag and
 * the context itself are copied onto the model, and the supported view modes are trimmed to those
 * both the part and the report allow.
 */
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RenderReportPartialViewComponent : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly ReportViewService reportViewService;
        private readonly AbstractUserContext userContext;

        public RenderReportPartialViewComponent(ContextHolder contextHolder, ReportViewService reportViewService)
        {
            this.contextHolder = contextHolder;
            this.reportViewService = reportViewService;
            // The user context is captured once at construction; the null-conditional leaves it
            // null when no holder is injected.
            userContext = contextHolder?.GetCurrentUserContext();
        }

        public async Task<IViewComponentResult> InvokeAsync(ReportViewerPartCompactModel reportViewerPartCompact)
        {
            ReportViewConfiguration configuration = new ReportViewConfiguration();
            // Paging falls back to true when the model or its viewer part is missing.
            configuration.UsePaging = reportViewerPartCompact?.ReportViewerPart?.UsePaging ?? true;
            //Default to 50 rows per page
            configuration.RowsPerPage = 50;
          
            // Filters arrive as a JSON array of DataPair; when absent, FilterValues is left unset.
            if (reportViewerPartCompact.SerializedFilters != null)
            {
                configuration.FilterValues = JsonConvert.DeserializeObject<DataPair[]>(reportViewerPartCompact.SerializedFilters);
            }

            ReportViewContext reportViewInfo = null;

            if(!string.IsNullOrEmpty(reportViewerPartCompact.ContextId))
            {
                reportViewInfo = reportViewService.UpdateReportViewInfo(userContext, reportViewerPartCompact.ContextId, configuration, 0, ReportTextOutputType.Default);
            }
            else if (!string.IsNullOrEmpty(reportViewerPartCompact.ReportId))
            {
                reportViewInfo = reportViewService.BuildReportViewInfo(userContext, reportViewerPartCompact.ReportId, reportViewerPartCompact.FolderId, null, null, configuration, 0, ReportTextOutputType.Default);
            }
            else if (reportViewerPartCompact.ReportViewerPart != null)
            {
                var reportId = reportViewerPartCompact.ReportViewerPart.DefaultReportID;
                if (!string.IsNullOrEmpty(reportId))
                {
                    reportViewInfo = reportViewService.BuildReportViewInfo(userContext, reportId, reportViewerPartCompact.FolderId, null, null, configuration, 0, ReportTextOutputType.Default);
                }
            }

            // When no id of any kind resolves a context, HasRuntimeFilters ends false and the
            // model's name, id, modes and mode stay as passed in.
            reportViewerPartCompact.HasRuntimeFilters = reportViewInfo != null && reportViewInfo.HasRuntimeFilters;
            if (reportViewInfo != null)
            {
                reportViewerPartCompact.ReportName = reportViewInfo.ReportName;
                reportViewerPartCompact.ContextId = reportViewInfo.ContextId;

                var SupportedModes = reportViewerPartCompact.DefaultSupportedViews.ToList();
                // A mode is dropped if the viewer part disables it or the report lacks it; with no
                // viewer part only the report's capability counts. For example, a report that has
                // tiles but a part whose IsTileViewEnabled is false loses "Tiles".
                if ((reportViewerPartCompact.ReportViewerPart != null && !reportViewerPartCompact.ReportViewerPart.IsTileViewEnabled) || !reportViewInfo.HasTiles)
                    SupportedModes.Remove("Tiles");
                if ((reportViewerPartCompact.ReportViewerPart != null && !reportViewerPartCompact.ReportViewerPart.IsCalendarViewEnabled) || !reportViewInfo.HasCalendar)
                    SupportedModes.Remove("Calendar");
                reportViewerPartCompact.SupportedModes = SupportedModes.ToArray();
                reportViewerPartCompact.ReportViewContext = reportViewInfo;

                // A requested mode that was trimmed away, or never in the list, falls back to
                // "Text".
                if (!reportViewerPartCompact.SupportedModes.Contains(reportViewerPartCompact.Mode))
                    reportViewerPartCompact.Mode = "Text";
            }

            return View("~/Areas/HtmlPage/Views/Page/_ReportViewerPartial.cshtml", reportViewerPartCompact);
        }
    }
}
