// Stand-in for Aspose.Cells (not served): prints the worksheets into a PDF through PDFsharp: the cells'
// shown text, fonts, fills, alignment, borders and merged areas, and the charts, each sheet scaled to
// the page width and run on over as many A4 pages as its rows need.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Cells
{
	internal static class PdfWriter
	{
		/// <summary>
		/// The page is always A4 portrait with 36-point margins in this stub, whatever the
		/// worksheet's page setup says, unlike Aspose.Cells, which takes paper size, orientation,
		/// margins and print area from each worksheet's PageSetup and prints its headers and
		/// footers, which this stub leaves out.
		/// </summary>
		private const double PageWidth = 595;
		private const double PageHeight = 842;
		private const double Margin = 36;

		internal static void Write(Workbook workbook, Stream stream)
		{
			IWorkbook book = workbook.Book;
			SystemFontResolver.Register();
			var document = new PdfDocument();
			string title = book is NPOI.XSSF.UserModel.XSSFWorkbook xssf ? xssf.GetProperties().CoreProperties.Title : (book as NPOI.HSSF.UserModel.HSSFWorkbook)?.SummaryInformation?.Title;
			if (!string.IsNullOrEmpty(title))
				document.Info.Title = title;
			var formatter = new DataFormatter();
			IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
			for (int i = 0; i < book.NumberOfSheets; i++)
			{
				if (book.IsSheetHidden(i))
					continue;
				WriteSheet(document, workbook, book.GetSheetAt(i), formatter, evaluator);
			}
			if (document.PageCount == 0)
				document.AddPage();
			document.Save(stream, false);
		}

		private static void WriteSheet(PdfDocument document, Workbook workbook, ISheet sheet, DataFormatter formatter, IFormulaEvaluator evaluator)
		{
			IWorkbook book = workbook.Book;
			Charts.ChartCollection charts = workbook.GetCharts(sheet);
			int lastColumn = -1;
			for (int r = 0; r <= sheet.LastRowNum; r++)
				lastColumn = Math.Max(lastColumn, (sheet.GetRow(r)?.LastCellNum ?? 0) - 1);
			int lastRow = sheet.PhysicalNumberOfRows == 0 ? -1 : sheet.LastRowNum;
			foreach (Charts.Chart chart in charts)
			{
				lastColumn = Math.Max(lastColumn, chart.LowerRightColumn);
				lastRow = Math.Max(lastRow, chart.LowerRightRow);
			}
			if (lastColumn < 0 || lastRow < 0)
				return;
			// Widths in points: a character of the default font is 7 pixels, a pixel 0.75 points.
			var left = new double[lastColumn + 2];
			for (int c = 0; c <= lastColumn; c++)
				left[c + 1] = left[c] + sheet.GetColumnWidth(c) / 256.0 * 7 * 0.75;
			// A sheet wider than the page is shrunk to the page width here, where Aspose.Cells by
			// default leaves the size as set and runs the extra columns on over further pages.
			double scale = Math.Min(1, (PageWidth - 2 * Margin) / left[lastColumn + 1]);

			var merged = new Dictionary<long, CellRangeAddress>();
			var covered = new HashSet<long>();
			foreach (CellRangeAddress region in sheet.MergedRegions)
			{
				merged[Key(region.FirstRow, region.FirstColumn)] = region;
				for (int r = region.FirstRow; r <= region.LastRow; r++)
					for (int c = region.FirstColumn; c <= region.LastColumn; c++)
						if (r != region.FirstRow || c != region.FirstColumn)
							covered.Add(Key(r, c));
			}

			// Each row's page and top, the rows running on over new pages.
			var rowPage = new PdfPage[lastRow + 1];
			var rowTop = new double[lastRow + 1];
			var rowHeight = new double[lastRow + 1];
			PdfPage page = null;
			double y = 0;
			for (int r = 0; r <= lastRow; r++)
			{
				IRow row = sheet.GetRow(r);
				rowHeight[r] = (row == null ? sheet.DefaultRowHeightInPoints : row.HeightInPoints) * scale;
				if (page == null || y + rowHeight[r] > PageHeight - Margin)
				{
					page = document.AddPage();
					page.Width = XUnit.FromPoint(PageWidth);
					page.Height = XUnit.FromPoint(PageHeight);
					y = Margin;
				}
				rowPage[r] = page;
				rowTop[r] = y;
				y += rowHeight[r];
			}

			XGraphics graphics = null;
			PdfPage current = null;
			for (int r = 0; r <= lastRow; r++)
			{
				IRow row = sheet.GetRow(r);
				if (row == null)
					continue;
				if (rowPage[r] != current)
				{
					graphics?.Dispose();
					current = rowPage[r];
					graphics = XGraphics.FromPdfPage(current, XGraphicsPdfPageOptions.Append);
				}
				for (int c = 0; c <= lastColumn; c++)
				{
					ICell cell = row.GetCell(c);
					if (cell == null || covered.Contains(Key(r, c)))
						continue;
					double width = (left[c + 1] - left[c]) * scale;
					double cellHeight = rowHeight[r];
					CellRangeAddress region;
					if (merged.TryGetValue(Key(r, c), out region))
					{
						width = (left[Math.Min(region.LastColumn, lastColumn) + 1] - left[c]) * scale;
						for (int m = r + 1; m <= Math.Min(region.LastRow, lastRow); m++)
							cellHeight += rowHeight[m];
					}
					var box = new XRect(Margin + left[c] * scale, rowTop[r], width, cellHeight);
					DrawCell(graphics, StyleConverter.FromNpoi(book, cell.CellStyle), formatter.FormatCellValue(cell, evaluator), box, scale);
				}
			}
			graphics?.Dispose();

			// A chart stands on the page of its first row, cut to what is left of that page.
			foreach (Charts.Chart chart in charts)
			{
				double height = 0;
				for (int r = chart.UpperLeftRow; r < chart.LowerRightRow; r++)
					height += rowHeight[r];
				double top = rowTop[chart.UpperLeftRow];
				var box = new XRect(Margin + left[chart.UpperLeftColumn] * scale, top, (left[chart.LowerRightColumn] - left[chart.UpperLeftColumn]) * scale,
					Math.Min(height, PageHeight - Margin - top));
				using (XGraphics chartGraphics = XGraphics.FromPdfPage(rowPage[chart.UpperLeftRow], XGraphicsPdfPageOptions.Append))
					Charts.ChartPainter.Draw(chartGraphics, chart, book, sheet.SheetName, box);
			}
		}

		private static void DrawCell(XGraphics graphics, Style style, string text, XRect box, double scale)
		{
			if (style.Pattern == BackgroundType.Solid && !style.ForegroundColor.IsEmpty)
				graphics.DrawRectangle(new XSolidBrush(ToXColor(style.ForegroundColor)), box);
			if (!string.IsNullOrEmpty(text))
			{
				var fontStyle = XFontStyleEx.Regular;
				if (style.Font.IsBold)
					fontStyle |= XFontStyleEx.Bold;
				if (style.Font.IsItalic)
					fontStyle |= XFontStyleEx.Italic;
				if (style.Font.Underline == FontUnderlineType.Single)
					fontStyle |= XFontStyleEx.Underline;
				var font = new XFont(string.IsNullOrEmpty(style.Font.Name) ? "Calibri" : style.Font.Name, Math.Max(1, style.Font.Size * scale), fontStyle);
				XBrush brush = style.Font.Color.IsEmpty ? XBrushes.Black : new XSolidBrush(ToXColor(style.Font.Color));
				XStringFormat format = style.HorizontalAlignment == TextAlignmentType.Center ? XStringFormats.Center
					: style.HorizontalAlignment == TextAlignmentType.Right ? XStringFormats.CenterRight : XStringFormats.CenterLeft;
				var textBox = new XRect(box.X + 2 * scale, box.Y, Math.Max(0, box.Width - 4 * scale), box.Height);
				XGraphicsState state = graphics.Save();
				graphics.IntersectClip(box);
				graphics.DrawString(text.Replace("\r", string.Empty).Replace('\n', ' '), font, brush, textBox, format);
				graphics.Restore(state);
			}
			DrawBorder(graphics, style.Borders[BorderType.TopBorder], box.Left, box.Top, box.Right, box.Top);
			DrawBorder(graphics, style.Borders[BorderType.BottomBorder], box.Left, box.Bottom, box.Right, box.Bottom);
			DrawBorder(graphics, style.Borders[BorderType.LeftBorder], box.Left, box.Top, box.Left, box.Bottom);
			DrawBorder(graphics, style.Borders[BorderType.RightBorder], box.Right, box.Top, box.Right, box.Bottom);
		}

		private static void DrawBorder(XGraphics graphics, Border border, double x1, double y1, double x2, double y2)
		{
			if (border.LineStyle == CellBorderType.None)
				return;
			double width = border.LineStyle == CellBorderType.Thick ? 2 : border.LineStyle == CellBorderType.Medium ? 1.25 : 0.5;
			graphics.DrawLine(new XPen(border.Color.IsEmpty ? XColors.Black : ToXColor(border.Color), width), x1, y1, x2, y2);
		}

		private static XColor ToXColor(System.Drawing.Color color)
		{
			return XColor.FromArgb(color.R, color.G, color.B);
		}

		private static long Key(int row, int column)
		{
			return ((long)row << 16) | (uint)column;
		}
	}
}
