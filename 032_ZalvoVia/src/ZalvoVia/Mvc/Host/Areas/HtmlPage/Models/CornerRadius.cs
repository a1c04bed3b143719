/*
 * Mutable value type holding four corner radii, set either all to one value or one by one. The
 * four-value constructor takes bottom-left, bottom-right, top-left, top-right, which is not the
 * CSS order.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public struct CornerRadius
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct, so the auto-properties can be assigned
        /// inside the constructor.
        /// </summary>
        public CornerRadius(double uniformValue) : this()
        {
            BottomLeft = uniformValue;
            BottomRight = uniformValue;
            TopLeft = uniformValue;
            TopRight = uniformValue;
        }

        public CornerRadius(double bottomLeft, double bottomRight, double topLeft, double topRight) : this()
        {
            BottomLeft = bottomLeft;
            BottomRight = bottomRight;
            TopLeft = topLeft;
            TopRight = topRight;
        }

        public double BottomLeft { get; set; }

        public double BottomRight { get; set; }

        public double TopLeft { get; set; }

        public double TopRight { get; set; }
    }
}
