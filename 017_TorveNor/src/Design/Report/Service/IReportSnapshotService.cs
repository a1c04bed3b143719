/*
 * Declares the operations a report snapshot service offers, each taking an AbstractUserContext and
 * mostly keyed by a report id: setting, adding, updating or disabling a snapshot from a
 * ReportDefinition, checking names, reading the snapshot's type and DefinedDataStructure,
 * capturing named snapshots and listing them.
 */
using TorveNor.Design.DataStructure;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Report.Service
{
    public interface IReportSnapshotService
    {
        void SetReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId);
        void AddReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId);
        void UpdateReportSnapshot(AbstractUserContext userContext, ReportDefinition report, string reportId);
        void DisableReportSnapshot(AbstractUserContext userContext, string reportId);
        bool IsUniqueSnapshotTypeName(AbstractUserContext userContext, string snapshotTypeName, string reportId);
        bool IsExistSnapshotName(AbstractUserContext userContext, string reportId, string snapshotName);
        bool HasSnapshot(AbstractUserContext userContext, string reportId);
        string GetTypeFullNameSnapshot(AbstractUserContext userContext, string reportId);
        /// <summary>
        /// Returns a runtime Type, whereas GetTypeFullNameSnapshot yields only its name as a
        /// string.
        /// </summary>
        Type GetTypeSnapshot(AbstractUserContext userContext, string reportId);
        DefinedDataStructure GetDefinedDataStructureSnapshot(AbstractUserContext userContext, string reportId);
        void CaptureSnapshot(AbstractUserContext user, ReportDefinition report, string snapshotName);
        /// <summary>
        /// Overload adding a folderId argument; nothing here fixes how it relates to the
        /// three-argument form.
        /// </summary>
        void CaptureSnapshot(AbstractUserContext user, ReportDefinition report, string snapshotName, string folderId);
        ReportSnapshotContext GetSnapshotContext(AbstractUserContext userContext, string reportId, string snapshotName);
        /// <summary>
        /// Both date bounds are nullable, so callers may pass null for either; the meaning of null
        /// is left to implementations.
        /// </summary>
        string[] GetSnapshotNames(AbstractUserContext userContext, string reportId, DateTime? fromDate, DateTime? toDate);
    }
}
