/*
 * A TabControl whose template can place the tab strip on top or on the left, each placement with
 * its own scroll viewer, tab panel and border, plus an optional new-tab button. OnApplyTemplate
 * looks these parts up by name, wires the button, and copies CornerRadius to both borders; later
 * CornerRadius sets reach only the border for the current placement. Selecting a tab, or adding
 * one with the button, scrolls the top strip so the tab is visible. The scroll is animated through
 * a private attached property, because ScrollViewer.HorizontalOffset cannot be set directly. Items
 * added while NewTabStyleKey is set get that style key and stretched content.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using System.Collections.Specialized;
using System.Linq;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "TabPanelTop", Type = typeof(TabPanel))]
    [TemplatePart(Name = "PART_Border_Top", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Border_Left", Type = typeof(Border))]
    [TemplatePart(Name = "TabPanelLeft", Type = typeof(TabPanel))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_ScrollViewer_Left", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_NewTabButton", Type = typeof(Button))]
    public class SilverTabControl : TabControl
    {
        /// <summary>
        /// Animating this attached property on the scroll viewer moves the viewer, because the
        /// change callback calls ScrollToHorizontalOffset with each new value. Setting it on
        /// anything other than a ScrollViewer throws.
        /// </summary>
        private static readonly DependencyProperty OffsetProperty = DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(SilverTabControl), new PropertyMetadata(OnOffsetPropertyChanged));

        private ScrollViewer scrollViewer;
        private ScrollViewer scrollViewerLeft;

        private TabPanel tabPanelTop;
        private TabPanel tabPanelLeft;

        private Border borderTop;
        private Border borderLeft;

        private Button newTabButton;

        public static readonly DependencyProperty ShowNewTabButtonProperty = DependencyProperty.Register(
            "ShowNewTabButton", typeof(bool), typeof(SilverTabControl), new PropertyMetadata(false));

        public static readonly DependencyProperty NewTabStyleKeyProperty = DependencyProperty.Register(
            "NewTabStyleKey", typeof(string), typeof(SilverTabControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowTabHeaderProperty =
            DependencyProperty.Register("ShowTabHeader", typeof (bool), typeof (SilverTabControl),
                                        new PropertyMetadata(true));

        /// <summary>
        /// Kept in a field so the value outlives template changes and can be applied to borders
        /// found later in OnApplyTemplate.
        /// </summary>
        private CornerRadius cornerRadius = new CornerRadius();

        /// <summary>
        /// When set, the new-tab button calls this instead of adding a default tab.
        /// </summary>
        public Action AddTabActionHandler = null;

        private static void OnOffsetPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var scrollViewer = dependencyObject as ScrollViewer;

            if (scrollViewer == null)
            {
                throw new ArgumentNullException("dependencyObject");
            }

            scrollViewer.ScrollToHorizontalOffset((double)eventArgs.NewValue);
        }

        public bool ShowNewTabButton
        {
            get { return (bool)GetValue(ShowNewTabButtonProperty); }
            set { SetValue(ShowNewTabButtonProperty, value); }
        }

        public string NewTabStyleKey
        {
            get { return (string)GetValue(NewTabStyleKeyProperty); }
            set { SetValue(NewTabStyleKeyProperty, value); }
        }

        public bool ShowTabHeader
        {
            get { return (bool) GetValue(ShowTabHeaderProperty); }
            set { SetValue(ShowTabHeaderProperty, value); }
        }

        private Border CurrentBorder
        {
            get { return TabStripPlacement == Dock.Left ? borderLeft : borderTop; }
        }

        public double DesignerCornerRadius
        {
            // The getter averages the four corners; for example, radii 2, 2, 4, 4 give 3. The
            // setter applies one uniform radius.
            get { return (CornerRadius.TopLeft + CornerRadius.TopRight + CornerRadius.BottomLeft + CornerRadius.BottomRight) / 4.0; }
            set { CornerRadius = new CornerRadius(value); }
        }

        public CornerRadius CornerRadius
        {
            get { return cornerRadius; }
            set
            {
                cornerRadius = value;
                if (CurrentBorder != null) CurrentBorder.CornerRadius = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            scrollViewerLeft = GetTemplateChild("PART_ScrollViewer_Left") as ScrollViewer;

            // Detaching from the previous template's button keeps it from still adding tabs after
            // the template is re-applied.
            if (newTabButton != null)
            {
                newTabButton.Click -= OnNewTabButtonClick;
            }

            newTabButton = GetTemplateChild("PART_NewTabButton") as Button;

            if (newTabButton != null)
            {
                newTabButton.Click += OnNewTabButtonClick;
            }

            tabPanelTop = GetTemplateChild("TabPanelTop") as TabPanel;
            tabPanelLeft = GetTemplateChild("TabPanelLeft") as TabPanel;

            borderTop = GetTemplateChild("PART_Border_Top") as Border;
            if (borderTop != null) borderTop.CornerRadius = CornerRadius;

            borderLeft = GetTemplateChild("PART_Border_Left") as Border;
            if (borderLeft != null) borderLeft.CornerRadius = CornerRadius;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            base.OnSelectionChanged(args);

            // AddedItems is empty when the selection is cleared; otherwise only the first added
            // item is scrolled into view.
            if (args.AddedItems.Count == 0)
                return;

            ScrollTabIntoViewport((TabItem)args.AddedItems[0]);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // This runs before base.OnItemsChanged, so new tabs already have their style and
            // alignment when the base class handles them. A tab that already has a Style keeps it,
            // but the stretch alignment is set on every new tab.
            if (!string.IsNullOrWhiteSpace(NewTabStyleKey) && e.NewItems != null)
            {
                foreach (var tabItem in e.NewItems.OfType<TabItem>())
                {
                    if (tabItem.Style == null) ThemeManager.SetStyleKey(tabItem, NewTabStyleKey);
                    tabItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    tabItem.VerticalContentAlignment = VerticalAlignment.Stretch;
                    tabItem.InvalidateArrange();
                }
            }

            base.OnItemsChanged(e);
        }

        private void OnNewTabButtonClick(object sender, RoutedEventArgs e)
        {
            if (AddTabActionHandler != null)
            {
                AddTabActionHandler();
            }
            else
            {
                // The header number comes from the current count; with 3 items, the new tab is
                // "Tab 4".
                var tabItem = new TabItem
                {
                    Header = string.Format("Tab {0}", Items.Count + 1)
                };

                ThemeManager.SetStyleKey(tabItem, NewTabStyleKey);

                Items.Add(tabItem);

                // Scrolling and selection are handed to InvokeOnLayoutUpdated instead of being
                // done at once; the scroll relies on the tab's layout bounds.
                tabItem.InvokeOnLayoutUpdated(() =>
                {
                    ScrollTabIntoViewport(tabItem);
                    tabItem.IsSelected = true;
                });
            }

        }

        private void ScrollTabIntoViewport(TabItem tabItem)
        {
            if (scrollViewer == null || tabItem == null)
                return;

            // Only the top strip is scrolled; scrollViewerLeft is never scrolled here.
            if (TabStripPlacement != Dock.Top)
                return;

            var scrollContentPresenter = (ScrollContentPresenter)scrollViewer.GetVisualDescendants().FirstOrDefault(obj => obj is ScrollContentPresenter);

            if (scrollContentPresenter == null)
                return;

            // Bounds relative to the scroll content presenter are in viewport coordinates, so Left
            // 0 is the visible left edge.
            var tabItemBounds = tabItem.GetBoundsRelativeTo(scrollContentPresenter);

            if (tabItemBounds == null)
                return;

            var viewportOffset = scrollViewer.HorizontalOffset;
            var viewportWidth = scrollViewer.ViewportWidth;
            var overScrollAmount = 0.0;

            // For example, with viewport width 300, offset 100 and a tab spanning 250 to 380, the
            // tab overshoots by 80, so the offset becomes 180 plus the panel's right margin.
            if (viewportWidth < tabItemBounds.Value.Right)
            {
                overScrollAmount = tabItemBounds.Value.Right - viewportWidth;
                viewportOffset += overScrollAmount;

                if (tabPanelTop != null)
                    viewportOffset += tabPanelTop.Margin.Right;
            }

            // Subtracting overScrollAmount gives the tab's left edge after the first shift. For
            // example, a tab spanning -40 to 60 needs no right shift, so the offset drops by 40,
            // and also by the panel's left margin. A tab wider than the viewport is pulled back
            // here so its left edge shows.
            if (tabItemBounds.Value.Left - overScrollAmount < 0.0)
            {
                viewportOffset -= overScrollAmount - tabItemBounds.Value.Left;

                if (tabPanelTop != null)
                    viewportOffset -= tabPanelTop.Margin.Left;
            }

            // No animation is started when the tab is already fully visible.
            if (viewportOffset != scrollViewer.HorizontalOffset)
                AnimatedScrollToOffset(scrollViewer.HorizontalOffset, viewportOffset);
        }

        private void AnimatedScrollToOffset(double from, double to)
        {
            var storyboard = new Storyboard();
            // The animation runs from the current offset to the target over 250 ms and drives
            // OffsetProperty on scrollViewer.
            var animation = new DoubleAnimation { From = @from, To = to, Duration = TimeSpan.FromMilliseconds(250) };
            Storyboard.SetTarget(animation, scrollViewer);
            Storyboard.SetTargetProperty(animation, new PropertyPath(OffsetProperty));
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
