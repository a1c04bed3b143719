/*
 * Renders chart output data into a sequence of byte arrays.
 */
using TorveNor.Design.Report;
using System.Collections.Generic;
namespace TorveNor.Design.Page
{
    public interface IChartRenderer
    {
        IEnumerable<byte[]> RenderChart(ChartOutputData data);
    }
}
