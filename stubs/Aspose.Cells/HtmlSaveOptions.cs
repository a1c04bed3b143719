// Stand-in for Aspose.Cells (not served): saving a workbook as one HTML page, a table per worksheet.
namespace Aspose.Cells
{
	public class HtmlSaveOptions : SaveOptions
	{
		public HtmlSaveOptions() : base(SaveFormat.Html)
		{
		}
	}
}
