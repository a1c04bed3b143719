/*
 * Builds the report designer's view model. Initialize first fetches a report context from
 * ReportService, then a design preview and display data for that context. It copies the context's
 * view flags and merge data into ReportClientData. It then assembles ViewsInfo, with one anonymous
 * tab descriptor per enabled view plus one per chart in the preview. FolderId and ReportId must be
 * set before Initialize, because every service call depends on them or on the context they return.
 * EditingContextLoader registers an editor for the same report context id, so it yields a model
 * only after Initialize has set Context and while a user context is available.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.CoreUtilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class ReportDesignerModel : AbstractDesignersModel
    {
        /// <summary>
        /// componentId becomes the inherited Id, which every tab descriptor built in Initialize
        /// repeats as its id.
        /// </summary>
        public ReportDesignerModel(string componentId)
        {
            this.Id = componentId;
        }

        public string ReportId { get; set; }
        public string FolderId { get; set; }

        /// <summary>
        /// Context and the other private-set properties are filled only by Initialize; until it
        /// runs they stay null or false.
        /// </summary>
        public DesignReportContext Context { get; private set; }
        public DesignReportResultData DesignerData { get; private set; }

        public ReportClientData ReportClientData { get; private set; }

        /// <summary>
        /// ViewsInfo holds the object array of anonymous tab descriptors, so their property names
        /// (id, typeId, title and the rest) are all a consumer receives; renaming one changes that
        /// output.
        /// </summary>
        public object ViewsInfo { get; private set; }

        /// <summary>
        /// Initialize overwrites this at its end with the preview's message, or with null when the
        /// preview is null.
        /// </summary>
        public string ErrorMessage { get; set; }

        public bool CanAddDataSource { get; private set; }
        public bool CanRemoveDataSource { get; private set; }

        public ReportDisplayData DisplayData { get; set; }

        public void Initialize(AbstractUserContext userContext, ReportService reportService)
        {
            // From here on Context must be non-null: the next two calls and every tab read
            // Context.ReportContextID without a null check.
            Context = reportService.GetReportContext(userContext, FolderId, ReportId, 50);
            // The preview is requested by FolderId and the context id just obtained, not by
            // ReportId, so this call needs GetReportContext to have succeeded first.
            DesignerData = reportService.GetDesignPreview(userContext, FolderId, Context.ReportContextID, 50, false);

            DisplayData = reportService.GetDisplayData(userContext, Context.ReportContextID);

            // GroupedCols is filled only when the preview is really a ViewReportResultData;
            // otherwise the as-cast gives null and so does ?.ClientGroupBy. The other members copy
            // the context as it is.
            ReportClientData = new ReportClientData()
            {
                GroupedCols = (DesignerData as ViewReportResultData)?.ClientGroupBy,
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
                CanAddChartView = Context.CanAddChartView,
                CanAddMatrixView = Context.CanAddMatrixView,
                CanAddRowSummaryView = Context.CanAddRowSummaryView,
                CanAddBlurbSummaryView = Context.CanAddBlurbSummaryView,
                CanAddTextSummaryView = Context.CanAddTextSummaryView,
                CanAddCalendarSummaryView = Context.CanAddCalendarSummaryView,
                CanAddCellSummaryView = Context.CanAddCellSummaryView,
                CanAddTileView = Context.CanAddTileView,
                ShowHierarchicalView = Context.ShowHierarchicalView,
                ShowColumnsView = Context.ShowColumnsView,
                AutoRefreshPreview = Context.AutoRefreshPreview
            };

            // The data-source permissions are exposed on the model itself rather than inside
            // ReportClientData.
            CanAddDataSource = Context.CanAddDataSource;
            CanRemoveDataSource = Context.CanRemoveDataSource;

            // Tabs are appended in a fixed order: data, hierarchical, columns, matrix, row
            // summary, blurb, text, cells, calendar, tile, then charts. The array order therefore
            // follows this code, not the context.
            List<object> tabs = new List<object>();

            // Each block adds its tab only when its Show flag is true; with every flag false and
            // no charts, ViewsInfo ends up an empty array, not null.
            if (Context.ShowDataView)
            {
                // Titles come from EnumUtility.GetName on a ReportView member, except the row
                // summary tab, which uses a fixed literal.
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Data);
                // The data tab is the only descriptor with routePreviewUrl false.
                tabs.Add(
                   new
                   {
                       id = this.Id,
                       typeId = "Grid",
                       title = viewTitle,
                       routePreviewUrl = false,
                       useStoredPreview = true,
                       reportContextId = this.Context.ReportContextID,
                       autoRefreshPreview = true,
                       canReceiveGraphControl = false,
                   }
                );
            }

            if (Context.ShowHierarchicalView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.HierarchicalView);
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Hierarchical View",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowColumnsView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.ColumnsView);
                // Columns and tile are the only tabs with useStoredPreview false.
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Columns View",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = false,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowMatrixView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Matrix);
                // Matrix and cells are the only tabs with canReceiveGraphControl true.
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Matrix",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = true,
                    }
                );
            }

            if (Context.ShowRowSummaryView)
            {
                // This literal is the one title not taken from the ReportView enum.
                string viewTitle = "Row Summary";
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "RowSummary",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowBlurbSummaryView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Blurb);
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Blurb",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowTextSummaryView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Text);
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Text",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowCellSummaryView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Cells);
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Cells",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = true,
                    }
                );
            }

            if (Context.ShowCalendarSummaryView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Calendar);
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Calendar",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = true,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = true,
                        canReceiveGraphControl = false,
                    }
                );
            }

            if (Context.ShowTileView)
            {
                string viewTitle = EnumUtility.GetName(typeof(ReportView), ReportView.Tiles);
                // Tile is the only tab with autoRefreshPreview false.
                tabs.Add(
                    new
                    {
                        id = this.Id,
                        typeId = "Tile",
                        title = viewTitle,
                        routePreviewUrl = true,
                        useStoredPreview = false,
                        reportContextId = this.Context.ReportContextID,
                        autoRefreshPreview = false,
                        canReceiveGraphControl = false,
                    }
                );
            }

            
            // The null-conditional chain makes this condition false when the preview is not a
            // ViewReportResultData, when Charts is null, or when it is empty, since a null int?
            // compared with > 0 is false.
            if ((DesignerData as ViewReportResultData)?.Charts?.Length > 0)
            {
                // The guard above ensures the repeated cast is non-null here. Each chart becomes
                // its own tab, so a preview with three charts adds three Chart tabs after the view
                // tabs.
                for (int chartIndex = 0; chartIndex < (DesignerData as ViewReportResultData).Charts.Length; chartIndex++)
                {
                    ChartInfo chartInfo = (DesignerData as ViewReportResultData).Charts[chartIndex];
                    // A chart without a title is named from its type; for example, a ChartType
                    // whose ToString gives "Bar" yields "Bar chart".
                    string viewTitle = chartInfo.Title ?? $"{chartInfo.ChartType.ToString()} chart";
                    // Chart tabs share id and reportContextId with the other tabs and are told
                    // apart by innerId, the chart's ObjectContextID. garphTitle carries the raw
                    // Title, which may be null.
                    tabs.Add(
                        new
                        {
                            id = this.Id,
                            typeId = "Chart",
                            title = viewTitle,
                            routePreviewUrl = true,
                            useStoredPreview = true,
                            reportContextId = this.Context.ReportContextID,
                            innerId = chartInfo.ObjectContextID,
                            garphTitle = chartInfo.Title,
                            autoRefreshPreview = true,
                            canReceiveGraphControl = false,
                        }
                    );
                }
            }
            // ToArray turns the collected tabs into the object array exposed as ViewsInfo.
            ViewsInfo = tabs.ToArray();
            // A null preview leaves ErrorMessage null rather than throwing.
            ErrorMessage = DesignerData?.ErrorMessage;
        }

        /// <summary>
        /// The report designer adds no sidebar items; SideBarGroup is left as it is.
        /// </summary>
        public override void LoadSideBarGroup()
        {
        }

        /// <summary>
        /// Returns null unless Initialize has set Context with a ReportContextID and the current
        /// request exposes a user context through HttpContextProxy.
        /// </summary>
        protected override ContextProviderNodeModel EditingContextLoader()
        {
            ContextProviderNodeModel contextProvider = null;
            AbstractUserContext usercontext = HttpContextProxy.Proxy?.UserContext;
            if (Context != null && Context.ReportContextID != null && usercontext != null)
            {
                // RegisterEditor returns an id for the report context. The snapshot is fetched by
                // that id, not by ReportContextID, and the same id is stored as EditingContextID.
                string contextId = ContextProviderService.Instance.RegisterEditor(
                    usercontext,
                    Context.ReportContextID
                );
                ContextProviderNode contextProviderNode =
                    ContextProviderService.Instance.GetSnapshot(usercontext, contextId);
                contextProvider = new ContextProviderNodeModel()
                {
                    EditingContextID = contextId,
                    ContextProviderNode = contextProviderNode
                };
            }

            // Returns null when any precondition above fails.
            return contextProvider;
        }
    }
}
