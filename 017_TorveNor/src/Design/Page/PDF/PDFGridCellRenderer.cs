/*
 * Draws one grid cell: an optional background, a line on each side whose width is above zero, and
 * the wrapped inner renderer placed inside the border widths plus padding. Measure adds around the
 * inner size the same insets that Render subtracts from the area, so the two agree. Render asks
 * for more space, without drawing, when the insets do not fit or when content that cannot be split
 * overflows. Clone copies every style setting onto a new renderer that wraps different inner
 * content.
 */
using PdfSharp.Drawing;

namespace TorveNor.Design.Page.PDF
{
    internal sealed class PDFGridCellRenderer : IPDFRenderer
    {
        IPDFRenderer inner;

        internal double PaddingLeft { get; set; }
        internal double PaddingTop { get; set; }
        internal double PaddingRight { get; set; }
        internal double PaddingBottom { get; set; }

        internal XSolidBrush Background { get; set; }
        
        internal double BorderLeftWidth { get; set; }
        internal double BorderRightWidth { get; set; }
        internal double BorderTopWidth { get; set; }
        internal double BorderBottomWidth { get; set; }

        internal XColor BorderColor { get; set; }

        public bool CanBeSplit { get; set; }

        public PDFGridCellRenderer(IPDFRenderer inner)
        {
            this.inner = inner;
            // Defaults are 4 points of padding left and right and 2 top and bottom, dark grey
            // lines as wide as the standard dark grey pen, and no splitting.
            this.PaddingLeft = 4;
            this.PaddingTop = 2;
            this.PaddingRight = 4;
            this.PaddingBottom = 2;
            this.Background = null;
            this.BorderWidth = XPens.DarkGray.Width;
            this.BorderColor = XColors.DarkGray;

            this.CanBeSplit = false;
        }

        internal IPDFRenderer Inner { get { return this.inner; } }

        /// <summary>
        /// Write-only shortcut that sets all four border widths to one value.
        /// </summary>
        internal double BorderWidth
        {
            set
            {
                this.BorderLeftWidth = value;
                this.BorderRightWidth = value;
                this.BorderTopWidth = value;
                this.BorderBottomWidth = value;
            }
        }
        /// <summary>
        /// Returns a single value only when all four paddings match, otherwise null; assigning null
        /// sets all four to zero.
        /// </summary>
        public double? Padding
        {
            get
            {
                if ((this.PaddingLeft == this.PaddingTop) && (this.PaddingTop == this.PaddingRight) && (this.PaddingRight == this.PaddingBottom))
                {
                    return this.PaddingLeft;
                }

                return null;
            }

            set
            {
                if (value == null) { value = 0d; }

                this.PaddingLeft = this.PaddingTop = this.PaddingRight = this.PaddingBottom = value.Value;
            }
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.Measure(availableWidth, canvas, context).Height;
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var paddingLeft = this.PaddingLeft + this.BorderLeftWidth;
            var paddingRight = this.PaddingRight + this.BorderRightWidth;
            var paddingTop = this.PaddingTop + this.BorderTopWidth;
            var paddingBottom = this.PaddingBottom + this.BorderBottomWidth;
            // NaN means an unbounded width and is passed on unchanged. Example with default
            // padding and line widths of 1: the insets are 5 left, 5 right, 3 top and 3 bottom, so
            // a width of 100 leaves 90, and an inner size of 20 by 40 comes back as 30 by 46.
            var innerAvailableWidth = double.IsNaN(availableWidth) ? double.NaN : availableWidth - paddingLeft - paddingRight;

            var innerSize = this.inner == null
                ? new XSize(0, 0)
                : this.inner.Measure(innerAvailableWidth, canvas, context);

            return new XSize(innerSize.Width + paddingLeft + paddingRight, innerSize.Height + paddingTop + paddingBottom);
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            // A width of zero or less gives no pen, so that side adds no line width to its inset.
            XPen leftPen = this.BorderLeftWidth > 0 ? new XPen(this.BorderColor, this.BorderLeftWidth) : null;
            XPen rightPen = this.BorderRightWidth > 0 ? new XPen(this.BorderColor, this.BorderRightWidth) : null;
            XPen topPen = this.BorderTopWidth > 0 ? new XPen(this.BorderColor, this.BorderTopWidth) : null;
            XPen bottomPen = this.BorderBottomWidth > 0 ? new XPen(this.BorderColor, this.BorderBottomWidth) : null;

            var leftLineWidth = leftPen == null ? 0 : leftPen.Width;
            var rightLineWidth = rightPen == null ? 0 : rightPen.Width;
            var topLineWidth = topPen == null ? 0 : topPen.Width;
            var bottomLineWidth = bottomPen == null ? 0 : bottomPen.Width;
            
            var paddingLeft = this.PaddingLeft + leftLineWidth;
            var paddingRight = this.PaddingRight + rightLineWidth;
            var paddingTop = this.PaddingTop + topLineWidth;
            var paddingBottom = this.PaddingBottom + bottomLineWidth;
            
            // The area is shorter than the vertical insets, so nothing is drawn and the caller
            // should retry in a new area.
            if (area.Height < paddingTop + paddingBottom)
            {
                return new PDFRendererResult()
                {
                    DesiredHeight = 0,
                    NeedMoreSpace = true
                };
            }

            XRect innerArea = XRect.Empty;
            // Only the equal-height case reaches the second test. When there is no room, the inner
            // content gets the full area.
            if ((area.Width <= paddingLeft + paddingRight)
                || (area.Height <= paddingTop + paddingBottom))
            {
                innerArea = area;
            }
            else
            {
                innerArea = new XRect(
                    area.Left + paddingLeft,
                    area.Top + paddingTop,
                    area.Width - paddingLeft - paddingRight,
                    area.Height - paddingTop - paddingBottom);
            }
            
            // Overflowing content is refused unless the cell may be split, in which case the inner
            // renderer is handed the smaller area.
            if ((this.inner == null ? 0 : this.inner.MeasureHeight(innerArea.Width, canvas, context)) > innerArea.Height
                && !this.CanBeSplit)
            {
                return new PDFRendererResult()
                {
                    DesiredHeight = 0,
                    NeedMoreSpace = true
                };
            }

            if (this.Background != null)
            {
                canvas.DrawRectangle(this.Background, area);
            }

            // Lines follow the outer edges of the area itself, with no margin inset.
            if (leftPen != null) canvas.DrawLine(leftPen, area.TopLeft, area.BottomLeft);
            if (rightPen != null) canvas.DrawLine(rightPen, area.TopRight, area.BottomRight);
            if (topPen != null) canvas.DrawLine(topPen, area.TopLeft, area.TopRight);
            if (bottomPen != null) canvas.DrawLine(bottomPen, area.BottomLeft, area.BottomRight);
            
            PDFRendererResult returnValue = this.inner == null ? PDFRendererResult.Empty : this.inner.Render(innerArea, canvas, context);
            // The reported height includes the vertical insets. For example, inner content of 40
            // plus insets of 3 and 3 gives 46.
            returnValue.DesiredHeight = returnValue.DesiredHeight + (paddingTop + paddingBottom);
            return returnValue;
        }

        /// <summary>
        /// Only forwards to the inner renderer; the cell itself keeps no state between passes.
        /// </summary>
        public void Reset(PrintContext context)
        {
            if (this.inner != null)
                this.inner.Reset(context);
        }

        public PDFGridCellRenderer Clone(IPDFRenderer newInnerRenderer) 
        {
            // The background brush is copied rather than shared, and the given inner renderer is
            // used as it is, even when null.
            return new PDFGridCellRenderer(newInnerRenderer)
            {
                Background = this.Background == null ? null : new XSolidBrush(this.Background),
                BorderColor = this.BorderColor,
                BorderLeftWidth = this.BorderLeftWidth,
                BorderRightWidth = this.BorderRightWidth,
                BorderTopWidth = this.BorderTopWidth,
                BorderBottomWidth = this.BorderBottomWidth,
                CanBeSplit = this.CanBeSplit,
                PaddingLeft = this.PaddingLeft,
                PaddingTop = this.PaddingTop,
                PaddingRight = this.PaddingRight,
                PaddingBottom = this.PaddingBottom
            };
        }
    }
}
