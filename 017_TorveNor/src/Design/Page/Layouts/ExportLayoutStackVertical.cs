/*
 * A stack layout that places its elements one under another through HtmlStackRenderer's vertical
 * instance. ExportReportView uses it to hold each cell's items.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Vertical stack of elements.
    /// </summary>
    [DataContract]
    public class ExportLayoutStackVertical : ExportLayoutStack
    {
        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlStackRenderer.VerticalRenderer; }
        }
    }
}
