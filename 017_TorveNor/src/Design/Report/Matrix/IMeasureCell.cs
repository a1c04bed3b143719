/*
 * Cell that receives CellInfo and is measured against an available Size, keeping a settable
 * DesiredSize.
 */
using TorveNor.Data.ORMapper;

using System.Drawing;

namespace TorveNor.Design.Report.Matrix
{
    public interface IMeasureCell
    {
        void SetCellData(CellInfo cellInfo);

        void Measure(Size availableSize);

        Size DesiredSize { get; set; }
    }
}
