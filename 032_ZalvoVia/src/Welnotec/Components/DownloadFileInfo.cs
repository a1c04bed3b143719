/*
 * Describes one file offered for download, with its name, type, URL, caption, button type and
 * output type.
 */
using TorveNor.Design.Properties;
using System;

namespace Welnotec.Components
{
    public class DownloadFileInfo
    {
        public DownloadFileInfo()
        {
            // The default Guid text has four hyphens; removing them leaves 32 hex digits, and the
            // private setter keeps this id fixed after construction.
            FileId = Guid.NewGuid().ToString().Replace("-", string.Empty);
        }

        public string FileId { get; private set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileUrl { get; set; }
        public string Text { get; set; }
        public FileDownloadButtonType ButtonType { get; set; }
        
        public FileReferenceOutputType FileOutputType { get; set; }
    }
}
