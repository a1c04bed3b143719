// Stand-in for Aspose.Cells (not served): the weight of a chart line.
namespace Aspose.Cells.Drawing
{
	public enum WeightType
	{
		SingleLine
	}
}
