/*
 * Holds four corner radii as plain doubles, set one by one or all at once, with operators that
 * compare corner by corner. Nothing is validated, so negative or NaN values are stored as given.
 */
namespace System.Windows
{
    public struct CornerRadius
    {
        private double bottomLeft;
        private double bottomRight;
        private double topLeft;
        private double topRight;

        public CornerRadius(double uniformValue)
        {
            // Zeroing the struct first is what allows the setters below, since a struct
            // constructor must assign every field before it can use this.
            this = default(CornerRadius);
            this.BottomLeft = uniformValue;
            this.BottomRight = uniformValue;
            this.TopLeft = uniformValue;
            this.TopRight = uniformValue;
        }

        public double BottomLeft
        {
            get => this.bottomLeft;
            set => this.bottomLeft = value;
        }

        public double BottomRight
        {
            get => this.bottomRight;
            set => this.bottomRight = value;
        }

        public double TopLeft
        {
            get => this.topLeft;
            set => this.topLeft = value;
        }

        public double TopRight
        {
            get => this.topRight;
            set => this.topRight = value;
        }

        public static bool operator ==(CornerRadius a, CornerRadius b)
        {
            return a.BottomLeft == b.BottomLeft && a.BottomRight == b.BottomRight && a.TopLeft == b.TopLeft &&
                   a.TopRight == b.TopRight;
        }

        public static bool operator !=(CornerRadius a, CornerRadius b)
        {
            // True when any corner differs, which makes it the exact negation of ==. A NaN corner
            // makes even a copy compare unequal.
            return !(a.BottomLeft == b.BottomLeft && a.TopLeft == b.TopLeft && a.TopRight == b.TopRight) ||
                   !(a.BottomRight == b.BottomRight);
        }
    }
}
