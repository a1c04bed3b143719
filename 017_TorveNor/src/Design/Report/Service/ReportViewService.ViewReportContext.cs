using System.Linq;
using Newtonsoft.Json;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP.Impl;

namespace TorveNor.Design.Report.Service
{
    public partial class ReportViewService
    {
        /// <summary>
        /// Opens the stored report for viewing in the folder: its first page of rows, its
        /// runtime editable filters and its output flows.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ViewReportContext GetViewReportContext(AbstractUserContext userContext, string elementRegistrationtId, string folderId)
        {
            return GetViewReportContextWithValues(userContext, elementRegistrationtId, folderId, null);
        }

        /// <summary>
        /// As GetViewReportContext, with the filter values (filter name → value, e.g. from the
        /// page's query string) applied before the rows are read.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ViewReportContext GetViewReportContextWithValues(AbstractUserContext userContext, string elementRegistrationId, string folderId, DataPair[] filterValues)
        {
            if (string.IsNullOrEmpty(elementRegistrationId))
                throw new System.ArgumentNullException("elementRegistrationId");

            ReportDefinition report = ReportHelper.LoadReport(userContext, elementRegistrationId, folderId, null);
            if (report == null)
                throw new LoggedException(string.Format("Report '{0}' was not found", elementRegistrationId));
            ReportHelper.CheckForInvalidDataSource(report);

            if (filterValues != null && filterValues.Length > 0)
                ReportHelper.ApplyFilterValues(report.Filters, filterValues, null);

            return BuildViewReportContext(userContext, report, folderId, null);
        }

        /// <summary>
        /// A view of the report of a cached view, with the runtime filter values the user set on
        /// that view.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ViewReportContext GetViewReportContextWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId)
        {
            ReportViewContext source = ReportViewContextStorage.GetById(reportViewContextId);
            if (source == null || source.ReportDefinition == null)
                return null;
            CheckContextOwner(userContext, source);
            return BuildViewReportContext(userContext, source.ReportDefinition, folderId ?? source.FolderId, reportViewContextId);
        }

        /// <summary>
        /// The report is registered for the view's later calls and a runtime view context is
        /// stored for it; the preview holds the first page of rows.
        /// </summary>
        private static ViewReportContext BuildViewReportContext(AbstractUserContext userContext, ReportDefinition report, string folderId, string rteFiltersContextId)
        {
            ReportViewContext runtimeContext = new ReportViewContext(report, folderId, userContext);
            ViewReportContext result = new ViewReportContext();
            result.ReportContextID = InMemoryRegistration.AddObjectToRegistration(report);
            result.InstanceContextId = ReportViewContextStorage.Store(runtimeContext);
            result.RTEFiltersContextId = rteFiltersContextId;
            result.ReportName = report.ReportName;
            result.HasMatrix = report.MatrixDefinition != null;
            result.RuntimeEditable = report.Filters.Where(filter => filter != null && filter.IsRuntimeEditable).ToArray();
            result.OutputFlowReferences = runtimeContext.OutputFlowReferences;
            result.HideDefaultOutputHandling = report.HideDefaultOutputHandling;
            result.Preview = report.GetViewResultReportData(result.ReportContextID, folderId, runtimeContext.Configuration?.RowsPerPage);
            return result;
        }

        [UserCheck]
        [DoNotTranslateDate]
        public string GetJsonReportViewAggregationIntersectionData(AbstractUserContext userContext, string reportViewContextId, IntersectionData intersection)
        {
            ReportViewResult result = GetReportViewAggregationIntersectionData(userContext, reportViewContextId, intersection);
            if (result != null && result.Rows != null)
            {
                foreach (ReportRow row in result.Rows)
                {
                    result.JsonRows.Add(new JsonReportRow(row));
                }
                result.Rows = new ReportRow[0];
            }
            return JsonConvert.SerializeObject(result, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
