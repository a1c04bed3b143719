using System.Windows;

namespace NorbeTix.UI
{
    /// <summary>
    /// This class is specifically for UI elements (windows and popups that follow a UIElement).
    /// If you just want to get a point relative to another UIElement, use GlobalPoint like normal.
    /// 
    /// A GlobalRelativePoint is created by specifying another element and the offsets from the
    /// edges of that element.
    /// 
    /// For instance, the offsets (5, 5, 5, 5) would be a point down and right from the top-left 
    /// corner of the signified element.
    /// 
    /// The offsets (5, 5, -5, -5) would be a point down and right from the upper-left corner of 
    /// the signified element.
    /// 
    /// The offsets (Nan, Nan, 5, 5) would be a point 5px right and 5px below the bottom-right corner
    /// of the signified element.
    /// 
    /// Etc, when you want to do something slightly outside of the bounds of the element, ie - an
    /// icon that sits over the top-right side of a button, or a popup window that pops up over the
    /// left corner of a textbox, this is the class that will help accomplish that goal.
    /// </summary>
    public sealed class GlobalRelativePoint : GlobalPoint
    {
        /// <summary>
        /// Gets the GlobalRectangle that signifies the UIElement from which this is offsetted.
        /// </summary>
        public GlobalRectangle Rectangle { get; private set; }
        /// <summary>
        /// Gets the offset from the left side of the containing element.
        /// If this has a value, the point is offset from the left side.
        /// Setting this and OffestRight will result in undefined behavior.
        /// </summary>
        public double OffsetLeft { get; set; }
        /// <summary>
        /// Gets the offset from the the top of the containing element.
        /// If this has a value, the point is offset from the top.
        /// Setting this and OffestBottom will result in undefined behavior.
        /// </summary>
        public double OffsetTop { get; set; }
        /// <summary>
        /// Gets the offset from the the bottom of the containing element.
        /// If this has a value, the point is offset from the bottom.
        /// Setting this and OffestTop will result in undefined behavior.
        /// </summary>
        public double OffsetBottom { get; set; }
        /// <summary>
        /// Gets the offset from the the right of the containing element.
        /// If this has a value, the point is offset from the right.
        /// Setting this and OffestLeft will result in undefined behavior.
        /// </summary>
        public double OffsetRight { get; set; }

        /// <summary>
        /// The base point (0,0) on the source element is never used for placement; GetPoint
        /// recomputes the position from the rectangle and offsets on each call.
        /// </summary>
        public GlobalRelativePoint( GlobalRectangle targetArea, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom )
            : base( targetArea.SourceElement, new Point( 0, 0 ) )
        {
            this.Rectangle = targetArea;
            this.OffsetLeft = offsetLeft;
            this.OffsetRight = offsetRight;
            this.OffsetBottom = offsetBottom;
            this.OffsetTop = offsetTop;
        }

        /// <summary>
        /// Creates a new GlobalRelativePoint for the specified target offsetted by the values given.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="offsetLeft"></param>
        /// <param name="offsetTop"></param>
        /// <param name="offsetRight"></param>
        /// <param name="offsetBottom"></param>
        /// <returns></returns>
        public static GlobalRelativePoint Create( UIElement target, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom )
        {
            return new GlobalRelativePoint(new GlobalRectangle(target), offsetLeft, offsetTop, offsetRight, offsetBottom);
        }
        /// <summary>
        /// Creates a new GlobalRelativePoint for the specified target offsetted by the values given.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="hAlign"></param>
        /// <param name="vAlign"></param>
        /// <returns></returns>
        public static GlobalRelativePoint Create( UIElement target, HorizontalAlignment hAlign, VerticalAlignment vAlign )
        {
            // Each axis keeps 0 only for the matching edge; Stretch or Center yields NaN on both
            // sides of that axis, which GetPoint treats as centring on that axis.
            return GlobalRelativePoint.Create(target,
                hAlign == HorizontalAlignment.Left ? 0 : double.NaN,
                vAlign == VerticalAlignment.Top ? 0 : double.NaN,
                hAlign == HorizontalAlignment.Right ? 0 : double.NaN,
                vAlign == VerticalAlignment.Bottom ? 0 : double.NaN
                );
        }
        /// <summary>
        /// Creates a GlobalPoint based on this GlobalRelativePoint.
        /// This is used in order to display the point and in order to get it's value on other elements.
        /// </summary>
        /// <returns></returns>
        public GlobalPoint GetPoint()
        {
            // The rectangle is measured against its own source element, so the resulting point is
            // in that element's coordinates and follows the element if it moves.
            UIElement element = this.Rectangle.SourceElement;
            Rect rect = this.Rectangle.GetRect(element);

            double x;
            double y;

            // Left wins over Right when both are set; with both NaN the point is centred, e.g.
            // Left 10 and Right 110 give x = 60.
            if (!double.IsNaN(this.OffsetLeft))
                x = rect.Left + this.OffsetLeft;
            else if (!double.IsNaN(this.OffsetRight))
                x = rect.Right + this.OffsetRight;
            else
                x = (rect.Left + rect.Right) / 2;

            // Top wins over Bottom; with both NaN, Top 20 and Bottom 80 give y = 50.
            if (!double.IsNaN(this.OffsetTop))
                y = rect.Top + this.OffsetTop;
            else if (!double.IsNaN(this.OffsetBottom))
                y = rect.Bottom + this.OffsetBottom;
            else
                y = (rect.Top + rect.Bottom) / 2;

            return new GlobalPoint(element, new Point(x, y));
        }

        /// <summary>
        /// Resolves the live position first, then maps it into the target element's coordinates.
        /// </summary>
        public override Point GetPoint( UIElement target )
        {
            return this.GetPoint().GetPoint(target);
        }
    }
}
