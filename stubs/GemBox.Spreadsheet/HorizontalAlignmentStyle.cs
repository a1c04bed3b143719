// Stand-in for GemBox.Spreadsheet (not served): the horizontal alignment of a cell.
namespace GemBox.Spreadsheet
{
	public enum HorizontalAlignmentStyle
	{
		General,
		Left,
		Center,
		Right
	}
}
