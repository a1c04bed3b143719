// Stand-in for Aspose.Cells (not served): the file formats a workbook is saved in.
namespace Aspose.Cells
{
	public enum SaveFormat
	{
		CSV,
		Html,
		Pdf,
		Xlsx,
		Excel97To2003
	}
}
