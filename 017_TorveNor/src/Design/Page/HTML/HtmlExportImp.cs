namespace TorveNor.Design.Page.HTML
{
    using System;
    using System.Drawing;
    using System.Linq;
    using TorveNor.Design.Page.Layouts;

    /// <summary>
    /// Renders ExportLayoutBorder as HTML.
    /// </summary>
    public sealed class HtmlBorderRenderer : IHtmlRenderer
    {
        /// <summary>
        /// Returns the singleton instance of <see cref="HtmlBorderRenderer"/>.
        /// </summary>
        public static HtmlBorderRenderer Instance { get; } = new HtmlBorderRenderer();

        private HtmlBorderRenderer()
        {
        }

        /// <summary>
        /// Renders the given element using the container builder.
        /// </summary>
        /// <param name="element">The layout element to render.</param>
        /// <param name="container">The HTML export container to render to.</param>
        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportLayoutBorder border = element as ExportLayoutBorder;
            if (border == null)
            {
                throw new ArgumentException("Provided element is not of type ExportLayoutBorder.", nameof(element));
            }

            // This really only makes sense in the non-static context where padding and margin are explicitly set.
            container.AddContent("<span style=\"");
            container.AddContent($"margin: {border.MarginTop}px {border.MarginRight}px {border.MarginBottom}px {border.MarginLeft}px; ");
            container.AddContent($"padding: {border.PaddingTop}px {border.PaddingRight}px {border.PaddingBottom}px {border.PaddingLeft}px; ");

            if (border.BorderThickness > 0 && border.BorderColor != null)
            {
                // The colour is rebuilt with alpha, but ToHtml writes only RGB or a colour name,
                // so transparency is not kept.
                var htmlColor = System.Drawing.ColorTranslator.ToHtml(Color.FromArgb(border.BorderColor.A, border.BorderColor.R, border.BorderColor.G, border.BorderColor.B));

                if (border.HasLeftBorder)
                {
                    container.AddContent($"border-left: {border.BorderThickness}px solid {htmlColor}; ");
                }

                if (border.HasRightBorder)
                {
                    container.AddContent($"border-right: {border.BorderThickness}px solid {htmlColor}; ");
                }

                if (border.HasTopBorder)
                {
                    container.AddContent($"border-top: {border.BorderThickness}px solid {htmlColor}; ");
                }

                if (border.HasBottomBorder)
                {
                    container.AddContent($"border-bottom: {border.BorderThickness}px solid {htmlColor}; ");
                }
            }

            // The style attribute is closed before the content so the nested output goes inside
            // this span.
            container.AddContent("\">");
            if (border.Content != null)
            {
                IHtmlRenderer renderer = border.Content.HtmlRenderer;
                if (renderer != null)
                {
                    renderer.Render(border.Content, container);
                }
            }

            container.AddContent("</span>");
        }
    }

    /// <summary>
    /// Renders ExportLayoutCanvas as HTML.
    /// </summary>
    public sealed class HtmlCanvasRenderer : IHtmlRenderer
    {
        /// <summary>
        /// Returns the singleton instance of <see cref="HtmlCanvasRenderer"/>.
        /// </summary>
        public static HtmlCanvasRenderer Instance { get; } = new HtmlCanvasRenderer();

        private HtmlCanvasRenderer()
        {
        }

        /// <summary>
        /// Renders the given element using the container builder.
        /// </summary>
        /// <param name="element">The layout element to render.</param>
        /// <param name="container">The HTML export container to render to.</param>
        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportLayoutCanvas canvas = element as ExportLayoutCanvas;
            if (canvas == null)
            {
                throw new ArgumentException("Provided element is not of type ExportLayoutCanvas.", nameof(element));
            }

            // 42 is passed as the reference size for GetPixels, and also serves as the width or
            // height when a child has no content.
            var w = canvas.Width.GetPixels(42);
            var h = canvas.Height.GetPixels(42);

            container.AddHtmlContentLine("<div style=\"position:relative; width:{0}px; height:{1}px; border:0px\">", w, h);

            var children = canvas.Children ?? new ExportLayoutCanvasChild[] { };
            foreach (ExportLayoutCanvasChild child in children)
            {
                // Each child is positioned absolutely within the canvas, so left and top are
                // offsets from the canvas corner.
                container.AddHtmlContentLine(
                    "  <div style=\"position:absolute; left:{0}px; top:{1}px; width:{2}px; height:{3}px; border:1px solid silver; overflow:auto\">",
                    child.Left,
                    child.Top,
                    child.Content?.Width.GetPixels(w) ?? 42,
                    child.Content?.Height.GetPixels(h) ?? 42);
                HtmlRenderHelper.Render(child.Content, container);
                container.AddHtmlContentLine("  </div>");
            }

            container.AddHtmlContentLine("</div>");
        }
    }

    /// <summary>
    /// Renders ExportChart as HTML.
    /// </summary>
    public sealed class HtmlChartRenderer : IHtmlRenderer
    {
        /// <summary>
        /// Returns the singleton instance of <see cref="HtmlChartRenderer"/>.
        /// </summary>
        public static HtmlChartRenderer Instance { get; } = new HtmlChartRenderer();

        private HtmlChartRenderer()
        {
        }

        /// <summary>
        /// Renders the given element using the container builder.
        /// </summary>
        /// <param name="element">The layout element to render.</param>
        /// <param name="container">The HTML export container to render to.</param>
        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportChart chartElement = element as ExportChart;
            ExportChartLegend legendElement = element as ExportChartLegend;

            if (chartElement == null && legendElement == null)
            {
                throw new ArgumentException("Provided element is not of type ExportChart.", nameof(element));
            }

            var imageBytes = default(System.Collections.Generic.IEnumerable<byte[]>);
            var id = default(string);
            if (chartElement != null)
            {
                imageBytes = chartElement.GetImageBytes();
                id = chartElement.Id;
            }
            else
            {
                // A legend has no image of its own; it uses the chart found by ChartPartId, and if
                // that chart is missing nothing is written.
                chartElement = container.Context.GetElementById(legendElement.ChartPartId, false) as ExportChart;
                if (chartElement != null)
                {
                    imageBytes = new byte[][] { chartElement.GetLegendBytes() };
                    // "L" is appended so the legend image id differs from the chart id.
                    id = chartElement.Id + "L";
                }
            }

            // Nothing is written when there are no images, so an empty wrapper div is never
            // produced.
            if (imageBytes != null && imageBytes.Count() > 0)
            {
                container.AddHtmlContentLine("<div style=\"width:100%;\">");
                foreach (var img in imageBytes)
                {
                    // Every image from a chart is written with the same id.
                    HtmlImageRenderer.Instance.Render(new ExportImage { Id = id, Image = new TorveNor.ServiceLayer.Services.Image.ImageInfo { ImageType = TorveNor.ServiceLayer.Services.Image.ImageInfoType.RawData, RawData = img } }, container);
                }

                container.AddHtmlContentLine("</div>");
            }
        }
    }
}
