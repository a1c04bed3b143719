/*
 * Serialises document blocks back into the markup that FillFromXml reads. Each Paragraph becomes a
 * p inside html and body, and each Run becomes a span holding its text. Each InlineUIContainer
 * whose child implements IRichUIElement becomes the element that child returns. Inline formatting
 * is written as a style attribute built by RichTextAttributes, and other blocks and inlines are
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.Silverlight.RichTextBox.Documents;
using System.Xml.Linq;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal static class ExtendersConvertDocumentToXmlExtenders
    {
        internal static String ConvertToXml(this BlockCollection blocks)
        {
            // Only Paragraph blocks are checked, so a collection holding only other blocks also
            // gives an empty string, which FillFromXml reads back as no blocks at all.
            if (blocks == null || blocks.Count == 0 || blocks.OfType<Paragraph>().All(p => p.IsEmpty()))
            {
                return String.Empty;
            }

            XElement root = new XElement("html");
            XElement body = new XElement("body");
            root.Add(body);
            if (blocks != null)
            {
                foreach (Block block in blocks)
                {
                    XElement text = block.ConvertToXml();
                    if (text == null)
                    {
                        continue;
                    }

                    body.Add(text);
                }
            }
            // The formatted output starts with "<html>", the exact prefix FillFromXml requires
            // before it parses markup.
            return root.ToString(SaveOptions.OmitDuplicateNamespaces);
        }
        private static Boolean IsEmpty(this Block block)
        {
            if (block == null || !(block is Paragraph))
            {
                return true;
            }

            Paragraph paragraph = (Paragraph) block;
            // A paragraph with no inlines, or whose inlines are all whitespace-only runs, counts
            // as empty.
            return !(paragraph.Inlines != null && paragraph.Inlines.Count != 0) || paragraph.Inlines.All(i => i.IsEmpty());
        }
        private static Boolean IsEmpty(this Inline inline)
        {
            if (inline == null)
            {
                return true;
            }
            if (inline is Run)
            {
                Run run = (Run) inline;
                return String.IsNullOrWhiteSpace(run.Text);
            }
            // Any non-run inline, such as a LineBreak or a hosted control, counts as content.
            if (inline is InlineUIContainer)
            {
                return false;
            }
            return false;
        }

        private static XElement ConvertToXml(this Block block)
        {
            if (!(block is Paragraph))
            {
                return null;
            }

            // The p element gets no attributes; only inline formatting is written.
            XElement root = new XElement("p");
            Paragraph paragraph = (Paragraph) block;
            foreach (Inline inline in paragraph.Inlines)
            {
                XElement ele = inline.ConvertToXml();
                if (ele == null)
                {
                    continue;
                }

                root.Add(ele);
            }
            return root;
        }
        public static IEnumerable<XElement> ConvertToXml(this InlineCollection inlines)
        {
            if (inlines == null)
            {
                yield break;
            }
            foreach (var inline in inlines)
            {
                XElement element = ConvertToXml(inline);
                if (element == null)
                {
                    continue;
                }

                yield return element;
            }
        }
    
        /// <summary>
        /// Inlines other than Run and IRichUIElement hosts, such as LineBreak, return null and are
        /// skipped by the callers.
        /// </summary>
        private static XElement ConvertToXml(this Inline inline)
        {
            if (inline is Run)
            {
                Run run = (Run)inline;
                XElement element = new XElement("span", run.Text);
                return element.ApplySettings(inline);
            }
            if (inline is InlineUIContainer)
            {
                IRichUIElement ele = ((InlineUIContainer)inline).Child as IRichUIElement;
                if(ele != null){
                    return ele.GetElement().ApplySettings(inline);
                }
            }
           
            return null;
        }

        private static XElement ApplySettings(this XElement element, TextElement text)
        {
            RichTextAttributes att = RichTextAttributes.FillFrom(text);
            String style = att.ToString();
            // An empty style string adds no attribute, so unformatted runs become bare spans.
            if (!String.IsNullOrWhiteSpace(style))
            {
                element.SetAttributeValue("style", style);
            }
            return element;
        }
    }
}
