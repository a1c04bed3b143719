// Stand-in for Aspose.Pdf (not served): a device that renders a whole document to one file.
using System.IO;

namespace Aspose.Pdf.Devices
{
	public abstract class DocumentDevice
	{
		public abstract void Process(Document document, Stream output);

		public void Process(Document document, string outputFileName)
		{
			using (FileStream output = File.Create(outputFileName))
				Process(document, output);
		}
	}
}
