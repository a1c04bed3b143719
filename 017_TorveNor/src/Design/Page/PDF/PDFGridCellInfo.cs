/*
 * Holds where one grid cell sits, as inclusive row and column ranges, and supplies the renderer
 * that draws it. A custom renderer on the cell takes precedence. Otherwise a grid cell renderer
 * wrapping the content's renderer is built on first use from the cell's colours, border
 * thicknesses and padding, and then reused. Requested height, width and splittability are all
 * answered through that same renderer.
 */
using TorveNor.Design.Page.Layouts;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page.PDF
{
    internal sealed class PDFGridCellInfo
    {
	    internal ExportLayoutGridCell Content { get; set; }

	    internal int RowTop { get; set; }
        internal int RowBottom { get; set; }
        /// <summary>
        /// Bounds are inclusive: RowTop 2 and RowBottom 3 give a span of 2, and equal bounds give
        /// 1.
        /// </summary>
        internal int RowSpan => this.RowBottom - this.RowTop + 1;

        internal int ColumnLeft { get; set; }
        internal int ColumnRight { get; set; }
        internal int ColumnSpan => this.ColumnRight - this.ColumnLeft + 1;

        PDFGridCellRenderer cachedRenderer;
        internal IPDFRenderer GetRenderer()
        {
            if (this.Content.CustomRenderer != null)
                return this.Content.CustomRenderer;

            // The renderer is built once, so styling changed on Content afterwards does not reach
            // the cached renderer.
            if (this.cachedRenderer == null)
            {
                this.cachedRenderer = new PDFGridCellRenderer(this.Content.Content == null ? null : this.Content.Content.PDFRenderer);
                // Built-in cell renderers are always allowed to split across areas.
                this.cachedRenderer.CanBeSplit = true;
                // Background and border colour are set only when given; otherwise the renderer
                // keeps its own defaults.
                if (this.Content.BackgroundColor != null)
                    this.cachedRenderer.Background = new XSolidBrush(
                        XColor.FromArgb(
                            this.Content.BackgroundColor.A,
                            this.Content.BackgroundColor.R,
                            this.Content.BackgroundColor.G,
                            this.Content.BackgroundColor.B));
                if (this.Content.BorderColor != null)
                    this.cachedRenderer.BorderColor = XColor.FromArgb(
                            this.Content.BorderColor.A,
                            this.Content.BorderColor.R,
                            this.Content.BorderColor.G,
                            this.Content.BorderColor.B);
                // Thicknesses and padding always overwrite the renderer's defaults.
                this.cachedRenderer.BorderLeftWidth = this.Content.BorderLeftThickness;
                this.cachedRenderer.BorderRightWidth = this.Content.BorderRightThickness;
                this.cachedRenderer.BorderTopWidth = this.Content.BorderTopThickness;
                this.cachedRenderer.BorderBottomWidth = this.Content.BorderBottomThickness;
                this.cachedRenderer.PaddingLeft = this.Content.PaddingLeft;
                this.cachedRenderer.PaddingRight = this.Content.PaddingRight;
                this.cachedRenderer.PaddingTop = this.Content.PaddingTop;
                this.cachedRenderer.PaddingBottom = this.Content.PaddingBottom;
            }
            return this.cachedRenderer;
        }

        internal double GetRequestedHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var r = this.GetRenderer();
            if (r == null)
                return 0d;
            return r.MeasureHeight(availableWidth, canvas, context);
        }

        internal double GetRequestedWidth(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var r = this.GetRenderer();
            if (r == null)
                return 0d;
            return r.Measure(availableWidth, canvas, context).Width;
        }

        internal bool CanRenderPartially
        {
            get
            {
                IPDFRenderer renderer = this.GetRenderer();
                if (renderer == null)
                    return false;
                // Renderers other than grid cell renderers, such as custom ones, are treated as
                // able to render partially.
                if (!(renderer is PDFGridCellRenderer))
                    return true;
                return ((PDFGridCellRenderer)renderer).CanBeSplit;
            }
        }
    }
}
