/*
 * A horizontal panel for the menu that hides trailing items when its children are too wide and
 * shows the overflow indicator in their place. Measuring shrinks hidden children to a zero desired
 * size. Arranging then gives them no space, and the menu uses that zero size to find hidden items.
 * Measuring needs an indicator child to be present.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.Menu {
    public class SilverMenuViewPanel : Panel {
        protected override Size MeasureOverride(Size availableSize) {
            Size unconstrained = new Size(0d, 0d); // Max dimensions of child
            Size constrained = new Size(double.PositiveInfinity, double.PositiveInfinity);
            Size largest = new Size(0d, 0d);
            // The indicator is collapsed first so the fit check counts only items and separators.
            SilverMenuItemView dummyElement = Children.OfType<SilverMenuItemView>().FirstOrDefault(item => item.ViewType == MenuItemViewType.ItemsIndicator);
            dummyElement.Visibility = Visibility.Collapsed;
            foreach (UIElement child in Children) {
                if (child == null || child.Visibility != Visibility.Visible)
                    continue;
                child.Measure(constrained);
                unconstrained.Width += child.DesiredSize.Width;
               
                if (child.DesiredSize.Height > unconstrained.Height)
                    unconstrained.Height = child.DesiredSize.Height;
            }
            if (unconstrained.Width > availableSize.Width) {
                //we have to shrink this down to show indicators, collapse all items that are larger than available size 
                int hiddenCount = 0;
                bool foundItem = false;
                bool hadCurrentView = false;
                SilverMenuItemView thisOneFits = null;
                // Walks back from the last child and stops at index 2, so the first item and the
                // separator after it are never hidden.
                for (int i = Children.Count - 1; i > 1; i--) {
                    
                    // Fit is checked only after the last removed child was a normal item, so
                    // removal always ends on an item and leaves its preceding separator before the
                    // indicator.
                    if (foundItem && unconstrained.Width <= availableSize.Width) {
                        thisOneFits = Children[i] as SilverMenuItemView;
                        break;
                    }


                    SilverMenuItemView eachItem = Children[i] as SilverMenuItemView;
                    if (eachItem != null && eachItem.ViewType != MenuItemViewType.ItemsIndicator) {
                        unconstrained.Width -= Children[i].DesiredSize.Width;
                        // Measuring against a zero size gives a zero desired width, which hides
                        // the child when arranging and marks it hidden for the menu.
                        eachItem.Measure(largest);
                        foundItem = eachItem.ViewType == MenuItemViewType.Normal;
                        
                        if (eachItem.ViewType == MenuItemViewType.Normal) {
                            if(eachItem.IsCurrentView)
                                hadCurrentView = true;
                            
                            hiddenCount++;


                            // Example: available width 300, with items 100 wide and separators 10,
                            // gives 320. Removing the last item leaves 220. The indicator is
                            // labelled "More (1)" and shown, and its growth in width (say 0 to 60)
                            // is added for 280, so the next pass breaks because 280 fits.
                            dummyElement.Model.Label = string.Format(SilverMenuItem.MoreItemsFormatter, hiddenCount);
                            double widthBeforelayout = dummyElement.DesiredSize.Width;
                            dummyElement.Visibility = Visibility.Visible;
                            dummyElement.Measure(constrained);
                            widthBeforelayout = dummyElement.DesiredSize.Width - widthBeforelayout;
                            unconstrained.Width += widthBeforelayout;
                        }
                    }
                }


            }
            return unconstrained;
        }
        protected override Size ArrangeOverride(Size finalSize) {
            double currentWidth = 0;
            Size tmp = new Size(0d, 0d);
            Rect newRect;
            double x = 0;
            double y = 0;
            // Children are laid out left to right; any child after the first that would pass the
            // final width gets an empty rectangle, and zero-sized hidden children take no space.
            for (int i = 0; i < Children.Count; i++) {
                UIElement child = Children[i];
                if (child == null || child.Visibility != Visibility.Visible)
                    continue;
                if (i > 0 && currentWidth + child.DesiredSize.Width > finalSize.Width) {
                    child.Arrange(new Rect(0, 0, 0, 0));
                    continue;
                }
                newRect = new Rect(new Point(x, y), child.DesiredSize);
                x += newRect.Width;

                FrameworkElement childFe = child as FrameworkElement;
                if (childFe != null) {
                    // Top alignment keeps y at 0, while Stretch fills the full height.
                    if (childFe.VerticalAlignment == VerticalAlignment.Bottom)
                        newRect.Y = finalSize.Height - newRect.Height;
                    else if (childFe.VerticalAlignment == VerticalAlignment.Center)
                        newRect.Y += (finalSize.Height - newRect.Height) / 2;
                    else if (childFe.VerticalAlignment == VerticalAlignment.Stretch)
                        newRect.Height = finalSize.Height;
                }

                child.Arrange(newRect);

                currentWidth += child.DesiredSize.Width;
                tmp.Width = Math.Max(tmp.Width, x);
            }
            // Clips drawing to the measured size and reports that size instead of finalSize.
            Clip = new RectangleGeometry() { Rect = new Rect(0, 0, DesiredSize.Width, DesiredSize.Height) };
            return DesiredSize;
        }
    }
}
