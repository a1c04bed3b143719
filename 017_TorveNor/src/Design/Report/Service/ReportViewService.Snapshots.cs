/*
 * Serves snapshot, summary and text-output requests for reports, working either from the stored
 * report or from a cached view context. Two private helpers prepare the input: GetOwnedContext
 * fetches a cached context and checks its owner, and LoadReportForFolder loads a stored report,
 * checks its data source and points folder-aware filters at the requested folder. The public
 * methods then hand the report definition to ReportSnapshotService or ReportHelper, so a cached
 * view's runtime filter values travel with its definition while a stored report uses its saved
 * ones.
 */
using System;
using System.Linq;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP.Impl;

namespace TorveNor.Design.Report.Service
{
    /// <summary>
    /// Snapshots, summaries and text output of reports, from a stored report or a cached view.
    /// </summary>
    public partial class ReportViewService
    {
        /// <summary>
        /// Every cached-view method goes through here: a missing context, or one without a report
        /// definition, throws with the id, and CheckContextOwner runs on the context before it is
        /// returned.
        /// </summary>
        private static ReportViewContext GetOwnedContext(AbstractUserContext userContext, string reportViewContextId)
        {
            ReportViewContext context = ReportViewContextStorage.GetById(reportViewContextId);
            if (context == null || context.ReportDefinition == null)
                throw new LoggedException(string.Format("Report view '{0}' was not found; it may have expired.", reportViewContextId));
            CheckContextOwner(userContext, context);
            return context;
        }

        private static ReportDefinition LoadReportForFolder(AbstractUserContext userContext, string reportId, string folderId)
        {
            // An empty id is rejected as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(reportId))
                throw new ArgumentNullException("reportId");
            ReportDefinition report = ReportHelper.LoadReport(userContext, reportId, folderId, null);
            if (report == null)
                throw new LoggedException(string.Format("Report '{0}' was not found", reportId));
            // The data source check runs on every load, before the folder is applied to the
            // filters.
            ReportHelper.CheckForInvalidDataSource(report);
            // With a folder id, every filter implementing IFolderAwareFilter is pointed at that
            // folder, overwriting its stored FolderId; with none, the filters keep what the
            // definition holds.
            if (!string.IsNullOrEmpty(folderId))
            {
                foreach (IFolderAwareFilter filter in report.Filters.OfType<IFolderAwareFilter>())
                {
                    filter.FolderId = folderId;
                }
            }
            return report;
        }

        #region Snapshots

        /// <summary>
        /// Captures the rows of the stored report (its own filter values) under the name.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void SaveSnapshot(AbstractUserContext userContext, string elementRegistrationtID, string folderId, string snapshotName)
        {
            ReportDefinition report = LoadReportForFolder(userContext, elementRegistrationtID, folderId);
            ReportSnapshotService.Instance.CaptureSnapshot(userContext, report, snapshotName, folderId);
        }

        /// <summary>
        /// Captures the rows of the cached view, with the runtime filter values set on it.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void SaveSnapshotWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, string snapshotName)
        {
            ReportViewContext context = GetOwnedContext(userContext, reportViewContextId);
            // folderId ?? context.FolderId falls back to the view's folder only for null; an empty
            // string is passed on as it is.
            ReportSnapshotService.Instance.CaptureSnapshot(userContext, context.ReportDefinition, snapshotName, folderId ?? context.FolderId);
        }

        /// <summary>
        /// Same capture as SaveSnapshotWithRTEFilters, but always in the folder the view was opened
        /// in.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public void SaveReportViewSnapshot(AbstractUserContext userContext, string reportViewContextId, string snapshotName)
        {
            ReportViewContext context = GetOwnedContext(userContext, reportViewContextId);
            ReportSnapshotService.Instance.CaptureSnapshot(userContext, context.ReportDefinition, snapshotName, context.FolderId);
        }

        /// <summary>
        /// Answers false without asking the snapshot service when the view's definition has no
        /// registration id.
        /// </summary>
        [UserCheck]
        public bool ReportViewSnapshotExists(AbstractUserContext userContext, string reportViewContextId, string snapshotName)
        {
            ReportViewContext context = GetOwnedContext(userContext, reportViewContextId);
            string reportId = context.ReportDefinition.RegistrationID;
            return !string.IsNullOrEmpty(reportId) && ReportSnapshotService.Instance.IsExistSnapshotName(userContext, reportId, snapshotName);
        }

        [UserCheck]
        public bool IsExistSnapshotName(AbstractUserContext userContext, string reportId, string snapshotName)
        {
            return ReportSnapshotService.Instance.IsExistSnapshotName(userContext, reportId, snapshotName);
        }

        /// <summary>
        /// The date range goes to ReportSnapshotService unchanged, null bounds included.
        /// </summary>
        [UserCheck]
        public string[] GetReportSnapshotNames(AbstractUserContext userContext, string reportId, DateTime? fromDate, DateTime? toDate)
        {
            return ReportSnapshotService.Instance.GetSnapshotNames(userContext, reportId, fromDate, toDate);
        }

        [UserCheck]
        [DoNotTranslateDate]
        public ReportSnapshotContext GetSnapshotContext(AbstractUserContext userContext, string reportId, string snapshotName)
        {
            return ReportSnapshotService.Instance.GetSnapshotContext(userContext, reportId, snapshotName);
        }

        #endregion

        #region Summaries and text

        /// <summary>
        /// The totals of the report in the folder, compared with the report given as the source
        /// of historical values (none when no id is given).
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportSummary GetReportSummary(AbstractUserContext userContext, string folderId, string reportId, string historicalValueSourceId)
        {
            ReportDefinition report = LoadReportForFolder(userContext, reportId, folderId);
            // The historical report is loaded with the same folder, so its folder-aware filters
            // match the main report's; an empty id passes null to GetSummary.
            ReportDefinition historical = string.IsNullOrEmpty(historicalValueSourceId)
                ? null
                : LoadReportForFolder(userContext, historicalValueSourceId, folderId);
            return ReportHelper.GetSummary(report, historical);
        }

        /// <summary>
        /// The totals of the report compared with its last snapshot taken in the date range.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportSummary GetReportSummaryBySnapshot(AbstractUserContext userContext, string folderId, string reportId, DateTime? snapshotsFrom, DateTime? snapshotsTo)
        {
            ReportDefinition report = LoadReportForFolder(userContext, reportId, folderId);
            // When the report has no snapshot type the name list isn't queried and both type and
            // name go on as null. Otherwise the last name returned for the range is used, or null
            // if the range holds none.
            Type snapshotType = ReportSnapshotService.Instance.GetTypeSnapshot(userContext, reportId);
            string snapshotName = snapshotType == null
                ? null
                : ReportSnapshotService.Instance.GetSnapshotNames(userContext, reportId, snapshotsFrom, snapshotsTo).LastOrDefault();
            return ReportHelper.GetReportSummaryBySnapshot(report, snapshotType, snapshotName);
        }

        /// <summary>
        /// The text output of the cached view, with its runtime filter values.
        /// </summary>
        [UserCheck]
        [DoNotTranslateDate]
        public ReportTextOutput[] GetTextOutputWithRTEFilters(AbstractUserContext userContext, string reportViewContextId, string folderId, ReportTextOutputType type)
        {
            ReportViewContext context = GetOwnedContext(userContext, reportViewContextId);
            // Same null-only folder fallback as the snapshot methods; the context id is passed
            // along with the definition.
            return ReportHelper.GetReportTextOutput(reportViewContextId, context.ReportDefinition, type, folderId ?? context.FolderId);
        }

        #endregion
    }
}
