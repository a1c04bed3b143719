/*
 * An export element that holds ready-made HTML and is drawn by the shared HtmlHtmlTextRenderer.
 * ExportReportView and PDFMatrixRenderer encode plain text with WebUtility.HtmlEncode before
 * storing it here.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Text given as HTML.
    /// </summary>
    [DataContract]
    public class ExportHtmlText : ExportElement
    {
        [DataMember]
        public string HtmlText { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlHtmlTextRenderer.Instance; }
        }
    }
}
