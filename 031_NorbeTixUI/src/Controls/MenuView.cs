/*
 * Builds a menu strip of item views from a list of MenuItem models, and drives their visual
 * states, selection and child menus. MenuView creates one view per item inside its "Presenter"
 * panel once the template is applied or Items is replaced, using SubmenuItemView for pinned items.
 * Each item view listens for mouse events on its "Hightlighter" template part and switches visual
 * states. On a click it either runs the item or toggles a ContextMenuView of the item's sub-items.
 * Selection is shared: a view that becomes selected registers itself as the menu's SelectedItem,
 * and the menu then clears IsSelected on the previous view.
 */
using NorbeTix.UI.Themes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// One item in a MenuView, with two visual state groups, one for selection and one for the
    /// mouse; the VisualStateManager is only asked to switch when the computed state name changes.
    /// </summary>
    [TemplateVisualState(GroupName = "Selection", Name = "Hover")]
    [TemplateVisualState(GroupName = "Selection", Name = "Normal")]
    [TemplateVisualState(GroupName = "Selection", Name = "Selected")]
    public class MenuItemView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The model this view shows; only the two-argument constructor sets it, so a view built by
        /// the parameterless one has no item and no owning menu.
        /// </summary>
        protected MenuItem item;

        MenuView menu;
        /// <summary>
        /// The open child menu, kept so that a second press on the indicator hides it instead of
        /// opening another.
        /// </summary>
        ContextMenuView contextMenuView;

        /// <summary>
        /// Template parts looked up in OnApplyTemplate; either can be null when the template lacks
        /// them, and each use checks for that.
        /// </summary>
        protected FrameworkElement childrenIndicator;
        protected FrameworkElement nodeHightlighter;

        /// <summary>
        /// Last state names passed to GoToState, used to skip repeated transitions; both are null
        /// until the first update.
        /// </summary>
        string lastSelectionState;
        string lastMouseState;

        bool selected;
        /// <summary>
        /// While true, the mouse state group is frozen; it is set while the item is selected or its
        /// child menu is open.
        /// </summary>
        bool suspendMouseEvents;

        public MenuItemView()
        {
            // Default for views made without a model; the model constructor replaces it with the
            // item's own flag.
            this.IsSelectable = true;
        }


        public MenuItemView(MenuView menu, MenuItem item) : this()
        {
            if (menu == null) throw new ArgumentNullException("menu");
            if (item == null) throw new ArgumentNullException("item");

            this.item = item;
            this.menu = menu;

            this.IsSelectable = item.IsSelectable;

            SetStyleKey();
        }

        public MenuItem Item => this.item;

        public bool IsSelected
        {
            get { return selected; }
            set
            {
                // The early return keeps repeated assignments from raising PropertyChanged again
                // and from calling back into the menu.
                if (selected == value) return;

                selected = value;

                if (selected)
                {
                    // Selecting this view tells the menu, whose SelectedItem setter sets the
                    // previous view's IsSelected to false; that call takes the else branch here,
                    // so it cannot loop back.
                    suspendMouseEvents = true;
                    if (menu != null)
                    {
                        menu.SelectedItem = this;
                    }
                }
                else
                {
                    suspendMouseEvents = false;
                }

                OnPropertyChanged("IsSelected");

                UpdateVisualState();
            }
        }

        public bool IsSelectable { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.childrenIndicator = GetTemplateChild("ChildrenIndicator") as FrameworkElement;
            var templatedParent = GetTemplateChild("Hightlighter") as FrameworkElement;

            // Handlers move from the old highlighter element to the new one, so reapplying the
            // template neither leaves the old element subscribed nor attaches the same handlers
            // twice.
            if (this.nodeHightlighter != templatedParent)
            {
                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter -= OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave -= OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown -= OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp -= OnNodeHightlighterMouseLeftButtonUp;
                }

                this.nodeHightlighter = templatedParent;

                if (this.nodeHightlighter != null)
                {
                    this.nodeHightlighter.MouseEnter += OnNodeHighlighterMouseEnter;
                    this.nodeHightlighter.MouseLeave += OnNodeHighlighterMouseLeave;
                    this.nodeHightlighter.MouseLeftButtonDown += OnNodeHightlighterMouseLeftButtonDown;
                    this.nodeHightlighter.MouseLeftButtonUp += OnNodeHightlighterMouseLeftButtonUp;
                }
            }
        }

        void UpdateVisualState()
        {
            // Selection wins over hover: a selected item under the mouse stays "Selected";
            // otherwise it is "MouseOver" or "Normal".
            var selectionState = this.selected ? "Selected" : this.IsMouseOver ? "MouseOver" : "Normal";
            if (selectionState != lastSelectionState)
            {
                this.lastSelectionState = selectionState;
                VisualStateManager.GoToState(this, lastSelectionState, true);
            }

            // While mouse events are suspended, the mouse group keeps its last state, for example
            // "MouseDown" from the press that opened a child menu, until the flag is cleared.
            if (!suspendMouseEvents)
            {
                var mouseState = this.IsMouseDown ? "MouseDown" : this.IsMouseOver ? "MouseOver" : "MouseOut";
                if (mouseState != lastMouseState)
                {
                    this.lastMouseState = mouseState;
                    VisualStateManager.GoToState(this, lastMouseState, true);
                }
            }
        }

        void SetStyleKey()
        {
            // Example: a pinned item that is the shared PinnedMenuItemSeparator gets
            // PinnedMenuSeparatorStyleKey, and any other pinned item gets PinnedMenuItemStyleKey;
            // an unpinned item equal to MenuItemSeparator gets MenuItemSeparatorStyleKey, and all
            // others keep MenuItemStyleKey. Separators are matched by reference to those static
            // instances.
            var styleKey = menu.MenuItemStyleKey;
            if (item.IsPinned)
            {
                styleKey = this.item == MenuItem.PinnedMenuItemSeparator ? menu.PinnedMenuSeparatorStyleKey : menu.PinnedMenuItemStyleKey;
            }
            else if (this.item == MenuItem.MenuItemSeparator)
            {
                styleKey = this.menu.MenuItemSeparatorStyleKey;
            }

            ThemeManager.SetStyleKey(this, styleKey);
        }

        /// <summary>
        /// Set by the highlighter handlers below and read when both visual states are picked.
        /// </summary>
        public bool IsMouseOver { get; set; }

        public bool IsMouseDown { get; set; }

        void OnNodeHighlighterMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = true;
            UpdateVisualState();
        }

        void OnNodeHighlighterMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsMouseOver = false;
            UpdateVisualState();
        }

        void OnNodeHightlighterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = true;
            this.UpdateVisualState();

            GlobalPoint p = new GlobalPoint(e);

            // The child menu opens on a press that lands inside a visible children indicator, or
            // on a press anywhere on an item that cannot be selected but has children.
            bool showChildrenMenu = false;
            showChildrenMenu |= childrenIndicator != null && childrenIndicator.Visibility == Visibility.Visible && p.IsInside(childrenIndicator);
            showChildrenMenu |= !IsSelectable && this.item.HasChildren;

            if (showChildrenMenu)
            {
                // Freezes the mouse state until the child menu closes or turns out to be empty;
                // ShowChildrenMenu clears the flag on each of those paths.
                this.suspendMouseEvents = true;

                ShowChildrenMenu();
            }
        }

        void OnNodeHightlighterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.IsMouseDown = false;
            this.UpdateVisualState();

            GlobalPoint p = new GlobalPoint(e);


            // The same test as on press, so the release that ends a press on the indicator, or on
            // an unselectable parent item, does not also run the item's Clicked.
            bool dontExecute = false;
            dontExecute |= childrenIndicator != null && childrenIndicator.Visibility == Visibility.Visible && p.IsInside(childrenIndicator);
            dontExecute |= !IsSelectable && this.item.HasChildren;

            if (!dontExecute)
            {
                // The only path that executes the item; it does not change IsSelected.
                this.Item.Clicked();
            }
        }

        void ShowChildrenMenu()
        {
            // Works as a toggle: a press while the child menu is shown hides it and drops the
            // reference, so the next press builds a fresh menu from BuildSubMenuItems.
            if (contextMenuView?.IsShown ?? false)
            {
                suspendMouseEvents = false;
                contextMenuView.Hide();
                contextMenuView = null;
                UpdateVisualState();
            }
            else
            {
                var view = CreateChildrenContextMenu();
                // No sub-items means no menu, so the suspension set on press is undone at once.
                if (view == null)
                {
                    suspendMouseEvents = false;
                    UpdateVisualState();
                    return;
                }
                // Restores the mouse state whenever the menu reports it was hidden, including
                // closes caused by AutoCloseMenu or AutoHideMenu and not only the toggle above.
                view.MenuHidden += (o, e) =>
                {
                    suspendMouseEvents = false;
                    UpdateVisualState();
                };

                this.contextMenuView = view;
                view.Show();
            }
        }

        ContextMenuView CreateChildrenContextMenu()
        {
            var items = this.item.BuildSubMenuItems();
            // An empty sub-item array gives null, which ShowChildrenMenu treats as nothing to
            // show.
            if (items.Length == 0) return null;

            // A non-empty string Tag on this view becomes the theme style key of the child menu;
            // otherwise the menu keeps its default style.
            var styleKey = this.Tag as string;

            var menu = new ContextMenuView(items);

            if (!string.IsNullOrEmpty(styleKey))
                ThemeManager.SetStyleKey(menu, styleKey);

            this.SetMenuViewProperties(menu);

            return menu;
        }

        /// <summary>
        /// Anchors the child menu to the children indicator and turns on auto close and auto hide;
        /// without an indicator part the menu keeps its defaults.
        /// </summary>
        protected virtual void SetMenuViewProperties(ContextMenuView contextMenuView)
        {
            if (childrenIndicator != null)
            {
                contextMenuView.StickTo = GlobalRelativePoint.Create(childrenIndicator, double.NaN, double.NaN, -16, 0);
                contextMenuView.HorizontalAlignment = HorizontalAlignment.Left;
                contextMenuView.VerticalAlignment = VerticalAlignment.Top;
                contextMenuView.AutoCloseMenu = true;
                contextMenuView.AutoHideMenu = true;
                contextMenuView.MenuCorners = Corners.UseTopRight | Corners.UseBottomLeft | Corners.UseBottomRight;
            }
        }
    }

    /// <summary>
    /// Item view used for pinned items; its child menu is anchored to the highlighter element
    /// instead of the children indicator and uses only the two bottom corners.
    /// </summary>
    public class SubmenuItemView : MenuItemView
    {
        public SubmenuItemView()
        {
        }

        public SubmenuItemView(MenuView menu, MenuItem item) : base(menu, item)
        {
        }

        protected override void SetMenuViewProperties(ContextMenuView contextMenuView)
        {
            if (nodeHightlighter != null)
            {
                contextMenuView.StickTo = GlobalRelativePoint.Create(nodeHightlighter, 0, double.NaN, double.NaN, 7);
                contextMenuView.HorizontalAlignment = HorizontalAlignment.Left;
                contextMenuView.VerticalAlignment = VerticalAlignment.Top;
                contextMenuView.AutoCloseMenu = true;
                contextMenuView.AutoHideMenu = true;
                contextMenuView.MenuCorners = Corners.UseBottomLeft | Corners.UseBottomRight;
            }
        }
    }

    [TemplatePart(Name = "Presenter", Type = typeof(Panel))]
    public partial class MenuView : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The model list behind the views; the Items setter replaces this reference rather than
        /// copying the list.
        /// </summary>
        List<MenuItem> items;
        /// <summary>
        /// The last view that reported itself selected; the menu deselects it when another view
        /// takes over.
        /// </summary>
        MenuItemView selectedItem;

        bool useItemsSeparator;

        /// <summary>
        /// Raised with the new view, which may be null, after the previous view has been
        /// deselected.
        /// </summary>
        public event Action<MenuItemView> SelectedItemChanged;

        public MenuView()
        {
            // Items starts as an empty list, so no views are built until Items is assigned.
            InitializeComponent();

            items = new List<MenuItem>();
        }

        #region Style Keys

        public string MenuItemStyleKey
        {
            get
            {
                return (string)GetValue(MenuItemStyleKeyProperty);
            }
            set
            {
                SetValue(MenuItemStyleKeyProperty, value);
            }
        }

        public string MenuItemSeparatorStyleKey
        {
            get
            {
                return (string)GetValue(MenuSeparatorStyleKeyProperty);
            }
            set
            {
                SetValue(MenuSeparatorStyleKeyProperty, value);
            }
        }


        public string PinnedMenuItemStyleKey
        {
            get
            {
                return (string)GetValue(PinnedMenuItemStyleKeyProperty);
            }
            set
            {
                SetValue(PinnedMenuItemStyleKeyProperty, value);
            }
        }

        public string PinnedMenuSeparatorStyleKey
        {
            get
            {
                return (string)GetValue(PinnedMenuSeparatorStyleKeyProperty);
            }
            set
            {
                SetValue(PinnedMenuSeparatorStyleKeyProperty, value);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Registered with null metadata, so each style key is null until it is set in XAML or in
        /// code.
        /// </summary>
        public static DependencyProperty MenuItemStyleKeyProperty = DependencyProperty.Register(
            "MenuItemStyleKey",
            typeof(string),
            typeof(MenuView),
            null);

        /// <summary>
        /// The field name differs from the registered name "MenuItemSeparatorStyleKey"; the CLR
        /// wrapper MenuItemSeparatorStyleKey reads and writes through this field.
        /// </summary>
        public static DependencyProperty MenuSeparatorStyleKeyProperty = DependencyProperty.Register(
            "MenuItemSeparatorStyleKey",
            typeof(string),
            typeof(MenuView),
            null);


        public static DependencyProperty PinnedMenuItemStyleKeyProperty = DependencyProperty.Register(
            "PinnedMenuItemStyleKey",
            typeof(string),
            typeof(MenuView),
            null);

        public static DependencyProperty PinnedMenuSeparatorStyleKeyProperty = DependencyProperty.Register(
            "PinnedMenuSeparatorStyleKey",
            typeof(string),
            typeof(MenuView),
            null);

        /// <summary>
        /// Null until the template is applied; all view building waits for it.
        /// </summary>
        StackPanel presenter = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var presenter = GetTemplateChild("Presenter") as StackPanel;
            // Views are rebuilt only when a different panel instance arrives, so reapplying the
            // same template does not recreate them.
            if (this.presenter != presenter)
            {
                this.presenter = presenter;

                BuildMenuItemViews();
            }
        }

        public List<MenuItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                // When a different list is assigned, the previous list is emptied before the
                // reference changes; assigning the same list only rebuilds the views.
                if (!ReferenceEquals(this.items, value))
                    this.items.Clear();
                this.items = value;
                BuildMenuItemViews();
            }
        }

        public bool UseItemsSeparator
        {
            get { return useItemsSeparator; }
            set { useItemsSeparator = value; }
        }


        /// <summary>
        /// Assigning this directly does not mark the new view as selected; setting IsSelected on a
        /// view does both.
        /// </summary>
        public MenuItemView SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (this.selectedItem == value) return;

                if (this.selectedItem != null)
                    this.selectedItem.IsSelected = false;

                this.selectedItem = value;

                this.SelectedItemChanged?.Invoke(this.selectedItem);
            }
        }

        public StackPanel Presenter => presenter;


        public FrameworkElement SelectMenuItem(string label)
        {
            // Returns null before the template is applied, and also when no view's item has a
            // label equal to the argument.
            if (presenter == null) return null;

            // The first match in panel order wins when several items share a label; the comparison
            // is ordinary string equality.
            var itemView = presenter.Children.OfType<UIElement>().FirstOrDefault(element => element is MenuItemView && (element as MenuItemView).Item.Label == label) as FrameworkElement;
            // Setting IsSelected goes back through SelectedItem, which deselects the old view and
            // raises SelectedItemChanged.
            if (itemView != null)
            {
                (itemView as MenuItemView).IsSelected = true;
            }

            return itemView;
        }

        void BuildMenuItemViews()
        {
            if (presenter != null)
            {
                // Existing views are thrown away and recreated in Items order, so any selection
                // held by the old views is lost.
                presenter.Children.Clear();

                foreach (var item in items)
                {
                    var itemView = item.IsPinned ? new SubmenuItemView(this, item) : new MenuItemView(this, item);
                    presenter.Children.Add(itemView);
                }
            }
        }
    }
}
