/*
 * Turns a layout stack into a borderless HTML table, writing each child into its own cell: one row
 * of cells for horizontal, or one row per child for vertical. The constructor is private, and the
 * two shared instances, one for each orientation, are reached through static properties. Each
 * child is handed to HtmlRenderHelper.Render with the same container between the cell's opening
 * and closing lines, so the order of the writes builds the nesting.
 */
using TorveNor.Design.Page.Layouts;
using System;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlStackRenderer : IHtmlRenderer
    {
        private HtmlStackRendererOrientation orientation;
        private static HtmlStackRenderer instanceH = new HtmlStackRenderer(HtmlStackRendererOrientation.Horizontal);
        private static HtmlStackRenderer instanceV = new HtmlStackRenderer(HtmlStackRendererOrientation.Vertical);

        private HtmlStackRenderer(HtmlStackRendererOrientation orientation)
        {
            this.orientation = orientation;
        }

        public static HtmlStackRenderer HorizontalRenderer { get { return instanceH; } }
        public static HtmlStackRenderer VerticalRenderer { get { return instanceV; } }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportLayoutStack stack = element as ExportLayoutStack;
            if (stack == null)
            {
                // Any element other than a stack is rejected with an exception rather than
                // skipped.
                throw new ArgumentException("Provided element is not of type ExportLayoutStack.", "element");
            }
            // An orientation that is neither value writes nothing at all.
            if (this.orientation == HtmlStackRendererOrientation.Horizontal)
            {
                this.RenderHorizontally(stack, container);
            }
            else if (this.orientation == HtmlStackRendererOrientation.Vertical)
            {
                this.RenderVertically(stack, container);
            }
        }

        private void RenderHorizontally(ExportLayoutStack stack, HtmlExportContainer container)
        {
            container.AddHtmlContentLine("<table border=0 cellspacing=0 cellpadding=0><tr>");
            // Null Children counts as empty, so the output is just an empty row, "<table ...><tr>"
            // then "</tr></table>".
            foreach (ExportElement element in (stack.Children ?? new ExportElement[0]))
            {
                container.AddHtmlContentLine(" <td>");
                HtmlRenderHelper.Render(element, container);
                container.AddHtmlContentLine(" </td>");
            }
            container.AddHtmlContentLine("</tr></table>");
        }

        private void RenderVertically(ExportLayoutStack stack, HtmlExportContainer container)
        {
            container.AddHtmlContentLine("<table border=0 cellspacing=0 cellpadding=0>");
            // With null or empty Children this writes a table with no rows.
            foreach (ExportElement element in (stack.Children ?? new ExportElement[0]))
            {
                container.AddHtmlContentLine(" <tr><td>");
                HtmlRenderHelper.Render(element, container);
                container.AddHtmlContentLine(" </td></tr>");
            }
            container.AddHtmlContentLine("</table>");
        }
    }
}
