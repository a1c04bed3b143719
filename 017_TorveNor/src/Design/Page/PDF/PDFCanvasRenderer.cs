/*
 * Renders a canvas layout of fixed height whose children sit at absolute offsets from the area's
 * top-left corner. The canvas height is resolved against the available height. If it does not fit,
 * the first Render call asks for more space and sets a flag, so the next call draws into whatever
 * height it is given, clipped to that height. Reset clears the flag, so each pass may ask once.
 * Measuring resolves sizes against zero and ignores the available width.
 */
using System;
using TorveNor.Utilities;
using PdfSharp.Drawing;
using TorveNor.Design.Page.Layouts;

namespace TorveNor.Design.Page.PDF
{
    public sealed class PDFCanvasRenderer : IPDFRenderer
    {
        ExportLayoutCanvas canvas;
        bool alreadyAskedForMoreSpace = false;

        public void Reset(PrintContext context)
        {
            this.alreadyAskedForMoreSpace = false;
        }

        public PDFCanvasRenderer(ExportLayoutCanvas canvas)
        {
            if (canvas == null) throw new ArgumentNullException("canvas");

            this.canvas = canvas;
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            if (area.Height < this.canvas.Height.GetPoints(area.Height, 100d)
                && !this.alreadyAskedForMoreSpace)
            {
                this.alreadyAskedForMoreSpace = true;
                return new PDFRendererResult()
                {
                    DesiredHeight = 0,
                    NeedMoreSpace = true
                };
            }

            var canvasRect = new XRect(area.Left, area.Top, area.Width, this.canvas.Height.GetPoints(area.Height, 100d));

            if (canvasRect.Height > area.Height)
                canvasRect.Height = area.Height;

            // A null child list renders as an empty canvas.
            var children = this.canvas.Children ?? new ExportLayoutCanvasChild[0];
            foreach (var child in children)
            {
                if (child.Content != null)
                {
                    // Child width and height are resolved against the canvas rectangle, not the
                    // whole area.
                    var childArea = new XRect(
                        area.Left + child.Left,
                        area.Top + child.Top,
                        child.Content.Width.GetPoints(canvasRect.Width, 100d),
                        child.Content.Height.GetPoints(canvasRect.Height, 100d));

                    // Only children lying wholly outside the canvas rectangle are skipped.
                    // Children that overlap it are drawn at full size, and their render results
                    // are ignored.
                    if (childArea.Left > canvasRect.Right
                        || childArea.Right < canvasRect.Left
                        || childArea.Top > canvasRect.Bottom
                        || childArea.Bottom < canvasRect.Top)
                        continue;

                    var childRenderer = child.Content.PDFRenderer;
                    if (childRenderer != null)
                        childRenderer.Render(childArea, canvas, context);
                }
            }
            // Reports the clamped canvas height, never the extent of the children.
            return new PDFRendererResult()
            {
                NeedMoreSpace = false,
                DesiredHeight = canvasRect.Height
            };
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.canvas.Height.GetPoints(0d, 100d);
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return new XSize(this.canvas.Width.GetPoints(0d, 100d), this.MeasureHeight(availableWidth, canvas, context));
        }
    }
}
