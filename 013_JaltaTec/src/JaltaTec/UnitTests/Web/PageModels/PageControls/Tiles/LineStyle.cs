/*
 * Holds the expected look of one tile line for TileLine.AssertLineConfigurableStyle; HasNoText and
 * HasIcon decide whether text and icon are checked or their absence is asserted.
 */
using System.Drawing;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles
{
    public class LineStyle
    {
        public string FontFamily { get; set; }
        public string FontSize { get; set; }
        public string FontColor { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderlined { get; set; }
        public bool HasIcon { get; set; }
        public bool HasNoText { get; set; }
        public string IconSrc { get; set; }
        public Size IconSize { get; set; }

    }
}
