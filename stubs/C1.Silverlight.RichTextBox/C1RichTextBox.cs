// Stand-in for ComponentOne's C1RichTextBox: a WPF RichTextBox whose document is read from and written to HTML
namespace C1.Silverlight.RichTextBox
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows;
    using System.Windows.Documents;
    using C1.Silverlight.RichTextBox.Documents;

    public class C1RichTextBox : System.Windows.Controls.RichTextBox
    {
        /// <summary>
        /// The document's plain text, without the line break that ends its last paragraph.
        /// </summary>
        public string Text
        {
            get { return new TextRange(this.Document.ContentStart, this.Document.ContentEnd).Text.TrimEnd('\r', '\n'); }
        }

        /// <summary>
        /// The document as HTML. Setting it parses the HTML: block elements (p, div, h1-h6, li) become
        /// paragraphs, b/strong, i/em and u bold, italic and underlined spans, a hyperlinks, br line breaks,
        /// and text runs; reading it writes the paragraphs back in the same elements.
        /// </summary>
        public string Html
        {
            get { return WriteHtml(this.Document); }
            set
            {
                this.Document.Blocks.Clear();
                if (string.IsNullOrEmpty(value))
                    return;
                C1HtmlDocument html = new HtmlFilter().ConvertToHtmlDocument(value);
                C1HtmlElement body = html.Root.Children.OfType<C1HtmlElement>().FirstOrDefault(e => e.Name == "body") ?? html.Root;
                Paragraph paragraph = null;
                foreach (C1HtmlNode node in body.Children)
                {
                    C1HtmlElement element = node as C1HtmlElement;
                    if (element != null && IsBlock(element.Name))
                    {
                        paragraph = null;
                        Paragraph block = new Paragraph();
                        AddInlines(block.Inlines, element);
                        this.Document.Blocks.Add(block);
                        continue;
                    }
                    if (element != null && element.Name == "head")
                        continue;
                    if (paragraph == null)
                    {
                        paragraph = new Paragraph();
                        this.Document.Blocks.Add(paragraph);
                    }
                    AddInline(paragraph.Inlines, node);
                }
            }
        }

        private static bool IsBlock(string name)
        {
            return name == "p" || name == "div" || name == "li" || (name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1]));
        }

        private static void AddInlines(InlineCollection inlines, C1HtmlElement element)
        {
            foreach (C1HtmlNode child in element.Children)
                AddInline(inlines, child);
        }

        private static void AddInline(InlineCollection inlines, C1HtmlNode node)
        {
            C1HtmlText text = node as C1HtmlText;
            if (text != null)
            {
                inlines.Add(new Run(text.Text));
                return;
            }
            C1HtmlElement element = (C1HtmlElement)node;
            Span span;
            switch (element.Name)
            {
                case "br":
                    inlines.Add(new LineBreak());
                    return;
                case "b":
                case "strong":
                    span = new Bold();
                    break;
                case "i":
                case "em":
                    span = new Italic();
                    break;
                case "u":
                    span = new Underline();
                    break;
                case "a":
                    Hyperlink link = new Hyperlink();
                    string href;
                    Uri uri;
                    if (element.Attributes.TryGetValue("href", out href) && Uri.TryCreate(href, UriKind.RelativeOrAbsolute, out uri))
                        link.NavigateUri = uri;
                    span = link;
                    break;
                default:
                    span = new Span();
                    break;
            }
            AddInlines(span.Inlines, element);
            inlines.Add(span);
        }

        private static string WriteHtml(FlowDocument document)
        {
            StringBuilder html = new StringBuilder("<html><body>");
            foreach (Paragraph paragraph in document.Blocks.OfType<Paragraph>())
            {
                html.Append("<p>");
                WriteInlines(html, paragraph.Inlines);
                html.Append("</p>");
            }
            return html.Append("</body></html>").ToString();
        }

        private static void WriteInlines(StringBuilder html, InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                Run run = inline as Run;
                if (run != null)
                    html.Append(WebUtility.HtmlEncode(run.Text));
                else if (inline is LineBreak)
                    html.Append("<br/>");
                else if (inline is Span)
                {
                    Hyperlink link = inline as Hyperlink;
                    string tag = inline is Bold ? "b" : inline is Italic ? "i" : inline is Underline ? "u" : link != null ? "a" : "span";
                    html.Append('<').Append(tag);
                    if (link != null && link.NavigateUri != null)
                        html.Append(" href=\"").Append(WebUtility.HtmlEncode(link.NavigateUri.ToString())).Append('"');
                    html.Append('>');
                    WriteInlines(html, ((Span)inline).Inlines);
                    html.Append("</").Append(tag).Append('>');
                }
            }
        }
    }
}
