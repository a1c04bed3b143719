// Stand-in for Aspose.Cells (not served): how a workbook is saved.
namespace Aspose.Cells
{
	public abstract class SaveOptions
	{
		protected SaveOptions(SaveFormat saveFormat)
		{
			SaveFormat = saveFormat;
		}

		public SaveFormat SaveFormat { get; private set; }
	}
}
