/*
 * Compares cell template styles, label attributes and text templates field by field, and merges or
 * strips one style against another. The static Equals overloads treat two nulls as equal and one
 * null as unequal, then return false at the first differing field. The CellTemplateStyle overload
 * hands text attributes to the LabelAttributes overload and colors to
 * DesignerColorUtilities.AreEquals. The three Default properties mark alignment and wrapping as
 * unset, alongside zero margins, false flags and null references. MergeWidth uses these unset
 * values to fill gaps in a style from another, and ResetToDefault uses them to clear what a style
 * shares with a reference style.
 */
using TorveNor.Design.Flow.Mapping.InputImplementations;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Matrix.Layout;
using TorveNor.Utilities;
using System;
using System.Net.NetworkInformation;
using NorbeTix.UI.Utilities;
using System.ComponentModel.DataAnnotations;
using TorveNor.ServiceLayer.Model;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public static class CellTemplateStyleUtils
    {
        /// <summary>
        /// Margins, flags, alignments, Width, Height, TextMaxChars and TextWrapping are compared
        /// with ==, so nullable sizes match only when both are null or both hold the same value.
        /// </summary>
        public static bool Equals(CellTemplateStyle x, CellTemplateStyle y)
        {
            if (x == null && y == null) 
                return true;
            if (x == null && y != null)
                return false;
            if (x != null && y == null)
                return false;
            if (x.MarginLeft != y.MarginLeft)
                return false;
            if (x.MarginTop != y.MarginTop)
                return false;
            if (x.MarginRight != y.MarginRight)
                return false;
            if (x.MarginBottom != y.MarginBottom)
                return false;
            if (x.HasBorder != y.HasBorder)
                return false;
            if (!DesignerColorUtilities.AreEquals(x.Border, y.Border))
                return false;
            if (x.HasBackground != y.HasBackground)
                return false;
            if (!DesignerColorUtilities.AreEquals(x.Background, y.Background))
                return false;
            // Resolves to the LabelAttributes overload, so two null TextAttributes count as equal.
            if (NotEquals(x.TextAttributes, y.TextAttributes))
                return false;
            if (x.HorizontalAlignment != y.HorizontalAlignment)
                return false;
            if (x.VerticalAlignment != y.VerticalAlignment)
                return false;
            if (x.Width != y.Width)
                return false;
            if (x.Height != y.Height)
                return false;
            if (x.TextMaxChars != y.TextMaxChars)
                return false;
            if (x.TextWrapping != y.TextWrapping)
                return false;
            return true;
        }

        public static bool NotEquals(CellTemplateStyle x, CellTemplateStyle y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Same null rules as the style overload. Font family and size use ==, label color goes
        /// through DesignerColorUtilities.AreEquals, and the three emphasis flags are compared
        /// last.
        /// </summary>
        public static bool Equals(LabelAttributes x, LabelAttributes y)
        {
            if (x == null && y == null) return true;

            if (x == null && y != null) return false;

            if (x != null && y == null) return false;

            if (x.FontFamily != y.FontFamily) return false;

            if (x.FontSize != y.FontSize) return false;

            if (!DesignerColorUtilities.AreEquals(x.LabelColor, y.LabelColor)) return false;

            if (x.IsBold != y.IsBold) return false;

            if (x.IsItalic != y.IsItalic) return false;

            if (x.IsUnderlined != y.IsUnderlined) return false;
            return true;
        }

        public static bool NotEquals(LabelAttributes x, LabelAttributes y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Only Text takes part, compared with string ==, so templates with equal Text are equal
        /// whatever else they hold.
        /// </summary>
        public static bool Equals(CellTextTemplate x, CellTextTemplate y)
        {
            if (x == null && y == null) 
                return true;
            if (x == null && y != null)
                return false;
            if (x != null && y == null)
                return false;
            if (x.Text != y.Text)
                return false;
            return true;
        }

        public static bool NotEquals(CellTextTemplate x, CellTextTemplate y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// These values mark an alignment or wrapping as unset for MergeWidth and ResetToDefault.
        /// Changing one changes which values those methods overwrite or restore.
        /// </summary>
        static TemplateVerticalAlignment DefaultVerticalAlignment => TemplateVerticalAlignment.Center;
        static TemplateHorizontalAlignment DefaultHorizontalAlignment => TemplateHorizontalAlignment.Center;
        static TorveNor.Design.Report.TextWrapping DefaultTextWrapping => TorveNor.Design.Report.TextWrapping.NoWrap;

        /// <summary>
        /// Sets both alignments to Center and gives an empty LabelAttributes. Margins, flags,
        /// colors, sizes and TextWrapping keep whatever CellTemplateStyle initializes them to.
        /// </summary>
        public static CellTemplateStyle GetDefaultTemplateStyle()
        {
            return new CellTemplateStyle
            {
                TextAttributes = new LabelAttributes(),
                HorizontalAlignment = DefaultHorizontalAlignment,
                VerticalAlignment = DefaultVerticalAlignment
            };
        }

        /// <summary>
        /// Copies a value from style into current only where current still holds its unset value
        /// (0, false, null or the default alignment/wrapping) and style does not, so set values in
        /// current are kept. Example: current.MarginLeft 0 and style.MarginLeft 5 gives 5, while
        /// current.MarginLeft 3 stays 3. A current alignment explicitly set to Center looks unset
        /// and is taken from style.
        /// </summary>
        public static void MergeWidth(this CellTemplateStyle current, CellTemplateStyle style)
        {
            // A null style leaves current untouched. A null current throws on the next line's
            // instance call.
            if (style == null) return;
            // This one-argument call binds to CellTemplateStyle's instance Equals, not to the
            // static two-argument overloads in this class.
            if (current.Equals(style)) return;
            if (current.MarginLeft == 0 && style.MarginLeft != 0) current.MarginLeft = style.MarginLeft;
            if (current.MarginTop == 0 && style.MarginTop != 0) current.MarginTop = style.MarginTop;
            if (current.MarginRight == 0 && style.MarginRight != 0) current.MarginRight = style.MarginRight;
            if (current.MarginBottom == 0 && style.MarginBottom != 0) current.MarginBottom = style.MarginBottom;
            if (!current.HasBorder && style.HasBorder) current.HasBorder = style.HasBorder;
            if (current.Border == null && style.Border != null) current.Border = style.Border;
            if (!current.HasBackground && style.HasBackground) current.HasBackground = style.HasBackground;
            if (current.Background == null && style.Background != null) current.Background = style.Background;
            if (current.TextAttributes == null && style.TextAttributes != null) current.TextAttributes = style.TextAttributes;
            if (current.HorizontalAlignment == DefaultHorizontalAlignment && style.HorizontalAlignment != DefaultHorizontalAlignment) current.HorizontalAlignment = style.HorizontalAlignment;
            if (current.VerticalAlignment == DefaultVerticalAlignment && style.VerticalAlignment != DefaultVerticalAlignment) current.VerticalAlignment = style.VerticalAlignment;
            if (!current.Width.HasValue && style.Width.HasValue) current.Width = style.Width;
            if (!current.Height.HasValue && style.Height.HasValue) current.Height = style.Height;
            if (!current.TextMaxChars.HasValue && style.TextMaxChars.HasValue) current.TextMaxChars = style.TextMaxChars;
            if (current.TextWrapping == DefaultTextWrapping && style.TextWrapping != DefaultTextWrapping) current.TextWrapping = style.TextWrapping;
        }

        /// <summary>
        /// Strips from current whatever it shares with style, returning those fields to their unset
        /// values. Fields that differ keep current's value.
        /// </summary>
        public static void ResetToDefault(this CellTemplateStyle current, CellTemplateStyle style)
        {
            if (style == null) return;
            // When current.Equals(style) holds, every field is reset unconditionally. The else
            // branch clears only fields that match.
            if (current.Equals(style))
            {
                current.MarginLeft = current.MarginTop = current.MarginRight = current.MarginBottom = 0;
                current.HasBorder = current.HasBackground = false;
                current.Border = current.Background = null;
                current.TextAttributes = null;
                current.HorizontalAlignment = DefaultHorizontalAlignment;
                current.VerticalAlignment = DefaultVerticalAlignment;
                current.Width = null;
                current.Height = null;
                current.TextMaxChars = null;
                current.TextWrapping = DefaultTextWrapping;
            }
            else 
            {
                // Example: current.MarginTop 4 against style.MarginTop 4 becomes 0, and against 6
                // it stays 4. Equal flags become false, so two true HasBorder values clear the
                // border flag.
                if (current.MarginLeft == style.MarginLeft) current.MarginLeft = 0;
                if (current.MarginTop == style.MarginTop) current.MarginTop = 0;
                if (current.MarginRight == style.MarginRight) current.MarginRight = 0;
                if (current.MarginBottom == style.MarginBottom) current.MarginBottom = 0;
                if (current.HasBorder == style.HasBorder) current.HasBorder = false;
                if (DesignerColorUtilities.AreEquals(current.Border, style.Border)) current.Border = null;
                if (current.HasBackground == style.HasBackground) current.HasBackground = false;
                if (DesignerColorUtilities.AreEquals(current.Background, style.Background)) current.Background = null;
                // Unqualified Equals here resolves to the LabelAttributes overload, so two null
                // attribute sets compare equal and the assignment changes nothing.
                if (Equals(current.TextAttributes, style.TextAttributes)) current.TextAttributes = null;
                if (current.HorizontalAlignment == style.HorizontalAlignment) current.HorizontalAlignment = DefaultHorizontalAlignment;
                if (current.VerticalAlignment == style.VerticalAlignment) current.VerticalAlignment = DefaultVerticalAlignment;
                // Nullable comparison: two nulls are equal and a null against a value is not, so a
                // current Width of 120 against a null style Width is kept.
                if (current.Width == style.Width) current.Width = null;
                if (current.Height == style.Height) current.Height = null;
                if (current.TextMaxChars == style.TextMaxChars) current.TextMaxChars = null;
                if (current.TextWrapping == style.TextWrapping) current.TextWrapping = DefaultTextWrapping;
            }
        }
    }
}
