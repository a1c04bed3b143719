/*
 * Serves report view requests by looking up a view context by id, or rebuilding it from a
 * configuration, and passing it to ReportHelper or ReportOutputHelper to produce grid,
 * hierarchical, image or output-preview data. The static fields are shared by every instance of
 * the service: a string-to-string map keyed by context id, two time-bound caches of accessor data
 * and a shared content cache of view contexts. Most methods return null, or change nothing, when
 * storage has no context for the given id, so callers must handle a missing context. Drill-down
 * retrieval falls back to the ordinary grid path when no drill-down context comes back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.AOP;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// Report services provides methods used to generate custom reports.
    /// </summary>
    public partial class ReportViewService : AuthenticatedService, IReportViewService
    {
        const string ServiceName = "ReportViewService";
        static Log log = new Log(ServiceName);

        internal static readonly SyncDictionary<string, string> reportRegistrationByContextId
            = new SyncDictionary<string, string>();
        /// <summary>
        /// Both time-bound caches are built with two 30-minute spans and a string label, and both
        /// are keyed by string.
        /// </summary>
        internal static TimeBoundCache<string, List<AccessorKey>> filtersAccessorsCache =
            new TimeBoundCache<string, List<AccessorKey>>(new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), "ReportViewServiceFiltersAccessorsCache");
        internal static TimeBoundCache<string, Dictionary<AccessorKey, string>> overrideDisplayLabelAccessorsCache =
            new TimeBoundCache<string, Dictionary<AccessorKey, string>>(new TimeSpan(0, 30, 0), new TimeSpan(0, 30, 0), "ReportViewServiceOverrideDisplayLabelAccessorsCache");
        /// <summary>
        /// The cache label here is "ReportViewServiceCache", because ServiceName is
        /// "ReportViewService".
        /// </summary>
        internal static SharedContentCache<ReportViewContext> reportContexts
            = new SharedContentCache<ReportViewContext>(ServiceName + "Cache", true);
        #region public Methods
        /// <summary>
        /// It gets the grid view results of a hierarchical view as a datagrid
        /// </summary>
        /// <param name="reportViewContextId">Id of context within which report is running</param>
        /// <param name="configuration">The configuration of the view as defined by calling function</param>
        /// <param name="selectionParams">The values for any runtime filters</param>
        /// <param name="parentId">The id for the parent row when expanding a row</param>
        /// <param name="pageIndex">The page being asked for</param>
        /// <param name="expandedRows">RowIds that are currently expanded</param>
        /// <returns>The grid view result</returns>
        public GridViewResultData GetHierarchicalViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, string parentId, int pageIndex, string[] expandedRows)
        {
            // With a null configuration the stored context is used unchanged. Otherwise
            // UpdateReportViewInfo applies the configuration and page index with the Hierarchical
            // output type before the data is read.
            var viewContext = configuration == null
                ? ReportViewContextStorage.GetById(reportViewContextId)
                : UpdateReportViewInfo(context, reportViewContextId, configuration, pageIndex, ReportTextOutputType.Hierarchical);

            if (viewContext == null)
                return null;

            var result = ReportHelper.GetHierarchicalViewResultData(viewContext, selectionParams, parentId, pageIndex, false, expandedRows);
            // TotalRowsCount is overwritten with the row count of the whole view result, not the
            // number of rows returned for this page or parent row.
            result.TotalRowsCount = viewContext.ReportViewResult.RowCount;
            return result;
        }
        public byte[] GetImageDataById(AbstractUserContext context, string imageId) 
        {
            // A null or empty image id returns null without calling the helper.
            if (string.IsNullOrEmpty(imageId))
				return null;
            try
            {
                return ReportHelper.GetImageInfoByImageId(imageId);
            }
            catch (Exception e)
            {
                // Any exception is logged as a warning and turned into null, so a caller gets the
                // same null for an empty id and for a failed fetch.
                log.Warn(e, "Image with id " + imageId + " had error on fetching data.");
                return null;
            }
        }

        /// <summary>
        /// It provide grid view results as a datagrid
        /// </summary>
        public GridViewResultData UpdateGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data)
        {
            var reportViewContext = UpdateReportViewInfo(context, reportViewContextId, configuration, pageIndex, reportTextOutputType);
            // A null context from UpdateReportViewInfo gives a null result rather than an
            // exception.
            return reportViewContext == null ? null : ReportHelper.GetGridViewResultData(reportViewContext, selectionParams, isInDesignMode);                
        }

        /// <summary>
        /// It provide drill down grid view results as a datagrid.
        /// </summary>
        public GridViewResultData UpdateDrillDownGridViewResultData(AbstractUserContext context, string reportViewContextId, ReportViewConfiguration configuration, DataPair[] selectionParams, int pageIndex = 1, bool isInDesignMode = false, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Data)
        {
            var reportViewContext = UpdateDrillDownReportViewInfo(context, reportViewContextId, configuration, pageIndex, reportTextOutputType);
            if (reportViewContext != null)
            {
                var result = ReportHelper.GetGridViewResultData(reportViewContext, selectionParams, isInDesignMode);                
                // The drill-down context's result rows are released only after the grid data has
                // been built from them. The release uses the drill-down context's own ContextId,
                // not the incoming reportViewContextId.
                ReportHelper.ReleaseReportViewResultRows(reportViewContext.ContextId);
                return result;
            }
            // When no drill-down context is produced, the same arguments go through the ordinary
            // grid path, which may itself return null.
            return UpdateGridViewResultData(context, reportViewContextId, configuration, selectionParams, pageIndex, isInDesignMode, reportTextOutputType);
        }
        /// <summary>
        /// Updates columns position. This is a common method for frontend table and backend view manager services.
        /// </summary>
        /// <param name="columns">Columns from frontend and backend view manager services</param>
        public void UpdateColumnsPosition(AbstractUserContext userContext, string reportViewContextId, ReportColumnInfo[] columns)
        {
            var reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (reportViewContext != null)
            {
                // Merging must come before ApplyToDefinition so that the context's report
                // definition receives the new column positions. The false flag is passed to
                // MergeColumns as it stands.
                reportViewContext.Configuration.MergeColumns(columns, false);
                reportViewContext.Configuration.ApplyToDefinition(reportViewContext.ReportDefinition);

                // After the in-memory update, the report is reloaded by its id and the context's
                // configuration is checked against the loaded definition.
                var reportDefinition = ReportHelper.LoadReport(userContext, reportViewContext.ReportId);
                reportViewContext.CheckContextConfiguration(reportDefinition);
            }
        }

        public void ResetReportFilters(AbstractUserContext userContext, string reportViewContextId)
        {
            var reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (reportViewContext != null)
            {
                // ResetReportFilters copies the filter values of a freshly loaded definition into
                // the context. ClearReportFilters below sets the filters to their defaults
                // instead. In both methods an unknown context or a null definition leaves the
                // context unchanged.
                var newReportDefinition = ReportHelper.LoadReport(userContext, reportViewContext.ReportId, false);
                if (newReportDefinition != null)
                    reportViewContext.SetDefinitionFilterValuesToContext(newReportDefinition);
            }
        }

        public void ClearReportFilters(AbstractUserContext userContext, string reportViewContextId)
        {
            var reportViewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (reportViewContext != null)
            {
                var newReportDefinition = ReportHelper.LoadReport(userContext, reportViewContext.ReportId, false);
                if (newReportDefinition != null)
                    reportViewContext.SetFilterValuesToDefault(newReportDefinition);
            }
        }
        #endregion
        public String GetOutputReportUrl(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId, string host, OutputReportType type)
        {
            // Packs the user, report, context and folder ids into one OutputReportParam and lets
            // the helper build the URL for the given host and output type.
            return ReportOutputHelper.GetOutputReportUrl(new OutputReportParam(userContext, reportId, reportViewContextId, currentFolderId), host, type);
        }

        /// <summary>
        /// The rows of the stored view context with the report's name and description; an unknown
        /// or expired context id yields null.
        /// </summary>
        public OutputReportResultData GetOutputPreviewReport(AbstractUserContext userContext, string reportId, string reportViewContextId, string currentFolderId)
        {
            var viewContext = ReportViewContextStorage.GetById(reportViewContextId);
            if (viewContext == null)
                return null;

            // Name and description come from the stored context's definition, and Folder echoes
            // the folder id passed in.
            return new OutputReportResultData
            {
                ReportName = viewContext.ReportDefinition.ReportName,
                ReportDescription = viewContext.ReportDefinition.ReportDescription,
                Folder = currentFolderId,
                ViewResultData = viewContext.ReportDefinition.GetViewResultReportData(reportViewContextId, currentFolderId, null)
            };
        }

        public OutputReportResultData GetOutputPreviewReportByKey(String key)
        {
            OutputReportParam paramReport;
            // The key is resolved into the stored parameters, which are then used as if
            // GetOutputPreviewReport had been called directly.
            ReportOutputHelper.GetParamsSessionFromKey(key, out paramReport);
            return GetOutputPreviewReport(paramReport.User, paramReport.ReportId, paramReport.ReportContextId, paramReport.CurrentFolderId);
        }

        public bool IsReportViewContextCacheOwner(AbstractUserContext userContext, string reportViewContextId)
        {
            // Returns true whenever storage returns a context for the id, whoever the user is.
            return ReportViewContextStorage.GetById(reportViewContextId) != null;
        }

        public bool RemoveReportViewContextOwner(AbstractUserContext userContext, string reportViewContextId)
        {
            // The entry is removed only if present, and the method returns true either way, so an
            // unknown id also yields true.
            if (ReportViewContextCacheOwnerProvider.reportViewContextCacheOwner.ContainsKey(reportViewContextId))
                ReportViewContextCacheOwnerProvider.reportViewContextCacheOwner.Remove(reportViewContextId);
            return true;
        }

        /// <summary>
        /// Holds the layout of one matrix cell, copied from a CellTemplate, with hidden data items
        /// filtered out.
        /// </summary>
        private class TableCellLayoutInfo
        {
            public TableCellLayoutInfo(CellTemplate cellTemplate)
            {
                Row = cellTemplate.Row;
                Column = cellTemplate.Column;
                // Only the span along the template's SpanDirection is copied. For example, a
                // Vertical template with RowSpan 3 gives RowSpan 3 and ColumnSpan 0, and
                // ColumnSpanBehavior keeps its default value.
                if (cellTemplate.SpanDirection == SpanDirection.Vertical)
                {
                    RowSpan = cellTemplate.RowSpan;
                    RowSpanBehavior = cellTemplate.RowSpanBehavior;
                }
                else if (cellTemplate.SpanDirection == SpanDirection.Horizontal)
                {
                    ColumnSpan = cellTemplate.ColumnSpan;
                    ColumnSpanBehavior = cellTemplate.ColumnSpanBehavior;
                }
                // Builds a new list holding only the non-hidden items, so later changes to it do
                // not touch the template's Items.
                CellDataTemplateList = new List<CellDataTemplate>(((IEnumerable<CellDataTemplate>)cellTemplate.Items).Where(i => !i.IsHidden));
                Style = cellTemplate.Style;
                NullValueBehavior = cellTemplate.NullValueBehavior;
            }

            public List<CellDataTemplate> CellDataTemplateList { get; private set; }
            public CellTemplateStyle Style { get; private set; }
            public int Row { get; set; }
            public int Column { get; set; }
            public int RowSpan { get; set; }
            public int ColumnSpan { get; set; }
            public SpanBehavior RowSpanBehavior { get; set; }
            public SpanBehavior ColumnSpanBehavior { get; set; }
            public CellBehavior NullValueBehavior { get; private set; }
            /// <summary>
            /// UseMergeData and HasValue are not set by the constructor and start as false.
            /// </summary>
            public bool UseMergeData { get; set; }
            public bool HasValue { get; set; }
        }
    }
}
