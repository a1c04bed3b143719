// Stand-in for Aspose.Cells (not served): how a workbook is read.
namespace Aspose.Cells
{
	public class LoadOptions
	{
		public LoadOptions(LoadFormat loadFormat)
		{
			LoadFormat = loadFormat;
		}

		public LoadFormat LoadFormat { get; private set; }
	}
}
