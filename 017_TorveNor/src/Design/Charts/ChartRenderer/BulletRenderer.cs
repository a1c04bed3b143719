using Aspose.Cells;
using Aspose.Cells.Charts;
using TorveNor.Design.Report;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Utilities.Extensions;

namespace TorveNor.Design.Charts.ChartRenderer
{
    /// <summary>
    /// Writes a message into the sheet and adds no chart or data.
    /// </summary>
    public class BulletRenderer : SingleSeriesBaseRenderer
    {
        /// <summary>
        /// Bullet charts aren't natively supported in Excel (and therefore Aspose)
        /// so we'll just not export them.  This is a graceful alternative as it
        /// will say the download isn't possible, rather than just crash.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="worksheet"></param>
        /// <param name="dataWorksheet"></param>
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            worksheet.Cells[0, 0].Value = "Bullet chart cannot be downloaded.";
            worksheet.AutoFitColumn(0);
        }
    }
}
