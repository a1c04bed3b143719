// Stand-in for Aspose.Pdf (not served): one page of a document, a PDFsharp page.
using System;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
	public class Page : IDisposable
	{
		internal Page(Document document, PdfPage page)
		{
			Document = document;
			PdfPage = page;
			PageInfo = new PageInfo();
			Paragraphs = new Paragraphs();
		}

		internal Document Document { get; private set; }

		internal PdfPage PdfPage { get; private set; }

		public PageInfo PageInfo { get; private set; }

		public Paragraphs Paragraphs { get; private set; }

		public HeaderFooter Footer { get; set; }

		/// <summary>
		/// The page's number, from 1.
		/// </summary>
		public int Number
		{
			get { return Document.IndexOf(PdfPage) + 1; }
		}

		/// <summary>
		/// The page's box (media box) in points.
		/// </summary>
		public Rectangle Rect
		{
			get { return new Rectangle(PdfPage.MediaBox.X1, PdfPage.MediaBox.Y1, PdfPage.MediaBox.X2, PdfPage.MediaBox.Y2); }
			set { PdfPage.MediaBox = new PdfRectangle(new XPoint(value.LLX, value.LLY), new XPoint(value.URX, value.URY)); }
		}

		public Rectangle CropBox
		{
			get { return new Rectangle(PdfPage.CropBox.X1, PdfPage.CropBox.Y1, PdfPage.CropBox.X2, PdfPage.CropBox.Y2); }
			set { PdfPage.CropBox = new PdfRectangle(new XPoint(value.LLX, value.LLY), new XPoint(value.URX, value.URY)); }
		}

		public void SetPageSize(double width, double height)
		{
			PdfPage.Width = XUnit.FromPoint(width);
			PdfPage.Height = XUnit.FromPoint(height);
		}

		public void AddStamp(TextStamp stamp)
		{
			SystemFontResolver.Register();
			using (XGraphics graphics = XGraphics.FromPdfPage(PdfPage, XGraphicsPdfPageOptions.Append))
			{
				// The stamp is always drawn in black Arial, and only the font size is read from
				// its TextState; Aspose.Pdf also uses the font and foreground colour that the text
				// state sets.
				var font = new XFont("Arial", stamp.TextState.FontSize);
				double width = PdfPage.Width.Point, height = PdfPage.Height.Point;
				XSize size = graphics.MeasureString(stamp.Value ?? string.Empty, font);
				double x = stamp.HorizontalAlignment == HorizontalAlignment.Left ? stamp.LeftMargin
					: stamp.HorizontalAlignment == HorizontalAlignment.Right ? width - stamp.RightMargin - size.Width
					: (width + stamp.LeftMargin - stamp.RightMargin - size.Width) / 2;
				double y = stamp.VerticalAlignment == VerticalAlignment.Top ? stamp.TopMargin
					: stamp.VerticalAlignment == VerticalAlignment.Bottom ? height - stamp.BottomMargin - size.Height
					: (height + stamp.TopMargin - stamp.BottomMargin - size.Height) / 2;
				graphics.DrawString(stamp.Value ?? string.Empty, font, XBrushes.Black, new XRect(x, y, size.Width, size.Height), XStringFormats.TopLeft);
			}
		}

		public void Accept(Text.TextAbsorber absorber)
		{
			absorber.Visit(Document, new[] { Number });
		}

		public void Dispose()
		{
		}
	}
}
