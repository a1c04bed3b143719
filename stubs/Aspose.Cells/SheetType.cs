// Stand-in for Aspose.Cells (not served): the kind of sheet to insert.
namespace Aspose.Cells
{
	public enum SheetType
	{
		Worksheet
	}
}
