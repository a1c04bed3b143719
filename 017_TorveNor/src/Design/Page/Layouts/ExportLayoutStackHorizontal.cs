/*
 * A stack layout that lines its elements up side by side through HtmlStackRenderer's horizontal
 * instance; it adds no data of its own.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Horizontal stack of elements.
    /// </summary>
    [DataContract]
    public class ExportLayoutStackHorizontal : ExportLayoutStack
    {
        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlStackRenderer.HorizontalRenderer; }
        }
    }
}
