// Stand-in for Aspose.Cells (not served): whether a chart area takes the automatic or its own fill.
namespace Aspose.Cells.Charts
{
	public enum FormattingType
	{
		Automatic,
		Custom
	}
}
