namespace NorbeTix.UI.Controls {
    using System.Windows;
    using System;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Stacks children along Orientation and collapses every child from the first one that does not
    /// fit onward, reporting the overflow through NeedsExpand.
    /// </summary>
    public class ExpandPanel : Panel {
        /// <summary>
        /// A plain field, not a dependency property: changing it does not invalidate layout or
        /// support binding.
        /// </summary>
        Orientation _orientation;

        /// <summary>
        /// Needs the expand.
        /// </summary>
        public static readonly DependencyProperty NeedsExpandProperty = DependencyProperty.Register("NeedsExpand", typeof(bool), typeof(ExpandPanel), null);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandPanel"/> class.
        /// </summary>
        public ExpandPanel() {
        }

        /// <summary>
        /// Gets or sets a value indicating whether [needs expand].
        /// </summary>
        /// <value><c>true</c> if [needs expand]; otherwise, <c>false</c>.</value>
        public bool NeedsExpand {
            get {
                return (bool)GetValue(NeedsExpandProperty);
            }
            set {
                SetValue(NeedsExpandProperty, value);
            }
        }
        
        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent can give to the child. Infinity can be specified as a value to indicate that the parent will size to whatever the content 
        /// needs.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize) {
            double w = 0;
            double h = 0;
            double wMax = 0;
            double hMax = 0;
            foreach (UIElement child in Children) {
                // Children are measured with the whole available size, not the space left, so each
                // reports its own full desired size.
                child.Measure(availableSize);
                if (Orientation == Orientation.Vertical) {
                    h += child.DesiredSize.Height;
                    wMax = wMax > child.DesiredSize.Width ? wMax : child.DesiredSize.Width;
                }
                else {
                    w += child.DesiredSize.Width;
                    hMax = hMax > child.DesiredSize.Height ? hMax : child.DesiredSize.Height;
                }
            }
            // With a finite length the panel claims all of it along the stacking axis; only under
            // infinity does it report the sum. Example: children 30 and 50 high in 60 available
            // give a desired height of 60, not 80.
            if (Orientation == Orientation.Vertical) {
                if (availableSize.Height != Double.PositiveInfinity)
                    return new Size(wMax, availableSize.Height);
                else
                    return new Size(wMax, h);
            }
            else {
                if (availableSize.Width != Double.PositiveInfinity)
                    return new Size(availableSize.Width, hMax);
                else
                    return new Size(w, hMax);
            }

        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize) {
            double p = 0;
            // Once this turns false it stays false, so a later small child that would fit is still
            // hidden and children never leave gaps.
            bool needsExpand = true;

            if (Orientation == Orientation.Vertical) {
                foreach (UIElement child in Children) {
                    // The fit test uses <=, so a child that ends exactly at the edge is still
                    // shown.
                    if (p + child.DesiredSize.Height <= finalSize.Height && needsExpand) {
                        double x = 0;
                        double width = child.DesiredSize.Width;
                        // Exact FrameworkElement instances are not subclasses and skip this block,
                        // falling back to x = 0 and desired width.
                        if (child.GetType().IsSubclassOf(typeof(FrameworkElement))) {
                            FrameworkElement elem = child as FrameworkElement;
                            // If the child is wider than the panel, centre and right alignment
                            // give a negative x and it overhangs the left edge.
                            if (elem.HorizontalAlignment == HorizontalAlignment.Center) x = (finalSize.Width - elem.DesiredSize.Width) / 2;
                            else if (elem.HorizontalAlignment == HorizontalAlignment.Left) x = 0;
                            else if (elem.HorizontalAlignment == HorizontalAlignment.Right) x = finalSize.Width - elem.DesiredSize.Width;
                            else if (elem.HorizontalAlignment == HorizontalAlignment.Stretch) {
                                x = 0;
                                width = finalSize.Width;
                            }
                        }
                        Rect r = new Rect(x, p, width, child.DesiredSize.Height);
                        child.Arrange(r);
                        p = r.Top + r.Height;
                    }
                    else {
                        needsExpand = false;
                        // Hidden children are arranged into an empty rectangle at the origin
                        // rather than removed, so they keep their place in Children.
                        child.Arrange(new Rect(0, 0, 0, 0));
                    }
                }
            }
            else {
                foreach (UIElement child in Children) {
                    if (p + child.DesiredSize.Width <= finalSize.Width && needsExpand) {
                        double y = 0;
                        double height = child.DesiredSize.Height;
                        if (child.GetType().IsSubclassOf(typeof(FrameworkElement))) {
                            FrameworkElement elem = child as FrameworkElement;
                            if (elem.VerticalAlignment == VerticalAlignment.Center) y = (finalSize.Height - elem.DesiredSize.Height) / 2;
                            else if (elem.VerticalAlignment == VerticalAlignment.Top) y = 0;
                            else if (elem.VerticalAlignment == VerticalAlignment.Bottom) y = finalSize.Height - elem.DesiredSize.Height;
                            else if (elem.VerticalAlignment == VerticalAlignment.Stretch) {
                                y = 0;
                                height = finalSize.Height;
                            }
                        }
                        Rect r = new Rect(p, y, child.DesiredSize.Width, height);
                        child.Arrange(r);
                        p = r.Left + r.Width;
                    }
                    else {
                        needsExpand = false;
                        child.Arrange(new Rect(0, 0, 0, 0));
                    }
                }
            }
            // The flag tracks "still fitting"; its inverse is published, so NeedsExpand is true
            // when at least one child was hidden.
            NeedsExpand = !needsExpand;
            // Always returns the full final size, whatever the children used.
            return new Size(finalSize.Width, finalSize.Height);

        }

        /// <summary>
        /// Gets or sets the orientation.
        /// </summary>
        /// <value>The orientation.</value>
        public Orientation Orientation {
            get { return _orientation; }
            set { _orientation = value; }
        }

    }
}
