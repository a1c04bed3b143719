/*
 * An export element with no content that marks a page break; it is drawn by the shared
 * HtmlPageBreakRenderer.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Starts a new page.
    /// </summary>
    [DataContract]
    public class ExportPageBreak : ExportElement
    {
        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlPageBreakRenderer.Instance; }
        }
    }
}
