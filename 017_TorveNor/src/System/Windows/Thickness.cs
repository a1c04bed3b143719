/*
 * Value type for the lengths of four edges, with a uniform constructor and edge-by-edge equality
 * operators.
 */
namespace System.Windows
{
    public struct Thickness
    {
        public Thickness(double uniformLength)
        {
            // Zeroing the whole struct first lets the auto-property setters run inside the
            // constructor.
            this = new Thickness();
            this.Bottom = uniformLength;
            this.Left = uniformLength;
            this.Right = uniformLength;
            this.Top = uniformLength;
        }

        public double Bottom { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }

        /// <summary>
        /// Exact double comparison; for example, new Thickness(0) == default(Thickness) is true.
        /// </summary>
        public static bool operator ==(Thickness a, Thickness b)
        {
            return (a.Bottom == b.Bottom && a.Left == b.Left && a.Top == b.Top && a.Right == b.Right);
        }

        public static bool operator !=(Thickness a, Thickness b)
        {
            return (a.Bottom != b.Bottom || a.Left != b.Left || a.Top != b.Top || a.Right != b.Right);
        }
    }
}
