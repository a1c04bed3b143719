/*
 * Turns a limited subset of HTML into lines of styled text and draws them with PDFsharp.
 * HtmlTokenParser.Parse splits the input into lines at paragraph and break tags, cuts each line
 * into span fragments with GetRowTokens, and groups the fragments into HtmlWordToken words made of
 * HtmlToken pieces. Each piece carries the style read from its span's style attribute. Words and
 * pieces are measured and drawn against an HtmlParagraphToken whose Attributes fill in unset
 * values through CombineWithParent, with Verdana at size 7 in black used when neither sets one.
 * HtmlWordToken caches its measured size and keeps a printed flag that Reset clears.
 */
namespace TorveNor.Design.Page.PDF.HtmlText
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using System.Linq;

    /// <summary>
    /// Represents an item within a Fragment.
    /// </summary>
    internal sealed class HtmlToken
    {
        /// <summary>
        /// Style declarations keyed by trimmed property name; a repeated property keeps its last
        /// value. It is only created when the raw attributes are not blank.
        /// </summary>
        private Dictionary<string, string> attrDictionary;

        /// <summary>
        /// Holds the attribute values, if any.
        /// </summary>
        public HtmlTokenAttributes Attributes { get; private set; }

        /// <summary>
        /// Gets the raw attributes of the token.
        /// </summary>
        public string RawAttributes { get; private set; }

        /// <summary>
        /// Gets the content of the Token.
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlToken"/> class.
        /// </summary>
        /// <param name="attributes">The attributes of this fragment, or null.</param>
        /// <param name="content">The HTML content of this fragment, decoded.</param>
        public HtmlToken(string attributes, string content)
        {
            this.RawAttributes = attributes;
            // Entities are decoded with &amp; last, so "&amp;lt;" becomes "&lt;" rather than "<".
            this.Content = content
                .Replace("&gt;", ">")
                .Replace("&lt;", "<")
                .Replace("&amp;", "&");
            // Attributes stays null for blank raw attributes, so measuring and drawing then use
            // the paragraph's style, or the built-in defaults, unchanged.
            this.Attributes = null;

            if (string.IsNullOrWhiteSpace(this.RawAttributes) == false)
            {
                this.attrDictionary = new Dictionary<string, string>();
                // The search ignores case, so STYLE=" also matches; only the first style attribute
                // in the text is read.
                int index = this.RawAttributes.IndexOf("style=\"", StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    int endIndex = this.RawAttributes.IndexOf("\"", index + "style=\"".Length + 1);
                    // Without a closing quote no declarations are read, but Attributes is still
                    // created below with every value unset.
                    if (endIndex >= 0)
                    {
                        // 7 is the length of style=", so the substring is the text between the
                        // quotes. For example "color: red; font-size: 9" splits into "color: red"
                        // and " font-size: 9".
                        string[] attributePairs = this.RawAttributes.Substring(index + 7, endIndex - index - 7).Split(';') ?? new string[] { };
                        foreach (string v in attributePairs)
                        {
                            // The limit of 2 keeps a value that itself contains ':' whole; an
                            // entry with no colon, such as the empty one after a trailing ';',
                            // gives one part and is skipped.
                            string[] keyValue = (v ?? string.Empty).Split(new char[] { ':' }, 2);
                            if (keyValue != null && keyValue.Length == 2)
                            {
                                this.attrDictionary[keyValue[0].Trim()] = keyValue[1].Trim();
                            }
                        }
                    }
                }

                // Created even when no style was found, in which case every member is unset and
                // defers to the parent in CombineWithParent.
                this.Attributes = new HtmlTokenAttributes();
                if (this.attrDictionary.ContainsKey("font-family"))
                {
                    // Quotes are stripped, so font-family: 'Arial' gives Arial.
                    this.Attributes.FontName = HtmlTokenParser.RemoveQuotes(this.attrDictionary["font-family"]);
                }

                double size;
                // Only a bare number is accepted, parsed with the current culture; a value with a
                // unit such as "9pt" fails TryParse and leaves FontSize unset.
                if (this.attrDictionary.ContainsKey("font-size") && double.TryParse(this.attrDictionary["font-size"], out size))
                {
                    this.Attributes.FontSize = size;
                }

                if (this.attrDictionary.ContainsKey("color"))
                {
                    // Kept as text here and turned into a color by ColorTranslator.FromHtml when
                    // the token is drawn.
                    this.Attributes.Color = HtmlTokenParser.RemoveQuotes(this.attrDictionary["color"]);
                }

                if (this.attrDictionary.ContainsKey("font-weight"))
                {
                    // Any value other than "bold", such as "700" or "normal", sets false rather
                    // than leaving it unset, and that false then overrides a bold parent in
                    // CombineWithParent.
                    this.Attributes.IsBold = string.Compare(this.attrDictionary["font-weight"], "bold", StringComparison.OrdinalIgnoreCase) == 0;
                }

                if (this.attrDictionary.ContainsKey("font-style"))
                {
                    // As with bold, any other value such as "oblique" stores an explicit false.
                    this.Attributes.IsItalic = string.Compare(this.attrDictionary["font-style"], "italic", StringComparison.OrdinalIgnoreCase) == 0;
                }

                if (this.attrDictionary.ContainsKey("text-decoration"))
                {
                    // Only the exact value "underline" counts, so "underline overline" stores
                    // false.
                    this.Attributes.IsUnderline = string.Compare(this.attrDictionary["text-decoration"], "underline", StringComparison.OrdinalIgnoreCase) == 0;
                }
            }
        }

        /// <summary>
        /// Returns the content as string.
        /// </summary>
        public override string ToString()
        {
            // HtmlWordToken.ToString joins these contents to form the word's text.
            return this.Content;
        }

        /// <summary>
        /// Measures the whole content on one line with the combined token and paragraph style, in
        /// points.
        /// </summary>
        internal SizeF Measure(HtmlParagraphToken paragraph, XGraphics canvas, PrintContext context)
        {
            System.Drawing.SizeF result = SizeF.Empty;
            this.MeasurePartial(paragraph, canvas, context, ref result);
            return result;
        }

        private void MeasurePartial(HtmlParagraphToken paragraph, XGraphics canvas, PrintContext context, ref SizeF result)
        {
            // The token's own values win and unset ones come from the paragraph; with no token
            // style the paragraph's style is used as is, which may be null.
            HtmlTokenAttributes finalAttr = this.Attributes != null ? this.Attributes.CombineWithParent(paragraph.Attributes) : paragraph.Attributes;

            string fontName = finalAttr == null || string.IsNullOrWhiteSpace(finalAttr.FontName) ? "Verdana" : finalAttr.FontName;
            // Defaults: Verdana at size 7 with regular style when nothing sets them.
            float fontSize = finalAttr == null || finalAttr.FontSize.HasValue == false ? 7 : (float)(finalAttr.FontSize.Value);
            XFont font = new XFont(fontName, fontSize, finalAttr == null ? XFontStyleEx.Regular : finalAttr.XFontStyle);

            // PDFsharp measures in points, the same units as the PDF layout areas.
            XSize size = canvas.MeasureString(this.Content, font);
            result = new SizeF((float)size.Width, (float)size.Height);
        }

        /// <summary>
        /// Draws the token and returns the width it advanced, which HtmlWordToken.Render adds to
        /// the left edge of the next token.
        /// </summary>
        internal double Render(HtmlParagraphToken paragraph, XRect tokenArea, XGraphics canvas, PrintContext context)
        {
            double result = 0.0;
            this.RenderPartial(paragraph, tokenArea, canvas, context, ref result);
            return result;
        }

        private void RenderPartial(HtmlParagraphToken paragraph, XRect tokenArea, XGraphics canvas, PrintContext context, ref double result)
        {
            // Style is resolved the same way as in MeasurePartial, so drawing uses the same font
            // that measuring used.
            HtmlTokenAttributes finalAttr = this.Attributes != null ? this.Attributes.CombineWithParent(paragraph.Attributes) : paragraph.Attributes;

            string fontName = finalAttr == null || string.IsNullOrWhiteSpace(finalAttr.FontName) ? "Verdana" : finalAttr.FontName;
            float fontSize = finalAttr == null || finalAttr.FontSize.HasValue == false ? 7 : (float)(finalAttr.FontSize.Value);
            XFont font = new XFont(fontName, fontSize, finalAttr == null ? XFontStyleEx.Regular : finalAttr.XFontStyle);
            // The text stays on one line, so charsFitted counts the characters that fit the
            // area width.
            int charsFitted = 0;
            // Grows a prefix one character at a time while it still fits the area width, measuring
            // each step, so the cost grows with the square of the length. If "Hell" measures 16
            // and "Hello" 21 in an area 20 wide, charsFitted ends at 4.
            while (charsFitted < this.Content.Length && canvas.MeasureString(this.Content.Substring(0, charsFitted + 1), font).Width <= tokenArea.Width)
            {
                charsFitted++;
            }
            // The full content is measured, not the clipped prefix; this size sets the vertical
            // centering and the returned width.
            XSize measured = canvas.MeasureString(this.Content, font);
            // When the content is blank or not even one character fits, the full content is drawn;
            // otherwise only the prefix that fits.
            SizeF contentSize = new SizeF((float)measured.Width, (float)measured.Height);

            // Adjust the content such that it fits only in an area.
            string resultContent = string.IsNullOrWhiteSpace(this.Content) || charsFitted <= 0
                ? this.Content
                : this.Content.Substring(0, charsFitted);

            // A token color name or #RRGGBB string is turned into a color, with Black used when
            // none is set.
            Color fontColor = System.Drawing.ColorTranslator.FromHtml(
                finalAttr == null || string.IsNullOrWhiteSpace(finalAttr.Color) ? "Black" : finalAttr.Color);

            // Alpha is carried over, so a translucent HTML color stays translucent.
            XBrush brush = new XSolidBrush(XColor.FromArgb(fontColor.A, fontColor.R, fontColor.G, fontColor.B));
            XTextFormatter text = new XTextFormatter(canvas);

            // XTextFormatter accepts only a top-left format, which Near for both alignments gives.
            XStringFormat tf = new XStringFormat();
            tf.Alignment = XStringAlignment.Near;
            tf.LineAlignment = XLineAlignment.Near;

            // The rectangle is centered vertically in the area: with area height 20 and text
            // height 8 the top moves down by 6. Its width is capped at the area width, so
            // XTextFormatter wraps or clips within it.
            text.DrawString(
                resultContent,
                font,
                brush,
                new XRect(
                    tokenArea.Left,
                    tokenArea.Top + ((tokenArea.Height - contentSize.Height) / 2.0),
                    Math.Min(contentSize.Width, tokenArea.Width),
                    contentSize.Height),
                tf);

            // The full measured width is returned even when the text was clipped, so the next
            // token starts after where the whole text would have ended.
            result = contentSize.Width;
        }
    }

    /// <summary>
    /// Nullable members mean "unset", which lets CombineWithParent tell an unset value from an
    /// explicit false or zero.
    /// </summary>
    internal sealed class HtmlTokenAttributes
    {
        internal double? FontSize { get; set; }
        internal string FontName { get; set; }
        internal string Color { get; set; }
        internal bool? IsBold { get; set; }
        internal bool? IsItalic { get; set; }
        internal bool? IsUnderline { get; set; }

        internal HtmlTokenAttributes()
        {
        }

        /// <summary>
        /// With a null parent this same instance is returned. Otherwise a new one takes each value
        /// from this one unless it is null or, for strings, blank. For example a token with
        /// FontSize 9 and IsBold unset over a parent with 12 and true gives 9 and true.
        /// </summary>
        internal HtmlTokenAttributes CombineWithParent(HtmlTokenAttributes parent)
        {
            if (parent == null)
            {
                return this;
            }
            else
            {
                HtmlTokenAttributes result = new HtmlTokenAttributes();
                result.FontSize = this.FontSize ?? parent.FontSize;
                result.FontName = string.IsNullOrWhiteSpace(this.FontName) ? parent.FontName : this.FontName;
                result.Color = string.IsNullOrWhiteSpace(this.Color) ? parent.Color : this.Color;
                result.IsBold = this.IsBold ?? parent.IsBold;
                result.IsItalic = this.IsItalic ?? parent.IsItalic;
                result.IsUnderline = this.IsUnderline ?? parent.IsUnderline;
                return result;
            }
        }

        /// <summary>
        /// Builds System.Drawing style flags; only a true value sets a flag, so null and false both
        /// leave it clear.
        /// </summary>
        public System.Drawing.FontStyle FontStyle
        {
            get
            {
                System.Drawing.FontStyle style = this.IsBold == true ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
                if (this.IsItalic == true)
                {
                    style |= System.Drawing.FontStyle.Italic;
                }

                if (this.IsUnderline == true)
                {
                    style |= System.Drawing.FontStyle.Underline;
                }

                return style;
            }
        }

        /// <summary>
        /// The PDFsharp style used when creating fonts for measuring and drawing, built the same
        /// way as FontStyle.
        /// </summary>
        public PdfSharp.Drawing.XFontStyleEx XFontStyle
        {
            get
            {
                PdfSharp.Drawing.XFontStyleEx style = this.IsBold == true ? PdfSharp.Drawing.XFontStyleEx.Bold : PdfSharp.Drawing.XFontStyleEx.Regular;
                if (this.IsItalic == true)
                {
                    style |= PdfSharp.Drawing.XFontStyleEx.Italic;
                }

                if (this.IsUnderline == true)
                {
                    style |= PdfSharp.Drawing.XFontStyleEx.Underline;
                }

                return style;
            }
        }
    }

    internal static class HtmlTokenParser
    {
        /// <summary>
        /// Returns the lines in document order, each with its words; null or empty input gives an
        /// empty array.
        /// </summary>
        internal static HtmlParagraphToken[] Parse(string html)
        {
            // Real zero-width space characters are removed and &nbsp; becomes a plain space before
            // any splitting.
            html = (html ?? string.Empty).Replace('\u200B'.ToString(), "").Replace("&nbsp;", " ");

            // First break into lines.
            List<string> fragments = new List<string>();
            // The first pass consumes html from the front, cutting off one paragraph per pass
            // until nothing is left.
            while (html != null && html.Length > 0)
            {
                int pWithAttrIndex = html.IndexOf("<p ", StringComparison.OrdinalIgnoreCase);
                int pWithoutAttrIndex = html.IndexOf("<p>", StringComparison.OrdinalIgnoreCase);
                // Takes the earlier of "<p " and "<p>", or -1 when neither occurs; other tags
                // starting with "<p" are not matched.
                int pIndex = pWithAttrIndex == -1 ? pWithoutAttrIndex : (pWithoutAttrIndex == -1 ? pWithAttrIndex : Math.Min(pWithAttrIndex, pWithoutAttrIndex));

                if (pIndex == -1)
                {
                    // Treat this as raw HTML and do a best-effort job.
                    fragments.Add(html);
                    html = string.Empty;
                }
                else
                {
                    int firstGtIndex = html.IndexOf(">", pIndex);
                    // Finds the first </p> at or after the opening tag.
                    int lastCloseP = html.IndexOf("</p>", pIndex, StringComparison.OrdinalIgnoreCase);

                    // With no end to the opening tag or no closing tag, everything from the tag
                    // on, tag text included, becomes one fragment.
                    if (firstGtIndex == -1 || lastCloseP == -1 || firstGtIndex > lastCloseP)
                    {
                        // Treat this as raw HTML and do a best-effort job.
                        fragments.Add(html.Substring(pIndex));
                        html = string.Empty;
                    }
                    else
                    {
                        // The paragraph's content between its opening tag and its closing tag.
                        string inner = html.Substring(firstGtIndex + 1, lastCloseP - firstGtIndex - 1);

                        // Further split this by <br/>s.
                        int brIndex = inner.IndexOf("<br", StringComparison.OrdinalIgnoreCase);
                        // Each break tag ends a fragment: "a<br/>b<br>c" gives "a", "b" and "c". A
                        // break at the very start adds nothing, so adjacent breaks make no empty
                        // fragment, and a "<br" with no '>' stops the splitting.
                        while (brIndex > -1)
                        {
                            int brCloseIndex = inner.IndexOf(">", brIndex, StringComparison.OrdinalIgnoreCase);
                            if (brCloseIndex == -1)
                            {
                                break;
                            }

                            if (brIndex > 0)
                            {
                                fragments.Add(inner.Substring(0, brIndex));
                            }

                            // When the break tag ends the text, inner becomes empty and the loop
                            // stops.
                            inner = brCloseIndex + 1 == inner.Length ? string.Empty : inner.Substring(brCloseIndex + 1);
                            brIndex = inner.IndexOf("<br", StringComparison.OrdinalIgnoreCase);
                        }

                        // What follows the last break is added even when empty; an empty fragment
                        // later yields no words and so no paragraph.
                        fragments.Add(inner);
                        // 4 is the length of "</p>", so parsing resumes right after the closing
                        // tag.
                        html = html.Substring(lastCloseP + 4);
                    }
                }
            }

            List<HtmlParagraphToken> result = new List<HtmlParagraphToken>();
            // The second pass turns each fragment into zero or more HtmlParagraphToken lines.
            foreach (string line in fragments)
            {
                List<string> fragsList = new List<string>();
                foreach (string item in GetRowTokens(line))
                {
                    fragsList.Add(item);
                }

                // currentWord gathers the pieces of the word being built; words gathers the
                // finished words of the current line.
                List<HtmlWordToken> words = new List<HtmlWordToken>();
                List<HtmlToken> currentWord = new List<HtmlToken>();

                foreach (string frag in fragsList)
                {
                    if (string.IsNullOrEmpty(frag) == false)
                    {
                        bool hasTags = true;
                        string innerContent = null;
                        // Text not starting with a span has no style and is used as is.
                        if (frag.StartsWith("<span", StringComparison.OrdinalIgnoreCase) == false)
                        {
                            // If a tag has no "span" then this is literally an Uri or something that has no tag around it.
                            innerContent = frag;
                            hasTags = false;
                        }
                        else
                        {
                            int closeTagIndex = frag.IndexOf(">");
                            // Assumes the fragment ends with "</span>", as GetRowTokens produces;
                            // nothing between the tags gives empty content.
                            int endContentLen = frag.Length - (closeTagIndex + 1) - "</span>".Length;
                            innerContent = endContentLen > 0 ? frag.Substring(closeTagIndex + 1, endContentLen) : string.Empty;

                            // This might be decoded if it's parsed out of a link. Please encode it back.
                            if (innerContent.StartsWith("<"))
                            {
                                // innerContent only decides below whether this fragment is skipped
                                // or separates words; the text stored in tokens is cut again from
                                // frag.
                                innerContent = StringUtils.HtmlToAscii(innerContent, true, false, false);
                            }
                        }

                        // skip the 'zero width space' characters.
                        if (innerContent == "&#x200b;")
                        {
                            continue;
                        }

                        // Blank content ends the current word without adding a token, so spaces
                        // between spans only separate words; repeated blanks add no empty word
                        // because of the count check.
                        if (string.IsNullOrWhiteSpace(innerContent) || innerContent == "&nbsp;")
                        {
                            if (currentWord.Count > 0)
                            {
                                words.Add(new HtmlWordToken(currentWord.ToArray()));
                                currentWord.Clear();
                            }
                        }
                        else
                        {
                            string attribute = string.Empty;
                            string contentToken = string.Empty;

                            if (hasTags)
                            {
                                int closeTagIndex = frag.IndexOf(">");
                                // Takes the text between "<span " and '>'. For "<span>" the '>' is
                                // at index 5, so there are no attributes. For '<span
                                // style="color:red">x</span>' the attribute is 'style="color:red"'
                                // and the content is "x".
                                attribute = closeTagIndex > 5 ? frag.Substring("<span ".Length, closeTagIndex - "<span ".Length) : string.Empty;
                                contentToken = frag.Substring(closeTagIndex + 1, frag.Length - (closeTagIndex + 1) - "</span>".Length);
                            }
                            else
                            {
                                contentToken = frag;
                            }

                            // Only the forms "<br/>" and "<br />" are matched here, with case.
                            // Each one closes the current word and adds the line so far to result
                            // at once, so later text in the span starts a new line.
                            while (contentToken.Contains("<br/>") || contentToken.Contains("<br />"))
                            {
                                int brIndex = contentToken.IndexOf("<br/>");
                                int brSpaceIndex = contentToken.IndexOf("<br />");
                                int realBrIndex = brIndex == -1 ? brSpaceIndex : (brSpaceIndex == -1 ? brIndex : Math.Min(brIndex, brSpaceIndex));

                                if (realBrIndex > 0)
                                {
                                    currentWord.Add(new HtmlToken(attribute, contentToken.Substring(0, realBrIndex)));
                                }

                                if (currentWord.Count > 0)
                                {
                                    words.Add(new HtmlWordToken(currentWord.ToArray()));
                                }

                                if (words.Count > 0)
                                {
                                    result.Add(new HtmlParagraphToken(words.ToArray()));
                                }

                                currentWord.Clear();
                                words.Clear();
                                // Skips past whichever break form was found, using its own length.
                                contentToken = contentToken.Substring(realBrIndex + (realBrIndex == brIndex ? "<br/>" : "<br />").Length);
                            }

                            currentWord.Add(new HtmlToken(attribute, contentToken));

                            // Trailing whitespace closes the word. So "foo " then "bar" in two
                            // spans are two words, while "foo" then "bar" form one word of two
                            // pieces, each keeping its own style.
                            if (contentToken != null && contentToken.Length > 0 && (char.IsWhiteSpace(contentToken.Last()) || contentToken.EndsWith("&nbsp;")))
                            {
                                words.Add(new HtmlWordToken(currentWord.ToArray()));
                                currentWord.Clear();
                            }
                        }
                    }
                }

                // Flush the last word and line of the fragment; a fragment with no words adds no
                // line.
                if (currentWord.Count > 0)
                {
                    words.Add(new HtmlWordToken(currentWord.ToArray()));
                }

                if (words.Count > 0)
                {
                    result.Add(new HtmlParagraphToken(words.ToArray()));
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Yields the text before the first span, that span with its inner text passed through
        /// StringUtils.HtmlToAscii, and then the text after it split in the same way.
        /// </summary>
        internal static IEnumerable<string> GetRowTokens(string rawParagraph)
        {
            var tempParagraph = rawParagraph;
            var start = tempParagraph.IndexOf("<span", StringComparison.OrdinalIgnoreCase);
            if (start == -1)
            {
                // Does not have a standard parseable tag.
                yield return tempParagraph;
            }
            else
            {
                // Text ahead of the first span is yielded unchanged, and the rest is handled as if
                // it started with the span.
                if (start > 0)
                {
                    // Have encountered links that have an opening tag in them...
                    yield return (tempParagraph.Substring(0, start));
                    tempParagraph = tempParagraph.Substring(start);
                    start = 0;
                }


                var closeElementBracketIndex = tempParagraph.IndexOf(">");
                var closeTagIndex = tempParagraph.IndexOf("</span>", StringComparison.OrdinalIgnoreCase);

                // Look for nested spans & try and avoid them.
                var nestedSpan = tempParagraph.IndexOf("<span", closeElementBracketIndex);
                // Each "<span" found before the current close moves the close to the next
                // "</span>", so that in "<span a><span b>x</span></span>" the outer span is paired
                // with the second close tag.
                while (nestedSpan > -1 && closeTagIndex != -1 && nestedSpan < closeTagIndex)
                {
                    closeTagIndex = tempParagraph.IndexOf("</span>", closeTagIndex + 1);
                    nestedSpan = tempParagraph.IndexOf("<span", nestedSpan + 1);
                }

                // With no usable tag the whole remainder is one fragment and is not split further.
                if (closeElementBracketIndex == -1 || closeTagIndex == -1 || closeElementBracketIndex > closeTagIndex)
                {
                    // Can't find a parseable tag, or maybe some odd nested structure.
                    yield return tempParagraph;
                }
                else
                {
                    var inner = tempParagraph.Substring(0, closeTagIndex + "</span>".Length);
                    // remainer is the span's inner text between its opening tag and its matching
                    // close.
                    var remainer = tempParagraph.Substring(closeElementBracketIndex + 1, closeTagIndex - closeElementBracketIndex - 1);

                    // we don't want XML special characters to go through straight as this code expects them to be properly encoded.
                    yield return (inner.Substring(0, closeElementBracketIndex + 1) + StringUtils.HtmlToAscii(remainer) + "</span>");

                    // Each call handles one span and recurses on what follows, so recursion depth
                    // grows with the number of spans in a line.
                    if (inner.Length < tempParagraph.Length)
                    {
                        foreach (var rest in GetRowTokens(tempParagraph.Substring(inner.Length)))
                        {
                            yield return rest;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blank input gives an empty string; otherwise the input is trimmed and one matching pair
        /// of outer quotes is removed. "'Arial'" gives Arial, a mixed pair such as 'Arial" is left
        /// as is, and a single character is returned unchanged.
        /// </summary>
        internal static string RemoveQuotes(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return string.Empty;
            }

            token = token.Trim();
            if (token.Length < 2)
            {
                return token;
            }

            if (token.StartsWith("\"") || token.StartsWith("'"))
            {
                if (token[0] == token[token.Length - 1])
                {
                    token = token.Substring(1, token.Length - 2);
                }
            }

            return token;
        }
    }

    /// <summary>
    /// Represents a single 'word' in our parsed Fragment tokens.
    /// </summary>
    internal sealed class HtmlWordToken
    {
        /// <summary>
        /// Set by Render and cleared by Reset; read through WasPrinted.
        /// </summary>
        private bool rendered;
        internal HtmlToken[] Tokens { get; private set; }
        /// <summary>
        /// Null until EnsureMeasured runs on a word with pieces, then cached.
        /// </summary>
        internal SizeF? Size { get; private set; }

        internal HtmlWordToken(HtmlToken[] tokens)
        {
            this.Tokens = tokens;
        }

        /// <summary>
        /// Provides the text representation of this 'word'.
        /// </summary>
        public override string ToString()
        {
            return string.Join<HtmlToken>("", this.Tokens);
        }

        internal void EnsureMeasured(HtmlParagraphToken paragraph, XGraphics canvas, PrintContext context)
        {
            // The size is measured once. Later calls with another paragraph or canvas keep the
            // first result, and a word without pieces stays unmeasured.
            if (this.Size.HasValue || this.Tokens == null || this.Tokens.Length == 0)
            {
                return;
            }

            SizeF[] sizes = this.Tokens.Select(t => t.Measure(paragraph, canvas, context)).ToArray();
            // Pieces sit side by side, so widths add and the tallest sets the height: 10x8 and 6x9
            // give 16x9.
            this.Size = new SizeF(sizes.Sum(s => s.Width), sizes.Max(s => s.Height));
        }

        /// <summary>
        /// Clears only the printed flag; the cached size is kept and context is not used.
        /// </summary>
        internal void Reset(PrintContext context)
        {
            this.rendered = false;
        }

        public bool WasPrinted
        {
            get { return this.rendered; }
        }

        /// <summary>
        /// Each piece is drawn in the area shifted right by the widths drawn so far and narrowed by
        /// the same amount. With left 0 and width 100, a first piece returning 30 leaves the second
        /// at left 30 with width 70.
        /// </summary>
        internal void Render(HtmlParagraphToken paragraph, XRect area, XGraphics canvas, PrintContext context)
        {
            double horizontalOffset = 0.0;

            foreach (HtmlToken token in this.Tokens ?? new HtmlToken[0])
            {
                XRect tokenArea = new XRect(area.Left + horizontalOffset, area.Top, area.Width - horizontalOffset, area.Height);
                horizontalOffset += token.Render(paragraph, tokenArea, canvas, context);
            }

            // Marked as printed after drawing, even when there were no pieces.
            this.rendered = true;
        }
    }

    /// <summary>
    /// One visual line of parsed HTML: its words in order, and the style its tokens fall back on
    /// where they set none (null when the line has no style of its own).
    /// </summary>
    internal sealed class HtmlParagraphToken
    {
        internal HtmlWordToken[] Words { get; private set; }

        /// <summary>
        /// Parse leaves this null; pieces then use only their own style and the Verdana, 7 and
        /// black defaults.
        /// </summary>
        internal HtmlTokenAttributes Attributes { get; set; }

        internal HtmlParagraphToken(HtmlWordToken[] words)
        {
            this.Words = words;
        }
    }
}
