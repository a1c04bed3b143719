/*
 * A WPF panel that hosts one Canvas and scrolls it by moving a TranslateTransform on that canvas,
 * acting as the IScrollInfo for an owning ScrollViewer. Callers put elements on the canvas and set
 * Extent to the full logical size. Measure and arrange then size the canvas to that extent and
 * record the viewport. Offset changes from line, page and wheel commands or bindings all pass
 * through the two offset dependency properties, whose callbacks clamp the value and move the
 * transform. Both these and viewport resizes end in OnScrollChanged, which hands the visible
 * rectangle to RenderAction and asks the ScrollViewer to refresh its scrollbars.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NorbeTix.UI;
using System.Collections.Generic;
namespace NorbeTix.UI.Controls.Matrix
{
    public class MatrixPanel : Panel, IScrollInfo
    {
        private Size extent;
        private Size viewportSize;
        private Size smallScrollIncrement;
        private Rect dirtyArea;
        private Canvas content;
        /// <summary>
        /// The scroll position lives only here, as a negated translation: HorizontalOffset and
        /// VerticalOffset read it back with the sign flipped.
        /// </summary>
        private TranslateTransform contentTranslate;

        /// <summary>
        /// Invoked with the visible rectangle in canvas coordinates on every OnScrollChanged, so a
        /// consumer can draw only what is on screen; left null, nothing is rendered.
        /// </summary>
        public Action<Rect> RenderAction;
        

        public MatrixPanel()
        {
            this.dirtyArea = Rect.Empty;
            // Default step, in device-independent units, for each line command and wheel notch.
            this.smallScrollIncrement = new Size(20, 20);
            // Pinned to the top-left so that a translation of (-x, -y) shows exactly the content
            // starting at offset (x, y).
            this.content = new Canvas()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            this.contentTranslate = new TranslateTransform();
            content.RenderTransform = contentTranslate;
            Children.Add(content);
        }

        public Canvas Content { get { return content; } }


        public void Clear()
        {
            content.Children.Clear();
            // Extent is left unchanged, so the Extent setter will not fire again; the next measure
            // pass restores the canvas size from Extent.
            content.Width = content.Height = 0;
        }

        public void AddChild(UIElement child)
        {
            content.Children.Add(child);
        }
        public IEnumerable<T> GetChildren<T>()
        {
            return content.Children.OfType<T>();
        }

        public Size SmallScrollIncrement
        {
            get { return smallScrollIncrement; }
            set { smallScrollIncrement = value; }
        }

        #region IScrollInfo implementation

        protected override Size MeasureOverride(Size availableSize)
        {
            base.MeasureOverride(availableSize);

            // The canvas is never smaller than its own MinWidth/MinHeight; for example, with
            // Extent 1000x500 and MinWidth 0 it becomes 1000 wide.
            var contentWidth = Math.Max(content.MinWidth, Extent.Width);
            var contentHeight = Math.Max(content.MinHeight, Extent.Height);
            content.Width = contentWidth;
            content.Height = contentHeight;

            if (availableSize != viewportSize)
            {
                SetViewportSize(availableSize);
            }

            // With finite space the panel claims all of it; in an unconstrained direction it asks
            // for the extent instead. In that case the stored viewport also becomes infinite, so
            // the visible rectangle is unbounded.
            var desiredSize = availableSize;
            if (double.IsInfinity(availableSize.Width))
                desiredSize.Width = Extent.Width;
            if (double.IsInfinity(availableSize.Height))
                desiredSize.Height = Extent.Height;
            return desiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            if (finalSize != viewportSize)
            {
                SetViewportSize(finalSize);
            }

            try
            {
                // The canvas is arranged at the origin at its full extent size, usually larger
                // than the panel; which part shows is decided by the transform, not by this
                // rectangle.
                content.Arrange(new Rect(0, 0, content.Width, content.Height));
            }
            catch (Exception x)
            {
                Debug.WriteLine("Error arranging panel {0} on final size: {1}", this.Name, finalSize);
                Debug.WriteLine("Content width: {0}, height: {1}", content.Width, content.Height);
                Debug.WriteLine(x);
                // On failure the details go to debug output and the panel reports a zero size
                // rather than rethrowing.
                finalSize = new Size(0, 0);
            }

            return finalSize;
        }
        
        public Size Extent
        {
            get
            {
                return extent;
            }
            set
            {
                // Only the canvas size follows a new extent. Current offsets are not re-clamped
                // and the ScrollOwner is not notified until the next scroll or viewport change.
                if (extent != value)
                {
                    extent = value;
                    var contentWidth = Math.Max(content.MinWidth, Extent.Width);
                    var contentHeight = Math.Max(content.MinHeight, Extent.Height);
                    content.Width = contentWidth;
                    content.Height = contentHeight;                  
                }
            }
        }

        internal ScrollBar VerticalScrollbar
        {
            get
            {
                // Finds the template scrollbar of the owning ScrollViewer by its part name; the
                // result is null when no scrollbar has that name.
                return ScrollOwner
                    .GetVisualDescendants()
                    .OfType<ScrollBar>()
                    .FirstOrDefault(item => item.Name == "VerticalScrollBar");
            }
        }

        internal ScrollBar HorizontalScrollbar
        {
            get
            {
                return ScrollOwner
                    .GetVisualDescendants()
                    .OfType<ScrollBar>()
                    .FirstOrDefault(item => item.Name == "HorizontalScrollBar");
            }
        }

        private void SetViewportSize(Size size)
        {
            // The viewport is never below the panel's minimum size; for example, 300x200 with
            // MinWidth 400 becomes 400x200. Listeners are notified only when the clamped size
            // actually differs.
            size = new Size(Math.Max(size.Width, this.MinWidth), Math.Max(size.Height, this.MinHeight));
            if (size != viewportSize)
            {
                viewportSize = size;
                OnScrollChanged();
            }
        }

        /// <summary>
        /// Stored for the ScrollViewer, but no scrolling method here reads these flags.
        /// </summary>
        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentHeight
        {
            get { return extent.Height; }
        }

        public double ExtentWidth
        {
            get { return extent.Width; }
        }

        public double HorizontalOffset
        {
            get { return -contentTranslate.X; }
        }

        /// <summary>
        /// Each line, page and wheel command goes through SetVerticalOffset or SetHorizontalOffset,
        /// so clamping happens in one place. The dependency property keeps the unclamped request,
        /// for example -20 after LineUp at the top, while the transform holds 0. Repeating the same
        /// request then raises no change callback.
        /// </summary>
        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + smallScrollIncrement.Height);
        }

        public void LineLeft()
        {
            SetHorizontalOffset(HorizontalOffset - smallScrollIncrement.Width);
        }

        public void LineRight()
        {
            SetHorizontalOffset(HorizontalOffset + smallScrollIncrement.Width);
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - smallScrollIncrement.Height);
        }

        /// <summary>
        /// Returns the rectangle unchanged and never scrolls, so bringing a child into view has no
        /// effect on the offset.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + smallScrollIncrement.Height);
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(HorizontalOffset + smallScrollIncrement.Width);
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(HorizontalOffset - smallScrollIncrement.Width);
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - smallScrollIncrement.Height);
        }

        /// <summary>
        /// A page step is the whole current viewport height, with no overlap between pages.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + viewportSize.Height);
        }

        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - viewportSize.Width);
        }

        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + viewportSize.Width);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - viewportSize.Height);
        }

        /// <summary>
        /// May be null; InvalidateScrollInfo checks for that before forwarding.
        /// </summary>
        public ScrollViewer ScrollOwner { get; set; }

        public void SetHorizontalOffset(double offset)
        {
            // Setting the dependency property rather than the transform lets bindings on
            // HorizontalScrollOffset observe command-driven scrolling, and reuses its change
            // callback.
            this.SetValue(HorizontalScrollOffsetProperty, offset);
        }

        public void SetVerticalOffset(double offset)
        {
            this.SetValue(VerticalScrollOffsetProperty, offset);
        }
        
        public double VerticalOffset
        {
            get { return -contentTranslate.Y; }
        }

        public double ViewportHeight
        {
            get { return viewportSize.Height; }
        }

        public double ViewportWidth
        {
            get { return viewportSize.Width; }
        }

        public void InvalidateScrollInfo()
        {
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        #endregion IScrollInfo implementation

        /// <summary>
        /// Rerenders the entire viewable area
        /// </summary>
        public void Refresh()
        {
            // Calling OnScrollChanged without moving makes RenderAction fire again for the current
            // visible rectangle.
            dirtyArea = Rect.Empty;

            OnScrollChanged();
        }

        private void OnScrollChanged()
        {
            Rect visibleRect = GetVisibleRect();
            if (RenderAction != null) RenderAction(visibleRect);

            InvalidateScrollInfo();            
        }

        #region Additional utility methods for the IScrollInfo

        public Rect GetVisibleRect()
        {
            // Example: offsets (100, 40) with a 300x200 viewport give Rect(100, 40, 300, 200).
            double x1 = HorizontalOffset;
            double y1 = VerticalOffset;
            double x2 = HorizontalOffset + viewportSize.Width;
            double y2 = VerticalOffset + viewportSize.Height;
            return new Rect(x1, y1, x2 - x1, y2 - y1);
        }
        #endregion Additional utility methods for the IScrollInfo

        #region Data Binding props

        public double VerticalScrollOffset
        {
            get { return (double)GetValue(VerticalScrollOffsetProperty); }
            set { SetValue(VerticalScrollOffsetProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollOffsetProperty =
            DependencyProperty.Register("VerticalScrollOffset", typeof(double), typeof(MatrixPanel),
             new PropertyMetadata(0.0, OnVerticalScrollOffsetPropertyChanged));

        /// <summary>
        /// Change callbacks are static, so the panel instance is recovered from the sender; senders
        /// of any other type are ignored.
        /// </summary>
        private static void OnVerticalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MatrixPanel matrixPanel = d as MatrixPanel;
            if (matrixPanel != null)
            {
                matrixPanel.SetVerticalOffsetViaMediator((double)e.NewValue);
            }
        }

        public double HorizontalScrollOffset
        {
            get { return (double)GetValue(HorizontalScrollOffsetProperty); }
            set { SetValue(HorizontalScrollOffsetProperty, value); }
        }

        public static readonly DependencyProperty HorizontalScrollOffsetProperty =
            DependencyProperty.Register("HorizontalScrollOffset", typeof(double), typeof(MatrixPanel), 
            new PropertyMetadata(0.0, OnHorizontalScrollOffsetPropertyChanged));

        private static void OnHorizontalScrollOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MatrixPanel matrixPanel = d as MatrixPanel;
            if (matrixPanel != null)
            {
                matrixPanel.SetHorizontalOffsetViaMediator((double)e.NewValue);
            }
        }
        
        public void SetVerticalOffsetViaMediator(double offset)
        {
            // Validate the offset first. 
            double validOffset = Math.Max(Math.Min(Math.Floor(offset), ExtentHeight - ViewportHeight), 0);

            // Negated because moving the content up by the offset reveals the lower rows.
            contentTranslate.Y = -validOffset;
            this.OnScrollChanged();
        }

        public void SetHorizontalOffsetViaMediator(double offset)
        {
            // Same clamp as the vertical case but without flooring, so a request of 12.5 stays
            // 12.5.
            double validOffset = Math.Max(Math.Min(offset, ExtentWidth - ViewportWidth), 0);

            this.contentTranslate.X = -validOffset;
            this.OnScrollChanged();
        }
        /// <summary>
        /// Not read anywhere in this panel.
        /// </summary>
        public VerticalAlignment Top { get; set; }
        #endregion

        /// <summary>
        /// Checks canvas children in child order and stops at the first one that the point reports
        /// as inside. If that child is not a T the result is null, even when a later child would
        /// match.
        /// </summary>
        internal T GetChildrenInsidePoint<T>(GlobalPoint point) where T : DependencyObject
        {
            foreach (UIElement child in content.Children)
            {
                if (point.IsInside(child))
                    return child as T;
            }
            return null;
        }
    }
}
