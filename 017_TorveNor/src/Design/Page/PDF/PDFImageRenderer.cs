using TorveNor.Design.Page.Layouts;
using PdfSharp.Drawing;
using System;
using System.IO;

namespace TorveNor.Design.Page.PDF
{
    /// <summary>
    /// Represents a DataExportImage rendering
    /// </summary>
    public sealed class PDFImageRenderer : IPDFRenderer
    {
        private bool askedForMoreSpace;
        private bool rendered;
        private XImage pdfImage;
        private ExportImage image = new ExportImage();

        public PDFImageRenderer(ExportImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            this.image = image;
        }

        public void Reset(PrintContext context)
        {
            this.rendered = false;
            this.askedForMoreSpace = false;
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            XImage image = this.GetImage();
            if (image == null || rendered)
            {
                return PDFRendererResult.Empty;
            }
            
            // Additional code to resize the image if it's too large to fit in the remaining area
            double origImageWidth = image.PixelWidth;
            double origImageHeight = image.PixelHeight;

            // Apply scaling factor to width if it is too large
            if (area.Width < origImageWidth)
            {
                origImageHeight = origImageHeight * area.Width / origImageWidth;
                origImageWidth = area.Width;
            }
            // Apply scaling factor to height if it is too large (after checking width)
            if (area.Height < origImageHeight)
            {
                origImageWidth = origImageWidth * area.Height / origImageHeight;
                origImageHeight = area.Height;
            }

            // Any space left over is split evenly on both sides, which centres the image in the
            // area.
            double left = area.Left + (area.Width - origImageWidth) / 2;
            double top = area.Top + (area.Height - origImageHeight) / 2;

            canvas.DrawImage(image, left, top, origImageWidth, origImageHeight);

            // The image is drawn only once until Reset is called; later calls return an empty
            // result.
            this.rendered = true;

            return new PDFRendererResult()
            {
                DesiredHeight = origImageHeight,
                NeedMoreSpace = false
            };
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.Measure(availableWidth, canvas, context).Height;
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            // Measure scales only by width. Height is not limited here, so the measured height can
            // be larger than the height Render will draw.
            XImage image = this.GetImage();
            if (image == null || rendered)
            {
                return new XSize(0, 0);
            }

            double origImageWidth = image.PixelWidth;
            double origImageHeight = image.PixelHeight;

            // Apply scaling factor to width if it is too large
            if (!double.IsNaN(availableWidth) && availableWidth < origImageWidth)
            {
                origImageHeight = origImageHeight * availableWidth / origImageWidth;
                origImageWidth = availableWidth;
            }

            return new XSize(origImageWidth, origImageHeight);
        }

        private XImage GetImage()
        {
            if (this.pdfImage != null)
            {
                return this.pdfImage;
            }

            // The decoded image is cached after the first call. Missing data is turned into an
            // empty stream, and XImage.FromStream throws when it cannot read
            // image data from it.
            MemoryStream stream = new MemoryStream(this.image.GetData() ?? new byte[0]);
            this.pdfImage = XImage.FromStream(stream);
            return this.pdfImage;
        }
    }
}
