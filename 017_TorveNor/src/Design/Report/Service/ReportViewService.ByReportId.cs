using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP.Impl;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// The report viewer's operations that work from a report id and folder (without a cached
    /// view), the release of view contexts and the runtime filter data of a view.
    /// </summary>
    public partial class ReportViewService
    {
        #region Contexts

        /// <summary>
        /// Ends the view: its kept rows are dropped and the context is removed on every server.
        /// </summary>
        [UserCheck]
        public void ReleaseReportContext(AbstractUserContext userContext, string reportViewContextId)
        {
            if (string.IsNullOrWhiteSpace(reportViewContextId))
                return;
            ReportHelper.ReleaseReportViewResultRows(reportViewContextId);
            ReportViewContextStorage.Remove(reportViewContextId, true);
        }

        /// <summary>
        /// Drops only the rows kept for the (drill-down) view; the context stays and reads its
        /// rows again when they are next needed.
        /// </summary>
        [UserCheck]
        public void ReleaseDrillDownDataTable(AbstractUserContext userContext, string reportViewContextId)
        {
            if (string.IsNullOrWhiteSpace(reportViewContextId))
                return;
            ReportHelper.ReleaseReportViewResultRows(reportViewContextId);
        }

        /// <summary>
        /// The rows of the view that fall in the cell of its aggregation (group/chart) output.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportViewResult GetReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            if (string.IsNullOrWhiteSpace(reportViewContextId))
                return null;

            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return null;

            CheckContextOwner(userContext, context);
            DataTable table = ReportHelper.GetReportDataTable(context, 0);
            ReportViewResult result = new ReportViewResult();
            if (context.ReportAggregationData != null && table != null && intersection != null)
            {
                var rows = ReportMatrixHelper.GetIntersectionData(context.ReportAggregationData.IntersectionData, intersection);
                result = ReportHelper.BuildReportViewResultForRows(context, rows);
            }
            return result;
        }

        #endregion

        #region Runtime filters

        /// <summary>
        /// The values the view's runtime filters are set to (filter name → value).
        /// </summary>
        [UserCheck]
        public DataPair[] GetRuntimeFiltersData(AbstractUserContext userContext, string reportViewContextId)
        {
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return new DataPair[0];
            CheckContextOwner(userContext, context);
            return context.Configuration?.FilterValues ?? new DataPair[0];
        }

        /// <summary>
        /// The display values of the view's runtime editable field filters, e.g. "Status is
        /// Open", for the filter bar of the viewer.
        /// </summary>
        [UserCheck]
        public RuntimeFilterInfo[] GetRuntimeFiltersDisplayValue(AbstractUserContext userContext, string reportViewContextId)
        {
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null)
                return new RuntimeFilterInfo[0];
            CheckContextOwner(userContext, context);
            return context.RuntimeEditable
                .OfType<GenericFieldFilter>()
                .SelectMany(filter => ReportHelper.GetDisplayValueOfRuntimeFilters(filter) ?? new RuntimeFilterInfo[0])
                .ToArray();
        }

        #endregion

        #region By report id

        /// <summary>
        /// A view context of the stored report (not kept in the storage), with the filter values
        /// applied to its filters.
        /// </summary>
        private static ReportViewContext BuildUncachedContext(AbstractUserContext userContext, string reportId, string folderId, DataPair[] filterValues)
        {
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentNullException("reportId");

            ReportDefinition report = ReportHelper.LoadReport(userContext, reportId, folderId, null);
            if (report == null)
                throw new LoggedException(string.Format("Report '{0}' was not found", reportId));
            ReportHelper.CheckForInvalidDataSource(report);

            ReportViewContext context = new ReportViewContext(report, folderId, userContext);
            if (filterValues != null && filterValues.Length > 0)
            {
                context.Configuration.FilterValues = filterValues;
                ReportHelper.ApplyFilterValues(context.Filters, filterValues, context.Configuration.PageContextId);
            }
            return context;
        }

        [UserCheck]
        [DoNotTranslateDate]
        public Output ComputeMatrix(AbstractUserContext userContext, string reportId, string folderId)
        {
            ReportViewContext context = BuildUncachedContext(userContext, reportId, folderId, null);
            if (context.ReportDefinition.MatrixDefinition == null)
                return null;
            return ReportMatrixHelper.ComputeMatrix(context);
        }

        [UserCheck]
        [DoNotTranslateDate]
        public Output GetAggregationOutput(AbstractUserContext userContext, string reportId, string folderId)
        {
            ReportViewContext context = BuildUncachedContext(userContext, reportId, folderId, null);
            return ReportMatrixHelper.GetAggregationOutput(context, false);
        }

        /// <summary>
        /// The report rows that fall in the matrix cell.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection)
        {
            if (intersection == null)
                return null;
            ReportViewContext context = BuildUncachedContext(userContext, reportId, folderId, null);
            DataRow[] rows = ReportMatrixHelper.GetIntersectionData(context.ReportDefinition, intersection, null);
            return ReportHelper.BuildReportResultData(reportId, context.ReportDefinition, rows);
        }

        /// <summary>
        /// The report rows that fall in the cell of the report's aggregation (group/chart) output.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ViewReportResultData GetAggregationIntersectionData(AbstractUserContext userContext, string reportId, string folderId, IntersectionData intersection)
        {
            if (intersection == null)
                return null;
            ReportViewContext context = BuildUncachedContext(userContext, reportId, folderId, null);
            Output aggregation = ReportMatrixHelper.GetAggregationOutput(context, false);
            if (aggregation == null)
                return ReportHelper.BuildReportResultData(reportId, context.ReportDefinition, new DataRow[0]);
            DataRow[] rows = ReportMatrixHelper.GetIntersectionData(aggregation.IntersectionData, intersection);
            return ReportHelper.BuildReportResultData(reportId, context.ReportDefinition, rows);
        }

        [UserCheck]
        [DoNotTranslateDate]
        public ReportTextOutput[] GetReportTextOutput(AbstractUserContext userContext, string reportId, string folderId, ReportTextOutputType type)
        {
            ReportViewContext context = BuildUncachedContext(userContext, reportId, folderId, null);
            return ReportHelper.GetReportTextOutput(reportId, context.ReportDefinition, type, folderId);
        }

        /// <summary>
        /// A page of the stored report's rows. The columns given set the sorting (columns with a
        /// sort order, in their order); the names given as filters are grouped by.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public PagedResultData GetPaginatedReportData(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex,
            int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns)
        {
            return GetPaginatedReportDataWithValues(userContext, elementRegistrationId, folderId, pageIndex, rowsperPage, usePaging, filters, columns, null);
        }

        [UserCheck]
        [DoNotTranslateDate]
        public PagedResultData GetPaginatedReportDataWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, int pageIndex,
            int rowsperPage, bool? usePaging, string[] filters, ReportColumnInfo[] columns, DataPair[] filterValues)
        {
            ReportViewContext context = BuildUncachedContext(userContext, elementRegistrationId, folderId, filterValues);
            ReportDefinition report = context.ReportDefinition;

            List<string> groupBy = (filters ?? new string[0]).Where(name => !string.IsNullOrEmpty(name)).ToList();
            List<Tuple<string, SortOrder>> sortBy = (columns ?? new ReportColumnInfo[0])
                .Where(column => column != null && !string.IsNullOrEmpty(column.FieldName) && column.SortingOrder != SortOrder.None)
                .Select(column => Tuple.Create(column.FieldName, column.SortingOrder))
                .ToList();
            if (sortBy.Count == 0)
            {
                sortBy = report.Columns
                    .Where(column => column.FieldData != null && column.SortingOrder != SortOrder.None)
                    .Select(column => Tuple.Create(column.FieldData.Name, column.SortingOrder))
                    .ToList();
            }

            return report.GetPagedReportData(null, pageIndex, usePaging, rowsperPage, groupBy, sortBy);
        }

        #endregion
    }
}
