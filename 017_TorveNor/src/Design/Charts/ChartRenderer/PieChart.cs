using Aspose.Cells.Charts;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using System;
using ChartType = Aspose.Cells.Charts.ChartType;

 namespace TorveNor.Design.Charts.ChartRenderer
 {
    /// <summary>
    /// Draws a doughnut when the subclass forces it or the extra settings ask for one, and a pie
    /// otherwise.
    /// </summary>
    public class PieRenderer : MultiSeriesBaseRenderer
    {
        public virtual Boolean ForceDoughnut { get { return false; } }

        public override void Export(ChartOutputData data, Aspose.Cells.Worksheet worksheet, Aspose.Cells.Worksheet dataWorksheet)
        {
            //We don't have a way to tell if this is a pie chart or a donut chart, other than by looking at a custom
            //setting on the data.  all other renderers have their type hardcoded (overridden) here.
            //Luckily, we only have two pie chart renderer types, so we can just check that field out the cell.
            
            Boolean isDonut = ForceDoughnut;
            if (!isDonut)
            {
                CellValue isDonutCell = data.ExtraSettings == null ? null : data.ExtraSettings.GetByName("PieIsDonut");
                // Only a real boolean true counts. A missing cell, a non-boolean value or a false
                // value gives a pie.
                isDonut = isDonutCell != null && isDonutCell.IsBoolean && isDonutCell.BooleanValue;
            }

            PopulateChart(data, worksheet, dataWorksheet, isDonut ? ChartType.Doughnut : ChartType.Pie);
        }

    }

    /// <summary>
    /// Always draws a doughnut, whatever the extra settings say.
    /// </summary>
    public class RingRenderer : PieRenderer
    {
        public override bool ForceDoughnut{ get { return true; } }
    }
}
