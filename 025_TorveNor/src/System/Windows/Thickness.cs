/*
 * Holds four edge lengths as plain doubles, set one by one or all at once, with operators that
 * compare edge by edge. Values are stored unchecked.
 */
namespace System.Windows
{
    public struct Thickness
    {
        private double bottom;
        private double left;
        private double right;
        private double top;

        public Thickness(double uniformLength)
        {
            // Zeroing the struct first lets the setters run, because every field must be assigned
            // before this is used.
            this = default(Thickness);
            this.Bottom = uniformLength;
            this.Left = uniformLength;
            this.Right = uniformLength;
            this.Top = uniformLength;
        }

        public double Bottom
        {
            get => this.bottom;
            set => this.bottom = value;
        }

        public double Left
        {
            get => this.left;
            set => this.left = value;
        }

        public double Right
        {
            get => this.right;
            set => this.right = value;
        }

        public double Top
        {
            get => this.top;
            set => this.top = value;
        }

        public static bool operator ==(Thickness a, Thickness b)
        {
            return a.Bottom == b.Bottom && a.Left == b.Left && a.Top == b.Top && a.Right == b.Right;
        }

        public static bool operator !=(Thickness a, Thickness b)
        {
            // True if any edge differs, so its result is always the opposite of ==. With NaN in an
            // edge, a value and its copy compare unequal.
            return !(a.Bottom == b.Bottom && a.Left == b.Left && a.Top == b.Top) || !(a.Right == b.Right);
        }
    }
}
