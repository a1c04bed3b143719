using System.Runtime.Serialization;
using TorveNor.Design.Page.HTML;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A grid of rows of cells, with the requested column widths. A page template grid renders its template content on every page.
    /// </summary>
    [DataContract]
    public class ExportLayoutGrid : ExportLayout
    {
        [DataMember]
        public ExportLayoutGridRow[] Rows { get; set; }

        [DataMember]
        public ExportLayoutGridColumn[] Columns { get; set; }

        [DataMember]
        public int FixedRows { get; set; }

        [DataMember]
        public bool IsPageTemplate { get; set; }

        public override IHtmlRenderer HtmlRenderer
        {
            get { return HtmlGridRenderer.Instance; }
        }
    }
}
