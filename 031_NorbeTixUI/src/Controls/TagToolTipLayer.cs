/*
 * Hosts a TagToolTip in a layer placed next to a target element, and keeps at most one such layer
 * open at a time through a static reference. Show first finds where the target sits within the
 * root visual and chooses one of four placements. That choice also updates the owner's connector
 * flags and, for right-aligned placements, its direction. Show then closes any previously opened
 * tooltip layer, records itself as the open one and calls the base Show.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace NorbeTix.UI.Controls
{
    internal class TagToolTipLayer: SilverLayer
    {
        public TagToolTip Owner
        {
            get { return owner; }
            // Also makes the tooltip the layer's content, which ComputeLayerPosition later aligns.
            set { Content = owner = value; }
        }
      
        /// <summary>
        /// The stickTo element for the tag tooltip
        /// </summary>
        internal void Show(FrameworkElement stickTo)
        {
            // Positioning runs before the base Show, so the layout strategy and alignment are
            // already set when the layer appears.
            this.ComputeLayerPosition(stickTo);
            this.CloseExistingTooltip();

            Show();
        }

        private void ComputeLayerPosition(FrameworkElement element)
        {
            HorizontalAlignment HAlignment;
            VerticalAlignment VAlignment;
            double verticalOffset, horizontalOffset;
            double updatedVerticalOffset, updatedHorizontalOffset;

            GeneralTransform transform = element.TransformToVisual(Application.Current.RootVisual);
            // Gives the target's top-left corner in root-visual coordinates; the tests below
            // compare it with the root's rendered size.
            Point position = transform.Transform(new Point(0, 0));

            Rect screenRect = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);

            // A corner within 300 units of the right edge and 200 of the bottom picks right/bottom
            // alignment. Example: in a 1024x768 root, a target at (900, 650) gives 1200 > 1024 and
            // 850 > 768, so this branch runs. A target at (100, 650) fails the width test and
            // falls through to the bottom-only branch.
            if ((position.X + 300 > screenRect.Width) && (position.Y + 200 > screenRect.Height))
            {
                HAlignment = HorizontalAlignment.Right;
                VAlignment = VerticalAlignment.Bottom;
                // NaN offsets go to AttachedLayoutStrategy unchanged; which offsets are NaN
                // differs in each branch.
                verticalOffset = Double.NaN;
                horizontalOffset = Double.NaN;
                updatedVerticalOffset = 0;
                updatedHorizontalOffset = -18;

                if (owner != null)
                {
                    owner.ConnectorDirection = FlowDirection.RightToLeft;
                    owner.ShowBottomConnector = true;
                    owner.ShowTopConnector = false;
                }
            }
            else if ((position.X + 300 > screenRect.Width))
            {
                HAlignment = HorizontalAlignment.Right;
                VAlignment = VerticalAlignment.Top;
                verticalOffset = Double.NaN;
                horizontalOffset = 15;
                updatedVerticalOffset = 0;
                updatedHorizontalOffset = Double.NaN;

                if (owner != null)
                {
                    owner.ConnectorDirection = FlowDirection.RightToLeft;
                    owner.ShowTopConnector = true;
                    owner.ShowBottomConnector = false;
                }
                
            }
            else if ((position.Y + 200 > screenRect.Height))
            {
                HAlignment = HorizontalAlignment.Left;
                VAlignment = VerticalAlignment.Bottom;
                verticalOffset = 0;
                horizontalOffset = Double.NaN;
                updatedVerticalOffset = Double.NaN;
                updatedHorizontalOffset = -18;

                if (owner != null)
                {
                    owner.ShowBottomConnector = true;
                    owner.ShowTopConnector = false;
                }
            }
            else
            {
                HAlignment = HorizontalAlignment.Left;
                VAlignment = VerticalAlignment.Top;
                verticalOffset = 0;
                horizontalOffset = 15;
                updatedVerticalOffset = Double.NaN;
                updatedHorizontalOffset = Double.NaN;

                if (owner != null)
                {
                    owner.ShowTopConnector = true;
                    owner.ShowBottomConnector = false;
                }
            }

            // Replaces any earlier strategy, so each Show recalculates the placement from the
            // target's current position.
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(element), verticalOffset, horizontalOffset, updatedVerticalOffset, updatedHorizontalOffset, false, false);
            Content.VerticalAlignment = VAlignment;
            Content.HorizontalAlignment = HAlignment;
        }
        
        private void CloseExistingTooltip()
        {
            CloseTooltip();
            // Recording this layer after the close lets the next Show, from any instance, close
            // it. If the open layer is this one, it is closed and then shown again.
            openLayer = this;
        }

        /// <summary>
        /// Public and static so code outside the layer can dismiss the open tooltip. It does
        /// nothing when no layer was recorded or the recorded one is already closed.
        /// </summary>
        public static void CloseTooltip()
        {
            if (openLayer != null && openLayer.IsShown)
            {
                openLayer.Close();
            }
        }

        TagToolTip owner;
        /// <summary>
        /// Shared by all instances; it keeps the last layer that called Show, even after that layer
        /// closes.
        /// </summary>
        static TagToolTipLayer openLayer;
    }
}
