// Stand-in for Aspose.Cells (not served): draws a chart into a PDF page through PDFsharp, from the values
// its series' cells hold: title, legend, axes with grid lines, and columns, bars, lines, areas, pie and
// doughnut slices, scatter points or bubbles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NPOI.SS.UserModel;
using PdfSharp.Drawing;

namespace Aspose.Cells.Charts
{
	internal static class ChartPainter
	{
		private static readonly XColor[] palette =
		{
			XColor.FromArgb(68, 114, 196), XColor.FromArgb(237, 125, 49), XColor.FromArgb(165, 165, 165), XColor.FromArgb(255, 192, 0),
			XColor.FromArgb(91, 155, 213), XColor.FromArgb(112, 173, 71), XColor.FromArgb(38, 68, 120), XColor.FromArgb(158, 72, 14)
		};

		/// <summary>
		/// Data labels, the data table and leader lines are not drawn here, and fonts and sizes are
		/// fixed, while Aspose.Cells draws them in its PDF output.
		/// </summary>
		internal static void Draw(XGraphics graphics, Chart chart, IWorkbook book, string sheetName, XRect box)
		{
			graphics.DrawRectangle(new XPen(XColors.LightGray, 0.5), XBrushes.White, box);
			var font = new XFont("Calibri", 7);
			XRect area = box;
			area.Inflate(-6, -6);
			if (!string.IsNullOrEmpty(chart.Title.Text))
			{
				graphics.DrawString(chart.Title.Text, new XFont("Calibri", 10, XFontStyleEx.Bold), XBrushes.Black, new XRect(area.X, area.Y, area.Width, 14), XStringFormats.TopCenter);
				area = new XRect(area.X, area.Y + 16, area.Width, Math.Max(1, area.Height - 16));
			}
			var series = chart.NSeries.Items.Select(s => new SeriesValues(s, book, sheetName)).ToList();
			bool pie = chart.NSeries.Items.Any(s => s.Type == ChartType.Pie || s.Type == ChartType.Doughnut);
			if (chart.ShowLegend)
				area = DrawLegend(graphics, chart, series, pie, area, font);
			if (chart.PlotArea.Area.Formatting == FormattingType.Custom && !chart.PlotArea.Area.ForegroundColor.IsEmpty)
				graphics.DrawRectangle(new XSolidBrush(ToXColor(chart.PlotArea.Area.ForegroundColor)), area);
			if (series.Count == 0)
				return;
			// Only the first series is drawn as a pie or doughnut, so a doughnut with several
			// series gets one ring here, while Aspose.Cells draws them as nested rings.
			if (pie)
				DrawPie(graphics, series[0], area);
			else
				DrawAxes(graphics, chart, series, area, font);
		}

		private static XRect DrawLegend(XGraphics graphics, Chart chart, List<SeriesValues> series, bool pie, XRect area, XFont font)
		{
			var entries = pie && series.Count > 0
				? series[0].Categories.Select((c, i) => Tuple.Create(c, series[0].PointColor(i))).ToList()
				: series.Select((s, i) => Tuple.Create(s.Series.Name ?? "Series " + (i + 1), s.Color(i))).ToList();
			bool side = chart.Legend.Position == LegendPositionType.Right || chart.Legend.Position == LegendPositionType.Left;
			if (side)
			{
				double width = Math.Min(area.Width / 3, 90);
				double x = chart.Legend.Position == LegendPositionType.Right ? area.Right - width : area.X;
				for (int i = 0; i < entries.Count; i++)
				{
					double y = area.Y + i * 10;
					graphics.DrawRectangle(new XSolidBrush(entries[i].Item2), x, y + 2, 6, 6);
					graphics.DrawString(entries[i].Item1, font, XBrushes.Black, new XRect(x + 9, y, width - 9, 10), XStringFormats.CenterLeft);
				}
				return chart.Legend.Position == LegendPositionType.Right ? new XRect(area.X, area.Y, area.Width - width - 4, area.Height) : new XRect(area.X + width + 4, area.Y, area.Width - width - 4, area.Height);
			}
			double top = chart.Legend.Position == LegendPositionType.Top ? area.Y : area.Bottom - 10;
			double step = area.Width / Math.Max(1, entries.Count);
			for (int i = 0; i < entries.Count; i++)
			{
				double x = area.X + i * step;
				graphics.DrawRectangle(new XSolidBrush(entries[i].Item2), x, top + 2, 6, 6);
				graphics.DrawString(entries[i].Item1, font, XBrushes.Black, new XRect(x + 9, top, step - 9, 10), XStringFormats.CenterLeft);
			}
			return chart.Legend.Position == LegendPositionType.Top ? new XRect(area.X, area.Y + 12, area.Width, area.Height - 12) : new XRect(area.X, area.Y, area.Width, area.Height - 12);
		}

		private static void DrawPie(XGraphics graphics, SeriesValues series, XRect area)
		{
			double total = series.Values.Where(v => v > 0).Sum();
			if (total <= 0)
				return;
			double size = Math.Min(area.Width, area.Height);
			var circle = new XRect(area.X + (area.Width - size) / 2, area.Y + (area.Height - size) / 2, size, size);
			double angle = -90;
			for (int i = 0; i < series.Values.Count; i++)
			{
				if (series.Values[i] <= 0)
					continue;
				double sweep = series.Values[i] / total * 360;
				graphics.DrawPie(new XPen(XColors.White, 0.5), new XSolidBrush(series.PointColor(i)), circle, angle, sweep);
				angle += sweep;
			}
			if (series.Series.Type == ChartType.Doughnut)
			{
				var hole = circle;
				hole.Inflate(-size / 4, -size / 4);
				graphics.DrawEllipse(XBrushes.White, hole);
			}
		}

		private static void DrawAxes(XGraphics graphics, Chart chart, List<SeriesValues> series, XRect area, XFont font)
		{
			bool horizontal = series.Any(s => s.Series.Type == ChartType.Bar || s.Series.Type == ChartType.BarStacked);
			bool stacked = series.Any(s => s.Series.Type == ChartType.BarStacked);
			int count = series.Max(s => s.Values.Count);
			IEnumerable<double> all = stacked
				? Enumerable.Range(0, count).SelectMany(i => new[] { series.Sum(s => Math.Max(0, s.At(i))), series.Sum(s => Math.Min(0, s.At(i))) })
				: series.SelectMany(s => s.Values);
			double min = chart.ValueAxis.Minimum ?? Math.Min(0, all.DefaultIfEmpty(0).Min());
			double max = chart.ValueAxis.Maximum ?? Math.Max(0, all.DefaultIfEmpty(1).Max());
			if (max <= min)
				max = min + 1;
			var plot = new XRect(area.X + 28, area.Y + 2, Math.Max(1, area.Width - 30), Math.Max(1, area.Height - 14));
			var grid = new XPen(XColors.LightGray, 0.4);
			for (int g = 0; g <= 4; g++)
			{
				double value = min + (max - min) * g / 4;
				string label = value.ToString("G4", CultureInfo.CurrentCulture);
				if (horizontal)
				{
					double x = plot.X + plot.Width * g / 4;
					graphics.DrawLine(grid, x, plot.Y, x, plot.Bottom);
					graphics.DrawString(label, font, XBrushes.Gray, new XRect(x - 15, plot.Bottom + 1, 30, 10), XStringFormats.TopCenter);
				}
				else
				{
					double y = plot.Bottom - plot.Height * g / 4;
					graphics.DrawLine(grid, plot.X, y, plot.Right, y);
					graphics.DrawString(label, font, XBrushes.Gray, new XRect(area.X, y - 5, 26, 10), XStringFormats.CenterRight);
				}
			}
			Func<double, double> scale = v => (Math.Max(min, Math.Min(max, v)) - min) / (max - min);
			double slot = (horizontal ? plot.Height : plot.Width) / Math.Max(1, count);
			List<string> categories = series[0].Categories;
			for (int i = 0; i < count && !horizontal; i++)
			{
				if (i < categories.Count && series.All(s => s.Series.Type != ChartType.Scatter && s.Series.Type != ChartType.Bubble))
					graphics.DrawString(categories[i], font, XBrushes.Gray, new XRect(plot.X + i * slot, plot.Bottom + 1, slot, 10), XStringFormats.TopCenter);
			}
			var bars = series.Where(s => s.Series.Type == ChartType.Column || s.Series.Type == ChartType.Bar || s.Series.Type == ChartType.BarStacked).ToList();
			var stackPositive = new double[count];
			var stackNegative = new double[count];
			for (int b = 0; b < bars.Count; b++)
			{
				SeriesValues s = bars[b];
				for (int i = 0; i < s.Values.Count; i++)
				{
					double value = s.Values[i];
					double from = stacked ? (value >= 0 ? stackPositive[i] : stackNegative[i]) : 0;
					double to = from + value;
					if (stacked)
					{
						if (value >= 0) stackPositive[i] = to; else stackNegative[i] = to;
					}
					double width = stacked ? slot * 0.6 : slot * 0.8 / bars.Count;
					double offset = stacked ? slot * 0.2 : slot * 0.1 + b * width;
					double a = scale(Math.Min(from, to)), z = scale(Math.Max(from, to));
					XRect rect = horizontal
						? new XRect(plot.X + plot.Width * a, plot.Y + i * slot + offset, Math.Max(0.1, plot.Width * (z - a)), width)
						: new XRect(plot.X + i * slot + offset, plot.Bottom - plot.Height * z, width, Math.Max(0.1, plot.Height * (z - a)));
					graphics.DrawRectangle(new XSolidBrush(s.Series.IsColorVaried || chart.NSeries.IsColorVaried && bars.Count == 1 ? s.PointColor(i) : s.Color(series.IndexOf(s))), rect);
				}
			}
			double maxX = 1, maxSize = 1;
			foreach (SeriesValues s in series.Where(s => s.Series.Type == ChartType.Scatter || s.Series.Type == ChartType.Bubble))
			{
				maxX = Math.Max(maxX, s.X.Count > 0 ? s.X.Max() : s.Values.Count);
				maxSize = Math.Max(maxSize, s.Sizes.DefaultIfEmpty(1).Max());
			}
			foreach (SeriesValues s in series.Where(s => !bars.Contains(s)))
			{
				XColor color = s.Color(series.IndexOf(s));
				var points = new List<XPoint>();
				for (int i = 0; i < s.Values.Count; i++)
				{
					bool xy = s.Series.Type == ChartType.Scatter || s.Series.Type == ChartType.Bubble;
					double x = xy ? plot.X + plot.Width * (i < s.X.Count ? s.X[i] : i + 1) / (maxX * 1.1) : plot.X + i * slot + slot / 2;
					points.Add(new XPoint(x, plot.Bottom - plot.Height * scale(s.Values[i])));
				}
				switch (s.Series.Type)
				{
					case ChartType.Area:
						var polygon = new List<XPoint>(points) { new XPoint(points.Last().X, plot.Bottom - plot.Height * scale(0)), new XPoint(points.First().X, plot.Bottom - plot.Height * scale(0)) };
						graphics.DrawPolygon(new XSolidBrush(XColor.FromArgb(160, color)), polygon.ToArray(), XFillMode.Winding);
						break;
					case ChartType.Scatter:
					case ChartType.Bubble:
						for (int i = 0; i < points.Count; i++)
						{
							double r = s.Series.Type == ChartType.Bubble ? Math.Max(2, Math.Sqrt((i < s.Sizes.Count ? s.Sizes[i] : 1) / maxSize) * Math.Min(plot.Width, plot.Height) * 0.125 * s.Series.BubbleScale / 100.0) : 2.5;
							graphics.DrawEllipse(new XSolidBrush(s.Series.IsColorVaried ? s.PointColor(i) : color), points[i].X - r, points[i].Y - r, 2 * r, 2 * r);
						}
						break;
					default:
						if (points.Count > 1)
							graphics.DrawLines(new XPen(color, 1.5), points.ToArray());
						if (s.Series.Type == ChartType.LineWithDataMarkers || s.Series.Marker.MarkerStyle == ChartMarkerType.Circle)
						{
							double r = Math.Max(1, s.Series.Marker.MarkerSizePx * 0.75 / 2);
							foreach (var point in points)
								graphics.DrawEllipse(new XSolidBrush(color), point.X - r, point.Y - r, 2 * r, 2 * r);
						}
						break;
				}
			}
			graphics.DrawLine(new XPen(XColors.Gray, 0.6), plot.X, plot.Bottom - plot.Height * scale(0), plot.Right, plot.Bottom - plot.Height * scale(0));
		}

		private static XColor ToXColor(System.Drawing.Color color)
		{
			return XColor.FromArgb(color.R, color.G, color.B);
		}

		private class SeriesValues
		{
			internal readonly Series Series;
			internal readonly List<double> Values;
			internal readonly List<double> X;
			internal readonly List<double> Sizes;
			internal readonly List<string> Categories;

			internal SeriesValues(Series series, IWorkbook book, string sheetName)
			{
				Series = series;
				Values = Numbers(series.Values, book, sheetName);
				// Text x values, as in Excel, place the points at 1, 2, 3 ...
				X = series.XValues == null || Cells(series.XValues, book, sheetName).Any(c => !IsNumber(c)) ? new List<double>() : Numbers(series.XValues, book, sheetName);
				Sizes = series.BubbleSizes == null ? new List<double>() : Numbers(series.BubbleSizes, book, sheetName);
				Categories = series.XValues == null ? Values.Select((v, i) => (i + 1).ToString(CultureInfo.CurrentCulture)).ToList() : Texts(series.XValues, book, sheetName);
			}

			internal double At(int index)
			{
				return index < Values.Count ? Values[index] : 0;
			}

			internal XColor Color(int index)
			{
				return Series.Area.Formatting == FormattingType.Custom && !Series.Area.ForegroundColor.IsEmpty ? ToXColor(Series.Area.ForegroundColor) : palette[index % palette.Length];
			}

			internal XColor PointColor(int index)
			{
				var point = Series.Points.Formatted.FirstOrDefault(p => p.Key == index).Value;
				return point != null && point.Area.Formatting == FormattingType.Custom && !point.Area.ForegroundColor.IsEmpty ? ToXColor(point.Area.ForegroundColor) : palette[index % palette.Length];
			}

			private static List<double> Numbers(string reference, IWorkbook book, string sheetName)
			{
				return Cells(reference, book, sheetName).Select(c => IsNumber(c) ? c.NumericCellValue : 0).ToList();
			}

			private static bool IsNumber(ICell cell)
			{
				return cell != null && (cell.CellType == CellType.Numeric || (cell.CellType == CellType.Formula && cell.CachedFormulaResultType == CellType.Numeric));
			}

			private static List<string> Texts(string reference, IWorkbook book, string sheetName)
			{
				var formatter = new DataFormatter();
				return Cells(reference, book, sheetName).Select(c => c == null ? string.Empty : formatter.FormatCellValue(c)).ToList();
			}

			private static IEnumerable<ICell> Cells(string reference, IWorkbook book, string sheetName)
			{
				CellReferences cells = CellReferences.Parse(reference);
				ISheet sheet = book.GetSheet(cells.Sheet ?? sheetName);
				for (int r = cells.FirstRow; r <= cells.LastRow; r++)
					for (int c = cells.FirstColumn; c <= cells.LastColumn; c++)
						yield return sheet?.GetRow(r)?.GetCell(c);
			}
		}
	}
}
