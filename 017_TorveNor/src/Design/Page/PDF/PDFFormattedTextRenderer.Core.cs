/*
 * Draws an ExportText whose text holds p and span markup into a PDF with PDFsharp. GetTokens
 * parses the markup as XML into paragraphs of styled runs, and GetParagraphs caches that result.
 * TextAreaLine.GetLines wraps the runs into lines of positioned TextAreas for one width. The
 * renderer caches those lines per width along with a count of lines already drawn. A measure call
 * at a width must come before Render at that width; Render then draws whole lines until the area
 * is full and sets NeedMoreSpace, so the next call continues in a new area; Reset starts the
 * drawing over.
 */
using TorveNor.Design.Page.Layouts;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TorveNor.Design.Page.PDF
{
    /// <summary>
    /// The styled runs of one p element in document order; GetLines lays each run after the one
    /// before it.
    /// </summary>
    internal sealed class Paragraph
    {
        public TextPart[] Parts { get; set; }
    }

    public sealed class PDFFormattedTextRenderer : IPDFRenderer
    {
        /// <summary>
        /// Parse the span text parts of every p element out of HTML. Returns an empty array, if no p elements are found.
        /// </summary>
        /// <param name="html">HTML string.</param>
        /// <returns></returns>
        private static Paragraph[] GetTokens(ExportFont defaultFont, ExportColor defaultColor, string html)
        {
            // The input is parsed as XML, where an HTML entity would break the parse, so each
            // "&nbsp;" or "&nbsp" becomes a plain space, so it stays in the text of its span.
            html = html.Replace("&nbsp;", " ").Replace("&nbsp", " ");

            // DTDs are ignored and no resolver is set, so a doctype is skipped and no external
            // resource is loaded during the parse.
            using (TextReader reader = new StringReader(html))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                // The text must be one well-formed element. For example, two sibling p elements
                // without a wrapping element make the load throw, and the exception passes up
                // through the measure and render calls.
                XElement root = XElement.Load(xmlReader);
                List<Paragraph> paragraphs = new List<Paragraph>();

                // Matches p elements at any depth below the root, in document order; the root
                // element itself is not matched.
                foreach (XElement p in root.Descendants(XName.Get("p")))
                {
                    // Only text inside span elements is kept; each text node is styled by its
                    // nearest enclosing span, so nested text appears once.
                    List<TextPart> textParts = new List<TextPart>(from textNode in p.DescendantNodes().OfType<XText>()
                                                                  let span = textNode.Ancestors(XName.Get("span")).FirstOrDefault()
                                                                  where span != null
                                                                  select new TextPart(defaultFont, defaultColor, span) { Text = textNode.Value });
                    // A p with no span text still adds a paragraph, with no parts; GetLines makes
                    // no lines for it, so it takes no height.
                    paragraphs.Add(new Paragraph { Parts = textParts.ToArray() });
                }

                return paragraphs.ToArray();

            }
        }

        /// <summary>
        /// The source element, set once by the constructor and never replaced.
        /// </summary>
        private Layouts.ExportText rawText = null;
        /// <summary>
        /// The parse cache is built on the first GetParagraphs call and is not cleared by Reset.
        /// </summary>
        private Paragraph[] paragraphs = null;
        /// <summary>
        /// The width lastLines was wrapped for; 0 after Reset.
        /// </summary>
        private double lastWidth = 0;
        private TextAreaLine[] lastLines = null;
        /// <summary>
        /// Counts lines of lastLines already drawn; it goes back to 0 whenever the lines are
        /// rewrapped.
        /// </summary>
        private int renderedLines = 0;

        public PDFFormattedTextRenderer(Layouts.ExportText text)
        {
            if (text == null) throw new ArgumentNullException("text");

            this.rawText = text;
        }

        private Paragraph[] GetParagraphs()
        {
            if (paragraphs != null) return paragraphs;

            //Get font and color, use defaults, if not provided
            Layouts.ExportFont font = rawText.Font;
            if (font == null)
            {
                // This fallback matches the font GetLines and TextArea use for a run without a
                // font.
                font = new Layouts.ExportFont
                {
                    Name = "Verdana",
                    Size = 7,
                    Bold = false,
                    Italic = false,
                    Underline = false
                };
            }

            Layouts.ExportColor color = rawText.FontColor;
            if (color == null)
            {
                // The fallback colour is opaque black.
                color = new Layouts.ExportColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
            }

            var tokens = PDFFormattedTextRenderer.GetTokens(font, color, rawText.Text);
            if (tokens == null)
            {
                tokens = new Paragraph[0];
            }

            // The assignment fills the cache and returns the same array.
            return paragraphs = tokens;
        }

        private TextAreaLine[] GetTextLines(double availableWidth, XGraphics canvas)
        {
            Paragraph[] paragraphs = GetParagraphs();

            // Rewrapping happens only on a new width or after Reset; the canvas is not part of the
            // key. For example, measuring at 200 and then at 180 rewraps and sets the drawn count
            // to 0, so drawing restarts at the first line.
            if (lastWidth != availableWidth || lastLines == null)
            {
                lastWidth = availableWidth;
                lastLines = TextAreaLine.GetLines(paragraphs, canvas, (float)availableWidth);
                renderedLines = 0;
            }

            return lastLines;
        }

        public void Reset(PrintContext context)
        {
            // The parsed paragraphs stay cached. With lastWidth at 0, Render throws until a
            // measure call is made again, unless the area is 0 wide.
            lastLines = null;
            renderedLines = 0;
            lastWidth = 0;
        }

        public double MeasureHeight(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var lines = GetTextLines(availableWidth, canvas);
            // Each line is as tall as its tallest run, so lines of 9 and 12 points give 21.
            return (lines == null || lines.Length == 0) ? 0 : lines.Sum(l => l.Height);
        }

        /// <summary>
        /// As wide as the widest line and as tall as all lines together.
        /// </summary>
        public XSize Measure(double availableWidth, XGraphics canvas, PrintContext context)
        {
            var lines = GetTextLines(availableWidth, canvas);
            if (lines == null || lines.Length == 0) return new XSize(0, 0);
            // Width is the largest right edge of any run, measured from the start of its line.
            return new XSize(lines.Max(l => l.Width), lines.Sum(l => l.Height));
        }

        public PDFRendererResult Render(XRect area, XGraphics canvas, PrintContext context)
        {
            // The exact comparison means Render must get the same width that was last measured.
            if (lastWidth != area.Width) throw new InvalidOperationException("You need to call MeasureHeight first.");
            TextAreaLine[] lines = GetTextLines(area.Width, canvas);
            // Once every line is drawn, a further call asks for no height and no more space.
            if (lines == null || lines.Length == 0 || lines.Length <= renderedLines) return new PDFRendererResult { DesiredHeight = 0, NeedMoreSpace = false };

            double usedHeight = 0;
            while (renderedLines < lines.Length)
            {
                // Drawing resumes at renderedLines, so after a call that returned NeedMoreSpace
                // the next call starts with the line that did not fit. Lines are never split
                // across areas.
                TextAreaLine line = lines[renderedLines];

                //Need to start new page, if there is not enough space!
                if (line.Height + usedHeight > area.Height) return new PDFRendererResult { DesiredHeight = usedHeight, NeedMoreSpace = true };

                // Each line sits at the area's left edge, below the lines drawn earlier in this
                // call.
                line.Render(canvas, (float)area.Left, (float)(area.Top + usedHeight));
                usedHeight += line.Height;

                renderedLines++;
            }

            return new PDFRendererResult { DesiredHeight = usedHeight, NeedMoreSpace = false };
        }
    }

    /// <summary>
    /// One run of text. Its rectangle is relative to the start and top of its line.
    /// </summary>
    internal sealed class TextArea
    {
        internal System.Drawing.RectangleF Area { get; set; }
        internal string Text { get; set; }
        internal Layouts.ExportFont Font { get; set; }
        internal Layouts.ExportColor Color { get; set; }

        internal void Render(XGraphics canvas)
        {
            XFont renderFont = Font == null ? new XFont("Verdana", 7, XFontStyleEx.Regular) : new XFont(Font.Name, Font.Size, Font.XFontStyle);
            XBrush renderBrush = XBrushes.Black;
            if (Color != null) renderBrush = new XSolidBrush(XColor.FromArgb(Color.A, Color.R, Color.G, Color.B));
            // The formatter lays the text out inside the measured rectangle, anchored at its top
            // left.
            XTextFormatter formatter = new XTextFormatter(canvas);
            XStringFormat format = new XStringFormat();
            format.Alignment = XStringAlignment.Near;
            format.LineAlignment = XLineAlignment.Near;
            formatter.DrawString(this.Text, renderFont, renderBrush, new XRect(Area.Left, Area.Top, Area.Width, Area.Height), format);
        }
    }

    internal sealed class TextAreaLine
    {
        public TextArea[] Areas { get; set; }

        /// <summary>
        /// Zero for a line without areas.
        /// </summary>
        internal float Height
        {
            get
            {
                if (Areas == null || Areas.Length == 0) return 0f;
                return Areas.Max(x => x.Area.Height);
            }
        }

        /// <summary>
        /// Where the last run of the line ends; an empty line has a width of 0.
        /// </summary>
        internal float Width
        {
            get
            {
                if (Areas == null || Areas.Length == 0) return 0f;
                return Areas.Max(x => x.Area.Right);
            }
        }

        /// <summary>
        /// Paragraphs follow each other with no extra spacing, and a null sequence gives no lines.
        /// </summary>
        internal static TextAreaLine[] GetLines(IEnumerable<Paragraph> paragraphs, XGraphics canvas, float width)
        {
            float offsetTop = 0;
            List<TextAreaLine> allLines = new List<TextAreaLine>();

            foreach (var paragraph in paragraphs ?? new Paragraph[0])
            {
                var areaLines = GetLines(paragraph, canvas, width, offsetTop);
                if (areaLines == null || areaLines.Length == 0) continue;

                offsetTop += areaLines.Sum(l => l.Height);
                allLines.AddRange(areaLines);
            }

            TextAreaLine[] result = allLines.ToArray();
            return result;
        }

        /// <summary>
        /// Splits a paragraph into lines, measuring in points as PDFsharp draws. Each line takes
        /// as many whole words as the rest of the line allows.
        /// </summary>
        internal static TextAreaLine[] GetLines(Paragraph p, XGraphics canvas, float width, float offsetTop = 0)
        {
            // areas holds the runs of the open line, and offsetLeft is where the next run starts
            // on it, so runs from different parts can share a line.
            List<TextAreaLine> result = new List<TextAreaLine>();
            float offsetLeft = 0;
            List<TextArea> areas = new List<TextArea>();
            foreach (TextPart part in p.Parts ?? new TextPart[0])
            {
                int charactersFitted;
                XFont renderFont = part.Font == null ? new XFont("Verdana", 7, XFontStyleEx.Regular) : new XFont(part.Font.Name, part.Font.Size, part.Font.XFontStyle);
                string remainingText = part.Text;
                // Whitespace left at the end of a part is dropped rather than wrapped.
                while (!String.IsNullOrWhiteSpace(remainingText))
                {
                    // Whole words are tried first in the room left on the line. The
                    // character-by-character retry forces at least one character, but only when
                    // the line is still empty; otherwise 0 means this line is done.
                    charactersFitted = FitCharacters(canvas, remainingText, renderFont, width - offsetLeft, true);

                    // If we couldn't fit anything into the line, force with character by character mode. (handles strings longer than line, or appending to the end of empty lines)
                    if (charactersFitted == 0 && areas.Count == 0)
                        charactersFitted = FitCharacters(canvas, remainingText, renderFont, width - offsetLeft, false);

                    // Width is measured without trailing spaces. When nothing fits, the width is 0
                    // and only a space's height is measured.
                    XSize measured = canvas.MeasureString(charactersFitted == 0 ? " " : remainingText.Substring(0, charactersFitted).TrimEnd(), renderFont);
                    System.Drawing.SizeF textSize = new System.Drawing.SizeF(charactersFitted == 0 ? 0f : (float)measured.Width, (float)measured.Height);

                    // The last flag closes the line whenever text of this part is left over. For
                    // example, if 0 characters fit, no run is added, the line is closed and the
                    // same text is tried again on a fresh line. A part that fits completely leaves
                    // the line open for the next part.
                    AppendArea(result, areas, width, ref offsetLeft, ref offsetTop, part, textSize,
                        charactersFitted == 0 ? String.Empty : remainingText.Substring(0, Math.Min(remainingText.Length, charactersFitted)), charactersFitted < remainingText.Length);

                    //Pop off the characters we just wrote
                    remainingText = charactersFitted >= remainingText.Length ? String.Empty : remainingText.Substring(charactersFitted);
                }
            }

            //Append last line if available
            if (areas.Count > 0)
            {
                // Closes the last open line without adding a run.
                AppendArea(result, areas, width, ref offsetLeft, ref offsetTop, null, System.Drawing.SizeF.Empty, String.Empty, true);
            }

            return result.ToArray();
        }

        /// <summary>
        /// How many characters of the text go on a line of the given width: whole words with the
        /// spaces after them, or, when wholeWords is false, single characters but at least one so
        /// that the text always moves on.
        /// </summary>
        private static int FitCharacters(XGraphics canvas, string text, XFont font, float width, bool wholeWords)
        {
            // fitted is the end of the longest prefix that fits so far. The loop stops at the
            // first prefix that is too wide, since a longer prefix is taken to be at least as
            // wide.
            int fitted = 0;
            for (int end = 1; end <= text.Length; end++)
            {
                // In whole-word mode, only ends before whitespace or at the end of the text are
                // measured. For "ab cd", that means ends 2 and 5; if "ab cd" is too wide, fitted
                // is 2.
                if (wholeWords && end < text.Length && !char.IsWhiteSpace(text[end]))
                    continue;
                if (canvas.MeasureString(text.Substring(0, end).TrimEnd(), font).Width > width)
                    break;
                fitted = end;
            }
            if (!wholeWords)
                return Math.Max(1, fitted);
            // The spaces after the last fitted word join this line, so the next line starts with a
            // word. In the example, 2 becomes 3 and "cd" moves to the next line.
            while (fitted > 0 && fitted < text.Length && char.IsWhiteSpace(text[fitted]))
                fitted++;
            return fitted;
        }

        private static void AppendArea(List<TextAreaLine> lines, List<TextArea> line, float width,
            ref float offsetLeft, ref float offsetTop, TextPart part, System.Drawing.SizeF textSize, string textToRender, bool finishLine)
        {
            // Empty or whitespace-only text adds no run, but it can still close the line below.
            if (!String.IsNullOrWhiteSpace(textToRender))
            {
                line.Add(new TextArea
                {
                    Text = textToRender,
                    Color = part.Color,
                    Font = part.Font,
                    Area = new System.Drawing.RectangleF(offsetLeft, 0, textSize.Width, textSize.Height)
                });
                offsetLeft += textSize.Width;
            }

            if (finishLine)
            {
                //Adjust all TextArea heights, to get a tidy line depanding on the maximum size
                float lineHeight = line.Max(a => a.Area.Height);
                // Runs are centred vertically: with a line height of 12, a run 8 points tall gets
                // Y = 2.
                foreach (TextArea ta in line)
                {
                    System.Drawing.RectangleF area = ta.Area;
                    area.Y = (lineHeight - area.Height) / 2;
                    ta.Area = area;
                }

                //Put this line onto the result, and clear out memory
                lines.Add(new TextAreaLine { Areas = line.ToArray() });
                // The run list is reused for the next line, which starts at x = 0 one line height
                // lower.
                line.Clear();

                offsetLeft = 0;
                offsetTop += lineHeight;
            }
        }

        internal void Render(XGraphics canvas, float offsetLeft, float offsetTop)
        {
            // The translation is undone in finally, so it never leaks into later drawing, even
            // when a run throws.
            XGraphicsState gs = canvas.Save();
            try
            {
                canvas.TranslateTransform(offsetLeft, offsetTop);
                foreach (TextArea area in Areas ?? (new TextArea[0]))
                {
                    area.Render(canvas);
                }
            }
            finally
            {
                canvas.Restore(gs);
            }
        }
    }

    /// <summary>
    /// One styled run of text: its font and colour come from a span's style, layered over the
    /// defaults.
    /// </summary>
    internal sealed class TextPart
    {
        public string Text { get; set; }
        public Layouts.ExportFont Font { get; set; }
        public Layouts.ExportColor Color { get; set; }

        internal TextPart()
        {
        }

        internal TextPart(Layouts.ExportFont defaultFont, Layouts.ExportColor defaultColor, XElement span)
        {
            // GetTokens overwrites this span-wide text with the single text node it was made for.
            this.Text = span.Value;

            XAttribute style = span.Attribute(XName.Get("style"));
            string fontFamily = null;
            double? fontSize = null;
            string color = null;
            bool? fontWeightBold = null;
            bool? fontStyle = null;
            bool? fontDecoration = null;
            if (style != null)
            {
                // For example, "font-size: 10pt; color:#f00" gives font-size mapped to "10pt" and
                // color mapped to "#f00". A declaration without a colon is kept with an empty
                // value.
                string[] tokenArray = style.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Splits the style attribute into property and value pairs, with names matched
                // case-insensitively. A property that appears twice keeps its last value.
                Dictionary<String, String> tokens =
                    new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
                foreach (string s in tokenArray)
                    tokens[s.IndexOf(':') == -1 ? s : s.Substring(0, s.IndexOf(':')).Trim()] = s.IndexOf(':') == -1 ? String.Empty : s.Substring(s.IndexOf(':') + 1).Trim();
                if (tokens.ContainsKey("font-family"))
                    fontFamily = RemoveQuotes(tokens["font-family"]);
                if (tokens.ContainsKey("font-size"))
                {
                    double fontSizeHolder;
                    // Parsing uses the invariant culture and accepts a "pt" suffix; a value such
                    // as "12px" fails, so the default size is kept.
                    string fontSizeText = tokens["font-size"];
                    if (fontSizeText.EndsWith("pt", StringComparison.OrdinalIgnoreCase))
                        fontSizeText = fontSizeText.Substring(0, fontSizeText.Length - 2).Trim();
                    if (double.TryParse(fontSizeText, NumberStyles.Float, CultureInfo.InvariantCulture, out fontSizeHolder))
                        fontSize = fontSizeHolder;
                }

                if (tokens.ContainsKey("color")) color = RemoveQuotes(tokens["color"]);
                // Only "bold", in any case, counts as bold; a value such as "700" sets bold to
                // false, overriding the default.
                if (tokens.ContainsKey("font-weight"))
                    fontWeightBold = String.Compare(tokens["font-weight"], "bold", StringComparison.OrdinalIgnoreCase) == 0;
                if (tokens.ContainsKey("font-style"))
                    fontStyle = String.Compare(tokens["font-style"], "italic", StringComparison.OrdinalIgnoreCase) == 0;
                if (tokens.ContainsKey("text-decoration"))
                    fontDecoration = String.Compare(tokens["text-decoration"], "underline", StringComparison.OrdinalIgnoreCase) == 0;
                

            }

            // Each property not set by the style falls back to the default font.
            this.Font = new Layouts.ExportFont()
            {
                Name = fontFamily ?? defaultFont.Name,
                Size = fontSize ?? defaultFont.Size,
                Bold = fontWeightBold ?? defaultFont.Bold,
                Italic = fontStyle ?? defaultFont.Italic,
                Underline = fontDecoration ?? defaultFont.Underline
            };
            this.Color = defaultColor;

            // A colour that ColorTranslator.FromHtml cannot read throws, and the default colour is
            // kept.
            if (!String.IsNullOrWhiteSpace(color))
            {
                try
                {
                    System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(color);
                    this.Color = new Layouts.ExportColor { A = c.A, R = c.R, G = c.G, B = c.B };
                }
                catch
                {
                    //Ignore Exception, as we use default color as fallback
                }
            }

        }

        /// <summary>
        /// Strips one pair of matching outer quotes: "'Arial'" becomes Arial, while "'Arial\"" is
        /// left as it is.
        /// </summary>
        internal static string RemoveQuotes(string token)
        {
            if (String.IsNullOrWhiteSpace(token)) return String.Empty;
            token = token.Trim();

            //You need at least 2 characters to make up a quote
            if (token.Length < 2) return token;

            if ((token.StartsWith("\"") || token.StartsWith("'")) && token[0] == token[token.Length - 1])
                token = token.Substring(1, token.Length - 2);

            return token;
        }

        /// <summary>
        /// Taken from the run's font; Regular when there is no font.
        /// </summary>
        public System.Drawing.FontStyle FontStyle
        {
            get
            {
                if (Font == null) return System.Drawing.FontStyle.Regular;
                else return Font.FontStyle;
            }
        }
    }
}
