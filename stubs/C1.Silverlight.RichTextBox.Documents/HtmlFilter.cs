// Stand-in for ComponentOne's HtmlFilter: parses HTML into a C1HtmlDocument (through HtmlAgilityPack) and converts
// between HTML and the rich text document, raising its conversion events on the way
namespace C1.Silverlight.RichTextBox.Documents
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using HtmlAgilityPack;

    /// <summary>
    /// How much of the text written as HTML is encoded as entities.
    /// </summary>
    public enum HtmlEncoding
    {
        /// <summary>Only the characters HTML reserves (&amp;, &lt;, &gt;, and &quot; in attributes).</summary>
        Minimum
    }

    public class HtmlFilter
    {
        private static readonly string[] BlockNames = { "p", "div", "li", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre" };

        /// <summary>
        /// Raised for each HTML node before it becomes document elements; a handler that sets Handled
        /// has added the node's elements to Parent itself.
        /// </summary>
        public event EventHandler<ConvertingHtmlNodeEventArgs> ConvertingHtmlNode;

        /// <summary>
        /// Raised for each document element before it becomes HTML nodes; a handler that sets Handled
        /// has added the element's nodes to Parent itself.
        /// </summary>
        public event EventHandler<ConvertingTextElementEventArgs> ConvertingTextElement;

        /// <summary>
        /// Raised after an element became HTML nodes, with the nodes made for it.
        /// </summary>
        public event EventHandler<ConvertedTextElementEventArgs> ConvertedTextElement;

        /// <summary>
        /// The document of the HTML text. Its root is the html element; a fragment without one gets an html
        /// root around its top-level nodes. Names are lower case, entities are decoded, comments dropped.
        /// </summary>
        public C1HtmlDocument ConvertToHtmlDocument(string html)
        {
            HtmlDocument parsed = new HtmlDocument();
            parsed.LoadHtml(html ?? string.Empty);
            HtmlNode[] top = parsed.DocumentNode.ChildNodes.Where(n => n.NodeType != HtmlNodeType.Comment
                && !(n.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(n.InnerText))).ToArray();
            C1HtmlElement root;
            if (top.Length == 1 && top[0].NodeType == HtmlNodeType.Element && top[0].Name == "html")
                root = (C1HtmlElement)Convert(top[0]);
            else
            {
                root = new C1HtmlElement("html");
                foreach (HtmlNode node in parsed.DocumentNode.ChildNodes)
                    root.AddChild(Convert(node));
            }
            return new C1HtmlDocument(root);
        }

        private static C1HtmlNode Convert(HtmlNode node)
        {
            switch (node.NodeType)
            {
                case HtmlNodeType.Text:
                    return new C1HtmlText(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text));
                case HtmlNodeType.Element:
                    C1HtmlElement element = new C1HtmlElement(node.Name.ToLowerInvariant());
                    foreach (HtmlAttribute attribute in node.Attributes)
                        element.Attributes[attribute.Name.ToLowerInvariant()] = HtmlEntity.DeEntitize(attribute.Value);
                    foreach (HtmlNode child in node.ChildNodes)
                        element.AddChild(Convert(child));
                    return element;
                default:
                    return null;
            }
        }

        #region HTML to document

        /// <summary>
        /// The rich text document of the HTML text: block elements (p, div, li, h1-h6, ...) become
        /// paragraphs, a hyperlinks, br line breaks, text runs, other elements spans; the style
        /// attribute and b/strong, i/em, u set the elements' style.
        /// </summary>
        public C1Document ConvertToDocument(string html)
        {
            C1Document document = new C1Document();
            if (string.IsNullOrEmpty(html))
                return document;
            C1HtmlElement root = this.ConvertToHtmlDocument(html).Root;
            C1HtmlElement body = root.Children.OfType<C1HtmlElement>().FirstOrDefault(e => e.Name == "body") ?? root;
            C1Paragraph paragraph = null;
            foreach (C1HtmlNode node in body.Children)
                this.AddNode(document, ref paragraph, node);
            return document;
        }

        private void AddNode(C1Document document, ref C1Paragraph paragraph, C1HtmlNode node)
        {
            C1HtmlElement element = node as C1HtmlElement;
            if (element != null && (element.Name == "head" || element.Name == "style" || element.Name == "script"))
                return;
            if (element != null && BlockNames.Contains(element.Name))
            {
                if (this.RaiseConverting(node, document))
                {
                    paragraph = null;
                    return;
                }
                C1Paragraph block = new C1Paragraph();
                ApplyHtmlStyle(block, element);
                document.Children.Add(block);
                paragraph = null;
                C1Paragraph inner = block;
                foreach (C1HtmlNode child in element.Children)
                {
                    // A block inside a block starts a paragraph of its own.
                    C1HtmlElement childElement = child as C1HtmlElement;
                    if (childElement != null && BlockNames.Contains(childElement.Name))
                    {
                        this.AddNode(document, ref paragraph, child);
                        inner = paragraph = null;
                    }
                    else
                    {
                        if (inner == null)
                        {
                            inner = new C1Paragraph();
                            ApplyHtmlStyle(inner, element);
                            document.Children.Add(inner);
                        }
                        this.AddInline(inner, child);
                    }
                }
                return;
            }
            if (element == null && string.IsNullOrWhiteSpace(((C1HtmlText)node).Text) && paragraph == null)
                return;
            if (paragraph == null)
            {
                paragraph = new C1Paragraph();
                document.Children.Add(paragraph);
            }
            this.AddInline(paragraph, node);
        }

        private void AddInline(C1TextElement parent, C1HtmlNode node)
        {
            if (this.RaiseConverting(node, parent))
                return;
            C1HtmlText text = node as C1HtmlText;
            if (text != null)
            {
                parent.Children.Add(new C1Run() { Text = text.Text });
                return;
            }
            C1HtmlElement element = (C1HtmlElement)node;
            if (element.Name == "br")
            {
                parent.Children.Add(new C1Run() { Text = "\n" });
                return;
            }
            C1Span span;
            if (element.Name == "a")
            {
                C1Hyperlink link = new C1Hyperlink();
                string href;
                Uri uri;
                if (element.Attributes.TryGetValue("href", out href) && Uri.TryCreate(href, UriKind.RelativeOrAbsolute, out uri))
                    link.NavigateUri = uri;
                string target;
                if (element.Attributes.TryGetValue("target", out target))
                    link.TargetName = target;
                span = link;
            }
            else
                span = new C1Span();
            if (element.Name == "b" || element.Name == "strong")
                span.Style[C1TextElement.FontWeightProperty] = FontWeights.Bold;
            else if (element.Name == "i" || element.Name == "em")
                span.Style[C1TextElement.FontStyleProperty] = FontStyles.Italic;
            else if (element.Name == "u")
                span.Style[C1TextElement.TextDecorationsProperty] = Underline();
            ApplyHtmlStyle(span, element);
            parent.Children.Add(span);
            foreach (C1HtmlNode child in element.Children)
                this.AddInline(span, child);
        }

        private static C1TextDecorationCollection Underline()
        {
            return new C1TextDecorationCollection(new C1TextDecoration() { Location = C1TextDecorationLocation.Underline });
        }

        private bool RaiseConverting(C1HtmlNode node, C1TextElement parent)
        {
            if (this.ConvertingHtmlNode == null)
                return false;
            ConvertingHtmlNodeEventArgs e = new ConvertingHtmlNodeEventArgs(node, parent);
            this.ConvertingHtmlNode(this, e);
            return e.Handled;
        }

        /// <summary>
        /// Sets the element's style from the CSS declarations of the node's style attribute.
        /// </summary>
        private static void ApplyHtmlStyle(C1TextElement target, C1HtmlElement element)
        {
            string css;
            if (!element.Attributes.TryGetValue("style", out css))
                return;
            foreach (string declaration in css.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = declaration.Substring(0, colon).Trim().ToLowerInvariant(), value = declaration.Substring(colon + 1).Trim();
                try
                {
                    switch (name)
                    {
                        case "font-weight":
                            target.Style[C1TextElement.FontWeightProperty] = value == "bold" || value == "bolder" || value == "700" ? FontWeights.Bold : FontWeights.Normal;
                            break;
                        case "font-style":
                            target.Style[C1TextElement.FontStyleProperty] = value == "italic" ? FontStyles.Italic : FontStyles.Normal;
                            break;
                        case "text-decoration":
                            target.Style[C1TextElement.TextDecorationsProperty] = value.Contains("underline") ? Underline() : new C1TextDecorationCollection();
                            break;
                        case "font-size":
                            target.Style[C1TextElement.FontSizeProperty] = ParseSize(value);
                            break;
                        case "line-height":
                            target.Style[C1TextElement.LineHeightProperty] = double.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case "font-family":
                            target.Style[C1TextElement.FontFamilyProperty] = new FontFamily(value.Trim('\'', '"'));
                            break;
                        case "color":
                            target.Style[C1TextElement.ForegroundProperty] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
                            break;
                        case "background-color":
                            target.Style[C1TextElement.BackgroundProperty] = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
                            break;
                        case "text-align":
                            target.Style[C1TextElement.TextAlignmentProperty] = (TextAlignment)Enum.Parse(typeof(TextAlignment), value, true);
                            break;
                    }
                }
                catch (FormatException)
                {
                    // A value that does not parse is left out, as a browser ignores it.
                }
                catch (ArgumentException)
                {
                }
            }
        }

        /// <summary>
        /// A CSS length in device-independent pixels (px, pt or a bare number).
        /// </summary>
        private static double ParseSize(string value)
        {
            if (value.EndsWith("pt"))
                return double.Parse(value.Substring(0, value.Length - 2), CultureInfo.InvariantCulture) * 96 / 72;
            if (value.EndsWith("px"))
                value = value.Substring(0, value.Length - 2);
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Document to HTML

        /// <summary>
        /// The HTML document of the rich text document: paragraphs become p, hyperlinks a, spans and
        /// styled runs span elements with a style attribute, line breaks br.
        /// </summary>
        public C1HtmlDocument ConvertFromDocument(C1Document document)
        {
            C1HtmlElement html = new C1HtmlElement("html");
            C1HtmlElement body = new C1HtmlElement("body");
            html.Add(body);
            foreach (C1TextElement child in document.Children.ToArray())
                this.AddElement(body, child);
            return new C1HtmlDocument(html);
        }

        private void AddElement(C1HtmlElement parent, C1TextElement element)
        {
            if (this.ConvertingTextElement != null)
            {
                ConvertingTextElementEventArgs e = new ConvertingTextElementEventArgs(element, parent);
                this.ConvertingTextElement(this, e);
                if (e.Handled)
                    return;
            }
            List<C1HtmlNode> nodes = new List<C1HtmlNode>();
            C1Run run = element as C1Run;
            if (run != null)
            {
                C1HtmlElement holder = parent;
                if (WriteStyle(run).Length > 0)
                {
                    holder = new C1HtmlElement("span");
                    holder.Attributes["style"] = WriteStyle(run);
                    nodes.Add(holder);
                }
                string[] lines = run.Text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        C1HtmlElement br = new C1HtmlElement("br");
                        holder.Add(br);
                        if (holder == parent)
                            nodes.Add(br);
                    }
                    if (lines[i].Length == 0)
                        continue;
                    C1HtmlText text = new C1HtmlText(lines[i]);
                    holder.Add(text);
                    if (holder == parent)
                        nodes.Add(text);
                }
                if (holder != parent)
                    parent.Add(holder);
            }
            else if (!(element is C1InlineUIContainer))
            {
                C1HtmlElement node = new C1HtmlElement(element is C1Block ? "p" : element is C1Hyperlink ? "a" : "span");
                C1Hyperlink link = element as C1Hyperlink;
                if (link != null && link.NavigateUri != null)
                    node.Attributes["href"] = link.NavigateUri.OriginalString;
                if (link != null && link.TargetName != null)
                    node.Attributes["target"] = link.TargetName;
                if (WriteStyle(element).Length > 0)
                    node.Attributes["style"] = WriteStyle(element);
                parent.Add(node);
                nodes.Add(node);
                foreach (C1TextElement child in element.Children.ToArray())
                    this.AddElement(node, child);
            }
            if (this.ConvertedTextElement != null)
                this.ConvertedTextElement(this, new ConvertedTextElementEventArgs(element, nodes));
        }

        private static string WriteStyle(C1TextElement element)
        {
            StringBuilder css = new StringBuilder();
            foreach (KeyValuePair<StyleProperty, object> style in element.Style)
            {
                string value = WriteValue(style.Value);
                if (value != null && style.Key.Name != null)
                    css.Append(style.Key.Name).Append(':').Append(value).Append(style.Key == C1TextElement.FontSizeProperty ? "px" : "").Append(';');
            }
            return css.ToString();
        }

        private static string WriteValue(object value)
        {
            if (value is double)
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            if (value is FontWeight)
                return (FontWeight)value == FontWeights.Bold ? "bold" : "normal";
            if (value is FontStyle)
                return (FontStyle)value == FontStyles.Italic ? "italic" : "normal";
            if (value is C1TextDecorationCollection)
                return ((C1TextDecorationCollection)value).Count > 0 ? "underline" : "none";
            if (value is SolidColorBrush)
            {
                Color color = ((SolidColorBrush)value).Color;
                return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            }
            if (value is FontFamily)
                return ((FontFamily)value).Source;
            if (value is TextAlignment)
                return value.ToString().ToLowerInvariant();
            return value != null ? value.ToString() : null;
        }

        /// <summary>
        /// The HTML text of the document.
        /// </summary>
        public static string Write(C1HtmlDocument document, HtmlEncoding encoding)
        {
            // The encoding argument is ignored in this stub, so whatever value is passed, text
            // gets only &, < and > replaced by entities, and attribute values the double quote as
            // well, where ComponentOne's filter writes the text according to the encoding it is
            // given.
            StringBuilder html = new StringBuilder();
            Write(html, document.Root);
            return html.ToString();
        }

        private static void Write(StringBuilder html, C1HtmlNode node)
        {
            C1HtmlText text = node as C1HtmlText;
            if (text != null)
            {
                html.Append(text.Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
                return;
            }
            C1HtmlElement element = (C1HtmlElement)node;
            html.Append('<').Append(element.Name);
            foreach (KeyValuePair<string, string> attribute in element.Attributes)
                html.Append(' ').Append(attribute.Key).Append("=\"")
                    .Append((attribute.Value ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;")).Append('"');
            if (element.Children.Count == 0 && (element.Name == "br" || element.Name == "input" || element.Name == "img"))
            {
                html.Append(" />");
                return;
            }
            html.Append('>');
            foreach (C1HtmlNode child in element.Children)
                Write(html, child);
            html.Append("</").Append(element.Name).Append('>');
        }

        #endregion
    }

    public class ConvertingHtmlNodeEventArgs : EventArgs
    {
        public ConvertingHtmlNodeEventArgs(C1HtmlNode htmlNode, C1TextElement parent)
        {
            this.HtmlNode = htmlNode;
            this.Parent = parent;
        }

        public C1HtmlNode HtmlNode { get; private set; }

        /// <summary>
        /// The element that the node's elements go into.
        /// </summary>
        public C1TextElement Parent { get; private set; }

        public bool Handled { get; set; }
    }

    public class ConvertingTextElementEventArgs : EventArgs
    {
        public ConvertingTextElementEventArgs(C1TextElement textElement, C1HtmlElement parent)
        {
            this.TextElement = textElement;
            this.Parent = parent;
        }

        public C1TextElement TextElement { get; private set; }

        /// <summary>
        /// The HTML element that the element's nodes go into.
        /// </summary>
        public C1HtmlElement Parent { get; private set; }

        public bool Handled { get; set; }
    }

    public class ConvertedTextElementEventArgs : EventArgs
    {
        public ConvertedTextElementEventArgs(C1TextElement textElement, IList<C1HtmlNode> htmlNodes)
        {
            this.TextElement = textElement;
            this.HtmlNodes = htmlNodes;
        }

        public C1TextElement TextElement { get; private set; }

        /// <summary>
        /// The nodes made for the element (its own nodes, which hold those of its children).
        /// </summary>
        public IList<C1HtmlNode> HtmlNodes { get; private set; }
    }

    public class ClipboardEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }
}
