using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Folder = TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// The report designer's session operations: opening a report for design, previews, saving,
    /// validation, filters, charts, views, the matrix and the edit contexts of the report's parts.
    /// </summary>
    public partial class ReportService
    {
        #region Design session

        /// <summary>
        /// Opens the report of the registration for design: a design copy of the stored definition
        /// is registered in memory and described (with its first rows when limitRows is given).
        /// </summary>
        [UserCheck]
        public DesignReportContext GetReportContext(AbstractUserContext userContext, string folderId, string elementRegistrationtID, int? limitRows)
        {
            if (string.IsNullOrEmpty(elementRegistrationtID))
                throw new ArgumentNullException("elementRegistrationtID");

            bool cached;
            ReportDesignDefinition report = ReportHelper.LoadReportDesignDefinition(userContext, elementRegistrationtID, out cached);
            if (report == null)
                throw new LoggedException(string.Format("Report '{0}' was not found", elementRegistrationtID));

            ReportHelper.CheckForInvalidDataSource(report);
            return report.BuildDesignReportContext(userContext, folderId, limitRows, false);
        }

        [UserCheck]
        public void ReleaseDesignReportContext(AbstractUserContext userContext, string reportContextId)
        {
            if (string.IsNullOrEmpty(reportContextId))
                return;
            ClearFilters(reportContextId);
            ReportHelper.ReleaseDesignReportContext(reportContextId);
        }

        [UserCheck]
        public ReportDisplayData GetDisplayData(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            return report == null ? null : new ReportDisplayData(report);
        }

        [UserCheck]
        public DesignReportResultData GetDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows, bool fetchData)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;
            return report.GetPreview(reportContextId, limitRows, folderId, false, fetchData);
        }

        /// <summary>
        /// The preview after a change: the cached output of the report is dropped first, so the
        /// rows are read again.
        /// </summary>
        [UserCheck]
        public DesignReportResultData RefreshDesignPreview(AbstractUserContext userContext, string folderId, string reportContextId, int? limitRows)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
            return report.GetPreview(reportContextId, limitRows, folderId, true, true);
        }

        /// <summary>
        /// A view context of the report being designed with the designer's sorting, grouping and
        /// column order applied.
        /// </summary>
        [UserCheck]
        public ReportViewContext BuildReportViewContext(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows, DataPair[] sort, string[] groups, string[] columnOrder)
        {
            (ReportViewContext context, DataTable _) = BuildReportViewContext(userContext, reportContextId, folderId, limitRows,
                sort, groups, columnOrder, outputType: ReportTextOutputType.Data, isDesignView: true, getTotalRowsCount: false);
            return context;
        }

        /// <summary>
        /// Builds a design-time view context and reads its data: the designer's sort pairs
        /// (column name → "Ascending"/"Descending"), grouped columns and column order are applied
        /// to the definition first.
        /// </summary>
        private (ReportViewContext, DataTable) BuildReportViewContext(AbstractUserContext userContext, string reportContextId, string folderId, int? limitRows,
            DataPair[] sorting, string[] grouping, string[] columnOrder, ReportTextOutputType outputType, bool isDesignView, bool getTotalRowsCount)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return (null, null);

            if (sorting != null)
            {
                foreach (DataPair pair in sorting.Where(p => p != null && !string.IsNullOrEmpty(p.Name)))
                {
                    ReportColumn column = report.Columns.FirstOrDefault(c => c.FieldData != null && c.FieldData.Name == pair.Name);
                    if (column != null)
                    {
                        SortOrder order;
                        column.SortingOrder = Enum.TryParse(Convert.ToString(pair.OutputValue), true, out order) ? order : SortOrder.Ascending;
                    }
                }
            }
            if (grouping != null)
            {
                report.ClientGroupBy = grouping;
            }
            if (columnOrder != null && columnOrder.Length > 0)
            {
                // Columns named in the order come first, in that order; the others keep their
                // place after them.
                List<string> order = columnOrder.ToList();
                report.Columns = report.Columns
                    .Select((column, index) => new { column, index, rank = order.IndexOf(column.FieldData != null ? column.FieldData.Name : column.Title) })
                    .OrderBy(item => item.rank < 0 ? int.MaxValue : item.rank)
                    .ThenBy(item => item.index)
                    .Select(item => item.column)
                    .ToArray();
            }

            ReportViewContext context = new ReportViewContext(report, folderId, userContext)
            {
                Configuration = { RowsPerPage = limitRows },
                DesignTime = isDesignView
            };
            return UpdateReportViewContext(context, report, outputType, limitRows);
        }

        /// <summary>
        /// Reads the data of the view context: the table of the first page (limitRows rows at
        /// most, through the context's page size), which the context keeps as its current data.
        /// The rows are the same for every text output type.
        /// </summary>
        private static (ReportViewContext, DataTable) UpdateReportViewContext(ReportViewContext context, ReportDefinition report, ReportTextOutputType outputType, int? limitRows)
        {
            if (context == null || report == null)
                return (context, null);
            DataTable table = ReportHelper.SetupReportViewContextData(context, 0);
            return (context, table);
        }

        #endregion

        #region Save and validation

        [UserCheck]
        public void SaveReport(AbstractUserContext userContext, string reportContextId)
        {
            SaveReportWithPreview(userContext, reportContextId, null, null);
        }

        /// <summary>
        /// Stores the designed definition in its registration and, when given, the designer's
        /// preview image and thumbnail of the report.
        /// </summary>
        [UserCheck]
        public void SaveReportWithPreview(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                throw new LoggedException(string.Format("Report context '{0}' was not found", reportContextId));

            report.SaveReport();
            ConfigurationStorageService.SavePreviewImage(report.RegistrationID, userContext, false, null, null, DateTime.Now, preview, thumb);
            SendReportEvent(reportContextId, new ReportPropertyChanged() { ReportContextId = reportContextId, PropertyName = "Saved" });
        }

        /// <summary>
        /// As SaveReportWithPreview; a comment that is not blank is added to the registration's
        /// history and kept as the last comment for the save.
        /// </summary>
        [UserCheck]
        public void SaveReportWithPreviewAndComment(AbstractUserContext userContext, string reportContextId, byte[] preview, byte[] thumb, string comment)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                throw new LoggedException(string.Format("Report context '{0}' was not found", reportContextId));

            ElementRegistration.LastComment = comment;
            if (!string.IsNullOrWhiteSpace(comment) && !string.IsNullOrEmpty(report.RegistrationID))
            {
                ConfigurationStorageService.Instance.AddComment(userContext, report.RegistrationID, comment);
            }
            SaveReportWithPreview(userContext, reportContextId, preview, thumb);
        }

        [UserCheck]
        public ReportValidationInfo ValidateReport(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            return report == null ? null : report.ValidateData();
        }

        [UserCheck]
        public string GetReportSQLText(AbstractUserContext userContext, string reportContextId)
        {
            return GetReportSQLText(ReportHelper.GetReport(reportContextId), reportContextId);
        }

        /// <summary>
        /// Sorts the report by the column of the name (the first column of the name when more
        /// data sources have one).
        /// </summary>
        [UserCheck]
        public void SetReportSorting(AbstractUserContext userContext, string reportContextId, string columnName, SortOrder order)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || string.IsNullOrEmpty(columnName))
                return;

            ReportColumn column = report.Columns.FirstOrDefault(c => c.FieldData != null && c.FieldData.Name == columnName)
                ?? report.Columns.FirstOrDefault(c => c.Title == columnName);
            if (column == null)
                return;

            report.ClearTree();
            column.SortingOrder = order;
            report.DefaultColumnSort = column.FieldData != null ? column.FieldData.Name : columnName;
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
            SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
        }

        #endregion

        #region Filters

        /// <summary>
        /// Adds a copy of the available filter (data source or filter of the designer's tree) to
        /// the report under the given name and returns the edit context of the new filter.
        /// </summary>
        [UserCheck]
        public string AddFilterToReport(AbstractUserContext userContext, string reportContextId, string filterID, string name)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;

            IReportFilter available = GetFilterByID(reportContextId, filterID);
            if (available == null)
                throw new LoggedException(string.Format("Filter '{0}' is not available for this report", filterID));

            IReportFilter filter = WritableHelper.Clone<IReportFilter>(available);
            if (!string.IsNullOrEmpty(name))
                filter.Name = name;

            report.AddFilter(filter, false);
            string editContext = ReportHelper.GetEditContextForFilter(reportContextId, report.ReportFilters.GetFilterID(filter));
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
            SendReportEvent(reportContextId, new ReportFilterAdded() { ReportContextId = reportContextId });
            SendReportEvent(reportContextId, new ReportElementAdded() { ReportContextId = reportContextId, ReportElementInfo = new ReportElementInfo(filter) { FilterContextID = editContext } });
            return editContext;
        }

        /// <summary>
        /// Adds the data source (when the report does not have it yet) and then the column of it;
        /// returns the column's edit context.
        /// </summary>
        [UserCheck]
        public string AddColumnAndDataSourceToReport(AbstractUserContext userContext, string reportContextId, string columnName, string dataSourceRegistrationId, string dataSourceName)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;

            bool hasDataSource = report.Filters.Any(f => f != null && (f.Name == dataSourceName || f.ID == dataSourceRegistrationId));
            if (!hasDataSource && !string.IsNullOrEmpty(dataSourceRegistrationId))
            {
                AddFilterToReport(userContext, reportContextId, dataSourceRegistrationId, dataSourceName);
            }
            return AddColumnToReport(userContext, reportContextId, columnName, dataSourceName);
        }

        [UserCheck]
        public void MakeFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID, bool isRuntimeEditable)
        {
            IReportFilter filter = GetReportFilterByContextId(reportContextId, filterContextID);
            if (filter == null || filter.IsRuntimeEditable == isRuntimeEditable)
                return;
            filter.IsRuntimeEditable = isRuntimeEditable;
            SendReportEvent(reportContextId, new ReportPropertyChanged() { ReportContextId = reportContextId, PropertyName = "Filters" });
        }

        [UserCheck]
        public bool GetFilterRuntimeEditable(AbstractUserContext userContext, string reportContextId, string filterContextID)
        {
            IReportFilter filter = GetReportFilterByContextId(reportContextId, filterContextID);
            return filter != null && filter.IsRuntimeEditable;
        }

        private static IReportFilter GetReportFilterByContextId(string reportContextId, string filterContextID)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || string.IsNullOrEmpty(filterContextID))
                return null;
            string filterId = ReportHelper.GetFilterIdByContextId(filterContextID);
            return filterId == null ? null : report.ReportFilters.GetFilterByID(filterId);
        }

        /// <summary>
        /// The description of the entity of the type and id (its description, else its name), for
        /// labels of links in report rows.
        /// </summary>
        [UserCheck]
        public string GetEntityDescription(AbstractUserContext userContext, string entityType, string entityID)
        {
            if (string.IsNullOrEmpty(entityType) || string.IsNullOrEmpty(entityID))
                return null;
            Type type = TypeUtilities.FindTypeByFullName(entityType, false);
            if (type == null || !typeof(IORMEntity).IsAssignableFrom(type))
                return null;

            IORMEntity entity = new DynamicORM().Fetch(type, entityID, false, false);
            AbstractEntity abstractEntity = entity as AbstractEntity;
            if (abstractEntity == null)
                return entity?.ToString();
            return !string.IsNullOrEmpty(abstractEntity.EntityDescription) ? abstractEntity.EntityDescription : abstractEntity.EntityName;
        }

        #endregion

        #region Designer tree

        /// <summary>
        /// The folder of the designer's tree with its available elements of the kind and its
        /// sub-folders (one level; their elements are read when they are opened).
        /// </summary>
        [UserCheck]
        public ReportDesignerFolderInfo GetDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string folderID, ReportElementType nodesType)
        {
            if (string.IsNullOrEmpty(folderID))
                folderID = DaltaBex.SystemFolderID;

            ReportElementInfo[] elements = InternallyGetAvailableElementsForReport(userContext, reportContextId, folderID)
                .Where(e => e.ElementType == nodesType).ToArray();
            Folder.Folder[] subFolders = FindSubFoldersWithConfigurations(userContext, reportContextId, folderID, nodesType) ?? new Folder.Folder[0];

            Folder.Folder folder = BaseORMEntity.Exists<Folder.Folder>(folderID) ? BaseORMEntity.Fetch<Folder.Folder>(folderID) : null;
            ReportDesignerFolderInfo info = folder != null ? new ReportDesignerFolderInfo(folder) : new ReportDesignerFolderInfo() { FolderID = folderID, Name = folderID };
            info.Elements = elements;
            info.ElementsCount = elements.Length;
            info.Subfolders = subFolders.Select(f => new ReportDesignerFolderInfo(f)).ToArray();
            return info;
        }

        /// <summary>
        /// The available elements of the kind, in all folders, whose name or description holds
        /// the search text (case-insensitive), grouped by their folder.
        /// </summary>
        [UserCheck]
        public ReportDesignerFolderInfo SearchDesignerTreeInfo(AbstractUserContext userContext, string reportContextId, string searchCriteria, ReportElementType nodesType)
        {
            string criteria = (searchCriteria ?? string.Empty).Trim();
            ReportElementInfo[] found = InternallyGetAvailableElementsForReport(userContext, reportContextId, DaltaBex.SystemFolderID, true)
                .Where(e => e.ElementType == nodesType)
                .Where(e => criteria.Length == 0
                    || (e.Name != null && e.Name.IndexOf(criteria, StringComparison.OrdinalIgnoreCase) >= 0)
                    || (e.Description != null && e.Description.IndexOf(criteria, StringComparison.OrdinalIgnoreCase) >= 0))
                .ToArray();

            ReportDesignerFolderInfo root = new ReportDesignerFolderInfo() { FolderID = DaltaBex.SystemFolderID, Name = criteria };
            root.Subfolders = found
                .GroupBy(e => e.EntityFolderId ?? string.Empty)
                .Select(g =>
                {
                    Folder.Folder folder = !string.IsNullOrEmpty(g.Key) && BaseORMEntity.Exists<Folder.Folder>(g.Key) ? BaseORMEntity.Fetch<Folder.Folder>(g.Key) : null;
                    ReportDesignerFolderInfo sub = folder != null ? new ReportDesignerFolderInfo(folder) : new ReportDesignerFolderInfo() { FolderID = g.Key, Name = g.Key };
                    sub.Elements = g.ToArray();
                    sub.ElementsCount = sub.Elements.Length;
                    sub.Subfolders = new ReportDesignerFolderInfo[0];
                    return sub;
                })
                .ToArray();
            root.Elements = new ReportElementInfo[0];
            root.ElementsCount = found.Length;
            return root;
        }

        #endregion

        #region Charts and views

        /// <summary>
        /// Charts need at least one column to take their values from, and a report behaviour that
        /// allows chart views.
        /// </summary>
        [UserCheck]
        public bool CanUseCharts(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            return report != null && report.CanAddChartView && report.Columns.Length > 0;
        }

        [UserCheck]
        public string AddDotsChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Dots);
        }

        [UserCheck]
        public string AddLinesChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Lines);
        }

        [UserCheck]
        public string AddPiesChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Pies);
        }

#pragma warning disable 612, 618 // gauges and counters are kept for reports made with them
        [UserCheck]
        public string AddGaugesChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Gauges);
        }

        [UserCheck]
        public string AddCounterChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Counter);
        }

        [UserCheck]
        public string AddCountersChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Counters);
        }
#pragma warning restore 612, 618

        [UserCheck]
        public string AddRingChart(AbstractUserContext userContext, string reportContextId)
        {
            return AddChartByType(reportContextId, ChartType.Ring);
        }

        /// <summary>
        /// Takes the designer's choice of the report's views.
        /// </summary>
        [UserCheck]
        public void UpdateClientData(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || data == null)
                return;
            ApplyClientData(report, data);
        }

        /// <summary>
        /// As UpdateClientData, and the designer's clients are told that the views changed, so
        /// the previews of new views are built.
        /// </summary>
        [UserCheck]
        public void UpdateReportViews(AbstractUserContext userContext, string reportContextId, ReportClientData data)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || data == null)
                return;
            ApplyClientData(report, data);
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
            SendReportEvent(reportContextId, new ReportPreviewDataChanged() { ReportContextId = reportContextId });
        }

        private static void ApplyClientData(ReportDefinition report, ReportClientData data)
        {
            report.ShowMatrixView = data.ShowMatrixView;
            report.ShowRowSummaryView = data.ShowRowSummaryView;
            report.ShowBlurbSummaryView = data.ShowBlurbSummaryView;
            report.ShowTextSummaryView = data.ShowTextSummaryView;
            report.ShowCellSummaryView = data.ShowCellSummaryView;
            report.ShowCalendarSummaryView = data.ShowCalendarSummaryView;
            report.ShowTileView = data.ShowTileView;
            if (report.ShowMatrixView && report.MatrixDefinition == null)
            {
                report.MatrixDefinition = new MatrixDefinition();
            }
        }

        #endregion

        #region Matrix

        [UserCheck]
        public MatrixDefinition GetMatrixDefinition(AbstractUserContext userContext, string reportContextId)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            return report?.MatrixDefinition;
        }

        [UserCheck]
        public void UpdateMatrixDefinition(AbstractUserContext userContext, string reportContextId, MatrixDefinition matrixDefinition)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return;
            report.MatrixDefinition = matrixDefinition;
            ReportMatrixHelper.InvalidateCachedReportOutput(report);
            SendReportEvent(reportContextId, new ReportMatrixDefinitionChanged() { ReportContextId = reportContextId });
        }

        /// <summary>
        /// The matrix output of the report over its first limitRows rows.
        /// </summary>
        [UserCheck]
        public Output ComputeMatrix(AbstractUserContext userContext, string reportContextId, int? limitRows)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || report.MatrixDefinition == null)
                return null;

            ReportViewContext context = new ReportViewContext(report, null, userContext)
            {
                Configuration = { RowsPerPage = limitRows },
                DesignTime = true
            };
            return ReportMatrixHelper.ComputeMatrix(context);
        }

        /// <summary>
        /// The report rows that fall in the matrix cell.
        /// </summary>
        [UserCheck]
        public ViewReportResultData GetMatrixIntersectionData(AbstractUserContext userContext, string reportContextId, IntersectionData intersection, int? limitRows)
        {
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null || intersection == null)
                return null;
            DataRow[] rows = ReportMatrixHelper.GetIntersectionData(report, intersection, limitRows);
            return ReportHelper.BuildReportResultData(reportContextId, report, rows);
        }

        #endregion

        #region Edit contexts

        /// <summary>
        /// The edit context of a report part given by its prefixed id (filter, field or chart), or
        /// of the report itself for a report context id.
        /// </summary>
        [UserCheck]
        public string GetEditContext(AbstractUserContext userContext, string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            if (id.StartsWith(ReportHelper.FILTER_PREFIX) || id.StartsWith(ReportHelper.FIELD_PREFIX) || id.StartsWith(ReportHelper.CHART_PREFIX))
                return id;

            string reportContextId = ReportHelper.GetReportContextId(id);
            ReportDefinition report = ReportHelper.GetReport(reportContextId);
            if (report == null)
                return null;
            return ReportHelper.REPORT_PREFIX + reportContextId;
        }

        [UserCheck]
        public string GetEditContextForFilter(AbstractUserContext userContext, string reportContextId, string filterId)
        {
            return ReportHelper.GetEditContextForFilter(reportContextId, filterId);
        }

        [UserCheck]
        public string GetEditContextForField(AbstractUserContext userContext, string reportContextId, string fieldId)
        {
            return ReportHelper.GetEditContextForField(reportContextId, fieldId);
        }

        [UserCheck]
        public string GetEditContextForChart(AbstractUserContext userContext, string reportContextId, string chartId)
        {
            return ReportHelper.GetEditContextForChart(reportContextId, chartId);
        }

        /// <summary>
        /// Creates the property editing context of a report part from its edit context id
        /// ("ReportFilter:report:filter", "ReportField:report:column", "ReportChart:report:chart",
        /// "ReportContext:report"). Ids of other kinds are left to the other factories.
        /// </summary>
        public bool GetOrCreateContextProvider(string id, out IContextProvider contextProvider)
        {
            contextProvider = null;
            if (string.IsNullOrEmpty(id))
                return false;

            object target = null;
            if (id.StartsWith(ReportHelper.FILTER_PREFIX))
            {
                string[] parts = id.Split(':');
                if (parts.Length != 3) return false;
                ReportDefinition report = ReportHelper.GetReport(parts[1]);
                target = report?.ReportFilters.GetFilterByID(parts[2]);
            }
            else if (id.StartsWith(ReportHelper.FIELD_PREFIX))
            {
                string[] parts = id.Split(':');
                if (parts.Length != 3) return false;
                ReportDefinition report = ReportHelper.GetReport(parts[1]);
                target = report?.GetColumnById(parts[2]);
            }
            else if (id.StartsWith(ReportHelper.CHART_PREFIX))
            {
                string[] parts = id.Split(':');
                if (parts.Length != 3) return false;
                ReportDefinition report = ReportHelper.GetReport(parts[1]);
                target = report?.Charts.FirstOrDefault(c => c.Id == parts[2]);
            }
            else if (id.StartsWith(ReportHelper.REPORT_PREFIX))
            {
                target = ReportHelper.GetReport(ReportHelper.GetReportContextId(id));
            }
            else
            {
                return false;
            }

            if (target == null)
                return false;
            contextProvider = new ReflectionContextProvider(target);
            return true;
        }

        #endregion
    }
}
