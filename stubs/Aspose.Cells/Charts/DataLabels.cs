// Stand-in for Aspose.Cells (not served): the data labels of a series.
namespace Aspose.Cells.Charts
{
	public class DataLabels
	{
		public LabelPositionType Position { get; set; }

		public bool ShowCategoryName { get; set; }

		/// <summary>
		/// The cells, such as "Data!B1:B5", whose values the labels show.
		/// </summary>
		public string LinkedSource { get; set; }

		internal bool IsShown
		{
			get { return ShowCategoryName || LinkedSource != null || Position != LabelPositionType.BestFit; }
		}
	}
}
