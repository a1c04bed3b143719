using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Panel that lays children left to right and starts a new line when the next child would go
    /// past the width. Children set to stretch horizontally share the spare width on their line.
    /// </summary>
    public sealed class SilverWrapPanel : Panel
    {
        public SilverWrapPanel() { }

        #region ForcedLineHeight Property

        public static readonly DependencyProperty ForcedLineHeightProperty =
            DependencyProperty.Register("ForcedLineHeight", typeof(double), typeof(SilverWrapPanel),
                                new PropertyMetadata(double.NaN, OnForcedLineHeightPropertyChanged));

        public double ForcedLineHeight
        {
            get { return (double)GetValue(ForcedLineHeightProperty); }
            set { SetValue(ForcedLineHeightProperty, value); }
        }

        static void OnForcedLineHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (SilverWrapPanel)d;
            var newValue = (double)e.NewValue;
            // NaN means no forced height. Any other value must be positive and finite; a bad value
            // is put back to the old one and then rejected with an exception.
            if (!double.IsNaN(newValue) && (newValue <= 0 || double.IsPositiveInfinity(newValue)))
            {
                // Invalid value, need to clear it back out.  Ignoring anything else as description says
                // NaN only checked for valid value.
                panel.SetValue(e.Property, (double)e.OldValue);
                throw new ArgumentException("Invalid value for ForcedLineHeight property.", "value");
            }
            panel.InvalidateMeasure();
        }

        #endregion ForcedLineHeight Property
        #region ClipContent Property

        public static readonly DependencyProperty ClipContentProperty =
            DependencyProperty.Register("ClipContent", typeof(bool), typeof(SilverWrapPanel),
                                        new PropertyMetadata(false, OnClipContentPropertyChanged));

        public bool ClipContent
        {
            get { return (bool)GetValue(ClipContentProperty); }
            set { SetValue(ClipContentProperty, value); }
        }

        static void OnClipContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as SilverWrapPanel;
            if (panel != null && e.NewValue != e.OldValue)
                panel.InvalidateArrange(); // Invalidate arrange to set the clip geometry for us
        }

        #endregion ClipContent Property
        #region Overridden Methods

        protected override Size MeasureOverride(Size availableSize)
        {
            // If we're forcing our line height, spread it around
            double? forcedSize = (double.IsNaN(ForcedLineHeight) || ForcedLineHeight == 0 ) ? null as double? : ForcedLineHeight; // convert to Nullable

            var lineWidth = 0;
            double lineHeight = 0; // Height of current Line
            double panelExtentWidth = 0; // width of current line
            var totalSize = new Size(0, 0);
            // Children are measured with no size limit, so each reports its natural size. Line
            // breaks then depend only on these desired sizes.
            var height = new Size(double.MaxValue, double.MaxValue);
            var lineCount = 1;

            foreach (UIElement child in Children)
            {
                if (child == null || child.Visibility != Visibility.Visible)
                    continue;//skipping measure

                //measure element
                child.Measure(height);

                // Counts the children on the current line. A line's first child is never moved
                // down, even if it is wider than the panel.
                lineWidth++;

                if (lineWidth > 1 && panelExtentWidth + child.DesiredSize.Width > availableSize.Width)
                {
                    //adding element will overflow the screen, creating new line
                    lineCount++;

                    lineWidth = 1;//reseting size, counting on current element
                    totalSize.Width = Math.Max(totalSize.Width, panelExtentWidth);
                    if (forcedSize == null)
                        totalSize.Height += lineHeight;
                    else
                        totalSize.Height += forcedSize.Value;

                    panelExtentWidth = child.DesiredSize.Width;
                    lineHeight = child.DesiredSize.Height;
                }
                else
                {
                    panelExtentWidth += child.DesiredSize.Width;
                    lineHeight = Math.Max(lineHeight, child.DesiredSize.Height);
                }
            }

            // Update last line
            if (lineWidth > 0)
            {
                totalSize.Width = Math.Max(totalSize.Width, panelExtentWidth);

                if (forcedSize == null)
                    totalSize.Height += lineHeight; // Add last line height
                else
                    totalSize.Height += forcedSize.Value;
            }

            // With a finite width the panel claims all of it, so stretching children can fill each
            // line.
            if (!double.IsNaN(availableSize.Width) && !double.IsInfinity(availableSize.Width))
                totalSize.Width = availableSize.Width;

            return totalSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // This is the collection of elements on the current line.  It is cleared for each line.
            var line = new List<UIElement>();
            double lineHeight = 0; // Height of current Line
            double lineWidth = 0;
            var totalSize = new Size(0, 0);

            foreach (UIElement child in Children)
            {
                if (child == null || child.Visibility != Visibility.Visible)
                    continue;//skip

                // No need to measure, done in MeasureOverride
                if (line.Count > 0 && lineWidth + child.DesiredSize.Width > finalSize.Width)
                {
                    //adding element will overflow the screen, creating new line
                    ArrangeLine(line, lineHeight, finalSize.Width, ref totalSize);
                    line.Clear();
                    line.Add(child);
                    lineWidth = child.DesiredSize.Width;
                    lineHeight = child.DesiredSize.Height;
                }
                else
                {
                    line.Add(child);
                    lineWidth += child.DesiredSize.Width;
                    lineHeight = Math.Max(lineHeight, child.DesiredSize.Height);
                }
            }

            // Update last line
            if (line.Count > 0)
                ArrangeLine(line, lineHeight, finalSize.Width, ref totalSize);

            // The clip is rebuilt on every arrange so that it follows the final size.
            if (ClipContent) // Only do this if we want to clip
                Clip = new System.Windows.Media.RectangleGeometry()
                {
                    Rect = new Rect(0, 0, finalSize.Width, finalSize.Height)
                };
            else if (Clip != null) // If we had a clip that should no longer be, clear it
                Clip = null;

            return finalSize;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Arranges all children on current line
        /// </summary>
        /// <param name="elements">line elements</param>
        /// <param name="lineHeight">line height</param>
        /// <param name="lineWidth">line width</param>
        /// <param name="totalSize">current container size that is increased by this method, should be initialized with 0</param>
        private void ArrangeLine(IEnumerable<UIElement> elements, double lineHeight, double lineWidth, ref Size totalSize)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            // The forced height replaces the tallest child's height, so content taller than the
            // line can overlap the next line.
            if (!double.IsNaN(ForcedLineHeight) && ForcedLineHeight > 0)
                lineHeight = ForcedLineHeight;
            
            //measuring how many pixels do we have and how many stretchable items do we have
            var elementsWidth = elements.Sum(ui => ui.DesiredSize.Width);
            double pixelsPerStretchableElement = 0;
            // Example: a 300 px line holding children of 100 px and 80 px, two of them stretching,
            // gives each stretching child 60 px more.
            if (elementsWidth < lineWidth)
            {
                var stretchableElementsCount = elements.OfType<FrameworkElement>()
                                .Count(fe => fe.HorizontalAlignment == HorizontalAlignment.Stretch);

                if (stretchableElementsCount > 0)
                    pixelsPerStretchableElement = (lineWidth - elementsWidth) / stretchableElementsCount;
            }

            double currentPos = 0;
            // Lines stack downward. totalSize.Height is the running top of the next line, so it
            // must start at zero for each arrange.
            var currentY = totalSize.Height;

            foreach (var child in elements)
            {
                if (child == null || child.Visibility != Visibility.Visible)
                    continue;

                var bounds = new Rect(
                        new Point(currentPos, currentY),
                        child.DesiredSize);

                var childAsFrameworkElement = child as FrameworkElement;

                if (childAsFrameworkElement != null)
                {
                    if (childAsFrameworkElement.VerticalAlignment == VerticalAlignment.Bottom)
                        bounds.Y += lineHeight - bounds.Height;
                    else if (childAsFrameworkElement.VerticalAlignment == VerticalAlignment.Center)
                        bounds.Y += (lineHeight - bounds.Height) / 2;
                    else if (childAsFrameworkElement.VerticalAlignment == VerticalAlignment.Stretch)
                        bounds.Height = lineHeight;

                    if (childAsFrameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch)
                    {
                        bounds.Width += pixelsPerStretchableElement;
                    }
                }

                child.Arrange(bounds);
                currentPos += bounds.Width;
            }

            totalSize.Width = Math.Max(totalSize.Width, currentPos);
            totalSize.Height += lineHeight;
        }
        
        #endregion
    }
}
