/*
 * Hosts a set of child elements inside a templated ExpandPanel and, on mouse enter, lifts that
 * panel into a Popup so its full content can show beyond the control's own bounds. OnApplyTemplate
 * must run first: it finds the template parts, copies any children already in Children into the
 * panel, creates the popup and moves PART_PopupChild into it. The Children collection is mirrored
 * into the panel through its CollectionChanged handler once the panel exists. The popup's content
 * control restores the panel to its template parent when the mouse leaves it. ExpandDirection
 * decides where the popup opens and which indicator is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows.Input;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = "PART_PanelParent", Type = typeof(Panel))]
    [TemplatePart(Name = "PART_UpIndicator", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_ExpandPanel", Type = typeof(ExpandPanel))]
    [ContentProperty("Children")]
    [TemplatePart(Name = "PART_PopupContent", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_PopupChild", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DownIndicator", Type = typeof(FrameworkElement))]
    public class SilverExpandPanel : Control
    {
        /// <summary>
        /// Null until OnApplyTemplate creates it, and a new Popup is created on every template
        /// application; mouse-enter expansion does nothing while it is null.
        /// </summary>
        public Popup popup { get; set; }
        public enum ExpandDirections
        {
            Up,
            Down
        }

        public enum ExpandTypes
        {
            Popup,
            Enlarge
        }

        /// <summary>
        /// The template's ExpandPanel that actually holds the children; it moves between
        /// panelParent and contentControl as the popup opens and closes.
        /// </summary>
        private ExpandPanel panel;
        private ContentControl contentControl;
        private Panel panelParent;
        private FrameworkElement upIndicator;
        private FrameworkElement downIndicator;
        /// <summary>
        /// Backing list for the XAML content; edits reach the panel only through
        /// _children_CollectionChanged, which is subscribed in the constructor.
        /// </summary>
        private ObservableCollection<UIElement> _children;
        public ObservableCollection<UIElement> Children
        {
            get
            {
                return _children;
            }
            set
            {
                _children = value;
            }
        }

        public static readonly DependencyProperty ExpandPanelProperty =
            DependencyProperty.Register("ExpandPanel", typeof(ExpandPanel), typeof(SilverExpandPanel), null);
        public ExpandPanel ExpandPanel
        {
            get { return (ExpandPanel)GetValue(ExpandPanelProperty); }
            set { SetValue(ExpandPanelProperty, value); }
        }
        public static readonly DependencyProperty ExpandTypeProperty =
            DependencyProperty.Register("ExpandType", typeof(ExpandTypes), typeof(SilverExpandPanel), new PropertyMetadata(ExpandTypes.Popup));
        public ExpandTypes ExpandType
        {
            get { return (ExpandTypes)GetValue(ExpandTypeProperty); }
            set { SetValue(ExpandTypeProperty, value); }
        }
        public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(ExpandDirections), typeof(SilverExpandPanel),
            new PropertyMetadata(ExpandDirections.Down, new PropertyChangedCallback(OnExpandDirectionChange)));
        public ExpandDirections ExpandDirection
        {
            get { return (ExpandDirections)GetValue(ExpandDirectionProperty); }
            set { SetValue(ExpandDirectionProperty, value); }
        }
        public static void OnExpandDirectionChange(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SilverExpandPanel panel = o as SilverExpandPanel;
            if (panel != null)
            {
                // Before the template is applied the indicators do not exist, so a direction
                // change only takes effect here afterwards; OnApplyTemplate sets their initial
                // visibility instead.
                if (panel.upIndicator == null || panel.downIndicator == null) 
                    return;
                SilverExpandPanel.ExpandDirections direction = (SilverExpandPanel.ExpandDirections)e.NewValue;
                if (direction == SilverExpandPanel.ExpandDirections.Down)
                {
                    panel.upIndicator.Visibility = Visibility.Collapsed;
                    panel.downIndicator.Visibility = Visibility.Visible;
                }
                else
                {
                    panel.upIndicator.Visibility = Visibility.Visible;
                    panel.downIndicator.Visibility = Visibility.Collapsed;
                }
            }
        }

        #region Initializer
        /// <summary>
        /// Subscribing before any content is set means children declared in XAML raise Add events;
        /// because panel is still null then, OnApplyTemplate copies them in later.
        /// </summary>
        public SilverExpandPanel()
        {
            _children = new ObservableCollection<UIElement>();
            _children.CollectionChanged += new NotifyCollectionChangedEventHandler(_children_CollectionChanged);
            this.MouseEnter += new MouseEventHandler(SilverExpandPanel_MouseEnter);
            this.MouseLeave += new MouseEventHandler(SilverExpandPanel_MouseLeave);
            Themes.ThemeManager.SetStyleKey(this, "SilverExpandPanelStyle");
        }

        private void SilverExpandPanel_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void SilverExpandPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ExpandType == ExpandTypes.Popup)
            {
                if (popup != null)
                {
                    if (panel.NeedsExpand)
                    {
                        if ((contentControl != null) && (panelParent != null))
                        {
                            // One dimension is held at its current size and the other left
                            // unbounded, so DesiredSize reports how far the content would grow;
                            // for a horizontal panel 150 wide, the desired height is its height
                            // when laid out within those 150.
                            if (panel.Orientation == Orientation.Horizontal) panel.Measure(new Size(panel.ActualWidth, double.PositiveInfinity));
                            else panel.Measure(new Size(double.PositiveInfinity, panel.ActualHeight));
                            double height = panel.DesiredSize.Height;
                            double width = panel.DesiredSize.Width;
                            // Taking the larger of actual and desired size keeps the popup at
                            // least as big as the panel already is on screen.
                            contentControl.Width = panel.ActualWidth > width ? panel.ActualWidth : width;
                            contentControl.Height = panel.ActualHeight > height ? panel.ActualHeight : height;
                            SetValue(ExpandPanelProperty, panel);
                            // An element can have only one visual parent, so the panel leaves
                            // panelParent before it becomes the content control's Content.
                            panelParent.Children.Remove(panel);
                            contentControl.Content = ExpandPanel;
                            //get the location of the rootVisual so we know where we really need to put this popup
                            Point transform = this.TransformToVisual(Application.Current.RootVisual).Transform(new Point(0, 0));
                            if (ExpandDirection == ExpandDirections.Down)
                            {
                                popup.HorizontalOffset = transform.X;
                                popup.VerticalOffset = transform.Y;
                            }
                            else if (ExpandDirection == ExpandDirections.Up)
                            {
                                popup.HorizontalOffset = transform.X;
                                // The popup is shifted up so its bottom edge lines up with this
                                // control's bottom: with Y 200, control height 30 and popup height
                                // 120, the offset is 200 - 90 = 110, ending at 230.
                                popup.VerticalOffset = transform.Y - (contentControl.Height - this.ActualHeight);
                            }
                            popup.IsOpen = true;
                        }
                    }
                }
            }
            else //enlarge
            {
            }
        }

        void _children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made before the template exists are not mirrored here; OnApplyTemplate
            // copies the whole collection once the panel is found.
            if (panel != null)
            {
                UIElement child; 
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (object o in e.NewItems)
                    {
                        child = (UIElement)o;
                        panel.Children.Add(child);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (object o in e.OldItems)
                    {
                        child = (UIElement)o;
                        panel.Children.Remove(child);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (object o in e.OldItems)
                    {
                        child = (UIElement)o;
                        panel.Children.Remove(child);
                    }
                    foreach (object o in e.NewItems)
                    {
                        child = (UIElement)o;
                        panel.Children.Add(child);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A Reset clears the panel without re-adding anything.
                    panel.Children.Clear();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            panelParent = GetTemplateChild("PART_PanelParent") as Panel;
            panel = GetTemplateChild("PART_ExpandPanel") as ExpandPanel;
            if (panel != null)
            {
                // Picks up children added before the template was applied, when the change handler
                // had no panel to forward to.
                foreach (UIElement child in Children)
                {
                    panel.Children.Add(child);
                }
                ExpandPanel = panel;
            }
            contentControl = GetTemplateChild("PART_PopupContent") as ContentControl;
            if (contentControl != null)
            {
                contentControl.MouseLeave += new MouseEventHandler(contentControl_MouseLeave);
            }
            // PART_PopupChild is moved into the popup only when it is a direct child of
            // panelParent; otherwise the popup is left without a child.
            popup = new System.Windows.Controls.Primitives.Popup();
            FrameworkElement pc = GetTemplateChild("PART_PopupChild") as FrameworkElement;
            if (pc != null)
            {
                if (panelParent.Children.Contains(pc))
                {
                    panelParent.Children.Remove(pc);
                    popup.Child = pc;
                }
            }
            upIndicator = GetTemplateChild("PART_UpIndicator") as FrameworkElement;
            downIndicator = GetTemplateChild("PART_DownIndicator") as FrameworkElement;
            // Each indicator is collapsed only when it does not match the current direction; the
            // other keeps whatever visibility the template gave it.
            if (upIndicator != null) if (ExpandDirection == ExpandDirections.Down) upIndicator.Visibility = Visibility.Collapsed;
            if (downIndicator != null) if (ExpandDirection == ExpandDirections.Up) downIndicator.Visibility = Visibility.Collapsed;
        }

        private void contentControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing Content first detaches the panel from the content control so it can be
            // re-parented; the Contains check keeps a second leave from adding it twice, and Add
            // puts it at the end of panelParent's children.
            contentControl.Content = null;
            popup.IsOpen = false;
            if (!panelParent.Children.Contains(ExpandPanel)) panelParent.Children.Add(ExpandPanel);
        }

        #endregion

    }
}
