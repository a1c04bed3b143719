/*
 * Report designer view model. Initialize fetches the report context and design preview for
 * FolderId and ReportId, copies the context's summaries and view flags into client data, and
 * builds one tab descriptor per enabled view plus one per chart. EditingContextLoader registers an
 * editor on the report context and snapshots it, and it yields a model only once Initialize has
 * set Context. The sidebar stays empty because LoadSideBarGroup is overridden with no body.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;
using System.Collections.Generic;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class ReportDesignerModel : AbstractDesignersModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public DesignReportContext Context { get; private set; }
        public DesignReportResultData DesignerData { get; private set; }
        public ReportClientData ReportClientData { get; private set; }
        public object ViewsInfo { get; private set; }
        public string ErrorMessage { get; set; }

        public ReportDesignerModel(string componentId)
        {
            Id = componentId;
        }

        /// <summary>
        /// Callers set FolderId and ReportId first. Both service calls use the current user's
        /// context as the auth token, and they run in this order because the preview needs the
        /// ReportContextID from the first call.
        /// </summary>
        public void Initialize()
        {
            var authToken = ContextHolder.GetCurrentUserContext();
            Context = ServiceHolder.ReportService.GetReportContext(authToken, FolderId, ReportId, 50);
            DesignerData = ServiceHolder.ReportService.GetDesignPreview(authToken, FolderId, Context.ReportContextID, 50);
            // Mirrors the context's summaries and view flags for the client; GroupedCols is null
            // when no design data came back.
            ReportClientData = new ReportClientData
            {
                GroupedCols = DesignerData?.ClientGroupBy,
                SummaryMergeData = Context.Summary,
                TextMergeData = Context.TextSummary,
                BlurbMergeData = Context.BlurbSummary,
                CalendarMergeData = Context.CalendarSummary,
                ShowDataView = Context.ShowDataView,
                ShowMatrixView = Context.ShowMatrixView,
                ShowRowSummaryView = Context.ShowRowSummaryView,
                ShowBlurbSummaryView = Context.ShowBlurbSummaryView,
                ShowTextSummaryView = Context.ShowTextSummaryView,
                ShowCalendarSummaryView = Context.ShowCalendarSummaryView,
                ShowCellSummaryView = Context.ShowCellSummaryView,
                ShowTileView = Context.ShowTileView,
                AutoRefreshPreview = Context.AutoRefreshPreview
            };
            // Tabs are added in a fixed order: Grid, Matrix, RowSummary, Blurb, Text, Cells,
            // Calendar, Tile, then charts, each with the model Id and report context id. For
            // example, with only the data and tile views enabled and two charts, the array holds
            // four entries: Grid, Tile, Chart, Chart.
            var viewsInfo = new List<object>();

            if (this.Context.ShowDataView)
            {
                var tabName = EnumUtility.GetName(typeof(ReportView), ReportView.Data);
                // The grid tab is the only entry with IsChart false, and only Matrix and Cells
                // report conditional formatting support.
                viewsInfo.Add(new { Id, TabId = "Grid", Name = tabName, IsChart = false, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            if (this.Context.ShowMatrixView)
            {
                var tabName = EnumUtility.GetName(typeof(ReportView), ReportView.Matrix);
                viewsInfo.Add(new { Id, TabId = "Matrix", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = true });
            }
            if (this.Context.ShowRowSummaryView)
            {
                // Row Summary uses a fixed label, whereas the other tabs take their name from the
                // ReportView enum.
                var tabName = "Row Summary";
                viewsInfo.Add(new { Id, TabId = "RowSummary", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            if (this.Context.ShowBlurbSummaryView)
            {
                var tabName = EnumUtility.GetName(typeof (ReportView), ReportView.BlurbSummary);
                viewsInfo.Add(new { Id, TabId = "Blurb", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            if (this.Context.ShowTextSummaryView)
            {
                var tabName = EnumUtility.GetName(typeof(ReportView), ReportView.TextSummary);
                viewsInfo.Add(new { Id, TabId = "Text", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            if (this.Context.ShowCellSummaryView)
            {
                var tabName = EnumUtility.GetName(typeof (ReportView), ReportView.Cells);
                viewsInfo.Add(new { Id, TabId = "Cells", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = true });
            }
            if (this.Context.ShowCalendarSummaryView)
            {
                var tabName = EnumUtility.GetName(typeof(ReportView), ReportView.Calendar);
                viewsInfo.Add(new { Id, TabId = "Calendar", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            if (this.Context.ShowTileView)
            {
                var tabName = EnumUtility.GetName(typeof (ReportView), ReportView.Tile);
                viewsInfo.Add(new { Id, TabId = "Tile", Name = tabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, SupportsPrinting = true, SupportsConditionalFormatting = false });
            }
            // A null DesignerData or Charts makes this comparison null > 0, which is false, so the
            // loop is skipped.
            if (DesignerData?.Charts?.Length > 0)
            {
                for (var i = 0; i < DesignerData.Charts.Length; i++)
                {
                    var chart = DesignerData.Charts[i];
                    // Untitled charts are named from their type, e.g. a chart with a null Title
                    // and ChartType Bar becomes "Bar chart".
                    var chartTabName = chart.Title ?? $"{chart.ChartType} chart";
                    // Every chart shares TabId "Chart" and is told apart by ObjectContextID.
                    // ChartId is the title, so it is null for untitled charts.
                    viewsInfo.Add(new { Id, TabId = "Chart", Name = chartTabName, IsChart = true, CanPreview = true, ContextID = Context.ReportContextID, ObjectContextID = chart.ObjectContextID, ChartId = chart.Title, SupportsPrinting = true , SupportsConditionalFormatting = false });
                }
            }
            // Stored as an object holding an array of anonymous types, so readers see only the
            // shape of each entry.
            ViewsInfo = viewsInfo.ToArray();
            // Like the lines above, this tolerates null DesignerData.
            ErrorMessage = DesignerData?.ErrorMessage;
        }

        /// <summary>
        /// Left empty, so the group stays null and the base getter never reaches
        /// EditingContextLoader through it.
        /// </summary>
        public override void LoadSideBarGroup()
        {
        }

        protected override ContextProviderNodeModel EditingContextLoader()
        {
            ContextProviderNodeModel nodeModel = null;
            // Before Initialize, or when the context has no id, no editor is registered and null
            // is returned.
            if (Context != null && Context.ReportContextID != null)
            {
                var authToken = ContextHolder.GetCurrentUserContext();
                var contextId = ServiceHolder.ContextProviderService
                    .RegisterEditor(authToken, Context.ReportContextID);

                // The snapshot is read under the id returned by RegisterEditor, which also becomes
                // EditingContextID.
                var contextNode = ServiceHolder.ContextProviderService.GetSnapshot(authToken, contextId);
                nodeModel = new ContextProviderNodeModel { EditingContextID = contextId, ContextProviderNode = contextNode };
            }

            return nodeModel;
        }
    }
}
