using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// The content of a page template.
    /// </summary>
    [DataContract]
    public class ExportTemplateContent : ExportElement
    {
        [DataMember]
        public ExportElement Content { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlTemplateContentRenderer.Instance; }
        }
    }
}
