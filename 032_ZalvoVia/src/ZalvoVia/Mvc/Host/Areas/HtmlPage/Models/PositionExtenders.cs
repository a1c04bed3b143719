/*
 * Flag helpers for SilverFormComponentPosition. TestValue reports whether every bit of a value is
 * set in a position. The two child-position methods keep only the requested edge flags that the
 * position has, and fall back to the centre flag of their axis when none remain. For example,
 * Top|Left with top and bottom both requested gives Top, and Left alone gives Middle.
 */
using Decisions;
using Welnotec.Designers.Forms.Containers;
using NorbeTix.UI.Forms;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    internal static class PositionExtenders
    {
        /// <summary>
        /// A value with several flags tests true only when all of them are set. None always tests
        /// true.
        /// </summary>
        internal static bool TestValue(this SilverFormComponentPosition position, SilverFormComponentPosition value)
        {
            //checks the flags to determine if this stackposition tests true against the screenstackposition
            return ((position & value) == value);
        }

        internal static SilverFormComponentPosition GetVerticalChildPosition(this SilverFormComponentPosition position, bool top, bool bottom)
        {
            var childPosition = SilverFormComponentPosition.None;
            if (top && TestValue(position, SilverFormComponentPosition.Top))
                childPosition |= SilverFormComponentPosition.Top;
            if (bottom && TestValue(position, SilverFormComponentPosition.Bottom))
                childPosition |= SilverFormComponentPosition.Bottom;
            if (childPosition == SilverFormComponentPosition.None)
                childPosition = SilverFormComponentPosition.Middle;
            return childPosition;
        }

        internal static SilverFormComponentPosition GetHorizontalChildPosition(this SilverFormComponentPosition position, bool left, bool right)
        {
            var childPosition = SilverFormComponentPosition.None;
            if (left && TestValue(position, SilverFormComponentPosition.Left))
                childPosition |= SilverFormComponentPosition.Left;
            if (right && TestValue(position, SilverFormComponentPosition.Right))
                childPosition |= SilverFormComponentPosition.Right;
            if (childPosition == SilverFormComponentPosition.None)
                childPosition = SilverFormComponentPosition.Center;
            return childPosition;
        }
    }
}
