namespace System.Windows
{
    /// <summary>Describes the dimensions of a frame around a rectangle.</summary>
    public struct CornerRadius
    {
        /// <summary>Initializes a new instance of the <see cref="T:System.Windows.CornerRadius" /> structure using a specified length for all corners.</summary>
        /// <param name="uniformValue">The distance along the x-axis and along the y-axis from the center of the ellipse used to define the corner that is rounded.</param>
        public CornerRadius(double uniformValue)
            : this()
        {
            // The this() call is required because a struct constructor cannot set auto-properties
            // until every field is assigned.
            BottomLeft = uniformValue;
            BottomRight = uniformValue;
            TopLeft = uniformValue;
            TopRight = uniformValue;
        }

        /// <summary>Gets or sets the bottom-left corner radius.</summary>
        /// <returns>A <see cref="T:System.Double" /> that represents the bottom-left corner radius.</returns>
        public double BottomLeft { get; set; }

        /// <summary>Gets or sets the bottom-right corner radius.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the bottom-right corner radius.</returns>
        public double BottomRight { get; set; }

        /// <summary>Gets or sets the top-left corner radius.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the top-left corner radius.</returns>
        public double TopLeft { get; set; }

        /// <summary>Gets or sets the top-right corner radius.</summary>
        /// <returns>A <see cref="T:System.Double" /> representing the top-right corner radius.</returns>
        public double TopRight { get; set; }

        /// <summary>Returns a value that indicates if two specified <see cref="T:System.Windows.CornerRadius" /> structures are equal.</summary>
        /// <returns>true if <paramref name="cr1" /> and <paramref name="cr2" /> are equal; otherwise, false.</returns>
        /// <param name="cr1">The first <see cref="T:System.Windows.CornerRadius" /> structure to evaluate.</param>
        /// <param name="cr2">The second <see cref="T:System.Windows.CornerRadius" /> structure to evaluate.</param>
        public static bool operator ==(CornerRadius cr1, CornerRadius cr2)
        {
            // Uses exact double comparison, so a NaN corner never equals anything and tiny
            // rounding differences count as unequal.
            return cr1.BottomLeft == cr2.BottomLeft && cr1.BottomRight == cr2.BottomRight && cr1.TopLeft == cr2.TopLeft 
                && cr1.TopRight == cr2.TopRight;
        }

        /// <summary>Returns a value that indicates if two specified <see cref="T:System.Windows.CornerRadius" /> structures are different.</summary>
        /// <returns>true if <paramref name="cr1" /> and <paramref name="cr2" /> are different; otherwise, false.</returns>
        /// <param name="cr1">The first <see cref="T:System.Windows.CornerRadius" /> structure to evaluate.</param>
        /// <param name="cr2">The second <see cref="T:System.Windows.CornerRadius" /> structure to evaluate.</param>
        public static bool operator !=(CornerRadius cr1, CornerRadius cr2)
        {
            // Compares the same four corners as ==, in another order, so the result is always the
            // negation of ==, NaN included.
            return cr1.BottomLeft != cr2.BottomLeft || cr1.TopLeft != cr2.TopLeft || cr1.TopRight != cr2.TopRight 
                || cr1.BottomRight != cr2.BottomRight;
        }
    }
}
