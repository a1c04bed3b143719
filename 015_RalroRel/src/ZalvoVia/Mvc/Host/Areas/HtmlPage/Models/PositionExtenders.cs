/*
 * Flag helpers that narrow a SilverFormComponentPosition to the edges a child may keep, and fall
 * back to Middle or Center when no edge remains.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    internal static class PositionExtenders
    {
        /// <summary>
        /// True when every bit of value is set in position; for position Top|Left and value Top the
        /// masked result is Top, so the method returns true.
        /// </summary>
        internal static bool TestValue(this SilverFormComponentPosition position, SilverFormComponentPosition value)
        {
            return (position & value) == value;
        }

        /// <summary>
        /// Keeps Top and Bottom only where both the argument and position allow them. Position
        /// Top|Bottom gives Top when top is true and bottom is false, and gives Middle when both
        /// are false.
        /// </summary>
        internal static SilverFormComponentPosition GetVerticalChildPosition(
            this SilverFormComponentPosition position, bool top, bool bottom)
        {
            var result = SilverFormComponentPosition.None;
            if (top && position.TestValue(SilverFormComponentPosition.Top))
            {
                result |= SilverFormComponentPosition.Top;
            }

            if (bottom && position.TestValue(SilverFormComponentPosition.Bottom))
            {
                result |= SilverFormComponentPosition.Bottom;
            }

            if (result == SilverFormComponentPosition.None)
            {
                result = SilverFormComponentPosition.Middle;
            }

            return result;

        }

        /// <summary>
        /// Horizontal counterpart that keeps Left and Right and falls back to Center.
        /// </summary>
        internal static SilverFormComponentPosition GetHorizontalChildPosition(
            this SilverFormComponentPosition position, bool left, bool right)
        {
            var result = SilverFormComponentPosition.None;
            if (left && position.TestValue(SilverFormComponentPosition.Left))
            {
                result |= SilverFormComponentPosition.Left;
            }

            if (right && position.TestValue(SilverFormComponentPosition.Right))
            {
                result |= SilverFormComponentPosition.Right;
            }

            if (result == SilverFormComponentPosition.None)
            {
                result = SilverFormComponentPosition.Center;
            }

            return result;

        }
    }
}
