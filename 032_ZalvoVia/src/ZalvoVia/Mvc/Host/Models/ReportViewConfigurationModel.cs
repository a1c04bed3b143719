/*
 * Turns a report's column configuration into grid settings for the viewer, and declares the models
 * that carry report, print and matrix identifiers. The ReportViewConfigurationModel constructor
 * reads one ReportViewCommonModel and fills five arrays: column descriptors, default grouping,
 * sorting and filtering, and per-column runtime filters. Each real column is referred to by one
 * id, made of its field name, "_SPLITTER_" and its position in the view context's column array, so
 * the sort, filter and group entries match the descriptors. Grouping is resolved against the
 * finished column list, so the columns have to be built first. The other classes hold only
 * auto-properties, and two of them set camelCase JSON names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Report.Service.Comunication;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using Welnotec.Components.Page.ReportViewer;
using ZalvoVia.Mvc.Host.Extensions;
using TorveNor.ServiceLayer.Services.Portals.ReportView;
using ZalvoVia.Mvc.Host.ReportVisualizations;

namespace ZalvoVia.Mvc.Host.Models
{
    #region report config model
    /// <summary>
    /// Derives all of its data in the constructor, and its public arrays are assigned only at the
    /// end of that constructor.
    /// </summary>
    public class ReportViewConfigurationModel
    {
        public ReportViewConfigurationModel(ReportViewCommonModel model)
        {
            // The list is typed dynamic because it holds anonymous objects of different shapes,
            // and columnId is later read from each of them through dynamic binding.
            var columns = new List<dynamic>();

            // The flag stays false when there are no grid settings, and the new-style checks below
            // read ReportGridSettings only when the flag is true.
            bool isNewGridstyle = false;
            if ((model != null) && (model.ReportGridSettings != null))
                isNewGridstyle = model.ReportGridSettings.IsNewGridStyle;

            // adding real columns to list
            if (!string.IsNullOrWhiteSpace(model.ReportContextInfo.ReportName))
            {
                // columns
                columns.AddRange(model.ReportContextInfo.ReportViewContext.Configuration.Columns.Select(c =>
                {
                    // The index is the column's position in the view context array, and it makes
                    // the id unique when two columns share a field name.
                    int index = Array.IndexOf(model.ReportContextInfo.ReportViewContext.Configuration.Columns, c );
                    LiveUpdateColumnOptions liveUpdateColumnOptions = null;
                    bool isLiveUpdateEnabled = false;
                    if (c.LiveUpdateColumnInfo != null)
                    {
                        isLiveUpdateEnabled = true;
                        liveUpdateColumnOptions = new LiveUpdateColumnOptions()
                        {
                            DateFormat = DateTimeUtilities.GetDateTimeFormatString(DateTimeFormat.Raw),
                            PositiveValueBackgroundColor = c.LiveUpdateColumnInfo.PositiveValueBackgroundColor?.ColorName,
                            NegativeValueBackgroundColor = c.LiveUpdateColumnInfo.NegativeValueBackgroundColor?.ColorName,
                            NegativeValueForegroundColor = c.LiveUpdateColumnInfo.NegativeValueForegroundColor?.ColorName,
                            PositiveValueForegroundColor = c.LiveUpdateColumnInfo.PositiveValueForegroundColor?.ColorName
                        };
                    }
                    // For example, a FieldName of "Price" at index 2 gives "Price_SPLITTER_2".
                    string colName = $"{c.FieldName}{"_SPLITTER_"}{index}";
                    string dn = TranslationHelper.GetTranslation(c.Title);
                    // Math.Round defaults to banker's rounding, so a width of 2.5 becomes 2 and
                    // 3.5 becomes 4.
                    int w = (int) Math.Round(c.Width);
                    bool so = c.AllowSort;
                    SortOrder ho = c.SortingOrder;
                    // With the new grid style, sorting needs both the grid-wide switch and the
                    // column's own AllowSort; otherwise AllowSort alone decides.
                    bool se = isNewGridstyle ? model.ReportGridSettings.IsSortingEnable && c.AllowSort : c.AllowSort;
                    bool f = model.ReportViewerPart.AllowFiltering && c.AllowFilter;
                    // Grouping needs the viewer part, the column and, for the new grid style only,
                    // the grid-wide grouping switch.
                    bool g = model.ReportViewerPart.AllowGrouping && c.AllowGroup && (isNewGridstyle ? model.ReportGridSettings.IsGroupingEnable : true);
                    bool ce;

                    // At design time every column can be hidden. At run time hiding needs grid
                    // settings whose CanAddColumns is exactly true.
                    if (model.IsDesignTime)
                        ce = true;
                    else
                        ce = model.ReportGridSettings == null ? false : model.ReportGridSettings.CanAddColumns == true;

                    return new {
                        columnId = colName,
                        displayName = dn,
                        width = w,
                        sortable = so,
                        sortingOrder = ho,
                        enableSorting = se,
                        enableFiltering = f,
                        enableGrouping = g,
                        enableHiding = ce,
                        alignment = c.Alignment,
                        alignmentString = Convert.ToString(c.Alignment).ToLower(),
                        wrapping = c.Wrapping,
                        isVisible = (c.IsVisible) && (c.IsHidden == false),
                        reportColumnId = c.Id,
                        contextId = c.ObjectContextID,
                        showPercentBar = c.ShowPercentBar,
                        progressBarBgColor = c.DefaultBarcolor,
                        bottomBound = c.BottomBound,
                        topBound = c.TopBound,
                        isLiveUpdateEnabled = isLiveUpdateEnabled,
                        liveUpdateOptions = liveUpdateColumnOptions,
                        isRuntimeFilter = c.IsRuntimeFilter,
                        allowLineBreaks = c.AllowLineBreaks
                    };
                }));
            }

            // adding dummy column to list
            if (columns.Count == 0)
            {
                // With a blank report name or no configured columns, one placeholder column keeps
                // the grid from holding only internal columns.
                columns.Add(new { columnId = "_dummyFirstColumn", enableHiding = true });
            }
            // adding internal columns to list
            columns.Add(new { columnId = "__id_", enableHiding = true, enableSorting = true });
            // These internal columns are added in every case, so Columns always has at least five
            // entries.
            columns.Add(new { columnId = "_actions", enableHiding = true });
            columns.Add(new { columnId = "_preview", enableHiding = true });
            columns.Add(new { columnId = "_SelectionParam", enableHiding = true });


            // the following foreach loop: (identificaton by column and numbering)
            List<string> sortingOrder = new List<string>();
            List<string> filterText = new List<string>();
            List<ColumnRuntimeFilterInfo> columnRuntimeFilters = new List<ColumnRuntimeFilterInfo>();

            // This loop walks ReportContextInfo.Configuration, but it takes each index from the
            // view context's array so that names match the column ids built above.
            if (model.ReportContextInfo.Configuration != null)
            {
                foreach (ReportColumnInfo c in model.ReportContextInfo.Configuration.Columns)
                {
                    // A column that is missing from the view context array gets -1, which yields a
                    // name ending in "_SPLITTER_-1".
                    int index = Array.IndexOf(model.ReportContextInfo.ReportViewContext.Configuration.Columns, c );

                    string columnName = $"{c.FieldName}{"_SPLITTER_"}{index}";
                    // Only explicit Ascending or Descending orders produce an entry, such as
                    // "Price_SPLITTER_2@desc". Default and any other value add nothing.
                    switch (c.SortingOrder)
                    {
                        case SortOrder.Ascending:
                            sortingOrder.Add(columnName + "@asc");
                            break;
                        case SortOrder.Descending:
                            sortingOrder.Add(columnName + "@desc");
                            break;
                        case SortOrder.Default:
                        default:
                            break;
                    }
                    if (c.FilterText != null)
                    {
                        // Filter entries join the column name and its text with "||", for example
                        // "Name_SPLITTER_0||abc".
                        filterText.Add(columnName + "||" + c.FilterText);
                    }

                    // A runtime filter entry is added only when the column has filter values, and
                    // it is keyed by the same column name.
                    if (c.RuntimeFiltersValues != null)
                    {
                        ColumnRuntimeFilterInfo columnFilter = new ColumnRuntimeFilterInfo();
                        columnFilter.ColumnName = columnName;
                        columnFilter.FilterData = c.RuntimeFiltersValues;
                        columnRuntimeFilters.Add(columnFilter);
                    }
                }
            }

            List<string> grouping = new List<string>();
            List<string> sorting = new List<string>();
            // Without a view context configuration, both grouping and sorting stay empty, so the
            // filtering step below clears DefaultSorting.
            if (model.ReportContextInfo.ReportViewContext.Configuration != null)
            {
                if (model.ReportViewerPart.AllowGrouping)
                {
                    foreach (string group in model.ReportContextInfo.ReportViewContext.Configuration.Groups)
                    {
                        // Group names are matched against column ids either whole or as the field
                        // part before "_SPLITTER_", so the first column for that exact field wins.
                        // A group with no match is skipped silently.
                        dynamic columnToGroup = columns.FirstOrDefault(s => ((s.columnId == group) || (s.columnId.StartsWith(group + "_SPLITTER_"))));

                        if(columnToGroup != null) {
                            grouping.Add(columnToGroup.columnId);
                        }
                    }
                }

                // Configured sorts are gathered even when grouping is disabled.
                sorting.AddRange(model.ReportContextInfo.ReportViewContext.Configuration.Sorts);
            }

            // sorting "hack" to make grid shows sorting order icons when it
            // is initially loadeded.
            var filteredSortingOrders = sorting.SelectMany(a2 => sortingOrder, (a2, a1) => new {a2, a1}).Where(a => a.a1.Contains(a.a2));
            // The result follows the order of the configured sorts, not the column order.
            sortingOrder = filteredSortingOrders.Select(a => a.a1).ToList();

            // Group entries are full column ids taken from the built list, not the raw group
            // names.
            DefaultGrouping = grouping.ToArray();
            DefaultSorting = sortingOrder.ToArray();
            DefaultFiltering = filterText.ToArray();
            Columns = columns.ToArray();
            ColumnRuntimeFilters = columnRuntimeFilters.ToArray();
        }

        public string[] DefaultGrouping { get; set; }

        public string[] DefaultSorting { get; set; }

        public string[] DefaultFiltering { get; set; }

        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilters { get; set; }

        /// <summary>
        /// Each element is an anonymous object, so its JSON names are the lower-case property names
        /// written in the constructor.
        /// </summary>
        public dynamic[] Columns { get; set; }
    }

    /// <summary>
    /// Built only for columns that have live update information. Each colour is null when the
    /// matching colour object is missing.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class LiveUpdateColumnOptions
    {
        public string NegativeValueBackgroundColor { get; set; }

        public string PositiveValueBackgroundColor { get; set; }

        public string NegativeValueForegroundColor { get; set; }

        public string PositiveValueForegroundColor { get; set; }

        public string DateFormat { get; set; }
    }

    /// <summary>
    /// Links a runtime filter to its grid column through the "_SPLITTER_" column name built in the
    /// constructor.
    /// </summary>
    public class ColumnRuntimeFilterInfo
    {
        [JsonProperty("columnName")]
        public string ColumnName { get; set; }

        [JsonProperty("filterData")]
        public RuntimeFilterInfo[] FilterData { get; set; }
    }
    #endregion
    #region ReportViewModel
    /// <summary>
    /// Carries the identifiers shared by the print, compact and matrix models that derive from it.
    /// </summary>
    public class ReportIdModel
    {
        public string InstanceId { get; set; }

        public string ReportId { get; set; }

        public string FolderId { get; set; }

        public string DefaultReportId { get; set; }

        public string DefaultFolderId { get; set; }

        public string ComponentId { get; set; }

        public string ReportContextId { get; set; }
    }

    /// <summary>
    /// Adds page, template and view selection fields to the shared identifiers.
    /// </summary>
    public class PrintIdModel : ReportIdModel
    {
        public string PageId { get; set; }

        public string PrintingPageName { get; set; }

        public string CurrentPageName { get; set; }

        public bool IsPage { get; set; }

        public bool IsMatrixPart { get; set; }

        public string TemplateId { get; set; }

        public string[] SelectedReportViews { get; set; }
    }

    /// <summary>
    /// Unlike the configuration model, this model carries Columns, SortBy, GroupBy and FilterBy as
    /// single strings.
    /// </summary>
    public class ReportCompactModel : ReportIdModel
    {
        // Model
        public ReportViewerPart ReportViewerPart { get; set; }

        // Parameters
        public bool IsDrillDown { get; set; }

        public ReportViews ReportTextOutputType { get; set; }

        public string SortBy { get; set; }

        public string GroupBy { get; set; }

        public string FilterBy { get; set; }

        public string Columns { get; set; }

        public bool ShouldLoadTree { get; set; }

        public bool ResetConfiguration { get; set; }

        public DataPair[] SerializedFilters { get; set; }

        public string SerializedSelectionParameters { get; set; }

        public string PageContextId { get; set; }

        public string TextFilter { get; set; }

        public int PageIndex { get; set; }
    }

    /// <summary>
    /// Adds a header instance id and a context-update flag to the shared identifiers.
    /// </summary>
    public class MatrixPartInfo : ReportIdModel
    {
        public string InstanceIdForReportHeader { get; set; }

        public bool IsUpdateContext { get; set; }
    }
    #endregion
}
