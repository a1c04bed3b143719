/*
 * A cell that takes CellInfo, measures against an available size and holds a desired size.
 */
using System.Drawing;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public interface IMeasureCell
    {
        void SetCellData(CellInfo cellInfo);
        void Measure(System.Drawing.Size availableSize);

        Size DesiredSize { get; set; }
    }
}
