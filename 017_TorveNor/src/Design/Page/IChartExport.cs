/*
 * Renders chart output data into an Aspose.Cells chart worksheet and a data worksheet.
 */
using TorveNor.Design.Report;
using Aspose.Cells;
namespace TorveNor.Design.Page
{
    public interface IChartExport
    {
        void RenderChart(ChartOutputData data, Worksheet chartWorksheet, Worksheet dataWorksheet);
    }
}
