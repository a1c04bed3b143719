// Stand-in for Aspose.Cells (not served): the title of a chart.
namespace Aspose.Cells.Charts
{
	public class Title
	{
		public string Text { get; set; }
	}
}
