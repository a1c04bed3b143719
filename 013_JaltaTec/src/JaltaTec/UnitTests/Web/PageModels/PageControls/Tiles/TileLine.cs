/*
 * Models one line of a tile for UI tests. It finds the line's content element, text holder and
 * icon under the line element, and checks their text, CSS styling, tooltip, icon source and size,
 * and horizontal position against the tile. Every element property runs its lookup again on each
 * read, so values follow the live page. TilePageControl creates one per line element and passes
 * its position, which only labels failure messages.
 */
using TorveNor.Design.Flow.CoreSteps.Tile;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class TileLine : BasePage
    {
        #region constructor

        /// <summary>
        /// Initialize new object of Tile Line
        /// </summary>
        /// <param name="linePart">Line Part</param>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="page">Page</param>
        public TileLine(IWebElement linePart, int lineIndex, BasePage page) : base(page)
        {
            LinePart = linePart;
            this.lineIndex = lineIndex;
        }

        #endregion

        #region fields

        /// <summary>
        /// Position of this line among the tile's lines; used only in assertion messages.
        /// </summary>
        private readonly int lineIndex;
        private IWebElement LinePart { get; set; }

        #endregion

        /// <summary>
        /// Location and size of the whole line element, used by TilePageControl for its alignment
        /// checks: Item1 is the top-left point and Item2 the size.
        /// </summary>
        public (Point, Size) AlignmentInfo => new(LinePart.Location, LinePart.Size);

        #region properties

        private IWebElement LineContent => LinePart.FindElementSafe(By.ClassName("dp-tile-part__line-content"));

        private IWebElement LineIcon => LinePart.FindElementSafe(By.TagName("Img"));

        /// <summary>
        /// Searched inside LineContent, not the line itself, so reading it depends on the content
        /// element being found first.
        /// </summary>
        private IWebElement LineTextHolder => LineContent.FindElementSafe(By.ClassName("dp-tile-part__line-text"));

        /// <summary>
        /// This Property provides line text
        /// </summary>
        public string LineText => LineTextHolder.Text.Trim();

        /// <summary>
        /// This method checks whether line text is cut with ellipsis
        /// </summary>
        /// <returns></returns>
        public bool HasEllipsis()
        {
            // All three computed values must match exactly. This tells only that the style
            // truncates with an ellipsis, not that the current text actually overflows.
            bool hasEllipsis = false;
            string whiteSpace = LineTextHolder.GetCssValue("white-space");
            string overflow = LineTextHolder.GetCssValue("overflow");
            string textOverflow = LineTextHolder.GetCssValue("text-overflow");
            if (whiteSpace == "nowrap" && overflow == "hidden" && textOverflow == "ellipsis")
            {
                hasEllipsis = true;
            }
            return hasEllipsis;
        }

        /// <summary>
        /// This method checks whether line text wraps
        /// </summary>
        /// <returns></returns>
        public bool HasTextWraping()
        {
            // Only the computed value "normal" counts; any other white-space value returns false.
            return LineTextHolder.GetCssValue("white-space") == "normal";
        }

        /// <summary>
        /// This method checks whether line tooltip matches line text as expected
        /// </summary>
        /// <param name="condition">expected result of the comparison</param>
        /// <returns></returns>
        public bool HasTootip(bool condition)
        {
            // The tooltip is the line element's title attribute, trimmed and compared with the
            // trimmed line text. The result is true when that equality equals condition, so
            // passing false checks that the tooltip differs from the text.
            string title = LinePart.GetAttribute("title");
            return (title.Trim() == LineText) == condition;
        }

        /// <summary>
        /// This method asserts Tile Line Style
        /// </summary>
        /// <param name="lineStyle">Line Style</param>
        public void AssertLineConfigurableStyle(LineStyle lineStyle)
        {
            // Text checks read the content element's CSS. The italic, bold and underline flags are
            // turned into the values compared: bold as "700", normal weight as "400", italic as
            // "italic" and underline as "underline".
            if(!lineStyle.HasNoText)
            {
                AssertCssValue(LineContent, "color", lineStyle.FontColor, string.Format("Fail: LineIndex[{0}]: Font Color does not match", lineIndex));
                FrameworkUnitTestAssertion.Assert(HasFontFamily(LineContent, lineStyle.FontFamily), string.Format("Fail: LineIndex[{0}]: Font-Family does not match", lineIndex));
                AssertCssValue(LineContent, "font-size", lineStyle.FontSize, string.Format("Fail: LineIndex[{0}]: Font Size does not match", lineIndex));
                AssertCssValue(LineContent, "font-style", lineStyle.IsItalic ? "italic" : "normal", string.Format("Fail: LineIndex[{0}]: Font Color does not match", lineIndex));
                AssertCssValue(LineContent, "font-weight", lineStyle.IsBold ? "700" : "400", string.Format("Fail: LineIndex[{0}]: Font Color does not match", lineIndex));
                AssertCssValue(LineContent, "text-decoration", lineStyle.IsUnderlined ? "underline" : "none", string.Format("Fail: LineIndex[{0}]: Text Decoration does not match", lineIndex));
            }
            else
            {
                // With HasNoText, the assertion expects the content lookup to give null, meaning
                // the line renders no content element.
                FrameworkUnitTestAssertion.Assert(LineContent == null, string.Format("Fail: LineIndex[{0}]: Expected to have no text", lineIndex));
            }

            if (lineStyle.HasIcon)
            {
                // The icon source is checked as relative by default. The size must equal IconSize
                // exactly in both height and width, with no tolerance.
                FrameworkUnitTestAssertion.Assert(HasIconSource(lineStyle.IconSrc), string.Format("Fail: LineIndex[{0}]: Line Icon source does not match", lineIndex));
                FrameworkUnitTestAssertion.Assert(LineIcon.Size == lineStyle.IconSize, string.Format("Fail: LineIndex[{0}]: Line Icon size does not match, ", lineIndex) +
                                                                                       string.Format("Expected: H{0} X W{1}, Actual:  H{2} X W{3}", lineStyle.IconSize.Height, lineStyle.IconSize.Width,
                                                                                                                                                   LineIcon.Size.Height, LineIcon.Size.Width));

            }
            else
            {
                // Without HasIcon, the assertion expects the icon lookup to give null.
                FrameworkUnitTestAssertion.Assert(LineIcon == null, string.Format("Fail: LineIndex[{0}]: Expected to have no icon", lineIndex));
            }
        }

        /// <summary>
        /// This method checks whether line icon has source or not
        /// </summary>
        /// <param name="source">icon source</param>
        /// <returns></returns>
        public bool HasIconSource(string source, bool relative = true)
        {
            return LineIcon.HasSource(source, relative);
        }

        /// <summary>
        /// This Method asserts Tile Line Icon 
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="style">Style</param>
        public void AssertLineIconStyle(int lineIndex, (string, string, StyleFor) style)
        {
            // Item1 is the CSS property name and Item2 its expected value. The StyleFor part is
            // not read here, because the caller has already sent this style to the icon.
            AssertCssValue(LineIcon, style.Item1, style.Item2, string.Format("Fail: On LineIndex[{0}]", lineIndex));
        }

        /// <summary>
        /// This Method asserts Tile Line Content
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="style">Style</param>
        public void AssertLineContentStyle(int lineIndex, (string, string, StyleFor) style)
        {
            // Same tuple layout as the icon check; here the property is read from the content
            // element.
            AssertCssValue(LineContent, style.Item1, style.Item2, string.Format("Fail: On LineIndex[{0}]", lineIndex));
        }

        /// <summary>
        /// This method asserts Line text alignment
        /// </summary>
        /// <param name="tilePart">Tile Part</param>
        /// <param name="hAlignment">Horizontal Alignment</param>
        public void AssertLineTextAlignment(IWebElement tilePart, HorizontalAlignment hAlignment)
        {
            // Both positions start as NaN and keep that value for any alignment outside the three
            // cases below.
            double tilePartPosition = double.NaN;
            double lineTextPosition = double.NaN;

            var lineText = LineTextHolder;
            var tilePartX = tilePart.Location.X;
            var lineTextX = lineText.Location.X;

            switch (hAlignment)
            {
                case HorizontalAlignment.Left:
                    tilePartPosition = tilePartX;
                    lineTextPosition = lineTextX;
                    break;
                case HorizontalAlignment.Center:
                    // Widths are halved with integer division before being stored as double, so a
                    // 201-pixel-wide tile gives a centre offset of 100.
                    double tilePartCenter = tilePart.Size.Width / 2;
                    double lineTextWidth = lineText.Size.Width / 2;
                    tilePartPosition = tilePartX + tilePartCenter;
                    lineTextPosition = lineTextX + lineTextWidth;
                    break;
                case HorizontalAlignment.Right:
                    tilePartPosition = tilePartX + tilePart.Size.Width;
                    lineTextPosition = lineTextX + lineText.Size.Width;
                    break;
                default:
                    break;
            }

            // The tolerance is 10 pixels plus the icon width when an icon is found. For example, a
            // 24-pixel icon allows differences from -34 to 34, and with no icon the range is -10
            // to 10.
            var icnBorderSize = 10 + (LineIcon?.Size.Width ?? 0);
            // Tile point minus text point. For left alignment, a tile at X 100 and text at X 108
            // give -8, which passes when there is no icon.
            var diff = tilePartPosition - lineTextPosition;
            FrameworkUnitTestAssertion.Assert(diff.IsBetween(-icnBorderSize, icnBorderSize), string.Format("Tile Content Horizontal Alignment not matching , Position Difference: {0}", diff));
        }
        #endregion
    }
}
