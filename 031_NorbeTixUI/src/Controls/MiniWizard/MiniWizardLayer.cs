using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls.MiniWizard
{
    /// <summary>
    /// Displays MiniWizard as a layer.
    /// </summary>
    public class MiniWizardLayer : SilverLayer, IMiniWizardPanel
    {
        /// <summary>
        /// Creates anew MiniWizardLayer instance.
        /// </summary>
        /// <param name="target">The target point that represents the area being pointed at.</param>
        /// <param name="firstStep">The first step.</param>
        /// <param name="width">The desired width of the wizard. If omitted the wizard will be sized automatically.</param>
        public MiniWizardLayer(GlobalRectangle target, IMiniWizardStep firstStep, double width = double.NaN)
        {
            MiniWizardPanel panel = new MiniWizardPanel(firstStep, this);
            // NaN means auto-size, so Width is left unset and the measured size drives layout.
            if (!double.IsNaN(width)) panel.Width = width;
            Content = panel;
            LayoutStrategy = new MiniWizardLayerLayoutStrategy(target);
            // With AutoClose on and no overlay, the wizard behaves like a popup over the live
            // page.
            AutoClose = true;
            ShowOverlay = false;
        }

        /// <inheritdoc />
        protected override void OnAfterClose()
        {
            base.OnAfterClose();
            // Raised after the base close completes, so handlers see the layer already closed.
            if (closed != null) closed(this, EventArgs.Empty);
        }

        #region IMiniWizardPanel Members
        event EventHandler closed;
        /// <inheritdoc />
        public event EventHandler Closed
        {
            add { closed += value; }
            remove { closed -= value; }
        }
        #endregion
    }

    /// <summary>
    /// A layout strategy that attempts to display a panel horizontally centered to a point and as close to the point vertically as
    /// possible while still showing the panel.
    /// </summary>
    /// <exclude />
    public sealed class MiniWizardLayerLayoutStrategy : ISilverLayerLayoutStrategy
    {
        private GlobalRectangle target;

        /// <summary>
        /// Creates a new MiniWizardLayerLayoutStrategy instance.
        /// </summary>
        /// <param name="target">The area that the panel points to.</param>
        public MiniWizardLayerLayoutStrategy(GlobalRectangle target)
        {
            this.target = target;
        }

        /// <inheritdoc />
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            // Resolves the target's horizontal centre and bottom edge in global coordinates; the
            // panel first tries to hang below the target with its top there.
            GlobalRelativePoint relative = new GlobalRelativePoint(target, double.NaN, double.NaN, double.NaN, 0.0);
            Point pt = relative.GetPoint(null);

            double contentWidth = content.DesiredSize.Width;
            double contentHeight = content.DesiredSize.Height;
            Rect host = new Rect(0, 0, Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);
            // Starts centred under the target. For example, target x 300 and width 200 give area.X
            // 200.
            Rect area = ComputeFinalArea(pt, contentWidth, contentHeight,
                HorizontalAlignment.Center,
                VerticalAlignment.Top);
            bool attachToTop = true;

            //check to see if the area will be displayed fully - adjust the original calculation if
            //the result is going to be clipped
            bool canFullyShowContent = false;

            //horizontal wise
            if (host.Left > area.Left)
            {
                area.X = host.Left;
                canFullyShowContent = true;
            }

            if (host.Right < area.Right)
            {
                // Both sides overflow, so the panel is squeezed to the host width instead of being
                // shifted.
                if (canFullyShowContent)
                {
                    area.Width = host.Width;
                }
                else
                {
                    // Overflows only on the right, so it is shifted left to end at the host's
                    // right edge; if that pushes it past the left, it is pinned and shrunk to the
                    // host width.
                    area.X = host.Right - area.Width;
                    if (host.Left > area.Left)
                    {
                        area.X = host.Left;
                        area.Width = host.Width;
                    }
                }
            }

            //vertical wise
            if (area.Bottom > host.Bottom)//need to resize or switch attachment to bottom
            {
                // Only when the panel would run off the bottom is the alternative tried: anchor at
                // the target's top edge with the panel above it.
                GlobalRelativePoint relativeToTop = new GlobalRelativePoint(target, double.NaN, 0.0, double.NaN, double.NaN);
                Point ptAttachToTop = relativeToTop.GetPoint(null);
                Rect areaAttachToTop = ComputeFinalArea(ptAttachToTop, contentWidth, contentHeight, HorizontalAlignment.Center, VerticalAlignment.Bottom);
                // Keeps the horizontal placement already clamped above, so switching sides changes
                // only the vertical position.
                areaAttachToTop.X = area.Left;
                areaAttachToTop.Width = area.Width;

                if (areaAttachToTop.Top < host.Top)//attaching to top will also exceed the boundary of the layer - need to compute the percentage of the exceed values
                {
                    // This is the room left above the target, and the next line gives the room
                    // left below it. The larger one wins, and the panel is cut to that height.
                    double topExceed = areaAttachToTop.Bottom - host.Top;
                    double bottomExceed = host.Bottom - area.Top;
                    if (topExceed > bottomExceed)//attaching to top will have less exceed values
                    {
                        attachToTop = false;
                        area = areaAttachToTop;
                        area.Height = areaAttachToTop.Bottom - host.Top;
                        area.Y = host.Top;
                    }
                    else//attaching to bottom will have less exceed valeus
                    {
                        // Stays below the target but is shortened to end at the host's bottom.
                        area.Height = bottomExceed;
                    }
                }
                else//switch to attach to top
                {
                    attachToTop = false;
                    area = areaAttachToTop;
                }
            }

            MiniWizardPanel mwp;
            if (content is MiniWizardPanel)
            {
                mwp = (MiniWizardPanel)content;
                // Exactly one arrow is shown, on the side facing the target: the top arrow when
                // the panel hangs below it, the bottom arrow when it sits above it.
                mwp.ShowBottomArrow = !attachToTop;
                mwp.ShowTopArrow = attachToTop;
            }
            // The panel's maximum size is held to the largest room the host offers, so its content is laid out
            // within the visible region while still following later steps and host size changes.
            double roomBelow = host.Bottom - ComputeFinalArea(pt, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Top).Top;
            double roomAbove = ComputeFinalArea(new GlobalRelativePoint(target, double.NaN, 0.0, double.NaN, double.NaN).GetPoint(null), 0, 0, HorizontalAlignment.Center, VerticalAlignment.Bottom).Bottom - host.Top;
            content.MaxWidth = host.Width;
            content.MaxHeight = Math.Max(roomBelow, roomAbove);
            content.Arrange(area);
            return area;
        }

        /// <summary>
        /// A NaN or infinite coordinate falls back to 0 on that axis, so an unresolvable target
        /// still yields a finite rectangle.
        /// </summary>
        static Rect ComputeFinalArea(Point target, double width, double height, HorizontalAlignment hAlign, VerticalAlignment vAlign)
        {
            double x;
            if (double.IsNaN(target.X) || double.IsInfinity(target.X))
            {
                x = 0;
            }
            else
            {
                if (hAlign == HorizontalAlignment.Left) x = target.X;
                else if (hAlign == HorizontalAlignment.Right) x = target.X - width;
                else x = target.X - width / 2;
            }

            double y;
            if (double.IsNaN(target.Y) || double.IsInfinity(target.Y))
            {
                y = 0;
            }
            else
            {
                if (vAlign == VerticalAlignment.Top) y = target.Y;
                else if (vAlign == VerticalAlignment.Bottom) y = target.Y - height;
                else y = target.Y - height / 2;
            }

            Rect r = new Rect(x, y, width, height);
            return r;
        }
    }
}
