// Stand-in for Aspose.Cells (not served): the file formats a workbook is read from.
namespace Aspose.Cells
{
	public enum LoadFormat
	{
		Xlsx,
		Excel97To2003
	}
}
