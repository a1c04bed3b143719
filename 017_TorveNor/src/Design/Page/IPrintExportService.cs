/*
 * A WCF service contract for printing and exporting pages and report views; every operation takes
 * the caller's AbstractUserContext first. String ids tie the calls together: the Build operations
 * return a print context id, StartExportJobEx takes a printContextId with runtime data, and the
 * job operations take an exportJobId. A client therefore builds a print context, starts a job,
 * polls IsJobCompleted and then fetches the result. Exported output is addressed by a folder id
 * for its size and for email.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// Print and export of pages and report views: export jobs and their files, the print dialog
    /// context, sending the exported files by email and the print notifications.
    /// </summary>
    [ServiceContract]
    public interface IPrintExportService : IAuthenticatedService
    {
        [OperationContract]
        bool IsJobCompleted(AbstractUserContext context, string exportJobId);

        [OperationContract]
        string GetJobResult(AbstractUserContext context, string exportJobId);

        /// <summary>
        /// A structured variant of GetJobResult that returns a PrintExportJobResult instead of a
        /// string and takes an extra forDownload flag.
        /// </summary>
        [OperationContract]
        PrintExportJobResult GetJobResultEx(AbstractUserContext context, string exportJobId, bool forDownload);

        [OperationContract]
        long GetExportedFileSize(AbstractUserContext context, string exportFolderId);

        [OperationContract]
        void SendExportedFileInEmail(AbstractUserContext context, string exportedFolderId, SimpleEmail emailInfo);

        /// <summary>
        /// Unlike SendExportedFileInEmail, this names one file inside a folder.
        /// </summary>
        [OperationContract]
        void SendPrintContextOutputFileInEmail(AbstractUserContext context, string folderId, string fileName, SimpleEmail emailInfo);

        [OperationContract]
        PrintContextEx GetPrintContextEx(AbstractUserContext context, string printContextId);

        [OperationContract]
        string StartExportJobEx(AbstractUserContext context, string printContextId, Dictionary<string, DataPair[]> runtimeData);

        [OperationContract]
        string BuildRuntimePrintContext(AbstractUserContext context, PrintContextEx printContext);

        [OperationContract]
        string BuildReprotPrintContext(AbstractUserContext context, string folderId, string reportContextId, string defaultExcelTemplateId, string[] selectedReportViews);

        /// <summary>
        /// The print notification takes the full PrintContext, the completed notification only a
        /// registration id, and the export notification only a url.
        /// </summary>
        [OperationContract]
        void SendPrintNotification(AbstractUserContext context, string url, PrintContext printContext);

        [OperationContract]
        void SendPrintCompletedNotification(AbstractUserContext context, string url, string registrationId);

        [OperationContract]
        void SendExportCompletedNotification(AbstractUserContext context, string url);
    }
}
