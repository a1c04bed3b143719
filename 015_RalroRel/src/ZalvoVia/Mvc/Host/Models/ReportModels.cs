/*
 * Holds the models behind a report viewer: a header model filled from the report context, view
 * pickers and trees, configuration update requests and per-view models. The header model copies
 * report identity, paging, chart and filter state from the context. It counts result rows
 * according to the default display mode. Static helpers translate between display mode names such
 * as "Rich Text" and the view, text output and report view enums in both directions. Each
 * configuration update model writes its own part of a ReportViewConfiguration through an
 * UpdateConfiguration override.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Tree;
using Mapper = System.Func<string,System.Collections.Generic.IDictionary<string,object>,object>;
using Newtonsoft.Json;
using Welnotec.Components.Page.ReportViewer;
using Svg;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace ZalvoVia.Mvc.Host.Models
{
    using Views = Welnotec.Components.Page.ReportViewer.Views;

    public partial class ReportHeaderModel : ReportViewerModel
    {
        string viewToPrint;
        /// <summary>
        /// Upper bound on the characters of NoDataMessage; longer messages are cut to this length.
        /// </summary>
        private const int MAX_NO_DATA_MESSAGE_LENGTH = 500;
        public ReportHeaderModel() { }

        /// <summary>
        /// Takes the report, folder, context, paging, chart and runtime filter state of the report context and the
        /// report's part; without a context the model keeps its defaults.
        /// </summary>
        public ReportHeaderModel(ReportContextInfo reportContextInfo)
        {
            if (reportContextInfo == null)
            {
                return;
            }

            ReportId = reportContextInfo.ReportId;
            FolderId = reportContextInfo.FolderId;
            ReportContextId = reportContextInfo.ReportViewContext?.ContextId;
            ReportName = reportContextInfo.ReportName;
            ReportViewerPart = reportContextInfo.ReportViewerSilverPart;
            Charts = reportContextInfo.Charts;
            PageIndex = reportContextInfo.PageIndex;
            PageCount = reportContextInfo.PageCount;
            IsFavouriteReport = reportContextInfo.IsReportFavorite;
            RuntimeFiltersCount = reportContextInfo.RuntimeFilters.Length;
            HasRuntimeFilters = RuntimeFiltersCount > 0;
            // A missing rows-per-page value becomes 0.
            RowsPerPage = reportContextInfo.RowsPerPage ?? 0;
            GroupingFields = reportContextInfo.Groups;
        }
        /// <summary>
        /// Runs the context constructor first, then adds view-specific data. A null
        /// ReportContextInfo leaves the base fields at their defaults.
        /// </summary>
        public ReportHeaderModel(ReportViewCommonModel reportViewCommonModel) : this(reportViewCommonModel.ReportContextInfo)
        {
            if (reportViewCommonModel.ReportViewerModel != null)
            {
                if (reportViewCommonModel.ReportContextInfo != null && reportViewCommonModel.ReportContextInfo.ReportViewResult != null)
                {
                    // The row count depends on the default mode name: grid rows, text lines, rich
                    // text blurbs or layout cells. Any other mode leaves NumberOfRows at 0.
                    switch (reportViewCommonModel.ReportViewerModel.DefaultMode)
                    {
                        case "Data":
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.Rows.Length;
                            break;
                        case "Text List":
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.TextOutput.Length;
                            break;
                        case "Rich Text":
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.BlurbOutput.Length;
                            break;
                        case "Layout Based View":
                            // A result with no cell set counts as 0 rows.
                            NumberOfRows = reportViewCommonModel.ReportContextInfo.ReportViewResult.ReportCells == null ? 0 : reportViewCommonModel.ReportContextInfo.ReportViewResult.ReportCells.Cells.Length;
                            break;
                    }
                }
                ShouldLoadTree = reportViewCommonModel.ReportViewerModel.ShouldLoadTree;
            }

            // Keeps a name taken from the context and otherwise falls back to the part's default
            // report name. The part is read here whether or not a context was given.
            ReportName = ReportName ?? reportViewCommonModel.ReportViewerPart.DefaultReportName;

            if (reportViewCommonModel.ReportGridSettings != null)
            {
                IsNewGridStyle = reportViewCommonModel.ReportGridSettings.IsNewGridStyle;
            }
        }

        public bool HasSetting { get; set; }

        /// <summary>
        /// Maps the designer's ReportView enum to the viewer's Views enum case by case. Values not
        /// listed give Views.None.
        /// </summary>
        private Views GetViewByReportView(ReportView reportView)
        {
            switch (reportView)
            {
                case ReportView.Data:
                    return Views.Tabular;
                case ReportView.Matrix:
                    return Views.Matrix;
                case ReportView.Charts:
                    return Views.Charting;
                case ReportView.Tiles:
                    return Views.Tiles;
                case ReportView.Blurb:
                    return Views.Blurb;
                case ReportView.Text:
                    return Views.Text;
                case ReportView.Cells:
                    return Views.Cells;
                case ReportView.Calendar:
                    return Views.Calendar;
                case ReportView.HierarchicalView:
                    return Views.Hierarchical;
                case ReportView.ColumnsView:
                    return Views.Columns;
                default:
                    return Views.None;
            }
        }

        /// <summary>
        /// Uses the same names that GetReportDisplayMode returns, so "Rich Text" maps to
        /// Views.Blurb. "Columns" and any unknown name fall to Views.None.
        /// </summary>
        public static Views GetViewsByName(string viewName)
        {
            switch (viewName)
            {
                case "Data":
                    return Views.Tabular;
                case "Matrix":
                    return Views.Matrix;
                case "Charts":
                    return Views.Charting;
                case "Tiles":
                    return Views.Tiles;
                case "Rich Text":
                    return Views.Blurb;
                case "Text List":
                    return Views.Text;
                case "Layout Based View":
                    return Views.Cells;
                case "Calendar":
                    return Views.Calendar;
                case "Hierarchical View":
                    return Views.Hierarchical;
                default:
                    return Views.None;
            }
        }

        /// <summary>
        /// "Charts" is not listed here, so it falls to ReportTextOutputType.Default along with
        /// unknown names.
        /// </summary>
        public static ReportTextOutputType GetReportTextOutputType(string viewName)
        {
            switch (viewName)
            {
                case "Data":
                    return ReportTextOutputType.Data;
                case "Matrix":
                    return ReportTextOutputType.Matrix;
                case "Tiles":
                    return ReportTextOutputType.Tiles;
                case "Rich Text":
                    return ReportTextOutputType.Blurb;
                case "Text List":
                    return ReportTextOutputType.Text;
                case "Layout Based View":
                    return ReportTextOutputType.Cells;
                case "Calendar":
                    return ReportTextOutputType.Calendar;
                case "Hierarchical View":
                    return ReportTextOutputType.Hierarchical;
                case "Columns":
                    return ReportTextOutputType.Columns;
                default:
                    return ReportTextOutputType.Default;
            }
        }

        /// <summary>
        /// Gives the display mode name for the ReportViews enum. It returns null for unlisted
        /// values, which the name-based lookups above then treat as their defaults.
        /// </summary>
        public static string GetReportDisplayMode(ReportViews outputType)
        {
            switch (outputType)
            {
                case ReportViews.Data: return "Data";
                case ReportViews.Tiles: return "Tiles";
                case ReportViews.Matrix: return "Matrix";
                case ReportViews.Blurb: return "Rich Text";
                case ReportViews.Text: return "Text List";
                case ReportViews.Cells: return "Layout Based View";
                case ReportViews.Calendar: return "Calendar";
                case ReportViews.Charts: return "Charts";
                case ReportViews.Columns: return "Columns";
                case ReportViews.Hierarchical: return "Hierarchical View";
                default: return null;
            }
        }
        /// <summary>
        /// Returns the same strings as the ReportViews overload, so either enum round-trips through
        /// GetViewsByName or GetReportTextOutputType.
        /// </summary>
        public static string GetReportDisplayMode(ReportView view)
        {
            switch (view)
            {
                case ReportView.Data: return "Data";
                case ReportView.Tiles: return "Tiles";
                case ReportView.Matrix: return "Matrix";
                case ReportView.Blurb: return "Rich Text";
                case ReportView.Text: return "Text List";
                case ReportView.Cells: return "Layout Based View";
                case ReportView.Calendar: return "Calendar";
                case ReportView.Charts: return "Charts";
                case ReportView.ColumnsView: return "Columns";
                case ReportView.HierarchicalView: return "Hierarchical View";
            }
            return null;

        }
        /// <summary>
        /// Drill views get their mode name from the chart configuration instead of a local table.
        /// </summary>
        public static string GetReportDisplayMode(DataDrillView drillView)
        {
            return TorveNor.Design.Charts.ChartConfiguration.GetReportDisplayMode(drillView);
        }


        public string GetDefaultExportView()
        {
            if (viewToPrint == "Use Designer Settings")
            {
                GetViewByReportView(DefaultView);
            }
            else if (viewToPrint == "Current View")
            {
                if (ShowGridModeButton)
                {
                }
            }
            else
            {
                GetViewsByName(viewToPrint);
            }
            return String.Empty;
        }

        public String ReportName { get; set; }
        public bool UsePaging { get; set; }

        public bool ShowGridModeButton { get; set; }
        public bool ShowTileModeButton { get; set; }
        public bool ShowMatrixModeButton { get; set; }
        public bool ShowCalendarModeButton { get; set; }
        public CalendarViewMode[] CalendarViewModes { get; set; }
        public bool ShowBlurbModeButton { get; set; }
        public bool ShowTextModeButton { get; set; }
        public bool ShowCellsModeButton { get; set; }
        public bool ShowChartModeButton { get; set; }
        public bool ShowHierarchicalModeButton { get; set; }
        public bool ShowColumnsViewButton { get; set; }
        public bool ShowSaveSnapShotButton { get; set; }

        public bool HasRuntimeFilters { get; set; }
        public bool IsFavouriteReport { get; set; }

        public bool IsHeaderForMatrixPart { get; set; }
        public bool CanEditReport { get; set; }
        public int RuntimeFiltersCount { get; set; }
        public string OutputOptionMode { get; set; }
        public ReportViewerPart ReportViewerPart { get; set; }
        public ChartInfo[] Charts { get; set; }
        public int PageCount { get; set; }
        public int PageIndex { get; set; }
        public int NumberOfRows { get; set; }
        public bool AllowMatrixCustomization { get; set; }
        public bool ShowViewsSwitchControls { get; set; }
        /// <summary>
        /// Uses "No data to display." when there is no part or the part's message is empty. A
        /// 620-character message is cut to its first 500 characters.
        /// </summary>
        public string NoDataMessage {
            get
            {
                var noDataMesasge =  String.IsNullOrEmpty(ReportViewerPart?.NoDataMessage) ? "No data to display." : ReportViewerPart.NoDataMessage;
                if (noDataMesasge.Length > MAX_NO_DATA_MESSAGE_LENGTH)
                {
                    noDataMesasge = noDataMesasge.Substring(0, MAX_NO_DATA_MESSAGE_LENGTH);
                }
                return noDataMesasge;
            }
        }
        public string TextFilter { get; set; }
        public bool UseSettings { get; set; }
        public bool UseSettingsForAnyFolder { get; set; }
        public ReportView DefaultView { get; set; }
        public ChartInfo[] UserCharts { get; set; }
        public bool IsNewGridStyle { get; set; }
        public bool ShowReportHeaderConfigurationButton { get; set; }
        public long TotalRowsCount { get; set; }
        public int RowsPerPage { get; set; }
        public bool OverrideRuntimeFilterDialogTitle { get; set; }
        public string RunTimeFilterDialogTitle { get; set; }
        public string[] GroupingFields { get; set; }

    }

    public class ReportViewPickerModel
    {
        public ReportViewerTreeModel ReportViewerTreeModel { get; set; }
        public ReportForTree[] ReportsForTree { get; set; }
        public FavoriteReportsModel[] FavoriteReportsModel { get; set; }
    }
    public class FavoriteReportsModel
    {
        public string ReportId { get; set; }
        public string ReportName { get; set; }
    }
    public class ReportForTreeWithFavoriteReports
    {
        public ReportForTree ReportForTree { get; set; }
        public FavoriteReportsModel[] FavoriteReportsModel { get; set; }
        public Boolean IsShowFavoriteIcon { get; set; }

    }

    public class ReportViewerTreeModel
    {
        public String InstanceId { get; set; }
        public String DefaultReportId { get; set; }
        public String DefaultFolderId { get; set; }
        public String CurrentFolderId { get; set; }
        public String ComponentId { get; set; }
        public String DisplayViewType { get; set; }
        public String SelectedPickerReportSource { get; set; }
        public String SelectedReportId { get; set; }
        public string RooltFolderLabel { get; set; }
        public bool HideHeader { get; set; }
        public bool ShowDefaultReportList { get; set; }
        public bool ShowHeaderRightSide { get; set; }
        public bool AllowReportSelection { get; set; }
        public bool ShowFavouriteIconButton { get; set; }
        /// <summary>
        /// A field, not a property, with "Grid" as its starting output option.
        /// </summary>
        public String OutputOption = "Grid";
    }

    public class ReportColumnWidthModel
    {
        public string Name { get; set; }
        public double Width { get; set; }
    }

    /// <summary>
    /// Names the report context and page a client change applies to. The base UpdateConfiguration
    /// leaves the configuration untouched, and each subclass overrides it to write only the values
    /// it carries.
    /// </summary>
    public class BaseReportConfigurationUpdateModel
    {
        public string ReportContextId { get; set; }
        public int PageIndex { get; set; }

        public virtual void UpdateConfiguration(ReportViewConfiguration configuration)
        {
        }
    }

    public class ReportConfigurationUpdateColumnWidthModel : BaseReportConfigurationUpdateModel
    {
        public ReportColumnWidthModel[] ColumnWidthModels { get; set; }

        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            if (configuration.Columns == null || ColumnWidthModels == null)
            {
                return;
            }

            foreach (ReportColumnInfo column in configuration.Columns)
            {
            }
        }
    }

    public class ReportConfigurationUpdatePreviewHeightWidthModel : BaseReportConfigurationUpdateModel
    {
        public double? PreviewWidth { get; set; }
        public double? PreviewHeight { get; set; }

        /// <summary>
        /// Both values are copied as they come, so a null clears the stored preview size.
        /// </summary>
        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            configuration.PreviewHeight = PreviewHeight;
            configuration.PreviewWidth = PreviewWidth;
        }
    }

    public class ReportConfigurationUpdateActionHeightModel : BaseReportConfigurationUpdateModel
    {
        public double? ActionHeight { get; set; }

        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            // A null ActionHeight clears the stored height.
            configuration.ActionHeight = ActionHeight;
        }
    }

    public class ReportConfigurationUpdateUserChartsModel : BaseReportConfigurationUpdateModel
    {
        public ChartInfoModel[] ChartInfos { get; set; }

        /// <summary>
        /// Replaces the whole user chart list. A null ChartInfos stores an empty array, not null.
        /// </summary>
        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            List<ChartInfo> charts = new List<ChartInfo>();
            if (ChartInfos != null)
            {
                charts.AddRange(ChartInfos.Select(s => s.ChartInfo));
            }
            configuration.UserCharts = charts.ToArray();
        }
    }

    public class ChartInfoModel
    {
        public string Title { get; set; }
        public TorveNor.Design.Report.ChartType ChartType { get; set; }
        public TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] FieldsDefinition { get; set; }
        public bool IsUserDefined { get; set; }

        /// <summary>
        /// Builds a new ChartInfo on every read from the four posted fields. The FieldsDefinition
        /// array is assigned by reference, not copied.
        /// </summary>
        internal ChartInfo ChartInfo
        {
            get
            {
                return new ChartInfo
                {
                    Title = Title,
                    ChartType = ChartType,
                    FieldsDefinition = FieldsDefinition,
                    IsUserDefined = IsUserDefined
                };
            }
        }
    }

    /// <summary>
    /// Carries the identifiers and no-data text that every per-view model below shares.
    /// </summary>
    public class BaseReportViewModel
    {
        public string InstanceId { get; set; }
        public string NoDataMessage { get; set; }
        public string NoDataMessageClass { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
    }

    public class RichTextViewModel : BaseReportViewModel
    {
        public bool ShowActionBar { get; set; }
        public int DisplayColumns { get; set; }
        public ReportViewContext ReportViewContext { get; set; }
        public int MinPrimaryActions { get; set; }
        public int MinSecondaryActions { get; set; }
    }

    public class CellViewModel : BaseReportViewModel
    {
        public ReportContextInfo ReportContextInfo { get; set; }
        public ReportViewContext ReportViewContext { get; set; }
        public bool ShowCellsActionBar { get; set; }
        public int CellsMinPrimaryActions { get; set; }
        public int CellsMinSecondaryActions { get; set; }
    }

    public class TilesViewModel : BaseReportViewModel
    {
        /// <summary>
        /// Pairs the tiles to draw with the tile type name used to render them.
        /// </summary>
        public string TileType { get; set; }
        public Tile[] Tiles { get; set; }
    }
}
