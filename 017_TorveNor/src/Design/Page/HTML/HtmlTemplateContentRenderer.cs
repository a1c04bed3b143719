/*
 * Renders template content by passing its inner Content element, and the same container, to the
 * renderer attached to that element.
 */
using TorveNor.Design.Page.Layouts;
using System;

namespace TorveNor.Design.Page.HTML
{
    public sealed class HtmlTemplateContentRenderer : IHtmlRenderer
    {
        private HtmlTemplateContentRenderer() { }
        /// <summary>
        /// The constructor is private, so this field holds the only instance.
        /// </summary>
        public static HtmlTemplateContentRenderer Instance = new HtmlTemplateContentRenderer();

        public void Render(ExportElement element, HtmlExportContainer container)
        {
            ExportTemplateContent contentElement = element as ExportTemplateContent;
            if (contentElement == null)
            {
                throw new ArgumentException("Provided element is not of type ExportTemplateContent.", "element");
            }
            // Null Content, or Content without a renderer, writes nothing and raises no error.
            IHtmlRenderer contentRendererSSS = contentElement.Content == null ? null : contentElement.Content.HtmlRenderer;
            if (contentRendererSSS != null)
            {
                contentRendererSSS.Render(contentElement.Content, container);
            }
        }
    }
}
