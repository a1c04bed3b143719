// Stand-in for Aspose.Cells (not served): writes the worksheets as HTML tables with the cells' shown
// text, fonts, fills, alignment, borders and merged areas.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
	internal static class HtmlWriter
	{
		/// <summary>
		/// Only cell text, styles and merged areas are written in this stub; charts and pictures
		/// are left out, unlike Aspose.Cells, whose HTML export draws them as images.
		/// </summary>
		internal static void Write(IWorkbook book, Stream stream)
		{
			var html = new StringBuilder();
			html.Append("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\">\r\n<style>table{border-collapse:collapse;margin-bottom:2em}td{padding:2px 4px;vertical-align:bottom}</style>\r\n</head>\r\n<body>\r\n");
			var formatter = new DataFormatter();
			IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
			for (int i = 0; i < book.NumberOfSheets; i++)
			{
				ISheet sheet = book.GetSheetAt(i);
				if (book.IsSheetHidden(i))
					continue;
				html.Append("<h2>").Append(WebUtility.HtmlEncode(sheet.SheetName)).Append("</h2>\r\n<table>\r\n");
				// Merged areas: the first cell spans the area, the others are left out.
				var spans = new Dictionary<long, CellRangeAddress>();
				var covered = new HashSet<long>();
				foreach (CellRangeAddress region in sheet.MergedRegions)
				{
					spans[Key(region.FirstRow, region.FirstColumn)] = region;
					for (int r = region.FirstRow; r <= region.LastRow; r++)
						for (int c = region.FirstColumn; c <= region.LastColumn; c++)
							if (r != region.FirstRow || c != region.FirstColumn)
								covered.Add(Key(r, c));
				}
				int lastColumn = -1;
				for (int r = 0; r <= sheet.LastRowNum; r++)
					lastColumn = System.Math.Max(lastColumn, (sheet.GetRow(r)?.LastCellNum ?? 0) - 1);
				for (int r = 0; r <= sheet.LastRowNum && lastColumn >= 0; r++)
				{
					IRow row = sheet.GetRow(r);
					html.Append("<tr>");
					for (int c = 0; c <= lastColumn; c++)
					{
						if (covered.Contains(Key(r, c)))
							continue;
						ICell cell = row?.GetCell(c);
						html.Append("<td");
						CellRangeAddress span;
						if (spans.TryGetValue(Key(r, c), out span))
						{
							if (span.LastRow > span.FirstRow)
								html.Append(" rowspan=\"").Append(span.LastRow - span.FirstRow + 1).Append('"');
							if (span.LastColumn > span.FirstColumn)
								html.Append(" colspan=\"").Append(span.LastColumn - span.FirstColumn + 1).Append('"');
						}
						if (cell != null)
						{
							string css = Css(StyleConverter.FromNpoi(book, cell.CellStyle));
							if (css.Length > 0)
								html.Append(" style=\"").Append(css).Append('"');
						}
						html.Append('>');
						if (cell != null)
							html.Append(WebUtility.HtmlEncode(formatter.FormatCellValue(cell, evaluator)).Replace("\n", "<br>"));
						html.Append("</td>");
					}
					html.Append("</tr>\r\n");
				}
				html.Append("</table>\r\n");
			}
			html.Append("</body>\r\n</html>\r\n");
			byte[] bytes = new UTF8Encoding(false).GetBytes(html.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		private static long Key(int row, int column)
		{
			return ((long)row << 16) | (uint)column;
		}

		private static string Css(Style style)
		{
			var css = new StringBuilder();
			if (style.Font.IsBold)
				css.Append("font-weight:bold;");
			if (style.Font.IsItalic)
				css.Append("font-style:italic;");
			if (style.Font.Underline == FontUnderlineType.Single)
				css.Append("text-decoration:underline;");
			if (!string.IsNullOrEmpty(style.Font.Name))
				css.Append("font-family:'").Append(style.Font.Name.Replace("'", "")).Append("';");
			css.Append("font-size:").Append(style.Font.Size).Append("pt;");
			if (!style.Font.Color.IsEmpty)
				css.Append("color:").Append(ColorTranslator.ToHtml(Color.FromArgb(style.Font.Color.R, style.Font.Color.G, style.Font.Color.B))).Append(';');
			if (style.Pattern == BackgroundType.Solid && !style.ForegroundColor.IsEmpty)
				css.Append("background-color:").Append(ColorTranslator.ToHtml(Color.FromArgb(style.ForegroundColor.R, style.ForegroundColor.G, style.ForegroundColor.B))).Append(';');
			switch (style.HorizontalAlignment)
			{
				case TextAlignmentType.Left:
					css.Append("text-align:left;");
					break;
				case TextAlignmentType.Center:
					css.Append("text-align:center;");
					break;
				case TextAlignmentType.Right:
					css.Append("text-align:right;");
					break;
				case TextAlignmentType.Justify:
					css.Append("text-align:justify;");
					break;
			}
			if (style.VerticalAlignment == TextAlignmentType.Top)
				css.Append("vertical-align:top;");
			else if (style.VerticalAlignment == TextAlignmentType.Center)
				css.Append("vertical-align:middle;");
			if (!style.IsTextWrapped)
				css.Append("white-space:nowrap;");
			AppendBorder(css, "top", style.Borders[BorderType.TopBorder]);
			AppendBorder(css, "bottom", style.Borders[BorderType.BottomBorder]);
			AppendBorder(css, "left", style.Borders[BorderType.LeftBorder]);
			AppendBorder(css, "right", style.Borders[BorderType.RightBorder]);
			return css.ToString();
		}

		private static void AppendBorder(StringBuilder css, string side, Border border)
		{
			if (border.LineStyle == CellBorderType.None)
				return;
			int width = border.LineStyle == CellBorderType.Thick ? 3 : border.LineStyle == CellBorderType.Medium ? 2 : 1;
			Color color = border.Color.IsEmpty ? Color.Black : Color.FromArgb(border.Color.R, border.Color.G, border.Color.B);
			css.Append("border-").Append(side).Append(':').Append(width).Append("px solid ").Append(ColorTranslator.ToHtml(color)).Append(';');
		}
	}
}
