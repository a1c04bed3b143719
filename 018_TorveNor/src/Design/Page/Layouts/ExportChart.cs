using System.Runtime.Serialization;
using TorveNor.Design.Report;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A chart placed in an export layout. It is identified by report, folder and context, or
    /// carries its ChartInfo directly.
    /// </summary>
    [DataContract]
    public sealed class ExportChart : ExportElement
    { 
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ChartInfo Chart { get; set; }

        [DataMember]
        public string ChartKey { get; set; }

        [DataMember]
        public string Path  { get; set; }

        [DataMember]
        public bool UseSettings { get; set; }

        [DataMember]
        public bool UseSettingsForAnyFolder { get; set; }
    }
}
