/*
 * Turns a stored rich-text string into Silverlight document blocks. FillFromXml picks the path.
 * Blank input leaves the collection empty, and text that does not start with "<html>" becomes one
 * literal paragraph. Markup is parsed by HtmlFilter and passed to FillFromHtmlDocument, which
 * copies class rules from the head's style into root attributes and makes one paragraph per body
 * child. AddNodeToParagraph recurses through nested nodes, mapping text to runs and br, input, a
 * and img to their inline visuals. An exception while parsing or building replaces everything with
 * a diagnostic view of the raw text.
 */
using NorbeTix.UI.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using C1.Silverlight.RichTextBox.Documents;
using TorveNor;
using System.Text;

namespace NorbeTix.UI.Controls.RichText.Internal
{

    internal static class ConvertXmlToDocumentExtenders
    {
        internal static void FillFromXml(this BlockCollection blocks, String html, Boolean runtime)
        {
            // Cleared first so every path, including blank input, replaces the existing content
            // rather than appending to it.
            blocks.Clear();
            if (String.IsNullOrWhiteSpace(html))
            {
                return;
            }

            // The prefix check is exact and case-sensitive, so "<HTML>" or a leading space as in "
            // <html>" takes the plain-text path and the markup is shown literally.
            if (!html.StartsWith("<html>")) // if its not html then its a regular string
            {
                Paragraph paragraph = new Paragraph();
                paragraph.Inlines.Add(new Run { Text = html });
                blocks.Add(paragraph);
                return;
            }
            HtmlFilter filter = new HtmlFilter();
            try
            {


                // Parsing and block building share one try, so an exception thrown partway through
                // the body still reaches the fallback below.
                C1HtmlDocument doc = filter.ConvertToHtmlDocument(html);
                blocks.FillFromHtmlDocument(doc, runtime);
            }
            catch (Exception e)
            {
                e.Log();

                // Discards any paragraphs FillFromHtmlDocument added before it threw, so the
                // fallback is not mixed with half-built content.
                blocks.Clear();

                Paragraph p = new Paragraph();
                p.Inlines.Add(new Run() { Text = "HTML Text Not Displayable", Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red) });
                p.Inlines.Add(new LineBreak());

                blocks.Add(p);

                // The plain-text conversion is optional; an exception from it is caught and
                // ignored so the raw-markup section below is still added.
                try
                {
                    String plainText = TorveNor.StringUtils.HtmlToAscii(html);

                    p = new Paragraph();
                    p.Inlines.Add(new Run() { Text = plainText });
                    p.Inlines.Add(new LineBreak());

                    blocks.Add(p);

                }
                catch { }


                p = new Paragraph();
                p.Inlines.Add(new Run() { Text = "--- RAW HTML Text -------", FontWeight = System.Windows.FontWeights.Bold });
                p.Inlines.Add(new LineBreak());
                p.Inlines.Add(new Run() { Text = html });

                blocks.Add(p);
            }
        }
        /// <summary>
        /// Only the first head element, its first style element and that element's first text node
        /// are read. Each class rule found there is added to the root as an attribute named after
        /// the class, so a rule for ".title" becomes an attribute called title.
        /// </summary>
        internal static void FillFromHtmlDocument(this BlockCollection blocks, C1HtmlDocument doc, Boolean runtime)
        {
            Dictionary<String, String> documentStyles = new Dictionary<string, string>();
            var head = (from item in doc.Root.Children.OfType<C1HtmlElement>()
                        where item.Name == "head"
                        select item).FirstOrDefault();
            if (head != null)
            {
                var style = (from item in head.Children.OfType<C1HtmlElement>()
                             where item.Name == "style"
                             select item).FirstOrDefault();

                if (style != null)
                {
                    var styleTextNode = (from item in style.Children.OfType<C1HtmlText>()
                                select item).FirstOrDefault();
                    if (styleTextNode != null)
                    {
                        documentStyles = BuildDocumentStyles(styleTextNode.Text);
                    }
                }
            }
            foreach (var style in documentStyles)
            {
                doc.Root.Attributes.Add(style.Key, style.Value);
            }
            var body = (from item in doc.Root.Children.OfType<C1HtmlElement>()
                        where item.Name == "body"
                        select item).FirstOrDefault();

            if (body != null)
            {
                // Element children go through ParseParagraph, and bare text directly under body
                // gets a paragraph of its own, so "a<p>b</p>" yields two paragraphs.
                foreach (var node in body.Children)
                {
                    if (node is C1HtmlElement)
                    {
                        blocks.Add(((C1HtmlElement)node).ParseParagraph(runtime));
                    }
                    else
                    {
                        Paragraph para = new Paragraph();
                        AddNodeToParagraph(para, node, runtime);
                        blocks.Add(para);
                    }
                }
            }
        }
        private static Paragraph ParseParagraph(this C1HtmlElement root, Boolean runtime)
        {
            Paragraph paragraph = new Paragraph();
            AddNodeToParagraph(paragraph, root, runtime);
            return paragraph;
        }

        /// <summary>
        /// Appends every child of root to the same paragraph, so nested elements are flattened into
        /// one inline sequence rather than new blocks.
        /// </summary>
        private static void AddElementToParagraph(Paragraph paragraph, C1HtmlElement root, Boolean runtime)
        {
            foreach (var node in root.Children)
            {
                AddNodeToParagraph(paragraph, node, runtime);
            }
        }
        /// <summary>
        /// Dispatches on node kind. Text nodes become runs styled by passing their direct parent to
        /// RichTextAttributes.FillFrom. Elements are matched by exact lower-case tag name. Any
        /// element not matched applies its style attribute to the whole paragraph and is recursed
        /// into.
        /// </summary>
        private static void AddNodeToParagraph(Paragraph paragraph, C1HtmlNode node, Boolean runtime)
        {
            if (node is C1HtmlText)
            {
                C1HtmlText textNode = node as C1HtmlText;
                // Empty text nodes add no run; whitespace-only text is kept.
                if (!String.IsNullOrEmpty(textNode.Text))
                {
                    Run run = new Run() { Text = Unescape(textNode.Text) };
                    paragraph.Inlines.Add(run.ApplyAttributes(textNode.Parent));
                }
            }
            else if (node is C1HtmlElement)
            {
                C1HtmlElement ele = node as C1HtmlElement;
                if (ele.Name == "br")
                {
                    paragraph.Inlines.Add(new LineBreak());
                }
                else if (ele.Name == "input")
                {
                    // An input element stands for a data field, and the run it yields shows its
                    // name attribute in brackets, so name="City" gives "[City]".
                    DataFieldElement dataField = new DataFieldElement(ele);
                    paragraph.Inlines.Add(dataField.BuildVisual());
                }
                else if (ele.Name == "a")
                {
                    LinkElement dataField = new LinkElement(ele);
                    var inline = dataField.BuildVisual();
                    // When BuildVisual returns null, neither the link nor the trailing empty run
                    // is added.
                    if (inline != null)
                    {
                        paragraph.Inlines.Add(inline);
                        // add an end inline in case the link is at the end of the paragraph
                        // the cursor will "capture" 
                        paragraph.Inlines.Add(new Run { Text = "" });
                    }
                }
                else if (ele.Name == "img")
                {
                    ImageElement imageElement = new ImageElement(ele);
                    // The image element is itself the UI element and is hosted inline through an
                    // InlineUIContainer.
                    System.Windows.UIElement visual = imageElement;
                    paragraph.Inlines.Add(new InlineUIContainer() { Child = visual });
                }
                else if(ele.Attributes.Count() > 0 && ele.Attributes.ContainsKey("merged"))
                {
                    StringBuilder mergedText = new StringBuilder();
                    foreach (var child in ele.Children.OfType<C1HtmlText>())
                    {
                        mergedText.Append(child.Text);
                    }
                    if(mergedText.Length > 0){
                        String s = Unescape(mergedText.ToString());

                        HtmlFilter filter = new HtmlFilter();
                        C1HtmlDocument subDoc = filter.ConvertToHtmlDocument(s);
                        RichTextAttributes r = RichTextAttributes.FillFrom(ele, "style");
                        subDoc.Root.Attributes.Add("style", r.ToString());
                        AddElementToParagraph(paragraph, subDoc.Root, runtime);
                    }
                    else{
                        RichTextAttributes r = RichTextAttributes.FillFrom(ele, "style");
                        r.Fill(paragraph);
                        AddElementToParagraph(paragraph, ele, runtime);
                    }
                }
                else
                {
                    RichTextAttributes r = RichTextAttributes.FillFrom(ele, "style");
                    r.Fill(paragraph);
                    AddElementToParagraph(paragraph, ele, runtime);
                }
            }
        }
        private static Inline ApplyAttributes(this Inline inline, C1HtmlElement element)
        {
            RichTextAttributes r = RichTextAttributes.FillFrom(element, "style");
            r.Fill(inline);
            return inline;
        }
        /// <summary>
        /// Reverses the lt_ and gt_ markers in stored text, so "5 lt_ 6" becomes "5 &lt; 6".
        /// </summary>
        private static String Unescape(String text)
        {
            return text.Replace("lt_", "<").Replace("gt_", ">");
        }
        /// <summary>
        /// Parses a small CSS subset. Tokens are split on single spaces only, a token starting with
        /// "." names the class, and tokens between a "{" token and a "}" token are joined with no
        /// separator. For example, ".title { color:red; size:2; }" gives title mapped to
        /// "color:red;size:2;".
        /// </summary>
        private static Dictionary<String, String> BuildDocumentStyles(String style)
        {
            Dictionary<String, String> styles = new Dictionary<string, string>();
            String[] parts = (style ?? String.Empty).Split(new String[] { " " }, StringSplitOptions.None);
            String currentKey = null;
            for (Int32 i = 0; i < parts.Length; i++)
            {
                // Repeated spaces produce empty tokens, which are skipped here.
                if (0 == String.Compare(parts[i], String.Empty))
                {
                    continue;
                }
                if (parts[i].StartsWith(".", StringComparison.InvariantCulture))
                {
                    currentKey = parts[i].Substring(1);
                }
                if (parts[i].StartsWith("{"))
                {
                    StringBuilder sb = new StringBuilder();
                    // Stepping past the "{" token means any text fused to it, as in "{color:red;",
                    // is not kept.
                    i++;
                    while (i < parts.Length && !parts[i].StartsWith("}"))
                    {
                        sb.Append(parts[i]);
                        i++;
                    }
                    // A block with no preceding class name, or with no content, is dropped; a
                    // repeated class name overwrites the earlier value.
                    if (sb.Length > 0 && currentKey != null)
                    {
                        styles[currentKey] = sb.ToString();
                    }
                    // Each class name applies to one block only, so a second block needs its own
                    // class name.
                    currentKey = null;
                }
            }
            return styles;
        }
    }
}
