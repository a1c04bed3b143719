/*
 * Compares and combines cell template styles for the table template pages. The static Equals
 * overloads compare CellTemplateStyle, LabelAttributes and CellTextTemplate member by member,
 * treating two nulls as equal and one null as unequal, and each NotEquals negates its pair. The
 * style comparison uses DesignerColorUtilities.AreEquals for colors and the LabelAttributes
 * overload for text attributes. MergeWidth fills members of the current style that are still unset
 * from another style, and ResetToDefault returns members that match another style to zero, false,
 * null or the zero enum value used as the default.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public static class CellTemplateStyleUtils
    {
        /// <summary>
        /// Stops at the first differing member, so any one difference makes the result false,
        /// checking margins, border and background, text attributes, alignments, size, maximum
        /// characters and wrapping in that order.
        /// </summary>
        public static bool Equals(CellTemplateStyle x, CellTemplateStyle y)
        {
            // The null cases come first so that the member checks below never dereference a null
            // argument.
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

            if (!DesignerColorUtilities.AreEquals(x.Border, y.Border))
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

            // Resolves to the LabelAttributes overload below, so two styles whose attributes are
            // both null still match here.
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

            // Width and Height are nullable, and the lifted != treats two nulls as equal and a
            // null against any number as different.
            if (x.Width != y.Width)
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

        public static bool NotEquals(CellTemplateStyle x, CellTemplateStyle y)
        {
            return !Equals(x, y);
        }

        /// <summary>
        /// Text attributes match only when font family, font size, label color and all three style
        /// flags agree.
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
        /// Only the Text member decides whether two text templates are equal.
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
        /// Each default is the zero value of its enum, which MergeWidth and ResetToDefault treat as
        /// unset.
        /// </summary>
        private static TemplateVerticalAlignment DefaultVerticalAlignment => default(TemplateVerticalAlignment);

        private static TemplateHorizontalAlignment DefaultHorizontalAlignment => default(TemplateHorizontalAlignment);

        private static TextWrapping DefaultTextWrapping => default(TextWrapping);

        /// <summary>
        /// Builds a style with a fresh LabelAttributes and zero-valued alignments; every other
        /// member keeps whatever CellTemplateStyle initializes it to.
        /// </summary>
        public static CellTemplateStyle GetDefaultTemplateStyle()
        {
            return new CellTemplateStyle()
            {
                TextAttributes = new LabelAttributes(),
                HorizontalAlignment = DefaultHorizontalAlignment,
                VerticalAlignment = DefaultVerticalAlignment
            };
        }

        /// <summary>
        /// Fills gaps in current from style. A member is taken from style only when current still
        /// holds its unset value (0, false, null, no value or the default enum) and style does not,
        /// so values already set on current always win. For example, current.MarginLeft 0 with
        /// style.MarginLeft 5 gives 5, while current.MarginLeft 3 stays 3. A null style leaves
        /// current unchanged.
        /// </summary>
        public static void MergeWidth(this CellTemplateStyle current, CellTemplateStyle style)
        {
            if (style == null)
            {
                return;
            }

            // current.Equals here is the instance Equals of CellTemplateStyle, not the static
            // overload above, because static methods cannot be called through an instance.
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

            // The flags only move from false to true, so a merge never turns off a flag that
            // current already has set.
            if (!current.HasBorder && style.HasBorder)
            {
                current.HasBorder = style.HasBorder;
            }

            if (current.Border == null && style.Border != null)
            {
                current.Border = style.Border;
            }

            if (!current.HasBackground && style.HasBackground)
            {
                current.HasBackground = style.HasBackground;
            }

            if (current.Background == null && style.Background != null)
            {
                current.Background = style.Background;
            }

            // TextAttributes is taken whole when current has none, and attributes present on both
            // sides are not merged member by member.
            if (current.TextAttributes == null && style.TextAttributes != null)
            {
                current.TextAttributes = style.TextAttributes;
            }

            if (current.HorizontalAlignment == DefaultHorizontalAlignment && style.HorizontalAlignment != DefaultHorizontalAlignment)
            {
                current.HorizontalAlignment = style.HorizontalAlignment;
            }

            if (current.VerticalAlignment == DefaultVerticalAlignment && style.VerticalAlignment != DefaultVerticalAlignment)
            {
                current.VerticalAlignment = style.VerticalAlignment;
            }

            if (!current.Width.HasValue && style.Width.HasValue)
            {
                current.Width = style.Width;
            }

            if (!current.Height.HasValue && style.Height.HasValue)
            {
                current.Height = style.Height;
            }

            if (!current.TextMaxChars.HasValue && style.TextMaxChars.HasValue)
            {
                current.TextMaxChars = style.TextMaxChars;
            }

            if (current.TextWrapping == DefaultTextWrapping && style.TextWrapping != DefaultTextWrapping)
            {
                current.TextWrapping = style.TextWrapping;
            }
        }

        /// <summary>
        /// Strips from current every member whose value equals the one in style and returns it to
        /// its unset value, so current keeps only what differs from style. For example,
        /// current.MarginLeft 4 against style.MarginLeft 4 becomes 0, but against 6 it stays 4. A
        /// null style leaves current unchanged.
        /// </summary>
        public static void ResetToDefault(this CellTemplateStyle current, CellTemplateStyle style)
        {
            if (style == null) {
                return;
            }

            // When the instance Equals reports a match, every member is cleared at once, and
            // TextAttributes becomes null rather than an empty LabelAttributes.
            if (current.Equals(style))
            {
                current.MarginLeft = current.MarginTop = current.MarginRight = current.MarginBottom = 0;
                current.HasBorder = current.HasBackground = false;
                current.Border = current.Background = null;
                current.TextAttributes = null;
                current.HorizontalAlignment = DefaultHorizontalAlignment;
                current.VerticalAlignment = DefaultVerticalAlignment;
                current.Width = current.Height = null;
                current.TextMaxChars = null;
                current.TextWrapping = DefaultTextWrapping;
                return;
            }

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

            // Matching flags are cleared whether both are true or both are false, so the result is
            // false either way.
            if (current.HasBorder == style.HasBorder)
            {
                current.HasBorder = false;
            }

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

            // Uses the LabelAttributes overload, so attributes that are equal by value are cleared
            // even when they are different objects.
            if (Equals(current.TextAttributes, style.TextAttributes))
            {
                current.TextAttributes = null;
            }

            if (current.HorizontalAlignment == style.HorizontalAlignment)
            {
                current.HorizontalAlignment = DefaultHorizontalAlignment;
            }

            if (current.VerticalAlignment == style.VerticalAlignment)
            {
                current.VerticalAlignment = DefaultVerticalAlignment;
            }

            // The lifted == counts null on both sides as a match, and the Width stays null.
            if (current.Width == style.Width)
            {
                current.Width = null;
            }

            if (current.Height == style.Height)
            {
                current.Height = null;
            }

            if (current.TextMaxChars == style.TextMaxChars)
            {
                current.TextMaxChars = null;
            }

            if (current.TextWrapping == style.TextWrapping)
            {
                current.TextWrapping = DefaultTextWrapping;
            }
        }
    }
}
