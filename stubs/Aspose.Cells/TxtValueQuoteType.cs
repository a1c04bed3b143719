// Stand-in for Aspose.Cells (not served): which values of a text file are quoted.
namespace Aspose.Cells
{
	public enum TxtValueQuoteType
	{
		Normal,
		Always
	}
}
