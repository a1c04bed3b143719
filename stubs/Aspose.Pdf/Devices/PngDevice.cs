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
		/// The document is rendered as it stands, with the changes made so far; pages count from 1.
		/// </summary>
		public override void Process(Page page, Stream output)
		{
			byte[] pdf;
			using (MemoryStream current = new MemoryStream())
			{
				page.Document.Save(current);
				pdf = current.ToArray();
			}
			Conversion.SavePng(output, pdf, page.Number - 1, null, new RenderOptions(Dpi: Resolution.X));
		}
	}
}
