using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.Utils
{
    public static partial class ReportHelper
    {
        /// <summary>
        /// Loads the rows of the view for the page and keeps them for the view: the filter values
        /// of the view are applied, the rows are read from the report's custom or SQL sources
        /// (all of them when the view needs every row in memory, else the page), and the
        /// aggregation is computed when groups, subtotals or a matrix need it. Null when the view
        /// has no report or the report reads no source.
        /// </summary>
        internal static DataTable SetupReportViewContextData(ReportViewContext context, int pageIndex = 0)
        {
            if (context?.ReportDefinition == null)
                return null;

            ReportViewConfiguration configuration = context.Configuration;
            if (configuration != null && (configuration.FilterValues.IsNotEmpty() || !string.IsNullOrWhiteSpace(configuration.PageContextId)))
            {
                ApplyFilterValues(context.Filters, configuration.FilterValues, configuration.PageContextId);
            }

            DataTable table = null;
            if (context.ReportDefinition.UsesCustomDataSource())
                table = FetchFromCustomSource(context, pageIndex);
            else if (context.ReportDefinition.UsesSqlDataSources())
                table = FetchFromDataSource(context, pageIndex);

            if (table == null)
                return null;

            context.PageIndex = pageIndex;
            int? rowsPerPage = configuration?.RowsPerPage;
            context.PageCount = rowsPerPage.GetValueOrDefault() > 0
                ? Math.Max(1, (int)Math.Ceiling(context.DataViewRowCount / (double)rowsPerPage.Value))
                : 1;

            if (!string.IsNullOrEmpty(context.ContextId))
                ReportDataTable.AddOrUpdate(context.ContextId, table);

            if (context.ShouldLoadReportAggregationData)
                context.ReportAggregationData = ReportMatrixHelper.GetAggregationOutput(context, table);

            return table;
        }

        /// <summary>
        /// The rows of the view for the page: the rows kept for the view when they hold the page,
        /// else the page loaded again.
        /// </summary>
        public static DataTable GetReportDataTable(ReportViewContext context, int pageIndex)
        {
            if (context == null)
                return null;

            DataTable kept = string.IsNullOrEmpty(context.ContextId) ? null : ReportDataTable.GetByContextId(context.ContextId);
            if (kept != null && (context.HasAllDataInMemory || context.LastLoadedPageIndex == pageIndex))
                return kept;

            return SetupReportViewContextData(context, pageIndex);
        }

        /// <summary>
        /// Drops the rows kept for the view.
        /// </summary>
        internal static void ReleaseReportViewResultRows(string contextId)
        {
            if (!string.IsNullOrEmpty(contextId))
                ReportDataTable.Remove(contextId);
        }

        /// <summary>
        /// Loads the page of the view and builds its result.
        /// </summary>
        internal static void FillReportViewContext(ReportViewContext context, int pageIndex = 0, ReportTextOutputType textOutputType = ReportTextOutputType.Default, bool computeDeltas = false)
        {
            if (context?.ReportDefinition == null)
                return;

            DataTable table = SetupReportViewContextData(context, pageIndex);
            BuildReportViewResult(context, pageIndex, textOutputType, true, table, computeDeltas);
        }

        /// <summary>
        /// Builds the result the view shows for the page from the rows: the grid rows, the text,
        /// blurb, cell, hierarchical or matrix output the output type asks for, and the tiles. The rows of
        /// the view's text filter are the only ones shown.
        /// </summary>
        internal static void BuildReportViewResult(ReportViewContext context, int pageIndex, ReportTextOutputType textOutputType, bool exposeActions, DataTable table, bool computeDeltas)
        {
            if (context == null)
                return;

            ReportViewResult result = BuildReportViewResultByView(context, table, pageIndex, textOutputType, exposeActions);

            // Only whole results are built here, so the client replaces its rows instead of
            // applying deltas.
            result.RowDeltasComputed = false;
            result.TextDeltasComputed = false;

            if (context.HasTiles && table != null)
                context.Tiles = GetTiles(context, table);
        }

        internal static ReportViewResult BuildReportViewResultByView(ReportViewContext context, DataTable table, int pageIndex, ReportTextOutputType textOutputType, bool exposeActions = true)
        {
            ReportViewResult result = new ReportViewResult();
            context.ReportViewResult = result;
            if (table == null)
                return result;

            FilterDataTable(table, context.Configuration?.TextFilter);
            DataView view = table.DefaultView;

            // With every row in memory the page is cut from the view; otherwise the table holds
            // the page only.
            int start = 0;
            int end = view.Count;
            int? rowsPerPage = context.Configuration?.RowsPerPage;
            if (context.HasAllDataInMemory && rowsPerPage.GetValueOrDefault() > 0)
            {
                start = Math.Min(pageIndex * rowsPerPage.Value, view.Count);
                end = Math.Min(start + rowsPerPage.Value, view.Count);
            }
            result.RowCount = view.Count;

            switch (textOutputType)
            {
                case ReportTextOutputType.Text:
                    result.TextOutput = CreateTextOutput(context, view, exposeActions, start, end, textOutputType);
                    break;
                case ReportTextOutputType.Blurb:
                    result.BlurbOutput = CreateTextOutput(context, view, exposeActions, start, end, textOutputType);
                    break;
                case ReportTextOutputType.Cells:
                    result.ReportCells = CreateReportCells(context, view, exposeActions, start, end, textOutputType);
                    break;
                case ReportTextOutputType.Hierarchical:
                    result.HierarchicalViewDataProvider = new HierarchicalViewDataProvider(context, view, exposeActions);
                    break;
                case ReportTextOutputType.Matrix:
                    context.MatrixOutput = ReportMatrixHelper.ComputeMatrix(context);
                    break;
                case ReportTextOutputType.None:
                    break;
                default:
                    result.Rows = CreateReportRows(context, view, exposeActions, start, end);
                    break;
            }

            return result;
        }
        /// <summary>
        /// The sorting of the view, in priority order: the fields the view sorts by, each in the
        /// direction of its column (ascending when the column sets none), then, when the column
        /// sorting is included, the other columns that set a direction.
        /// </summary>
        internal static List<Tuple<string, SortOrder>> GetSortingInfo(ReportViewContext context, bool includeColumnSorting)
        {
            List<Tuple<string, SortOrder>> result = new List<Tuple<string, SortOrder>>();
            if (context?.Configuration == null)
                return result;

            // A column of a table is sorted by "table.field", the form the sort list of the query
            // takes it in.
            ReportColumnInfo[] columns = context.Configuration.Columns ?? new ReportColumnInfo[0];
            Func<ReportColumnInfo, string, string> name = (column, field) => string.IsNullOrEmpty(column?.TableName) ? field : column.TableName + "." + field;
            foreach (string field in context.Configuration.Sorts ?? new string[0])
            {
                ReportColumnInfo column = columns.FirstOrDefault(c => c.FieldName == field);
                if (string.IsNullOrEmpty(field) || result.Any(t => t.Item1 == name(column, field)))
                    continue;
                SortOrder order = column != null && column.SortingOrder != SortOrder.None ? column.SortingOrder : SortOrder.Ascending;
                result.Add(new Tuple<string, SortOrder>(name(column, field), order));
            }

            if (includeColumnSorting)
            {
                foreach (ReportColumnInfo column in columns.Where(c => c.SortingOrder != SortOrder.None && c.InlineField == null && !string.IsNullOrEmpty(c.FieldName)))
                {
                    if (!result.Any(t => t.Item1 == name(column, column.FieldName)))
                        result.Add(new Tuple<string, SortOrder>(name(column, column.FieldName), column.SortingOrder));
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the report's view settings into a result: grouping, charts, paging, subtotals,
        /// order and snapshot schedule.
        /// </summary>
        internal static void FillGeneralProperties(string reportContextId, ReportDefinition report, ViewReportResultData result)
        {
            if (report == null || result == null)
                return;

            result.ClientGroupBy = report.ClientGroupBy;
            result.Charts = report.Charts;
            result.UsePaging = report.UsePaging;
            result.RowsPerPage = report.RowsPerPage;
            result.SubTotals = report.SubTotals;
            result.Order = report.Order;
            result.OrderByField = report.OrderByField;
            result.EnableSnapshot = report.EnableSnapshot;
            result.TakeSnapshotOnSchedule = report.TakeSnapshotOnSchedule;
            result.SnapshotScheduleStartImmediately = report.SnapshotScheduleStartImmediately;
            result.SnapshotScheduleStartOn = report.SnapshotScheduleStartOn;
            result.SnapshotScheduleHours = report.SnapshotScheduleHours;
            result.SnapshotScheduleMinutes = report.SnapshotScheduleMinutes;
            result.SnapshotScheduleDays = report.SnapshotScheduleDays;
        }

        /// <summary>
        /// The culture a column's values are formatted with: the given culture (the user's when
        /// none is given) with the column's own decimals and group separator when the column
        /// defines them, or the decimals of the value itself when the column sets no options.
        /// </summary>
        public static CultureInfo GetReportColumnInfoCulture(ReportColumnInfo column, CultureInfo culture, object value = null)
        {
            CultureInfo baseCulture = culture ?? UserContextHolder.GetRootUserContext()?.GetUserCulture() ?? CultureInfo.CurrentCulture;
            CultureInfo result = (CultureInfo)baseCulture.Clone();
            if (column == null)
                return result;

            NumberFormatInfo numberFormat = result.NumberFormat;
            if (column.FormatOptions == NumberFormatOptions.Custom)
            {
                string groupSeparator = column.UseNumberGroupSeparator ? column.NumberGroupSeparator ?? string.Empty : string.Empty;
                numberFormat.NumberDecimalDigits = column.Decimals;
                numberFormat.CurrencyDecimalDigits = column.Decimals;
                numberFormat.PercentDecimalDigits = column.Decimals;
                numberFormat.NumberGroupSeparator = groupSeparator;
                numberFormat.CurrencyGroupSeparator = groupSeparator;
                numberFormat.PercentGroupSeparator = groupSeparator;
            }
            else if (column.FormatOptions == NumberFormatOptions.None && value != null)
            {
                numberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(value);
            }
            return result;
        }

        /// <summary>
        /// The composite format ("{0:N}") of a column's values: the date format of date columns,
        /// the number format of the others (the column's own pattern for Other).
        /// </summary>
        public static string GetFormat(ReportColumnInfo column, CultureInfo culture)
        {
            if (column == null)
                return null;

            Type type = string.IsNullOrEmpty(column.FullTypeName) ? null : TypeUtilities.FindTypeByFullName(column.FullTypeName, false);
            Type underType = type == null ? null : (Nullable.GetUnderlyingType(type) ?? type);
            if (underType == typeof(DateTime))
            {
                if (column.DateTimeFormat == DateTimeFormat.Other && !string.IsNullOrEmpty(column.StringFormat))
                    return column.StringFormat;
                return CultureHelper.GetDateTimeFormatString(column.DateTimeFormat, culture);
            }

            if (column.NumberFormat == NumberFormat.Other)
                return string.IsNullOrWhiteSpace(column.StringFormat) ? null : column.StringFormat;
            return CultureHelper.GetNumberFormatString(column.NumberFormat);
        }

        public static string GetFormat(ReportColumn column, CultureInfo culture)
        {
            return column == null ? null : GetFormat(new ReportColumnInfo(column), culture);
        }

        /// <summary>
        /// The Excel number format of a column, built from its number format and the decimals and
        /// separators of the culture (see GetReportColumnInfoCulture).
        /// </summary>
        public static string GetExcelFormat(ReportColumnInfo column, CultureInfo culture)
        {
            if (column == null)
                return null;

            culture = culture ?? CultureInfo.CurrentCulture;
            Type type = string.IsNullOrEmpty(column.FullTypeName) ? null : TypeUtilities.FindTypeByFullName(column.FullTypeName, false);
            Type underType = type == null ? null : (Nullable.GetUnderlyingType(type) ?? type);
            if (underType == typeof(DateTime))
            {
                if (column.DateTimeFormat == DateTimeFormat.Other && !string.IsNullOrEmpty(column.StringFormat))
                    return column.StringFormat;
                return CultureHelper.GetDateTimeFormat(column.DateTimeFormat, culture);
            }

            NumberFormatInfo numberFormat = culture.NumberFormat;
            string decimals = numberFormat.NumberDecimalDigits > 0 ? "." + new string('0', numberFormat.NumberDecimalDigits) : string.Empty;
            string grouped = string.IsNullOrEmpty(numberFormat.NumberGroupSeparator) ? "0" : "#,##0";
            switch (column.NumberFormat)
            {
                case NumberFormat.Number:
                    return grouped + decimals;
                case NumberFormat.FixedPoint:
                    return "0" + decimals;
                case NumberFormat.Currency:
                    return "\"" + numberFormat.CurrencySymbol + "\"" + grouped + decimals;
                case NumberFormat.Percent:
                    return "0" + decimals + "%";
                case NumberFormat.Other:
                    return string.IsNullOrWhiteSpace(column.StringFormat) ? "General" : column.StringFormat;
                default:
                    return "General";
            }
        }
    }
}

