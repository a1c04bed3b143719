/*
 * Static helpers that move rich text between its stored XML form and a RichTextBox document, set
 * HTML on a C1RichTextBox after rewriting eight-digit hex colors, and test whether a point falls
 * on a runnable hyperlink. Every XML overload and extension method ends in UpdateRichTextArea or
 * ConvertToXml. The hyperlink test first gathers each Hyperlink from Paragraph and Section blocks,
 * then checks them in document order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using NorbeTix.UI.Controls.RichText.Internal;
using System.Text.RegularExpressions;
using C1.Silverlight.RichTextBox;

namespace NorbeTix.UI.Controls.RichText
{
    public static class RichAreaUtils
    {
        /// <summary>
        /// Keeps the leading # and drops the first two hex digits: #12AB34CD becomes #AB34CD.
        /// </summary>
        private static MatchEvaluator alphaConvertStringReplacer = (match) => { return "#" + match.Value.Substring(3); };

        ///<summary>
        ///    Updates the provided RichTextBox based on the provided RichText XML content.
        ///</summary>
        public static void UpdateRichTextArea(RichTextBox area, string xmlText)
        {
            // The two-argument form loads with isRuntime set to true.
            UpdateRichTextArea(area, xmlText, true);
        }

 
        /// <summary>
        /// Updates the provided RichTextBox based on the provided RichText XML content.
        /// </summary>
        public static void UpdateRichTextArea(RichTextBox area, string xmlText, bool isRuntime)
        {
            // A null box is ignored and nothing is loaded.
            if (area == null)
            {
                return;
            }

            ConvertXmlToDocumentExtenders.FillFromXml(area.Document.Blocks, xmlText, isRuntime);
        }

        public static void LoadBlockCollectionFromXml(this RichTextBox area, string xmlText)
        {
            UpdateRichTextArea(area, xmlText);
        }

        public static void LoadBlockCollectionFromXml(this RichTextBox area, string xmlText, bool isRuntime)
        {
            UpdateRichTextArea(area, xmlText, isRuntime);
        }

        public static string GetXmlFromBlockCollection(this RichTextBox area)
        {
            return ExtendersConvertDocumentToXmlExtenders.ConvertToXml(area.Document.Blocks);
        }

        public static void SetHtml(this C1RichTextBox richTextBox, string html)
        {
            // Null or empty HTML skips the rewrite and is assigned as it is.
            if(!String.IsNullOrEmpty(html))
            {
                // A # followed by fewer than eight hex digits does not match and is left
                // unchanged.
                html = Regex.Replace(html, "#([A-Fa-f0-9]{8})", alphaConvertStringReplacer);
            }

            richTextBox.Html = html;
       }

        public static bool HasHyperlinkAtPoint(this RichTextBox block, Point point)
        {
            bool ret = false;

            if (block != null)
            {
                // Position under the point, compared below against each hyperlink's content range.
                TextPointer position = block.GetPositionFromPoint(point, true);
                List<Hyperlink> hyperlinks = new List<Hyperlink>();
                if (block.Document.Blocks != null)
                {
                    foreach (var b in block.Document.Blocks)
                    {
                        GetChildHyperlinks(b, hyperlinks);
                    }
                }

                foreach (var hyperlink in hyperlinks)
                {
                    // The start is inclusive and the end exclusive. The first link containing the
                    // position decides: true if it is runnable, false otherwise, and later links
                    // are not checked.
                    if ((position.CompareTo(hyperlink.ContentStart) >= 0) && (position.CompareTo(hyperlink.ContentEnd) == -1))
                    {
                        if (LinkElement.IsRunnable(hyperlink))
                        {
                            ret = true;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        private static void GetChildHyperlinks(Block block, List<Hyperlink> hyperlinks)
        {
            // Only Paragraph and Section blocks are walked; any other block adds no links.
            if (block is Paragraph)
            {
                Paragraph par = (Paragraph)block;
                if (par.Inlines != null)
                {
                    GetChildHyperlinks(par.Inlines, hyperlinks);
                }
            }
            else if (block is Section)
            {
                Section section = (Section)block;
                if (section.Blocks != null)
                {
                    foreach (var b in section.Blocks)
                    {
                        GetChildHyperlinks(b, hyperlinks);
                    }
                }
            }
        }

        private static void GetChildHyperlinks(InlineCollection inlines, List<Hyperlink> hyperlinks)
        {
            foreach (var inline in inlines)
            {
                if (inline is Span)
                {
                    Span span = (Span)inline;
                    // A hyperlink is added and then searched as well, so links nested inside it
                    // are collected after their parent.
                    if (span is Hyperlink)
                    {
                        hyperlinks.Add((Hyperlink)span);
                    }

                    if (span.Inlines != null)
                    {
                        GetChildHyperlinks(span.Inlines, hyperlinks);
                    }
                }
            }
        }
    }
}
