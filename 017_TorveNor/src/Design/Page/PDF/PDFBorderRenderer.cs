/*
 * Draws a box around the renderer that its layout border supplies, with margins, padding, an
 * optional background and a line on each chosen side, and it also measures that box. Measure and
 * Render compute the same four insets. Each inset is padding, plus the border thickness when that
 * side has a line, plus margin. Both methods hand the inner renderer whatever space is left.
 * Before drawing anything, Render returns NeedMoreSpace with zero height when the insets do not
 * fit or when content that cannot be split would overflow. The inner renderer may be null and then
 * counts as empty content.
 */
using System;
using TorveNor.Design.Page.Layouts;
using TorveNor.Utilities;
using PdfSharp.Drawing;

namespace TorveNor.Design.Page.PDF
{
    public sealed class PDFBorderRenderer : IPDFRenderer
    {
        ExportLayoutBorder border;
        IPDFRenderer inner;
        
        public PDFBorderRenderer(ExportLayoutBorder border)
        {
            if (border == null) throw new ArgumentNullException("border");
            // The inner renderer is read from the border once and kept in this field; it may be
            // null.
            this.inner = (this.border = border).PDFRenderer;
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            return this.Measure(availableWidth, canvas, context).Height;
        }

        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var paddingLeft = this.border.PaddingLeft + (this.border.HasLeftBorder ? this.border.BorderThickness : 0) + this.border.MarginLeft;
            var paddingRight = this.border.PaddingRight + (this.border.HasRightBorder ? this.border.BorderThickness : 0) + this.border.MarginRight;
            var paddingTop = this.border.PaddingTop + (this.border.HasTopBorder ? this.border.BorderThickness : 0) + this.border.MarginTop;
            var paddingBottom = this.border.PaddingBottom + (this.border.HasBottomBorder ? this.border.BorderThickness : 0) + this.border.MarginBottom;
            // NaN stands for an unbounded width and is passed on unchanged. Example: padding 4,
            // thickness 1 with the line on, and margin 2 on both sides give insets of 7 and 7, so
            // a width of 100 leaves 86 for the content, and the measured size grows by 14.
            var innerAvailableWidth = double.IsNaN(availableWidth) ? double.NaN : availableWidth - paddingLeft - paddingRight;

            var innerSize = this.inner == null
                ? new XSize(0, 0)
                : this.inner.Measure(innerAvailableWidth, canvas, context);

            return new XSize(innerSize.Width + paddingLeft + paddingRight, innerSize.Height + paddingTop + paddingBottom);
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            // Sides without a line get no pen, and a missing colour falls back to silver.
            var lineColor = this.border.BorderColor != null ? XColor.FromArgb(
                    this.border.BorderColor.A,
                    this.border.BorderColor.R,
                    this.border.BorderColor.G,
                    this.border.BorderColor.B)
                : XColors.Silver;
            var leftPen = this.border.HasLeftBorder ? new XPen(lineColor, this.border.BorderThickness) : null;
            var rightPen = this.border.HasRightBorder ? new XPen(lineColor, this.border.BorderThickness) : null;
            var topPen = this.border.HasTopBorder ? new XPen(lineColor, this.border.BorderThickness) : null;
            var bottomPen = this.border.HasBottomBorder ? new XPen(lineColor, this.border.BorderThickness) : null;

            var leftLineWidth = leftPen?.Width ?? 0;
            var rightLineWidth = rightPen?.Width ?? 0;
            var topLineWidth = topPen?.Width ?? 0;
            var bottomLineWidth = bottomPen?.Width ?? 0;

            // These are the same insets as in Measure, with the pen widths standing in for the
            // thickness.
            var paddingLeft = this.border.PaddingLeft + leftLineWidth + this.border.MarginLeft;
            var paddingRight = this.border.PaddingRight + rightLineWidth + this.border.MarginRight;
            var paddingTop = this.border.PaddingTop + topLineWidth + this.border.MarginTop;
            var paddingBottom = this.border.PaddingBottom + bottomLineWidth + this.border.MarginBottom;

            // The area is too short even for the vertical insets, so a new area is requested and
            // nothing is drawn.
            if (area.Height < paddingTop + paddingBottom)
            {
                return new PDFRendererResult()
                {
                    DesiredHeight = 0,
                    NeedMoreSpace = true
                };
            }

            XRect innerArea = XRect.Empty;
            // Smaller heights have already returned, so the height test only catches the equal
            // case. When either axis has no room left, the content gets the whole area instead of
            // a zero-size rectangle.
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

            // Content that does not fit is still rendered only if the border may be split;
            // otherwise the whole box is deferred to a new area.
            if ((inner == null ? 0 : inner.MeasureHeight(innerArea.Width, canvas, context)) > innerArea.Height
                && !this.border.CanBeSplit)
            {
                return new PDFRendererResult()
                {
                    DesiredHeight = 0,
                    NeedMoreSpace = true
                };
            }

            // The background covers the full area, margins included.
            if (this.border.BackgroundColor != null)
            {
                canvas.DrawRectangle(new XSolidBrush(XColor.FromArgb(
                    this.border.BackgroundColor.A,
                    this.border.BackgroundColor.R,
                    this.border.BackgroundColor.G,
                    this.border.BackgroundColor.B)), area);
            }

            // Lines run along the rectangle inset by the margins only, so the padding lies between
            // the lines and the content.
            var borderRect =
                new XRect(
                    area.Left + this.border.MarginLeft,
                    area.Top + this.border.MarginTop,
                    area.Width - this.border.MarginLeft - this.border.MarginRight,
                    area.Height - this.border.MarginTop - this.border.MarginBottom);
            if (leftPen != null) canvas.DrawLine(leftPen, borderRect.TopLeft, borderRect.BottomLeft);
            if (rightPen != null) canvas.DrawLine(rightPen, borderRect.TopRight, borderRect.BottomRight);
            if (topPen != null) canvas.DrawLine(topPen, borderRect.TopLeft, borderRect.TopRight);
            if (bottomPen != null) canvas.DrawLine(bottomPen, borderRect.BottomLeft, borderRect.BottomRight);

            var result = inner == null 
                ? PDFRendererResult.Empty 
                : inner.Render(innerArea, canvas, context);
            // The caller sees the content height plus the vertical insets. For example, content of
            // 50 with insets of 7 and 7 reports 64.
            result.DesiredHeight = result.DesiredHeight + (paddingTop + paddingBottom);
            return result;
        }

        public void Reset(PrintContext context)
        {
            if (this.inner != null)
                this.inner.Reset(context);
        }
    }
}
