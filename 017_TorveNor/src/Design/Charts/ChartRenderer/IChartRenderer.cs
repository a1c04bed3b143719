/*
 * Contract for renderers that export ChartOutputData into an Aspose.Cells worksheet, with a
 * separate worksheet for the data.
 */
using System.Drawing;
using Point = System.Drawing.Point;

namespace TorveNor.Design.Charts.ChartRenderer
{
    public interface IChartRenderer
    {
        void Export(TorveNor.Design.Report.ChartOutputData data, Aspose.Cells.Worksheet worksheet, Aspose.Cells.Worksheet dataWorksheet);
    }
}
