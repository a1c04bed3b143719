/*
 * Builds the state a report header view needs: row count, report name, grid style, and the flags
 * for mode buttons, paging and filters. The constructor that takes the common model first runs the
 * overload taking the context info. It then sets NumberOfRows from whichever output array matches
 * the viewer's default mode name. Static helpers translate between three view enumerations and
 * display-mode strings such as "Rich Text" or "Layout Based View". GetDefaultExportView reuses
 * these helpers to turn the viewToPrint setting into a bracketed export title, and most other
 * members are plain settable flags filled by the caller.
 */
using System.Collections.Generic;
using System.Web;
using ZalvoVia.MVC.Host.Models.Home;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Models
{
    public partial class ReportHeaderModel : ReportViewerModel
    {
        /// <summary>
        /// Chooses how GetDefaultExportView picks its view: "Use Designer Settings", "Current
        /// View", or a display-mode name such as "Matrix"; any other value, including null, is
        /// passed to GetViewsByName.
        /// </summary>
        string viewToPrint;
        public ReportHeaderModel()
        {
            
        }

        public bool HasSetting { get; set; }
        /// <summary>
        /// Needs a non-null common model whose ReportViewerPart is set, since both are dereferenced
        /// without a check; inside this constructor ReportContextInfo is tested for null only
        /// around the row count.
        /// </summary>
        public ReportHeaderModel(ReportViewCommonModel reportViewCommonModel)
            : this(reportViewCommonModel.ReportContextInfo)
        {
            if (reportViewCommonModel.ReportViewerModel != null)
            {
                if (reportViewCommonModel.ReportContextInfo != null && 
                    reportViewCommonModel.ReportContextInfo.ReportViewResult != null)
                {
                    // Modes with no case here, such as "Tiles", "Matrix", "Calendar" or "Charts",
                    // leave NumberOfRows at the value it already holds.
                    switch (reportViewCommonModel.ReportViewerModel.DefaultMode)
                    {
                        case "Data":
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.Rows.Length;
                            break;
                        case "Text List":
                            // TextOutput, and BlurbOutput below, have no null guard, so they must
                            // be set whenever the default mode names them.
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.TextOutput.Length;
                            break;
                        case "Rich Text":
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.BlurbOutput.Length;
                            break;
                        case "Layout Based View":
                            // Layout mode counts cells instead of rows, and a result without
                            // ReportCells gives 0 rather than throwing.
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.ReportCells == null
                                ? 0
                                : reportViewCommonModel.ReportContextInfo.ReportViewResult.ReportCells.Cells.Length;
                            break;
                    }
                }
                // ShouldLoadTree is copied only when a viewer model exists; otherwise it keeps its
                // current value.
                ShouldLoadTree = reportViewCommonModel.ReportViewerModel.ShouldLoadTree;
            }
            // Keeps a name that is already set and falls back to the part's default name only
            // while ReportName is null, so an empty string is kept as it is.
            ReportName = ReportName ?? reportViewCommonModel.ReportViewerPart.DefaultReportName;
            // Without grid settings IsNewGridStyle keeps its current value, false unless set
            // earlier.
            if (reportViewCommonModel.ReportGridSettings != null)
            {
                IsNewGridStyle = reportViewCommonModel.ReportGridSettings.IsNewGridStyle;
            }
        }
        /// <summary>
        /// Maps the report-design view enum onto the viewer component's Views, with Custom becoming
        /// Charts and Cells becoming CellView; a value with no branch returns None, which
        /// GetDefaultExportView titles "[Data Grid]".
        /// </summary>
        private Welnotec.Components.Page.ReportViewer.Views GetViewByReportView(ReportView reportView)
        {
            if (reportView == ReportView.Data) return Welnotec.Components.Page.ReportViewer.Views.DataView;
            if (reportView == ReportView.Calendar) return Welnotec.Components.Page.ReportViewer.Views.CalendarView;
            if (reportView == ReportView.Tile) return Welnotec.Components.Page.ReportViewer.Views.TileView;
            if (reportView == ReportView.Matrix) return Welnotec.Components.Page.ReportViewer.Views.MatrixView;
            if (reportView == ReportView.Blurb) return Welnotec.Components.Page.ReportViewer.Views.BlurbView;
            if (reportView == ReportView.Text) return Welnotec.Components.Page.ReportViewer.Views.TextView;
            if (reportView == ReportView.Custom) return Welnotec.Components.Page.ReportViewer.Views.Charts;
            if (reportView == ReportView.Cells) return Welnotec.Components.Page.ReportViewer.Views.CellView;
            return Welnotec.Components.Page.ReportViewer.Views.None;
        }
        /// <summary>
        /// Parses a display-mode string with exact, case-sensitive comparison, so "data" or null
        /// return None. It accepts the strings the GetReportDisplayMode overloads produce:
        /// GetReportDisplayMode(ReportView.Custom) gives "Charts", which maps back to Views.Charts.
        /// </summary>
        public static Welnotec.Components.Page.ReportViewer.Views GetViewsByName(string viewName)
        {
            if (viewName == "Data") return Welnotec.Components.Page.ReportViewer.Views.DataView;
            if (viewName == "Matrix") return Welnotec.Components.Page.ReportViewer.Views.MatrixView;
            if (viewName == "Charts") return Welnotec.Components.Page.ReportViewer.Views.Charts;
            if (viewName == "Tiles") return Welnotec.Components.Page.ReportViewer.Views.TileView;
            if (viewName == "Rich Text") return Welnotec.Components.Page.ReportViewer.Views.BlurbView;
            if (viewName == "Text List") return Welnotec.Components.Page.ReportViewer.Views.TextView;
            if (viewName == "Layout Based View") return Welnotec.Components.Page.ReportViewer.Views.CellView;
            if (viewName == "Calendar") return Welnotec.Components.Page.ReportViewer.Views.CalendarView;
            return Welnotec.Components.Page.ReportViewer.Views.None;
        }
        /// <summary>
        /// Uses the same names as GetViewsByName but targets the text output type; "Charts" has no
        /// branch and, like any unknown or null name, falls through to Custom.
        /// </summary>
        public static ReportTextOutputType GetReportTextOutputType(string viewName)
        {
            if (viewName == "Data") return ReportTextOutputType.Grid;
            if (viewName == "Matrix") return ReportTextOutputType.Matrix;
            if (viewName == "Tiles") return ReportTextOutputType.Tile;
            if (viewName == "Rich Text") return ReportTextOutputType.Blurb;
            if (viewName == "Text List") return ReportTextOutputType.Text;
            if (viewName == "Layout Based View") return ReportTextOutputType.Cell;
            if (viewName == "Calendar") return ReportTextOutputType.Calendar;
            return ReportTextOutputType.Custom;
        }
        /// <summary>
        /// Converts ReportViews into the display-mode string the other helpers parse; a value
        /// without a case returns null, which callers must handle.
        /// </summary>
        public static string GetReportDisplayMode(ReportViews outputType)
        {
            switch (outputType)
            {
                case ReportViews.Data:
                    return "Data";
                case ReportViews.Tiles:
                    return "Tiles";
                case ReportViews.Matrix:
                    return "Matrix";
                case ReportViews.Blurb:
                    return "Rich Text";
                case ReportViews.Text:
                    return "Text List";
                case ReportViews.Cells:
                    return "Layout Based View";
                case ReportViews.Calendar:
                    return "Calendar";
                case ReportViews.Charts:
                    return "Charts";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Same table for the ReportView enum, where Tile and Custom become "Tiles" and "Charts".
        /// Round trip: ReportView.Tile gives "Tiles", GetViewsByName("Tiles") gives TileView, and
        /// this matches GetViewByReportView(ReportView.Tile).
        /// </summary>
        public static string GetReportDisplayMode(ReportView view)
        {
            switch (view)
            {
                case ReportView.Data:
                    return "Data";
                case ReportView.Tile:
                    return "Tiles";
                case ReportView.Matrix:
                    return "Matrix";
                case ReportView.Blurb:
                    return "Rich Text";
                case ReportView.Text:
                    return "Text List";
                case ReportView.Cells:
                    return "Layout Based View";
                case ReportView.Calendar:
                    return "Calendar";
                case ReportView.Custom:
                    return "Charts";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the grid, blurb and text drill views have display names; every other drill view
        /// reaches the null return.
        /// </summary>
        public static string GetReportDisplayMode(Welnotec.Components.Page.ReportViewer.DataDrillView drillView)
        {
            switch (drillView)
            {
                case Welnotec.Components.Page.ReportViewer.DataDrillView.GridView:
                    return "Data";
                case Welnotec.Components.Page.ReportViewer.DataDrillView.BlurbView:
                    return "Rich Text";
                case Welnotec.Components.Page.ReportViewer.DataDrillView.TextView:
                    return "Text List";
                    
            }
            return null;
        }
        public string ReportName { get; set; }
        public bool UsePaging { get; set; }
        public bool ShowGridModeButton { get; set; }
        public bool ShowTileModeButton { get; set; }
        public bool ShowMatrixModeButton { get; set; }
        public bool ShowCalendarModeButton { get; set; }
        public Welnotec.Components.Page.ReportViewer.CalendarViewMode[] CalendarViewModes { get; set; }
        public bool ShowBlurbModeButton { get; set; }
        public bool ShowTextModeButton { get; set; }
        public bool ShowCellsModeButton { get; set; }
        public bool ShowChartModeButton { get; set; }
        public bool ShowSaveSnapShotButton { get; set; }
        public bool HasRuntimeFilters { get; set; }
        public bool IsFavouriteReport { get; set; }
        public bool IsHeaderForMatrixPart { get; set; }
        public bool CanEditReport { get; set; }
        public int RuntimeFiltersCount { get; set; }
        public string OutputOptionMode { get; set; }
        public Welnotec.Components.Page.ReportViewer.ReportViewerPart ReportViewerPart { get; set; }
      
        public ChartInfo[] Charts { get; set; }
        public int PageCount { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Count of items in the current result for the default mode, taken from an array length by
        /// the common-model constructor, unlike the long TotalRowsCount.
        /// </summary>
        public int NumberOfRows { get; set; }

        /// <summary>
        /// Resolves the export view from viewToPrint and returns its bracketed label. Example:
        /// "Calendar" gives CalendarView and "[Calendar]", while "Tiles" gives TileView, which has
        /// no title branch and so yields "[Data Grid]", as DataView, Charts and None do.
        /// </summary>
        public string GetDefaultExportView()
        {
            var viewToShow = Welnotec.Components.Page.ReportViewer.Views.DataView;
            if (this.viewToPrint == "Use Designer Settings")
            {
                // Designer settings defer to DefaultView, so ReportView.Blurb becomes BlurbView
                // and the title "[Blurb]".
                viewToShow = GetViewByReportView(DefaultView);
            }
            else if (viewToPrint == "Current View")
            {
                if (this.ShowGridModeButton)
                {
                    viewToShow = Welnotec.Components.Page.ReportViewer.Views.DataView;
                }
            }
            else
            {
                // Any other setting, including null, is read as a display-mode name, and unknown
                // names give None.
                viewToShow = GetViewsByName(viewToPrint);
            }
            // Starts from the grid title so every view without a branch of its own falls back to
            // it.
            string title = "[Data Grid]";
            if (viewToShow == Welnotec.Components.Page.ReportViewer.Views.MatrixView)
            {
                title = "[Matrix]";
            }
            else if (viewToShow == Welnotec.Components.Page.ReportViewer.Views.TextView)
            {
                title = "[Text]";
            }
            else if (viewToShow == Welnotec.Components.Page.ReportViewer.Views.BlurbView)
            {
                title = "[Blurb]";
            }
            else if (viewToShow == Welnotec.Components.Page.ReportViewer.Views.CellView)
            {
                title = "[Cells]";
            }
            else if (viewToShow == Welnotec.Components.Page.ReportViewer.Views.CalendarView)
            {
                title = "[Calendar]";
            }
            return title;
        }
        public bool AllowMatrixCustomization { get; set; }

        public bool ShowViewsSwitchControls { get; set; }


        public string TextFilter { get; set; }
        public bool UseSettings { get; set; }
        public bool UseSettingsForAnyFolder { get; set; }

        /// <summary>
        /// Designer default view that GetDefaultExportView reads when viewToPrint is "Use Designer
        /// Settings".
        /// </summary>
        public ReportView DefaultView { get; set; }
        public ChartInfo[] UserCharts { get; set;}

        public bool IsNewGridStyle { get; set; }

        public bool ShowReportHeaderConfigurationButton { get; set; }
        public long TotalRowsCount { get; set; }
        public int RowsPerPage { get; set; }
        public bool OverrideRuntimeFilterDialogTitle { get; set; }
        public string RunTimeFilterDialogTitle { get; set; }
        public bool UnknownPageCount { get; set; }
        public bool IsLastPage { get; set; }

        public string[] GroupingFields { get; set; }

    }
}
