using System;
namespace System.Windows
{
    /// <summary>Describes the thickness of a frame around a rectangle. Four <see cref="T:System.Double" /> values describe the Left, Top, Right, and Bottom sides of the rectangle, respectively.</summary>
    public struct Thickness
    {
        /// <summary>Initializes a new instance of the <see cref="T:System.Windows.Thickness" /> structure that has the specified uniform length on each side.</summary>
        /// <param name="uniformLength">The uniform length applied to all four sides of the bounding rectangle.</param>
        public Thickness(double uniformLength)
            : this()
        {
            // The this() call is required because a struct constructor cannot set auto-properties
            // until every field is assigned. Thickness(5) gives 5 on all four sides.
            Bottom = uniformLength;
            Left = uniformLength;
            Right = uniformLength;
            Top = uniformLength;
        }

        /// <summary>Gets or sets the height of the bottom of the thickness measurement.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the height of the bottom of the thickness.</returns>
        public double Bottom { get; set; }

        /// <summary>Gets or sets the width of the left side of the thickness measurement.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the width of the left side of the thickness.</returns>
        public double Left { get; set; }

        /// <summary>Gets or sets the width of the right side of the thickness measurement.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the width of the right side of the thickness.</returns>
        public double Right { get; set; }

        /// <summary>Gets or sets the height of the top of the thickness measurement.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the height of the top of the thickness.</returns>
        public double Top { get; set; }

        /// <summary>Compares two <see cref="T:System.Windows.Thickness" /> structures for equality.</summary>
        /// <returns>true if the structures are equal (all side values are equal); otherwise, false.</returns>
        /// <param name="t1">The first <see cref="T:System.Windows.Thickness" /> structure to evaluate.</param>
        /// <param name="t2">The second <see cref="T:System.Windows.Thickness" /> structure to evaluate.</param>
        public static bool operator ==(Thickness t1, Thickness t2)
        {
            // Uses exact double comparison, so a NaN side never equals anything and tiny rounding
            // differences count as unequal.
            return t1.Bottom == t2.Bottom && t1.Left == t2.Left && t1.Top == t2.Top && t1.Right == t2.Right;
        }

        /// <summary>Compares different <see cref="T:System.Windows.Thickness" /> structures for inequality.</summary>
        /// <returns>true if the structures are not equal; otherwise, false.</returns>
        /// <param name="t1">The first <see cref="T:System.Windows.Thickness" /> structure to evaluate.</param>
        /// <param name="t2">The second <see cref="T:System.Windows.Thickness" /> structure to evaluate.</param>
        public static bool operator !=(Thickness t1, Thickness t2)
        {
            // Tests the same four sides as ==, so the result is always its negation, NaN included.
            return t1.Bottom != t2.Bottom || t1.Left != t2.Left || t1.Top != t2.Top || t1.Right != t2.Right;
        }
    }
}
