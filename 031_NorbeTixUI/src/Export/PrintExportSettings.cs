/*
 * Holds the inputs of one print export as a fixed set of values. The constructor is the only place
 * that sets them, because every setter is private.
 */
using TorveNor.Design.Page;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Export
{
    public sealed class PrintExportSettings
    {
        public string FolderId { get; private set; }

        public string PageOrReportContextId { get; private set; }

        public bool IsPage { get; private set; }

        public PrintExporterType ExportType { get; private set; }

        public string SelectedView { get; private set; }

        public string PrintTemplateId { get; private set; }

        public PDFPageSize? PageSize { get; private set; }

        public PDFPageOrientation? PageOrientation { get; private set; }

        /// <summary>
        /// The page size and orientation are optional and stay null when the caller leaves them
        /// out, so null means that no value was given.
        /// </summary>
        public PrintExportSettings(string folderId, bool isPage, string pageOrReportContextId, PrintExporterType exportType, string selectedView, string templateId, PDFPageSize? pageSize = null, PDFPageOrientation? pageOrientation = null)
        {
            this.FolderId = folderId;
            this.IsPage = isPage;
            this.PageOrReportContextId = pageOrReportContextId;
            this.ExportType = exportType;
            this.SelectedView = selectedView;
            this.PrintTemplateId = templateId;
            this.PageSize = pageSize;
            this.PageOrientation = pageOrientation;
        }
    }
}
