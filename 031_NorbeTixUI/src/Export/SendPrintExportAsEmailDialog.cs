/*
 * Email dialog that attaches an exported print file without the user picking it. Each constructor
 * puts a read-only attachment label into the forced-attachments panel. On send, the stored file
 * name chooses the service call: a folder-only send when the name is empty, otherwise a send that
 * names the output file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Dialogs;
using TorveNor.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls;
using TorveNor.Design.Page;
using TorveNor.SL;

namespace NorbeTix.UI.Export
{
    public class SendPrintExportAsEmailDialog : SendEmailDialog
    {
        private string exportFolderId;
        private string fileName;

        /// <summary>
        /// Leaves fileName null, so SendEmail takes the folder-only path. The label then loads the
        /// file size itself.
        /// </summary>
        public SendPrintExportAsEmailDialog(string exportFolderId, PrintExporterType exportType)
            : base()
        {
            this.exportFolderId = exportFolderId;
            this.panelForcedAttachments.Children.Add(new ExportedAttachmentLabel(this.exportFolderId, exportType));
        }
        /// <summary>
        /// The base class's parameterless constructor still runs here, implicitly. A non-empty file
        /// name makes SendEmail use the file-specific call.
        /// </summary>
        public SendPrintExportAsEmailDialog(string exportFolderId, string fileName, long fileSize)
        {
            this.exportFolderId = exportFolderId;
            this.fileName = fileName;
            this.panelForcedAttachments.Children.Add(new ExportedAttachmentLabel(fileName, fileSize));
        }

        protected override void SendEmail(SimpleEmail mail)
        {
            var svc = new PrintExportService();
            if(string.IsNullOrEmpty(fileName))
                svc.SendExportedFileInEmail(SilverServices.Context, this.exportFolderId, mail);
            else
                svc.SendPrintContextOutputFileInEmail(SilverServices.Context,this.exportFolderId,fileName,mail);
        }
    }
}
