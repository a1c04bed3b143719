using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A matrix view placed in an export, identified by report, folder and report context.
    /// </summary>
    [DataContract]
    public class ExportMatrixView : ExportElement
    {
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public bool UseSettings { get; set; }

        [DataMember]
        public bool UseSettingsForAnyFolder { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlMatrixRenderer.Instance; }
        }
    }
}
