/*
 * Shows a themed one-line text label describing a print-export attachment. The folder-based
 * constructor first shows only the export type, then fetches the exported file size on a
 * background thread and rewrites the text on the UI thread once the size arrives. The file-based
 * constructor shows the name and size at once and starts no background work. A failed size lookup
 * leaves the initial text in place and shows an error popup.
 */
using System;
using TorveNor.Design.Page;
using TorveNor.SL;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;


namespace NorbeTix.UI.Export
{
    public sealed class ExportedAttachmentLabel : System.Windows.Controls.ContentControl
    {
        private PrintExporterType exportType;
        private System.Windows.Controls.TextBlock label;

        public ExportedAttachmentLabel(string folderId, PrintExporterType exportType)
        {
            label = new System.Windows.Controls.TextBlock();
            ThemeManager.SetStyleKey(label, "TextBlock");
            this.Content = label;
            // The assignment inside the call stores the export type in the field and also passes
            // it to the format, so LoadAttachmentInfo can reuse it later.
            label.Text = string.Format("Exported {0}", this.exportType = exportType);
            SilverDispatcher.StartThread(LoadAttachmentInfo, folderId);
        }
        public ExportedAttachmentLabel(string fileName, long fileSize)
        {
            label = new System.Windows.Controls.TextBlock();
            ThemeManager.SetStyleKey(label, "TextBlock");
            this.Content = label;
            label.Text = string.Format("{0} ({1} bytes)", fileName, fileSize);
        }
        private void LoadAttachmentInfo(string folderId)
        {
            try
            {
                var svc = new PrintExportService();
                var fileSize = svc.GetExportedFileSize(SilverServices.Context, folderId);
                // Runs on a worker thread, so the label update is marshalled back to the UI
                // thread, giving e.g. "Exported Pdf (2048 bytes)".
                SilverDispatcher.Send(() =>
                {
                    this.label.Text = string.Format("Exported {0} ({1} bytes)", exportType, fileSize);
                });
            }
            catch (Exception ex)
            {
            SilverErrorPopup.ShowException("Error geting exported file info.", ex.Message, ex);
            }
        }
    }
}
