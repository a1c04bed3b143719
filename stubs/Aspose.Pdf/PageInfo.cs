// Stand-in for Aspose.Pdf (not served): the layout settings of a page.
namespace Aspose.Pdf
{
	public class PageInfo
	{
		public PageInfo()
		{
			Margin = new MarginInfo(72, 72, 72, 72);
		}

		public MarginInfo Margin { get; set; }

		/// <summary>
		/// The page width in points; when set, the page takes it on layout.
		/// </summary>
		public double Width { get; set; }

		public double Height { get; set; }
	}
}
