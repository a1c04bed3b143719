/*
 * Appends an HTML text element's stored markup to the export after passing it through
 * StringUtils.GetBodyInnerHtml; any other element type raises ArgumentException.
 */
using TorveNor.Design.Page.Layouts;
using System;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlHtmlTextRenderer : IHtmlRenderer
    {
        private static HtmlHtmlTextRenderer instance = new HtmlHtmlTextRenderer();

        private HtmlHtmlTextRenderer() { }

        public static HtmlHtmlTextRenderer Instance
        {
            get { return instance; }
        }

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportHtmlText textElement = element as ExportHtmlText;
            if (textElement == null)
            {
                throw new ArgumentException($"Provided element is not of type {nameof(ExportHtmlText)}.", nameof(element));
            }

            // The result goes in as markup, not as text, so this method applies no HTML encoding.
            container.AddHtmlContent(StringUtils.GetBodyInnerHtml(textElement.HtmlText));
        }
    }
}
