/*
 * A serializable layout whose Children are canvas children placed at fixed positions instead of
 * being flowed. It is drawn by the shared HtmlCanvasRenderer.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Elements placed at fixed positions.
    /// </summary>
    [DataContract]
    public class ExportLayoutCanvas : ExportLayout
    {
        [DataMember]
        public ExportLayoutCanvasChild[] Children { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlCanvasRenderer.Instance; }
        }
    }
}
