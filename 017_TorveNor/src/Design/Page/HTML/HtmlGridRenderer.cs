/*
 * Turns an export layout grid into an HTML table, one tr per grid row and one td per cell, with
 * row and column spans and per-cell CSS for background, borders and padding. The content of each
 * cell goes back through HtmlRenderHelper, which hands it to that element's own renderer, so a
 * cell can hold whatever element type has one. Render keeps no state between calls, so one shared
 * instance serves every caller, and the container collects the markup in the order rows and cells
 * are visited.
 */
using TorveNor.Design.Page.Layouts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlGridRenderer : IHtmlRenderer
    {
        /// <summary>
        /// The single shared instance; the private constructor below stops other code from creating
        /// more, which works because Render keeps nothing between calls.
        /// </summary>
        private static HtmlGridRenderer instance = new HtmlGridRenderer();

        private HtmlGridRenderer() { }

        public static HtmlGridRenderer Instance
        {
            get { return instance; }
        }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportLayoutGrid layoutGridElement;
            // Template content is unwrapped first, so a template whose Content is a grid renders
            // the same as the grid itself; a template holding anything else falls through to the
            // type error below.
            if (element is ExportTemplateContent)
            {
                layoutGridElement = ((ExportTemplateContent)element).Content as ExportLayoutGrid;
            }
            else
            {
                layoutGridElement = element as ExportLayoutGrid;
            }
            if (layoutGridElement == null)
            {
                throw new ArgumentException($"Provided element is not of type {nameof(ExportLayoutGrid)}.", nameof(element));
            }

            container.AddHtmlContentLine("<table border=\"0\" cellspacing=\"0\" cellpadding=\"2\">");
            // Null Rows or Cells collections are treated as empty, so a grid with no rows still
            // yields an opening and closing table tag with nothing between them.
            foreach (var row in layoutGridElement.Rows ?? new ExportLayoutGridRow[0])
            {
                container.AddHtmlContentLine(" <tr>");
                foreach (var cell in row.Cells ?? new ExportLayoutGridCell[0])
                {
                    container.AddHtmlContent("  <td valign=\"top\"");
                    // A span of 1 is the HTML default, so the attribute is written only for other
                    // values; e.g. RowSpan 3 adds rowspan="3".
                    if (cell.RowSpan != 1)
                    {
                        container.AddHtmlContent(" rowspan=\"{0}\"", cell.RowSpan);
                    }
                    if (cell.ColumnSpan != 1)
                    {
                        container.AddHtmlContent(" colspan=\"{0}\"", cell.ColumnSpan);
                    }

                    // CSS properties for this cell, keyed by property name so each appears at most
                    // once; the style attribute is written only if at least one entry gets added.
                    Dictionary<string, string> style = new Dictionary<string, string>();
                    if (cell.BackgroundColor != null)
                    {
                        // Color.FromArgb builds an unnamed color, so ColorTranslator.ToHtml yields
                        // a #RRGGBB hex string, a form with no place for the alpha component.
                        style["background-color"] = ColorTranslator.ToHtml(Color.FromArgb(cell.BackgroundColor.A, cell.BackgroundColor.R, cell.BackgroundColor.G, cell.BackgroundColor.B));
                    }
                    // Borders need a color; each side is written only when its thickness is
                    // positive, thickness first, e.g. left thickness 2 with color 255,0,0 gives
                    // "border-left:2px solid #FF0000".
                    if (cell.BorderColor != null)
                    {
                        if (cell.BorderLeftThickness > 0)
                        {
                            style["border-left"] = String.Format("{1}px solid {0}", ColorTranslator.ToHtml(Color.FromArgb(cell.BorderColor.A, cell.BorderColor.R, cell.BorderColor.G, cell.BorderColor.B)), cell.BorderLeftThickness);
                        }
                        if (cell.BorderRightThickness > 0)
                        {
                            style["border-right"] = String.Format("{1}px solid {0}", ColorTranslator.ToHtml(Color.FromArgb(cell.BorderColor.A, cell.BorderColor.R, cell.BorderColor.G, cell.BorderColor.B)), cell.BorderRightThickness);
                        }
                        if (cell.BorderTopThickness > 0)
                        {
                            style["border-top"] = String.Format("{1}px solid {0}", ColorTranslator.ToHtml(Color.FromArgb(cell.BorderColor.A, cell.BorderColor.R, cell.BorderColor.G, cell.BorderColor.B)), cell.BorderTopThickness);
                        }
                        if (cell.BorderBottomThickness > 0)
                        {
                            style["border-bottom"] = String.Format("{1}px solid {0}", ColorTranslator.ToHtml(Color.FromArgb(cell.BorderColor.A, cell.BorderColor.R, cell.BorderColor.G, cell.BorderColor.B)), cell.BorderBottomThickness);
                        }
                    }
                    // Padding works the same way, with zero or negative values left out, e.g.
                    // PaddingTop 5 gives "padding-top:5px".
                    if (cell.PaddingLeft > 0)
                    {
                        style["padding-left"] = String.Format("{0}px", cell.PaddingLeft);
                    }
                    if (cell.PaddingRight > 0)
                    {
                        style["padding-right"] = String.Format("{0}px", cell.PaddingRight);
                    }
                    if (cell.PaddingTop > 0)
                    {
                        style["padding-top"] = String.Format("{0}px", cell.PaddingTop);
                    }
                    if (cell.PaddingBottom > 0)
                    {
                        style["padding-bottom"] = String.Format("{0}px", cell.PaddingBottom);
                    }
                    if (style.Count > 0)
                    {
                        // Entries are joined as name:value pairs separated by "; ", e.g.
                        // style="background-color:#FFFFFF; padding-left:4px".
                        container.AddHtmlContent(" style=\"{0}\"", String.Join("; ", style.Select(p => String.Format("{0}:{1}", p.Key, p.Value))));
                    }

                    container.AddHtmlContentLine(">");
                    // The container length is compared before and after rendering the cell
                    // content; if nothing was appended, for example by an image element with no
                    // data, a non-breaking space is written so the cell is not left empty.
                    int lengthBefore = container.ContentLength;
                    HtmlRenderHelper.Render(cell.Content, container);
                    if (lengthBefore == container.ContentLength)
                    {
                        container.AddContent("&nbsp;");
                    }
                    container.AddHtmlContentLine("</td>");
                }
                container.AddHtmlContentLine("</tr>");
            }
            container.AddHtmlContentLine("</table>");
        }
    }
}
