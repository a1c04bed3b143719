using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using SkiaSharp;
using TorveNor.Design.Charts.ChartRenderer;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// A chart placed in an export layout. It is identified by report, folder and context, or
    /// carries its ChartInfo directly.
    /// </summary>
    [DataContract]
    public sealed class ExportChart : ExportElement
    { 
        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ChartInfo Chart { get; set; }

        [DataMember]
        public string ChartKey { get; set; }

        [DataMember]
        public string Path  { get; set; }

        [DataMember]
        public bool UseSettings { get; set; }

        [DataMember]
        public bool UseSettingsForAnyFolder { get; set; }

        /// <summary>
        /// The chart's images at the element's pixel size: the image the client saved under Path
        /// when there is one, else the chart output rendered by the renderer of its chart type
        /// (null when none is registered or the chart is not found).
        /// </summary>
        public IEnumerable<byte[]> GetImageBytes()
        {
            if (!string.IsNullOrEmpty(Path) && File.Exists(Path))
            {
                return new[] { File.ReadAllBytes(Path) };
            }
            ChartOutputData data = GetChartOutputData();
            if (data == null)
            {
                return null;
            }
            return data.GetChartOutputImage(GetPixels(Width), GetPixels(Height));
        }

        /// <summary>
        /// The chart's legend as a PNG image: one line per series of the chart output, in the order
        /// the series first appear, each with a swatch in the charts' series colour (null when the
        /// chart is not found).
        /// </summary>
        public byte[] GetLegendBytes()
        {
            ChartOutputData data = GetChartOutputData();
            if (data == null)
            {
                return null;
            }
            AreasRenderer renderer = ChartRendererFactory<AreasRenderer>.Instance;
            List<string> series = (data.ChartDataSource ?? new DynamicDataRow[0]).Select(renderer.GetRowSeriesName).Distinct().ToList();
            List<System.Drawing.Color> colors = renderer.GetChartColors();

            const int padding = 4, rowHeight = 20, swatchSize = 12;
            using (SKFont font = new SKFont(SKTypeface.Default, 12, 1, 0))
            using (SKPaint textPaint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            {
                int width = GetPixels(Width) ?? (int)Math.Ceiling(3 * padding + swatchSize + series.Select(name => font.MeasureText(name, textPaint)).DefaultIfEmpty(0).Max());
                int height = Math.Max(1, series.Count) * rowHeight + 2 * padding;
                using (SKBitmap bitmap = new SKBitmap(Math.Max(1, width), height))
                using (SKCanvas canvas = new SKCanvas(bitmap))
                {
                    canvas.Clear(SKColors.White);
                    for (int i = 0; i < series.Count; i++)
                    {
                        float top = padding + i * rowHeight;
                        System.Drawing.Color color = colors[i % colors.Count];
                        using (SKPaint swatchPaint = new SKPaint { Color = new SKColor(color.R, color.G, color.B, color.A), Style = SKPaintStyle.Fill })
                        {
                            canvas.DrawRect(padding, top + (rowHeight - swatchSize) / 2, swatchSize, swatchSize, swatchPaint);
                        }
                        canvas.DrawText(series[i], 2 * padding + swatchSize, top + rowHeight / 2 + font.Size / 3, font, textPaint);
                    }
                    using (SKImage image = SKImage.FromBitmap(bitmap))
                    using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
                    {
                        return png.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// The output of the chart: the chart carried by the element, else the report's chart
        /// named by ChartKey, computed in the report's view context (the stored context when
        /// ReportContextId still names one).
        /// </summary>
        private ChartOutputData GetChartOutputData()
        {
            ReportViewContext context = string.IsNullOrEmpty(ReportContextId) ? null : ReportViewService.GetReportViewContextByContextId(ReportContextId);
            if (context == null)
            {
                if (string.IsNullOrEmpty(ReportId))
                {
                    return null;
                }
                ReportDefinition report = ReportHelper.LoadReport(UserContextHolder.GetCurrent(), ReportId, FolderId, null);
                if (report == null)
                {
                    return null;
                }
                context = new ReportViewContext(report, FolderId, UserContextHolder.GetCurrent());
            }
            ChartInfo chart = Chart ?? (context.ReportDefinition.Charts ?? new ChartInfo[0]).FirstOrDefault(c => c != null && c.Title == ChartKey);
            if (chart == null)
            {
                return null;
            }
            return ReportHelper.BuildChartOutputData(context, chart);
        }

        private static int? GetPixels(ExportDimension dimension)
        {
            if (dimension == null || dimension.DimensionType != ExportDimensionType.Pixels)
            {
                return null;
            }
            return (int)dimension.Size;
        }
    }
}
