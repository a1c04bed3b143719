/*
 * Hands an image element's bytes to the container as a file named after the element's Id with a
 * .png extension, together with its pixel width and height; other element types raise
 * ArgumentException.
 */
using TorveNor.Design.Page.Layouts;
using System;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlImageRenderer : IHtmlRenderer
    {
        private static HtmlImageRenderer instance = new HtmlImageRenderer();

        private HtmlImageRenderer() { }

        public static HtmlImageRenderer Instance
        {
            get { return instance; }
        }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportImage imageElement = element as ExportImage;
            if (imageElement == null)
            {
                throw new ArgumentException($"Provided element is not of type {nameof(ExportImage)}.", nameof(element));
            }
            // An image with null or empty data adds nothing; inside a grid cell this is what
            // triggers the cell's non-breaking space fallback.
            if (imageElement.GetData() != null && imageElement.GetData().Length > 0)
            {
                container.AddContent(imageElement.GetData(), imageElement.Id + ".png", imageElement.PixelWidth, imageElement.PixelHeight);
            }
        }
    }
}
