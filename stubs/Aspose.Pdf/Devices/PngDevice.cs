// Stand-in for Aspose.Pdf (not served): renders a page as PNG, handing on to PDFtoImage (PDFium).
using System.IO;
using PDFtoImage;

namespace Aspose.Pdf.Devices
{
	public class PngDevice : PageDevice
	{
		public PngDevice(Resolution resolution)
		{
			Resolution = resolution;
		}

		public Resolution Resolution { get; private set; }

		/// <summary>
		/// The document is rendered as it was read (or as saved, when it was made here); pages count
		/// from 1.
		/// </summary>
		public override void Process(Page page, Stream output)
		{
			int index = page.Number - 1;
			Conversion.SavePng(output, page.Document.ReadableBytes(), index, null, new RenderOptions(Dpi: Resolution.X));
		}
	}
}
