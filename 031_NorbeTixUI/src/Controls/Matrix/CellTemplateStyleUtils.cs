/*
 * Compares, creates, merges and clears the style settings of matrix cell templates. The static
 * Equals overloads compare two objects property by property, treat two nulls as equal, and stop at
 * the first difference; each NotEquals is simply their negation. GetDefaultTemplateStyle builds a
 * black, one-pixel, four-sided bordered baseline. MergeWidth and ResetToDefault are extension
 * methods that change current in place against another style. Both treat zero, false, null and the
 * Default* values as "unset": MergeWidth fills unset fields of current from style, and
 * ResetToDefault turns fields that match style back to unset.
 */
using System;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Matrix
{
    public static class CellTemplateStyleUtils
    {
        /// <summary>
        /// Compares every style property, including the nested label attributes, so two separately
        /// built styles with the same settings count as equal.
        /// </summary>
        public static bool Equals(CellTemplateStyle x, CellTemplateStyle y)
        {
            // The three null checks cover every null case, so the property reads below run only
            // when both arguments are non-null.
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null && y != null)
            {
                return false;
            }
            if (x != null && y == null)
            {
                return false;
            }

            // Properties are checked one at a time in a fixed order, and the first difference ends
            // the comparison with false.
            if (x.MarginLeft != y.MarginLeft)
            {
                return false;
            }
            if (x.MarginTop != y.MarginTop)
            {
                return false;
            }
            if (x.MarginRight != y.MarginRight)
            {
                return false;
            }
            if (x.MarginBottom != y.MarginBottom)
            {
                return false;
            }
            if (x.HasBorder != y.HasBorder)
            {
                return false;
            }
            if (x.BorderThickness != y.BorderThickness)
            {
                return false;
            }
            // Colors go through DesignerColorUtilities.AreEquals instead of the != operator used
            // for the plain values.
            if (!DesignerColorUtilities.AreEquals(x.Border, y.Border))
            {
                return false;
            }
            if (x.HasLeftBorder != y.HasLeftBorder)
            {
                return false;
            }
            if (x.HasTopBorder != y.HasTopBorder)
            {
                return false;
            }
            if (x.HasRightBorder != y.HasRightBorder)
            {
                return false;
            }
            if (x.HasBottomBorder != y.HasBottomBorder)
            {
                return false;
            }
            if (x.HasBackground != y.HasBackground)
            {
                return false;
            }
            if (!DesignerColorUtilities.AreEquals(x.Background, y.Background))
            {
                return false;
            }
            // Overload resolution picks the LabelAttributes overload here, so two styles whose
            // TextAttributes are both null still pass this check.
            if (NotEquals(x.TextAttributes, y.TextAttributes)) 
            {
                return false;
            }
            if (x.HorizontalAlignment != y.HorizontalAlignment)
            {
                return false;
            }
            if (x.VerticalAlignment != y.VerticalAlignment)
            {
                return false;
            }
            // Width is nullable, so two nulls compare equal, while null against 0 counts as a
            // difference.
            if (x.Width != y.Width)
            {
                return false;
            }
            if (x.WidthLengthType != y.WidthLengthType)
            {
                return false;
            }
            if (x.MinWidth != y.MinWidth)
            {
                return false;
            }
            if (x.Height != y.Height)
            {
                return false;
            }
            if (x.TextMaxChars != y.TextMaxChars)
            {
                return false;
            }
            if (x.TextWrapping != y.TextWrapping)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// As the negation of Equals, NotEquals(null, null) returns false.
        /// </summary>
        public static bool NotEquals(CellTemplateStyle x, CellTemplateStyle y)
        {
            return !Equals(x, y);
        }
        /// <summary>
        /// Same null handling as the style overload; it then compares font family, size, color and
        /// the bold, italic and underline flags.
        /// </summary>
        public static bool Equals(LabelAttributes x, LabelAttributes y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null && y != null)
            {
                return false;
            }
            if (x != null && y == null)
            {
                return false;
            }
            if (x.FontFamily != y.FontFamily)
            {
                return false;
            }
            if (x.FontSize != y.FontSize)
            {
                return false;
            }
            if (!DesignerColorUtilities.AreEquals(x.LabelColor, y.LabelColor))
            {
                return false;
            }
            if (x.IsBold != y.IsBold)
            {
                return false;
            }
            if (x.IsItalic != y.IsItalic)
            {
                return false;
            }
            if (x.IsUnderlined != y.IsUnderlined)
            {
                return false;
            }
            return true;
        }
        public static bool NotEquals(LabelAttributes x, LabelAttributes y)
        {
            return !Equals(x, y);
        }
        /// <summary>
        /// After the null checks, only Text decides equality; no other member of the template is
        /// compared.
        /// </summary>
        public static bool Equals(CellTextTemplate x, CellTextTemplate y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null && y != null)
            {
                return false;
            }
            if (x != null && y == null)
            {
                return false;
            }
            if (x.Text != y.Text)
            {
                return false;
            }
            return true;
        }
        public static bool NotEquals(CellTextTemplate x, CellTextTemplate y)
        {
            return !Equals(x, y);
        }
        /// <summary>
        /// default() of an enum is its zero value, and that value serves as the "unset" alignment
        /// in MergeWidth and ResetToDefault.
        /// </summary>
        private static TemplateVerticalAlignment DefaultVerticalAlignment => default(TemplateVerticalAlignment);
        private static TemplateHorizontalAlignment DefaultHorizontalAlignment => default(TemplateHorizontalAlignment);
        /// <summary>
        /// Public, unlike the other defaults, so callers can use the same "unset" width length
        /// type.
        /// </summary>
        public static LengthType DefaultLengthType { get { return LengthType.Auto; } }
        private static TextWrapping DefaultTextWrapping { get { return TextWrapping.NoWrap; } }
        /// <summary>
        /// Builds a new instance on each call, with empty label attributes, zero-valued alignments,
        /// a black border on all four sides and a thickness of 1. Properties not set here keep
        /// whatever the CellTemplateStyle constructor gives them.
        /// </summary>
        public static CellTemplateStyle GetDefaultTemplateStyle()
        {
            var result = new CellTemplateStyle();
            result.TextAttributes = new LabelAttributes();
            result.HorizontalAlignment = DefaultHorizontalAlignment;
            result.VerticalAlignment = DefaultVerticalAlignment;
            result.Border = System.Windows.Media.Colors.Black.ConvertToDesignerColor();
            result.HasLeftBorder = true;
            result.HasTopBorder = true;
            result.HasRightBorder = true;
            result.HasBottomBorder = true;
            result.BorderThickness = 1;
            return result;
        }
        
        /// <summary>
        /// Fills only the properties of current that are still unset, taking the values from style,
        /// and leaves every set value as it is. For example, MarginLeft 0 against style's 4 becomes
        /// 4, while 2 against 4 stays 2. A null current throws at the Equals call.
        /// </summary>
        public static void MergeWidth(this CellTemplateStyle current, CellTemplateStyle style)
        {
            if (style == null)
            {
                return;
            }
            // Because this uses instance-call syntax, it calls the Equals method on
            // CellTemplateStyle, not the static overload declared in this class.
            if (current.Equals(style))
            {
                return;
            }
            if (current.MarginLeft == 0 && style.MarginLeft != 0)
            {
                current.MarginLeft = style.MarginLeft;
            }
            if (current.MarginTop == 0 && style.MarginTop != 0)
            {
                current.MarginTop = style.MarginTop;
            }
            if (current.MarginRight == 0 && style.MarginRight != 0)
            {
                current.MarginRight = style.MarginRight;
            }
            if (current.MarginBottom == 0 && style.MarginBottom != 0)
            {
                current.MarginBottom = style.MarginBottom;
            }
            if (!current.HasBorder && style.HasBorder)
            {
                current.HasBorder = style.HasBorder;
            }
            if (current.BorderThickness == 0 && style.BorderThickness != 0)
            {
                current.BorderThickness = style.BorderThickness;
            }
            if (current.Border == null && style.Border != null)
            {
                current.Border = style.Border;
            }
            // The side flags merge the other way: a side that is on in current is turned off when
            // style has it off. A side therefore stays on only when both styles have it on, and a
            // side that is off is never turned back on.
            if (current.HasLeftBorder && !style.HasLeftBorder)
            {
                current.HasLeftBorder = style.HasLeftBorder;
            }
            if (current.HasTopBorder && !style.HasTopBorder)
            {
                current.HasTopBorder = style.HasTopBorder;
            }
            if (current.HasRightBorder && !style.HasRightBorder)
            {
                current.HasRightBorder = style.HasRightBorder;
            }
            if (current.HasBottomBorder && !style.HasBottomBorder)
            {
                current.HasBottomBorder = style.HasBottomBorder;
            }
            if (!current.HasBackground && style.HasBackground)
            {
                current.HasBackground = style.HasBackground;
            }
            if (current.Background == null && style.Background != null)
            {
                current.Background = style.Background;
            }
            // TextAttributes is taken as a whole only when current has none. A current that
            // already has attributes keeps all of them, even if some differ from style's.
            if (current.TextAttributes == null && style.TextAttributes != null)
            {
                current.TextAttributes = style.TextAttributes;
            } 
            // An alignment equal to the enum's zero value counts as unset. So a style that
            // deliberately picks that value is overwritten by a non-default alignment from style.
            if (current.HorizontalAlignment == DefaultHorizontalAlignment && style.HorizontalAlignment != DefaultHorizontalAlignment)
            {
                current.HorizontalAlignment = style.HorizontalAlignment;
            }
            if (current.VerticalAlignment == DefaultVerticalAlignment && style.VerticalAlignment != DefaultVerticalAlignment)
            {
                current.VerticalAlignment = style.VerticalAlignment;
            }
            // The nullable sizes are copied only when current has no value. A value of 0 counts as
            // set and is kept.
            if (!current.Width.HasValue && style.Width.HasValue)
            {
                current.Width = style.Width;
            }
            if (current.WidthLengthType == DefaultLengthType && style.WidthLengthType != DefaultLengthType)
            {
                current.WidthLengthType = style.WidthLengthType;
            }
            if (!current.MinWidth.HasValue && style.MinWidth.HasValue)
            {
                current.MinWidth = style.MinWidth;
            }
            if (!current.Height.HasValue && style.Height.HasValue)
            {
                current.Height = style.Height;
            }
            if (!current.TextMaxChars.HasValue && style.TextMaxChars.HasValue)
            {
                current.TextMaxChars = style.TextMaxChars;
            }
            // NoWrap counts as unset, so any other wrapping mode in style replaces it.
            if (current.TextWrapping == DefaultTextWrapping && style.TextWrapping != DefaultTextWrapping)
            {
                current.TextWrapping = style.TextWrapping;
            }
        }
        /// <summary>
        /// Turns back to unset every property of current whose value matches style, keeping only
        /// the settings that differ from it. If style is null, nothing changes, and a null current
        /// throws at the Equals call.
        /// </summary>
        public static void ResetToDefault(this CellTemplateStyle current, CellTemplateStyle style)
        {
            if (style == null)
            {
                return;
            }
            // This check uses the instance Equals of CellTemplateStyle, like the one in
            // MergeWidth. If it succeeds, the block clears current in one step and returns.
            if (current.Equals(style))
            {
                current.MarginLeft = current.MarginTop = current.MarginRight = current.MarginBottom = 0;
                // Unset here means false for every border side. That differs from
                // GetDefaultTemplateStyle, which turns all four sides on.
                current.HasBorder = current.HasLeftBorder = current.HasTopBorder = current.HasRightBorder = current.HasBottomBorder = current.HasBackground = false;
                current.BorderThickness = 0;
                current.Border = current.Background = null; 
                current.TextAttributes = null;
                current.HorizontalAlignment = DefaultHorizontalAlignment;
                current.VerticalAlignment = DefaultVerticalAlignment;
                // This branch sets Width and Height to null but leaves MinWidth unchanged.
                current.Width = current.Height = null;
                current.WidthLengthType = DefaultLengthType;
                current.TextMaxChars = null;
                current.TextWrapping = DefaultTextWrapping;
                return;
            }
            // Each property is tested on its own. For example, MarginLeft 4 against style's 4
            // becomes 0, while 6 against 4 stays 6.
            if (current.MarginLeft == style.MarginLeft)
            {
                current.MarginLeft = 0;
            }
            if (current.MarginTop == style.MarginTop)
            {
                current.MarginTop = 0;
            }
            if (current.MarginRight == style.MarginRight)
            {
                current.MarginRight = 0;
            }
            if (current.MarginBottom == style.MarginBottom)
            {
                current.MarginBottom = 0;
            }
            // A flag that is false in both styles also matches, and setting it to false leaves it
            // unchanged.
            if (current.HasBorder == style.HasBorder)
            {
                current.HasBorder = false;
            }
            if (current.BorderThickness == style.BorderThickness)
            {
                current.BorderThickness = 0;
            }
            if (current.HasLeftBorder == style.HasLeftBorder)
            {
                current.HasLeftBorder = false;
            }
            if (current.HasTopBorder == style.HasTopBorder)
            {
                current.HasTopBorder = false;
            }
            if (current.HasRightBorder == style.HasRightBorder)
            {
                current.HasRightBorder = false;
            }
            if (current.HasBottomBorder == style.HasBottomBorder)
            {
                current.HasBottomBorder = false;
            }
            // A border color that matches is set to null, meaning no color, and two null colors
            // are checked through the same helper.
            if (DesignerColorUtilities.AreEquals(current.Border, style.Border))
            {
                current.Border = null;
            }
            if (current.HasBackground == style.HasBackground)
            {
                current.HasBackground = false;
            }
            if (DesignerColorUtilities.AreEquals(current.Background, style.Background))
            {
                current.Background = null;
            }
            // This resolves to the LabelAttributes overload, so the attributes are cleared only
            // when all six of their properties match, not when just some of them do.
            if (Equals(current.TextAttributes, style.TextAttributes))
            {
                current.TextAttributes = null;
            }
            // A matching alignment goes back to the enum's zero value. That is the value
            // MergeWidth treats as unset.
            if (current.HorizontalAlignment == style.HorizontalAlignment)
            {
                current.HorizontalAlignment = DefaultHorizontalAlignment;
            }
            if (current.VerticalAlignment == style.VerticalAlignment)
            {
                current.VerticalAlignment = DefaultVerticalAlignment;
            }
            // Lifted nullable comparison: two nulls match and stay null, while 0 against null does
            // not match, so the 0 is kept.
            if (current.Width == style.Width)
            {
                current.Width = null;
            }
            // A matching length type goes back to Auto, the same value MergeWidth treats as unset.
            if (current.WidthLengthType == style.WidthLengthType)
            {
                current.WidthLengthType = DefaultLengthType;
            }
            if (current.MinWidth == style.MinWidth)
            {
                current.MinWidth = null;
            }
            if (current.Height == style.Height)
            {
                current.Height = null;
            }
            if (current.TextMaxChars == style.TextMaxChars)
            {
                current.TextMaxChars = null;
            }
            // A matching wrapping mode goes back to NoWrap, so the last property follows the same
            // rule as the others.
            if (current.TextWrapping == style.TextWrapping)
            {
                current.TextWrapping = DefaultTextWrapping;
            }
        }
    }
}
