// Stand-in for Aspose.Cells (not served): the legend of a chart.
namespace Aspose.Cells.Charts
{
	public class Legend
	{
		public Legend()
		{
			Position = LegendPositionType.Right;
		}

		public LegendPositionType Position { get; set; }
	}
}
