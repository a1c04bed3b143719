// Stand-in for Aspose.Pdf (not served): adds images to the pages of a bound document, drawn with PDFsharp.
// Page numbers count from 1; rectangles are in points from the lower-left corner of the page.
using System;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf.Facades
{
	public class PdfFileMend : IDisposable
	{
		private Document document;

		public void BindPdf(Document document)
		{
			this.document = document;
		}

		/// <summary>
		/// Draws the image stretched over the rectangle from (lowerLeftX, lowerLeftY) to
		/// (upperRightX, upperRightY) on the page. The stream is read from its start each time.
		/// </summary>
		public bool AddImage(Stream imageStream, int pageNum, float lowerLeftX, float lowerLeftY, float upperRightX, float upperRightY)
		{
			if (document == null)
				throw new InvalidOperationException("No document is bound.");

			PdfPage page = document.Pages[pageNum].PdfPage;
			imageStream.Position = 0;
			using (XImage image = XImage.FromStream(imageStream))
			using (XGraphics graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
			{
				double height = page.Height.Point;
				graphics.DrawImage(image, lowerLeftX, height - upperRightY, upperRightX - lowerLeftX, upperRightY - lowerLeftY);
			}
			return true;
		}

		public void Save(Stream output)
		{
			document.Save(output);
		}

		public void Close()
		{
			document = null;
		}

		public void Dispose()
		{
			Close();
		}
	}
}
