/*
 * Folder node for the report designer tree, built from either a stored Folder entity or a service
 * FolderInfo, and nesting further folders through Subfolders.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using ReportService = TorveNor.Design.Report.Service;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportDesignerFolderInfo
    {

        public ReportDesignerFolderInfo() { }

        /// <summary>
        /// Copies only the id and name; ElementsCount, Elements and Subfolders stay at 0 and null
        /// until a caller fills them.
        /// </summary>
        public ReportDesignerFolderInfo(Folder folder)
        {
            this.FolderID = folder.FolderID;
            this.Name = folder.EntityName;
        }

        public ReportDesignerFolderInfo(ReportService.FolderInfo folderInfo)
        {
            this.FolderID = folderInfo.FolderID;
            this.Name = folderInfo.FolderName;
        }
        
        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Nothing here ties this count to the length of Elements; it is set separately.
        /// </summary>
        [DataMember]
        public int ElementsCount { get; set; }
        
        [DataMember]
        public ReportElementInfo[] Elements { get; set; }

        [DataMember]
        public ReportDesignerFolderInfo[] Subfolders { get; set; }

    }
}
