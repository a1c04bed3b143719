using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.Design.Report.Service.Comunication;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Computes the matrix view of a report and the aggregation (groups and subtotals) of its
    /// rows, and finds the rows behind a cell of either.
    /// </summary>
    public static class ReportMatrixHelper
    {
        /// <summary>
        /// Drops the matrix computed for every open view of the report, so the next request
        /// computes it again from the changed definition.
        /// </summary>
        public static void InvalidateCachedReportOutput(ReportDefinition report)
        {
            if (report == null)
                return;

            foreach (ReportViewContext context in ReportViewContextStorage.GetContexts() ?? new ReportViewContext[0])
            {
                if (context?.ReportDefinition == null)
                    continue;
                if (context.ReportDefinition == report ||
                    (!string.IsNullOrEmpty(report.RegistrationID) && context.ReportDefinition.RegistrationID == report.RegistrationID))
                {
                    context.MatrixOutput = null;
                }
            }
        }

        /// <summary>
        /// The matrix of the view over all its rows; the view's row and column limits bound the
        /// number of cells.
        /// </summary>
        public static Output ComputeMatrix(ReportViewContext context)
        {
            if (context?.ReportDefinition == null)
                return null;

            MatrixDefinition definition = context.MatrixDefinition ?? context.ReportDefinition.MatrixDefinition;
            if (definition == null)
                return null;

            DataTable table = LoadAllData(context);
            if (table == null)
                return null;

            long? maximumIntersections = null;
            ReportViewConfiguration configuration = context.Configuration;
            if (configuration != null && configuration.LimitMatrixRowsAndColumns == true &&
                configuration.MatrixMaxRows.HasValue && configuration.MatrixMaxColumns.HasValue)
            {
                maximumIntersections = (long)configuration.MatrixMaxRows.Value * configuration.MatrixMaxColumns.Value;
            }

            Output output = MatrixCalculator.ComputeMatrix(table.Select(), definition, maximumIntersections);
            output.ShowIntersectionData = context.ShowMatrixIntersectionData;
            return output;
        }

        public static Output ComputeMatrix(MatrixDefinition definition, DataTable table)
        {
            if (definition == null || table == null)
                return null;
            return MatrixCalculator.ComputeMatrix(table.Select(), definition);
        }

        /// <summary>
        /// The aggregation of a report: a row level per group field (one row of all the rows
        /// without grouping), with a grand total, and a column per subtotal (one column of all the
        /// rows without subtotals).
        /// </summary>
        public static MatrixDefinition GetAggregationMatrixDefinition(ReportDefinition report)
        {
            AbstractDimension[] rows = report.ClientGroupBy
                .Where(field => !string.IsNullOrEmpty(field))
                .Select(field => (AbstractDimension)new ByValueDimension(field, GetGroupSortOrder(report, field)))
                .ToArray();
            AbstractDimension[] columns = new AbstractDimension[] { report.SubTotals.Length > 0 ? new SubCalcFieldsDimension(report.SubTotals) : new AllDimension() };

            MatrixDefinition definition = new MatrixDefinition(rows, columns, true, true);
            definition.GrandTotalRows = true;
            return definition;
        }

        /// <summary>
        /// The aggregation over all rows of the view.
        /// </summary>
        public static Output GetAggregationOutput(ReportViewContext context, bool useLoadedData)
        {
            if (context?.ReportDefinition == null)
                return null;
            if (useLoadedData && context.ReportAggregationData != null)
                return context.ReportAggregationData;

            return GetAggregationOutput(context, LoadAllData(context));
        }

        public static Output GetAggregationOutput(ReportViewContext context, DataTable data)
        {
            if (context?.ReportDefinition == null || data == null)
                return null;

            return ComputeMatrix(GetAggregationMatrixDefinition(context.ReportDefinition), data);
        }

        /// <summary>
        /// The rows of the cell matching the intersection (same row and column entry).
        /// </summary>
        public static DataRow[] GetIntersectionData(IEnumerable<IntersectionData> intersections, IntersectionData intersection)
        {
            if (intersections == null || intersection == null)
                return new DataRow[0];

            IntersectionData match = intersections.FirstOrDefault(i => i != null &&
                object.Equals(i.Row, intersection.Row) && object.Equals(i.Column, intersection.Column));
            return match?.Rows ?? new DataRow[0];
        }

        /// <summary>
        /// The rows behind a cell of the aggregation of the report's designer preview data.
        /// </summary>
        public static DataRow[] GetIntersectionData(ReportDefinition report, IntersectionData intersection, int? limitRows)
        {
            if (report == null || intersection == null)
                return new DataRow[0];

            DataTable table = ReportHelper.LoadDesignerDataTable(report, limitRows);
            Output output = ComputeMatrix(GetAggregationMatrixDefinition(report), table);
            return GetIntersectionData(output?.IntersectionData, intersection);
        }

        /// <summary>
        /// The number format of a cell: the column's, or else the row's.
        /// </summary>
        public static string GetCellFormatString(DataDimension column, DataDimension row)
        {
            if (!string.IsNullOrEmpty(column?.CellValueFormat))
                return column.CellValueFormat;
            return row?.CellValueFormat;
        }

        /// <summary>
        /// The data row index where the header shown at the level ends (exclusive): the leaves of
        /// the headers before it along the current path plus its own leaves.
        /// </summary>
        public static int GetBottomRowIndex(MatrixExportDimension[] rows, int level, MatrixExportDimension[] currentRowHeaders, int[] lastHeaderPrintedPerLevel)
        {
            int index = 0;
            for (int l = 0; l <= level; l++)
            {
                MatrixExportDimension[] siblings = l == 0 ? rows : currentRowHeaders[l - 1]?.Children;
                if (siblings == null)
                    break;
                for (int i = 0; i < lastHeaderPrintedPerLevel[l] && i < siblings.Length; i++)
                    index += siblings[i].ChildrenCountAtLeastOne;
            }
            if (currentRowHeaders[level] != null)
                index += currentRowHeaders[level].ChildrenCountAtLeastOne;
            return index;
        }

        // The matrix and the aggregation need every row, not one page.
        private static DataTable LoadAllData(ReportViewContext context)
        {
            bool requiresAll = context.RequiresAllDataInMemory;
            context.RequiresAllDataInMemory = true;
            try
            {
                if (context.ReportDefinition.UsesCustomDataSource())
                    return ReportHelper.FetchFromCustomSource(context, 0);
                if (context.ReportDefinition.UsesSqlDataSources())
                    return ReportHelper.FetchFromDataSource(context, 0);
                return null;
            }
            finally
            {
                context.RequiresAllDataInMemory = requiresAll;
            }
        }

        private static SortOrder GetGroupSortOrder(ReportDefinition report, string field)
        {
            ReportColumn column = report.GetColumnByField(field);
            return column != null && column.SortingOrder == SortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
        }
    }
}
