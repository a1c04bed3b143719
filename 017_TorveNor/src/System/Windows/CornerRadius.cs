/*
 * Value type for four corner radii, with a uniform constructor and field-by-field equality
 * operators.
 */
namespace System.Windows
{
    public struct CornerRadius
    {
        public CornerRadius(double uniformValue)
        {
            // Assigning a fresh struct first fully initializes this, which lets the constructor
            // call the auto-property setters.
            this = new CornerRadius();
            this.BottomLeft = uniformValue;
            this.BottomRight = uniformValue;
            this.TopLeft = uniformValue;
            this.TopRight = uniformValue;
        }

        public double BottomLeft { get; set; }
        public double BottomRight { get; set; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }

        /// <summary>
        /// Uses exact double comparison, so new CornerRadius(0) equals default(CornerRadius), and a
        /// NaN corner makes two radii unequal.
        /// </summary>
        public static bool operator ==(CornerRadius a, CornerRadius b)
        {
            return (a.BottomLeft == b.BottomLeft && a.BottomRight == b.BottomRight && a.TopLeft == b.TopLeft && a.TopRight == b.TopRight);
        }

        /// <summary>
        /// The exact negation of ==, checking the same four corners in a different order.
        /// </summary>
        public static bool operator !=(CornerRadius a, CornerRadius b)
        {
            return (a.BottomLeft != b.BottomLeft || a.TopLeft != b.TopLeft || a.TopRight != b.TopRight || a.BottomRight != b.BottomRight);
        }
    }
}
