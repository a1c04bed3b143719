/*
 * Page model for one tile in a tiles layout, found as the tileIndex-th holder element under the
 * part. It asserts CSS on the tile container and, through TileLine objects, each line's text,
 * style, tooltip, icon and alignment. TileLines rebuilds the whole line array on every access, so
 * each per-line call reads the DOM again and then indexes by lineIndex; an index past the line
 * count throws. Assertion methods that return this can be chained.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    using System.Collections.Generic;
    using TorveNor.Utilities.FrameworkUnitTests;
    using TorveNor.Design.Flow.CoreSteps.Tile;
    using OpenQA.Selenium;
    using System.Drawing;
    using System.Linq;
    using JaltaTec.UnitTests.Web.Extenders;

    public class TilePageControl : TileProvider
    {
        #region fields

        /// <summary>
        /// Overrides the base container class, so the inherited TilePart lookup picks holder
        /// elements instead of "tile-part" elements.
        /// </summary>
        protected override string ContainerClass => "dp-tile-part__holder";

        #endregion

        public TilePageControl(IWebElement silverPart, BasePage page, int tileIndex = 0) : base(silverPart, page, tileIndex)
        {
        }

        #region properties

        /// <summary>
        /// Each line element is paired with its position in document order, which becomes the
        /// line's index.
        /// </summary>
        private TileLine[] TileLines => this.TilePart.FindElementsSafe(By.ClassName("dp-tile-part__line")).Select((x, i) => new TileLine(x, i, this)).ToArray();

        #endregion
        #region Actions

        /// <summary>
        /// This Method Asserts tile configurable Style
        /// </summary>
        /// <param name="backgroundColor">expected background color</param>
        /// <param name="borderColor">expected border color</param>
        /// <param name="borderRadius">expected border radius</param>
        /// <param name="borderWidth">expected border width</param>
        /// <returns></returns>
        public TilePageControl AssertConfigurableStyle(string backgroundColor,
                                                      string borderColor,
                                                      string borderRadius,
                                                      string borderWidth)
        {
            // All four checks target the holder element itself, not any of its lines.
            AssertCssValue(TilePart, "background-color", backgroundColor, "Fail: Background Color does not match");
            AssertCssValue(TilePart, "border-color", borderColor, "Fail: Border Color does not match");
            AssertCssValue(TilePart, "border-width", borderWidth, "Fail: Border Width does not match");
            AssertCssValue(TilePart, "border-radius", borderRadius, "Fail: Border Radius does not match");

            return this;
        }

        /// <summary>
        /// This Method Asserts Tile Line text
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="expectedText">Expected Text</param>
        /// <returns></returns>
        public TilePageControl AssertLineText(int lineIndex, string expectedText)
        {
            string actualText = TileLines[lineIndex].LineText;
            // Exact, case-sensitive comparison against the line text, which TileLine has already
            // trimmed.
            FrameworkUnitTestAssertion.Assert(actualText.Equals(expectedText), string.Format("Fail: Line with index:{0}, does not match, Expected: {1}, Actual: {2}", lineIndex, expectedText, actualText));

            return this;
        }

        /// <summary>
        /// This Method Gets Tile Line text
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <returns></returns>
        public string GetLineText(int lineIndex)
        {
            return TileLines[lineIndex].LineText;
        }

        /// <summary>
        /// This method asserts Tile Line Configurable Style
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="lineStyle">Line Style</param>
        /// <returns></returns>
        public TilePageControl AssertLineConfigurableStyle(int lineIndex, LineStyle lineStyle)
        {
            TileLines[lineIndex].AssertLineConfigurableStyle(lineStyle);

            return this;
        }

        /// <summary>
        /// This method asserts Tile Custom Style
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="CustomsStyles">CustomsStyles</param>
        /// <returns></returns>
        public TilePageControl AssertCustomStyle(int lineIndex, List<(string, string, StyleFor)> CustomsStyles)
        {
            // Each tuple is routed by its StyleFor. TileContainer checks the holder element,
            // LineContent checks the line's content element, and every other value goes to the
            // line's icon.
            foreach (var style in CustomsStyles)
            {
                if(style.Item3 == StyleFor.TileContainer)
                {
                    AssertCssValue(TilePart, style.Item1, style.Item2, string.Format("Fail: On LineIndex[{0}]", lineIndex));
                }
                else if (style.Item3 == StyleFor.LineContent)
                {
                    TileLines[lineIndex].AssertLineContentStyle(lineIndex, style);
                }
                else
                {
                    TileLines[lineIndex].AssertLineIconStyle(lineIndex, style);
                }
            }

            return this;
        }

        /// <summary>
        /// This Method Asserts Tile Line Text alignment
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <param name="hAlignment">Horizontal Alignment</param>
        public void AssertLineTextAlignment(int lineIndex, HorizontalAlignment hAlignment)
        {
            // Passes the holder element, so the line's text is measured against the whole tile and
            // not against its own line box.
            TileLines[lineIndex].AssertLineTextAlignment(TilePart, hAlignment);
        }

        /// <summary>
        /// This Method asserts whole Tile Content alignment
        /// </summary>
        /// <param name="hAlignment">Expected Horizontal Alignment</param>
        /// <param name="vAlignment">Expected Vertical Alignment</param>
        public void AssertTileContentAlignment(HorizontalAlignment hAlignment, VerticalAlignment vAlignment, int tilePartBorderSize = 10)
        {
            // Lines and the tile element are read once here, so every check in this call uses the
            // same set of line wrappers.
            var lines = TileLines;
            var tilePart = this.TilePart;

            //Horizontal Alignment
            tilePartBorderSize += 2;
            // The tolerance was widened by 2 just above, so the default of 10 accepts differences
            // from -12 to 12 in both the horizontal and vertical checks.
            foreach (var line in lines)
            {
                CheckHorizontalAlignment(hAlignment, tilePart, line, tilePartBorderSize);
            }

            //Vertical Alignment
            var tilePartLocation = tilePart.Location;

            double tilePartPosition = double.NaN;
            double lineLocation = double.NaN;
            double diff = double.NaN;

            switch (vAlignment)
            {
                case VerticalAlignment.Top:
                    int height = 0;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        var line = lines[i];
                        tilePartPosition = tilePartLocation.Y + height;
                        lineLocation = line.AlignmentInfo.Item1.Y;
                        diff = tilePartPosition - lineLocation;
                        FrameworkUnitTestAssertion.Assert(diff.IsBetween(-tilePartBorderSize, tilePartBorderSize), string.Format("Tile Content LineIndex: {0} Vertical Alignment not matching, Position Difference: {1}", i, diff));
                        // Only line heights are summed, so any gap between lines adds to the
                        // difference for every later line.
                        height += line.AlignmentInfo.Item2.Height;
                    }
                    break;
                // Compares the tile's vertical centre with the centre of the stacked lines,
                // measured from the first line's top. This needs at least one line. For example, a
                // tile at Y 100 and 200 high has centre 200; a first line at Y 170 with two
                // 30-pixel lines gives 170 + 30 = 200, a difference of 0.
                case VerticalAlignment.Middle:
                    var firstLocation = lines[0].AlignmentInfo.Item1;
                    var contentheight = 0;
                    foreach (var line in lines)
                    {
                        contentheight += line.AlignmentInfo.Item2.Height;
                    }
                    tilePartPosition = tilePartLocation.Y + tilePart.Size.Height / 2;
                    lineLocation = firstLocation.Y + contentheight / 2;
                    diff = tilePartPosition - lineLocation;
                    FrameworkUnitTestAssertion.Assert(diff.IsBetween(-tilePartBorderSize, tilePartBorderSize), string.Format("Tile Content Vertical Alignment not matching, Position Difference: {0}", diff));
                    break;
                // Walks from the last line upward. Each line's bottom must equal the tile bottom
                // minus the heights of the lines below it. For example, a tile at Y 100 and 200
                // high expects the last line's bottom at 300; if that line is 30 high, the line
                // above it must end at 270.
                case VerticalAlignment.Bottom:
                    height = 0;
                    for (int i = (lines.Length - 1); i >= 0; i--)
                    {
                        var line = lines[i];
                        tilePartPosition = tilePartLocation.Y + (tilePart.Size.Height - height);
                        lineLocation = line.AlignmentInfo.Item1.Y + line.AlignmentInfo.Item2.Height;
                        diff = tilePartPosition - lineLocation;
                        FrameworkUnitTestAssertion.Assert(diff.IsBetween(-tilePartBorderSize, tilePartBorderSize), string.Format("Tile Content LineIndex: {0} Vertical Alignment not matching, Position Difference: {1}", i, diff));
                        height += line.AlignmentInfo.Item2.Height;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This Method checks horizontal alignment of line and tile part
        /// </summary>
        /// <param name="hAlignment">Horizontal Alignment</param>
        /// <param name="tilePart">Tile Part</param>
        /// <param name="line">Line</param>
        /// <param name="tilePartBorderSize">Border Size</param>
        private void CheckHorizontalAlignment(HorizontalAlignment hAlignment, IWebElement tilePart, TileLine line, int tilePartBorderSize)
        {
            double tilePartPosition = double.NaN;
            double linePosition = double.NaN;

            var tilePartLocation = tilePart.Location;
            // Uses the whole line element's box, unlike TileLine.AssertLineTextAlignment, which
            // measures the text holder.
            var lineLocation = line.AlignmentInfo.Item1;

            switch (hAlignment)
            {
                case HorizontalAlignment.Left:
                    tilePartPosition = tilePartLocation.X;
                    linePosition = lineLocation.X;
                    break;
                case HorizontalAlignment.Center:
                    // Integer halving: a 300-wide tile and a 101-wide line compare X + 150 with
                    // the line's X + 50.
                    var tilePartCenter = tilePart.Size.Width / 2;
                    var lineCenter = line.AlignmentInfo.Item2.Width / 2;
                    tilePartPosition = tilePartLocation.X + tilePartCenter;
                    linePosition = lineLocation.X + lineCenter;
                    break;
                case HorizontalAlignment.Right:
                    tilePartPosition = tilePartLocation.X + tilePart.Size.Width;
                    linePosition = lineLocation.X + line.AlignmentInfo.Item2.Width;
                    break;
                default:
                    break;
            }

            // A positive difference means the tile's reference point lies to the right of the
            // line's.
            var diff = tilePartPosition - linePosition;
            FrameworkUnitTestAssertion.Assert(diff.IsBetween(-tilePartBorderSize, tilePartBorderSize), string.Format("Tile Content Horizontal Alignment not matching , Position Difference: {0}", diff));
        }

        /// <summary>
        /// This method check if line Text has Ellipsis
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <returns></returns>
        public bool HasEllipsis(int lineIndex) => TileLines[lineIndex].HasEllipsis();

        /// <summary>
        /// This method check if line Text has text wraping
        /// </summary>
        /// <param name="lineIndex">Line Index</param>
        /// <returns></returns>
        public bool HasTextWraping(int lineIndex) => TileLines[lineIndex].HasTextWraping();

        /// <summary>
        /// This Method check if line has tootip
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public bool HasTootip(int lineIndex, bool condition) => TileLines[lineIndex].HasTootip(condition);

        /// <summary>
        /// This Method check if line has icon source
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool HasIconSource(int lineIndex, string source, bool relative = true) => TileLines[lineIndex].HasIconSource(source, relative);

        #endregion
    }
}
