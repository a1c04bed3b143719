// Stand-in for Aspose.Cells (not served): writes the charts of the worksheets into an xlsx package as
// DrawingML charts, with the cell references of their series and the values those cells hold now.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using NPOI.SS.UserModel;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Aspose.Cells.Charts
{
	internal static class ChartWriter
	{
		private const string ChartNamespaces = "xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";

		internal static void WriteTo(SpreadsheetDocument document, IWorkbook book, IDictionary<ISheet, ChartCollection> charts)
		{
			WorkbookPart workbookPart = document.WorkbookPart;
			List<X.Sheet> sheets = workbookPart.Workbook.Sheets.Elements<X.Sheet>().ToList();
			foreach (var pair in charts.Where(p => p.Value.Count > 0))
			{
				int index = book.GetSheetIndex(pair.Key);
				if (index < 0)
					continue;
				var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheets[index].Id);
				DrawingsPart drawingsPart = worksheetPart.DrawingsPart;
				bool newDrawing = drawingsPart == null;
				if (newDrawing)
					drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
				var anchors = new StringBuilder();
				int id = 1;
				foreach (Chart chart in pair.Value)
				{
					ChartPart chartPart = drawingsPart.AddNewPart<ChartPart>();
					using (var data = new MemoryStream(Encoding.UTF8.GetBytes(ChartXml(chart, book, pair.Key.SheetName))))
						chartPart.FeedData(data);
					anchors.Append("<xdr:twoCellAnchor><xdr:from><xdr:col>").Append(chart.UpperLeftColumn).Append("</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>").Append(chart.UpperLeftRow)
						.Append("</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:from><xdr:to><xdr:col>").Append(chart.LowerRightColumn).Append("</xdr:col><xdr:colOff>0</xdr:colOff><xdr:row>").Append(chart.LowerRightRow)
						.Append("</xdr:row><xdr:rowOff>0</xdr:rowOff></xdr:to><xdr:graphicFrame macro=\"\"><xdr:nvGraphicFramePr><xdr:cNvPr id=\"").Append(1000 + id).Append("\" name=\"Chart ").Append(id)
						.Append("\"/><xdr:cNvGraphicFramePr/></xdr:nvGraphicFramePr><xdr:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"0\" cy=\"0\"/></xdr:xfrm><a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/chart\">")
						.Append("<c:chart xmlns:c=\"http://schemas.openxmlformats.org/drawingml/2006/chart\" r:id=\"").Append(drawingsPart.GetIdOfPart(chartPart))
						.Append("\"/></a:graphicData></a:graphic></xdr:graphicFrame><xdr:clientData/></xdr:twoCellAnchor>");
					id++;
				}
				string drawing;
				if (newDrawing)
				{
					drawing = "<xdr:wsDr xmlns:xdr=\"http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
						+ anchors + "</xdr:wsDr>";
				}
				else
				{
					using (var reader = new StreamReader(drawingsPart.GetStream()))
						drawing = reader.ReadToEnd();
					int end = drawing.LastIndexOf("</", StringComparison.Ordinal);
					drawing = drawing.Substring(0, end) + anchors.ToString().Replace("xdr:", Prefix(drawing)) + drawing.Substring(end);
				}
				using (var data = new MemoryStream(Encoding.UTF8.GetBytes(drawing)))
					drawingsPart.FeedData(data);

				if (newDrawing)
				{
					X.Worksheet worksheet = worksheetPart.Worksheet;
					var reference = new X.Drawing { Id = worksheetPart.GetIdOfPart(drawingsPart) };
					// The schema orders these last elements of a worksheet; the drawing goes before them.
					var next = worksheet.ChildElements.FirstOrDefault(e => e is X.LegacyDrawing || e is X.LegacyDrawingHeaderFooter || e is X.Picture || e is X.OleObjects
						|| e is X.Controls || e is X.WebPublishItems || e is X.TableParts || e is X.WorksheetExtensionList);
					if (next != null)
						worksheet.InsertBefore(reference, next);
					else
						worksheet.Append(reference);
					worksheet.Save();
				}
			}
		}

		/// <summary>
		/// The prefix ("xdr:" or none) under which an existing drawing names its elements.
		/// </summary>
		private static string Prefix(string drawing)
		{
			int start = drawing.IndexOf("wsDr", StringComparison.Ordinal);
			int open = drawing.LastIndexOf('<', start);
			return drawing.Substring(open + 1, start - open - 1);
		}

		/// <summary>
		/// Axis titles, tick number formats and text fonts are not written here, while Aspose.Cells
		/// writes whichever of these a chart has set.
		/// </summary>
		private static string ChartXml(Chart chart, IWorkbook book, string sheetName)
		{
			var xml = new StringBuilder();
			xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><c:chartSpace ").Append(ChartNamespaces).Append('>');
			xml.Append("<c:style val=\"").Append(Math.Max(1, Math.Min(48, chart.Style))).Append("\"/><c:chart>");
			if (!string.IsNullOrEmpty(chart.Title.Text))
			{
				xml.Append("<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:r><a:t>").Append(WebUtility.HtmlEncode(chart.Title.Text))
					.Append("</a:t></a:r></a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title><c:autoTitleDeleted val=\"0\"/>");
			}
			else
			{
				xml.Append("<c:autoTitleDeleted val=\"1\"/>");
			}
			xml.Append("<c:plotArea><c:layout/>");
			bool hasAxes = false;
			bool valueCategories = false;
			int seriesIndex = 0;
			// Series of another type than the chart (a line over columns) go in a plot of their own on the
			// same axes.
			foreach (var group in chart.NSeries.Items.GroupBy(s => Family(s.Type)))
			{
				ChartType type = group.First().Type;
				string plot = PlotElement(type);
				xml.Append("<c:").Append(plot).Append('>');
				switch (type)
				{
					case ChartType.Bar:
					case ChartType.BarStacked:
					case ChartType.Column:
						xml.Append("<c:barDir val=\"").Append(type == ChartType.Column ? "col" : "bar").Append("\"/><c:grouping val=\"").Append(type == ChartType.BarStacked ? "stacked" : "clustered").Append("\"/>");
						break;
					case ChartType.Line:
					case ChartType.LineWithDataMarkers:
					case ChartType.Area:
						xml.Append("<c:grouping val=\"standard\"/>");
						break;
					case ChartType.Scatter:
						xml.Append("<c:scatterStyle val=\"lineMarker\"/>");
						break;
				}
				bool varied = chart.NSeries.IsColorVaried || group.Any(s => s.IsColorVaried) || type == ChartType.Pie || type == ChartType.Doughnut;
				xml.Append("<c:varyColors val=\"").Append(varied ? 1 : 0).Append("\"/>");
				foreach (Series series in group)
					AppendSeries(xml, series, seriesIndex++, book, sheetName);
				switch (type)
				{
					case ChartType.Bar:
					case ChartType.BarStacked:
					case ChartType.Column:
						xml.Append(type == ChartType.BarStacked ? "<c:overlap val=\"100\"/>" : "<c:gapWidth val=\"150\"/>");
						break;
					case ChartType.LineWithDataMarkers:
					case ChartType.Line:
						xml.Append("<c:marker val=\"1\"/>");
						break;
					case ChartType.Pie:
						xml.Append("<c:firstSliceAng val=\"0\"/>");
						break;
					case ChartType.Doughnut:
						xml.Append("<c:firstSliceAng val=\"0\"/><c:holeSize val=\"50\"/>");
						break;
					case ChartType.Bubble:
						xml.Append("<c:bubbleScale val=\"").Append(group.First().BubbleScale).Append("\"/>");
						break;
				}
				if (type != ChartType.Pie && type != ChartType.Doughnut)
				{
					xml.Append("<c:axId val=\"1\"/><c:axId val=\"2\"/>");
					hasAxes = true;
					valueCategories |= type == ChartType.Scatter || type == ChartType.Bubble;
				}
				xml.Append("</c:").Append(plot).Append('>');
			}
			if (hasAxes)
			{
				bool horizontal = chart.NSeries.Items.Any(s => s.Type == ChartType.Bar || s.Type == ChartType.BarStacked);
				if (valueCategories)
					xml.Append("<c:valAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"b\"/><c:numFmt formatCode=\"General\" sourceLinked=\"1\"/><c:tickLblPos val=\"nextTo\"/><c:crossAx val=\"2\"/><c:crosses val=\"autoZero\"/><c:crossBetween val=\"midCat\"/></c:valAx>");
				else
					xml.Append("<c:catAx><c:axId val=\"1\"/><c:scaling><c:orientation val=\"minMax\"/></c:scaling><c:delete val=\"0\"/><c:axPos val=\"").Append(horizontal ? "l" : "b").Append("\"/><c:tickLblPos val=\"nextTo\"/><c:crossAx val=\"2\"/><c:crosses val=\"autoZero\"/><c:auto val=\"1\"/><c:lblAlgn val=\"ctr\"/><c:lblOffset val=\"100\"/></c:catAx>");
				xml.Append("<c:valAx><c:axId val=\"2\"/><c:scaling><c:orientation val=\"minMax\"/>");
				if (chart.ValueAxis.Maximum.HasValue)
					xml.Append("<c:max val=\"").Append(chart.ValueAxis.Maximum.Value.ToString(CultureInfo.InvariantCulture)).Append("\"/>");
				if (chart.ValueAxis.Minimum.HasValue)
					xml.Append("<c:min val=\"").Append(chart.ValueAxis.Minimum.Value.ToString(CultureInfo.InvariantCulture)).Append("\"/>");
				xml.Append("</c:scaling><c:delete val=\"0\"/><c:axPos val=\"").Append(horizontal ? "b" : "l").Append("\"/><c:majorGridlines/><c:numFmt formatCode=\"General\" sourceLinked=\"1\"/><c:tickLblPos val=\"nextTo\"/><c:crossAx val=\"1\"/><c:crosses val=\"autoZero\"/><c:crossBetween val=\"between\"/></c:valAx>");
				if (chart.ShowDataTable)
					xml.Append("<c:dTable><c:showHorzBorder val=\"1\"/><c:showVertBorder val=\"1\"/><c:showOutline val=\"1\"/><c:showKeys val=\"1\"/></c:dTable>");
			}
			if (chart.PlotArea.Area.Formatting == FormattingType.Custom && !chart.PlotArea.Area.ForegroundColor.IsEmpty)
				xml.Append("<c:spPr>").Append(Fill(chart.PlotArea.Area.ForegroundColor)).Append("</c:spPr>");
			xml.Append("</c:plotArea>");
			if (chart.ShowLegend)
				xml.Append("<c:legend><c:legendPos val=\"").Append(LegendPosition(chart.Legend.Position)).Append("\"/><c:overlay val=\"0\"/></c:legend>");
			xml.Append("<c:plotVisOnly val=\"1\"/></c:chart></c:chartSpace>");
			return xml.ToString();
		}

		private static void AppendSeries(StringBuilder xml, Series series, int index, IWorkbook book, string sheetName)
		{
			ChartType type = series.Type;
			xml.Append("<c:ser><c:idx val=\"").Append(index).Append("\"/><c:order val=\"").Append(index).Append("\"/>");
			if (!string.IsNullOrEmpty(series.Name))
				xml.Append("<c:tx><c:v>").Append(WebUtility.HtmlEncode(series.Name)).Append("</c:v></c:tx>");
			if (series.Area.Formatting == FormattingType.Custom && !series.Area.ForegroundColor.IsEmpty)
			{
				bool line = type == ChartType.Line || type == ChartType.LineWithDataMarkers || type == ChartType.Scatter;
				xml.Append("<c:spPr>").Append(line ? "<a:ln w=\"28575\">" + Fill(series.Area.ForegroundColor) + "</a:ln>" : Fill(series.Area.ForegroundColor)).Append("</c:spPr>");
			}
			if (type == ChartType.Bar || type == ChartType.BarStacked || type == ChartType.Column || type == ChartType.Bubble)
				xml.Append("<c:invertIfNegative val=\"0\"/>");
			if (type == ChartType.Line || type == ChartType.LineWithDataMarkers || type == ChartType.Scatter)
			{
				if (series.Marker.MarkerStyle == ChartMarkerType.Circle || type == ChartType.LineWithDataMarkers)
				{
					int size = Math.Max(2, Math.Min(72, (int)Math.Round(series.Marker.MarkerSizePx * 0.75)));
					xml.Append("<c:marker><c:symbol val=\"").Append(series.Marker.MarkerStyle == ChartMarkerType.Circle ? "circle" : "auto").Append("\"/><c:size val=\"").Append(size).Append("\"/></c:marker>");
				}
				else if (type == ChartType.Line)
				{
					xml.Append("<c:marker><c:symbol val=\"none\"/></c:marker>");
				}
			}
			foreach (var point in series.Points.Formatted.OrderBy(p => p.Key))
			{
				if (point.Value.Area.Formatting != FormattingType.Custom || point.Value.Area.ForegroundColor.IsEmpty)
					continue;
				xml.Append("<c:dPt><c:idx val=\"").Append(point.Key).Append("\"/>");
				if (type == ChartType.Bar || type == ChartType.BarStacked || type == ChartType.Column || type == ChartType.Bubble)
					xml.Append("<c:invertIfNegative val=\"0\"/>");
				if (type == ChartType.Pie || type == ChartType.Doughnut || type == ChartType.Bar || type == ChartType.BarStacked || type == ChartType.Column || type == ChartType.Bubble)
					xml.Append("<c:bubble3D val=\"0\"/>");
				xml.Append("<c:spPr>").Append(Fill(point.Value.Area.ForegroundColor)).Append("</c:spPr></c:dPt>");
			}
			if (series.DataLabels.IsShown)
				AppendDataLabels(xml, series);
			bool xy = type == ChartType.Scatter || type == ChartType.Bubble;
			if (series.XValues != null)
				xml.Append(xy ? "<c:xVal>" : "<c:cat>").Append(Reference(series.XValues, book, sheetName, !xy)).Append(xy ? "</c:xVal>" : "</c:cat>");
			xml.Append(xy ? "<c:yVal>" : "<c:val>").Append(Reference(series.Values, book, sheetName, false)).Append(xy ? "</c:yVal>" : "</c:val>");
			if (type == ChartType.Bubble)
			{
				xml.Append("<c:bubbleSize>").Append(Reference(series.BubbleSizes ?? series.Values, book, sheetName, false)).Append("</c:bubbleSize><c:bubble3D val=\"0\"/>");
			}
			if (type == ChartType.Line || type == ChartType.LineWithDataMarkers || type == ChartType.Scatter)
				xml.Append("<c:smooth val=\"0\"/>");
			xml.Append("</c:ser>");
		}

		/// <summary>
		/// Labels from a linked range show the series' own numbers when the range is its values or bubble
		/// sizes, which is how the platform links them.
		/// </summary>
		private static void AppendDataLabels(StringBuilder xml, Series series)
		{
			DataLabels labels = series.DataLabels;
			bool showBubbleSize = labels.LinkedSource != null && series.Type == ChartType.Bubble && Same(labels.LinkedSource, series.BubbleSizes);
			bool showValue = labels.LinkedSource != null && !showBubbleSize;
			xml.Append("<c:dLbls>");
			if (labels.Position == LabelPositionType.OutsideEnd)
				xml.Append("<c:dLblPos val=\"outEnd\"/>");
			xml.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"").Append(showValue ? 1 : 0).Append("\"/><c:showCatName val=\"").Append(labels.ShowCategoryName ? 1 : 0)
				.Append("\"/><c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"").Append(showBubbleSize ? 1 : 0).Append("\"/>");
			if (series.HasLeaderLines && (series.Type == ChartType.Pie || series.Type == ChartType.Doughnut))
			{
				xml.Append("<c:showLeaderLines val=\"").Append(series.LeaderLines.IsVisible ? 1 : 0).Append("\"/>");
				if (!series.LeaderLines.Color.IsEmpty)
					xml.Append("<c:leaderLines><c:spPr><a:ln w=\"9525\">").Append(Fill(series.LeaderLines.Color)).Append("<a:prstDash val=\"solid\"/></a:ln></c:spPr></c:leaderLines>");
			}
			xml.Append("</c:dLbls>");
		}

		private static bool Same(string first, string second)
		{
			if (first == null || second == null)
				return false;
			CellReferences a = CellReferences.Parse(first), b = CellReferences.Parse(second);
			return a.Sheet == b.Sheet && a.FirstRow == b.FirstRow && a.FirstColumn == b.FirstColumn && a.LastRow == b.LastRow && a.LastColumn == b.LastColumn;
		}

		/// <summary>
		/// A numeric or text reference with the values the cells hold now as its cache.
		/// </summary>
		private static string Reference(string reference, IWorkbook book, string sheetName, bool text)
		{
			CellReferences cells = CellReferences.Parse(reference);
			ISheet sheet = book.GetSheet(cells.Sheet ?? sheetName);
			var values = new List<string>();
			var formatter = new DataFormatter(CultureInfo.InvariantCulture);
			for (int r = cells.FirstRow; r <= cells.LastRow; r++)
			{
				for (int c = cells.FirstColumn; c <= cells.LastColumn; c++)
				{
					ICell cell = sheet?.GetRow(r)?.GetCell(c);
					if (cell == null)
						values.Add(null);
					else if (!text && (cell.CellType == CellType.Numeric || (cell.CellType == CellType.Formula && cell.CachedFormulaResultType == CellType.Numeric)))
						values.Add(cell.NumericCellValue.ToString("R", CultureInfo.InvariantCulture));
					else
						values.Add(text ? formatter.FormatCellValue(cell) : null);
				}
			}
			var xml = new StringBuilder();
			string kind = text ? "str" : "num";
			xml.Append("<c:").Append(kind).Append("Ref><c:f>").Append(WebUtility.HtmlEncode(cells.Formula(sheetName))).Append("</c:f><c:").Append(kind).Append("Cache>");
			if (!text)
				xml.Append("<c:formatCode>General</c:formatCode>");
			xml.Append("<c:ptCount val=\"").Append(values.Count).Append("\"/>");
			for (int i = 0; i < values.Count; i++)
			{
				if (values[i] != null)
					xml.Append("<c:pt idx=\"").Append(i).Append("\"><c:v>").Append(WebUtility.HtmlEncode(values[i])).Append("</c:v></c:pt>");
			}
			xml.Append("</c:").Append(kind).Append("Cache></c:").Append(kind).Append("Ref>");
			return xml.ToString();
		}

		private static string Family(ChartType type)
		{
			return PlotElement(type) + (type == ChartType.BarStacked ? "Stacked" : type == ChartType.Bar ? "Horizontal" : string.Empty);
		}

		private static string PlotElement(ChartType type)
		{
			switch (type)
			{
				case ChartType.Area:
					return "areaChart";
				case ChartType.Bar:
				case ChartType.BarStacked:
				case ChartType.Column:
					return "barChart";
				case ChartType.Bubble:
					return "bubbleChart";
				case ChartType.Doughnut:
					return "doughnutChart";
				case ChartType.Pie:
					return "pieChart";
				case ChartType.Scatter:
					return "scatterChart";
				default:
					return "lineChart";
			}
		}

		private static string LegendPosition(LegendPositionType position)
		{
			switch (position)
			{
				case LegendPositionType.Bottom:
					return "b";
				case LegendPositionType.Left:
					return "l";
				case LegendPositionType.Top:
					return "t";
				// Any other position, such as Aspose.Cells' Corner, is written as right here,
				// while the chart format has tr for a top-right legend.
				default:
					return "r";
			}
		}

		private static string Fill(Color color)
		{
			return "<a:solidFill><a:srgbClr val=\"" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2") + "\"/></a:solidFill>";
		}
	}
}
