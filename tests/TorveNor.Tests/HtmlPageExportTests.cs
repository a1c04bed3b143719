using TorveNor.Design.Page;
using TorveNor.Design.Page.HTML;
using TorveNor.Design.Page.Layouts;
using Xunit;

namespace TorveNor.Tests
{
	public class HtmlPageExportTests
	{
		/// <summary>
		/// A grid cell with padding and no border color keeps its padding in the HTML export.
		/// </summary>
		[Fact]
		public void AGridCellWithoutABorderColorKeepsItsPadding()
		{
			ExportLayoutGrid grid = new ExportLayoutGrid { Rows = new[] { new ExportLayoutGridRow { Cells = new[] { new ExportLayoutGridCell { RowSpan = 1, ColumnSpan = 1, PaddingLeft = 4 } } } } };
			HtmlExportContainer container = new HtmlExportContainer(null);

			HtmlGridRenderer.Instance.Render(grid, container);

			Assert.Contains("style=\"padding-left:4px\"", container.Content);
		}
	}
}
