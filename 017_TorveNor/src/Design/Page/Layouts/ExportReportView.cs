using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A report view placed in an export, identified by report, folder and report context.
    /// </summary>
    [DataContract]
    public class ExportReportView : ExportElement
    {
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ExportReportViewType OutputType { get; set; }

        [DataMember]
        public bool UseSettings { get; set; }

        [DataMember]
        public bool UseSettingsForAnyFolder { get; set; }
    }
}
