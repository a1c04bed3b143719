// Stand-in for Aspose.Pdf (not served): a device that renders one page to an image file.
using System.IO;

namespace Aspose.Pdf.Devices
{
	public abstract class PageDevice
	{
		public abstract void Process(Page page, Stream output);

		public void Process(Page page, string outputFileName)
		{
			using (FileStream output = File.Create(outputFileName))
				Process(page, output);
		}
	}
}
