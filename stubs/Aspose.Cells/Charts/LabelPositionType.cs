// Stand-in for Aspose.Cells (not served): where the data labels of a series stand.
namespace Aspose.Cells.Charts
{
	public enum LabelPositionType
	{
		BestFit,
		OutsideEnd
	}
}
