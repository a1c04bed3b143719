/*
 * Shows a menu of ContextMenuItem entries, either embedded in the visual tree or floating in a
 * popup placed against a GlobalPoint anchor, and opens a nested submenu when an item with
 * sub-items is hovered. Show puts a root menu into one shared static popup and a submenu into its
 * own popup. It then computes flip overrides when the configured placement would overflow the root
 * visual, and positions the menu through UpdateTransform, which also repositions the open submenu
 * chain. Item views report hovering and clicking through ItemHovered and ItemSelected, and submenu
 * clicks are passed up to the root through MenuItemClicked. A left-button handler on the root
 * visual closes menus when the user clicks outside them, and Hide disposes the view, so a hidden
 * instance cannot be shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Browser;
using TorveNor.SL;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using System.IO;
using System.Windows.Markup;

namespace NorbeTix.UI.Controls
{
    [TemplateVisualState(GroupName = "Common", Name = "Normal")]
    [TemplateVisualState(GroupName = "Common", Name = "Highlighted")]
    [TemplateVisualState(GroupName = "Mouse", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "Mouse", Name = "MouseOut")]
    [TemplateVisualState(GroupName = "Mouse", Name = "Embedded")]

    [TemplatePart(Name = "CloseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "RightConnectorTranslate", Type = typeof(TranslateTransform))]
    [TemplatePart(Name = "TopConnectorTranslate", Type = typeof(TranslateTransform))]
    [TemplatePart(Name = "ContentArea", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Presenter", Type = typeof(Panel))]
    [TemplatePart(Name = "Title", Type = typeof(TextBlock))]
    [TemplatePart(Name = "LeftConnectorTranslate", Type = typeof(TranslateTransform))]
    [TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "BottomConnectorTranslate", Type = typeof(TranslateTransform))]
    public sealed class ContextMenuView : ContentControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised at the end of a Hide that really closed a popup-hosted menu; the args carry the
        /// clicked item, or null when the menu closed without a selection.
        /// </summary>
        public event ContextMenuHiddenEventHandler MenuHidden;

        /// <summary>
        /// Subscription to the root visual's left-button-down event; it is non-null only between
        /// AddGlobalLeftButtonDownHandler and RemoveGlobalLeftButtonDownHandler.
        /// </summary>
        private WeakEventListener<ContextMenuView, object, RoutedEventArgs> rootMouseLeftButtonDown;

        private FrameworkElement root = null;
        private FrameworkElement contentArea = null;
        /// <summary>
        /// Holds one ContextMenuItemView for each non-secondary item; OnPlaceholderItemsLoaded
        /// later replaces a placeholder's view here with views for the loaded items.
        /// </summary>
        private Panel presenter = null;
        private Panel secondaryPresenter = null;

        /// <summary>
        /// The single item view shown as hovered; ItemHovered keeps at most one, and
        /// OnApplyTemplate moves it onto the rebuilt view for the same item data.
        /// </summary>
        private ContextMenuItemView hoveredItemView = null;

        private Corners menuCorners = Corners.None;
        private Corners titleCorners = Corners.None;

        /// <summary>
        /// Popup used only by submenus (menus with a parent); root menus share the static
        /// menuHolder instead.
        /// </summary>
        private Popup selfPopup = null;

        private TranslateTransform rightConnectorTranslate = null;
        private TranslateTransform leftConnectorTranslate = null;
        private TranslateTransform topConnectorTranslate = null;
        private TranslateTransform bottomConnectorTranslate = null;

        /// <summary>
        /// Stored flags; the AutoHideMenu and AutoCloseMenu getters ignore them for submenus and
        /// return false.
        /// </summary>
        private bool autoHideEnabled = false;
        private bool autoCloseEnabled = false;

        /// <summary>
        /// Guards AddGlobalLeftButtonDownHandler and RemoveGlobalLeftButtonDownHandler so each
        /// subscribes or unsubscribes at most once per cycle.
        /// </summary>
        private bool autoHideGlobalHandleAdded = false;

        #region Runtime overrides

        /// <summary>
        /// Flip values computed by SetRuntimeOverrides when the configured placement overflows;
        /// null means no override, and the public getters use them only while IsShown is true.
        /// </summary>
        private GlobalPoint runtimeStick = null;
        private HorizontalAlignment? runtimeHorizontalAlignment = null;
        private VerticalAlignment? runtimeVerticalAlignment = null;
        private bool? runtimeHasLeftConnector = null;
        private bool? runtimeHasRightConnector = null;
        private bool? runtimeHasTopConnector = null;
        private bool? runtimeHasBottomConnector = null;
        private Corners? runtimeCorners = null;
        private Corners? runtimeTitleCorners = null;

        #endregion

        /// <summary>
        /// The item whose Items collection supplies this menu's entries; for a submenu it is the
        /// hovered parent item's data.
        /// </summary>
        private ContextMenuItem rootItem;
        private ContextMenuView parent;
        /// <summary>
        /// The open submenu, at most one at a time; ItemHovered creates it and HideChildMenu closes
        /// and clears it, so menus form a single chain through this field.
        /// </summary>
        private ContextMenuView child;
        /// <summary>
        /// Kept so Dispose can unsubscribe this submenu from its parent's PropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler parentPropertyChanged;
        private TextBlock titleElement;
        private ContextMenuViewTitle menuTitle;
        /// <summary>
        /// Last state names sent to VisualStateManager, so RefreshVisualStyle calls GoToState only
        /// when a group actually changes.
        /// </summary>
        private string lastVisualState;
        private string lastMouseVisualState;
        /// <summary>
        /// Empty means no separate highlighted key, in which case MenuStyleKey_Highlighted falls
        /// back to MenuStyleKey.
        /// </summary>
        private string menuStyleKey_Highlighted = string.Empty;
        private bool highlighted;
        private bool mouseOver;
        private bool hasTitle;
        private bool hasIcons;
        private bool hasCloseButton;
        private string title;
        /// <summary>
        /// Configured anchor; while shown, StickTo can return runtimeStick instead.
        /// </summary>
        private GlobalPoint stick;

        /// <summary>
        /// Set only for the duration of ItemSelected, so that a Hide triggered from a click handler
        /// can report which item was chosen.
        /// </summary>
        private ContextMenuItem lastSelectedItem = null;

        /// <summary>
        /// Defaults to positive infinity, which OnApplyTemplate treats as unset and replaces with a
        /// value derived from the root visual's height.
        /// </summary>
        public double ContextMenuMaxHeight
        {
            get { return (double)GetValue(ContextMenuMaxHeightProperty); }
            set { SetValue(ContextMenuMaxHeightProperty, value); }
        }
        public static readonly DependencyProperty ContextMenuMaxHeightProperty =
            DependencyProperty.Register("ContextMenuMaxHeight", typeof(double), typeof(ContextMenuView), new PropertyMetadata(double.PositiveInfinity));

        #region Construction

        /// <summary>
        /// Shared by every public and internal constructor to set the default normal and
        /// highlighted style keys before a root item exists.
        /// </summary>
        private ContextMenuView()
        {
            this.parent = null;
            this.child = null;
            this.stick = null;

            this.MenuStyleKey = "ContextMenuView_Normal";
            this.MenuStyleKey_Highlighted = "ContextMenuView_Highlighted";
        }

        /// <summary>
        /// Shows the entries of the given item's Items collection and applies the normal style key
        /// through ThemeManager.
        /// </summary>
        public ContextMenuView(ContextMenuItem rootItem)
            : this()
        {
            this.rootItem = rootItem;

            ThemeManager.SetStyleKey(this, MenuStyleKey);
        }

        /// <summary>
        /// Wraps the given items in a new root item, skipping null entries and accepting a null
        /// sequence as an empty menu.
        /// </summary>
        public ContextMenuView(params IEnumerable<ContextMenuItem> items)
            : this()
        {
            this.rootItem = new ContextMenuItem();
            if (items != null)
            {
                foreach (ContextMenuItem item in items)
                    if (item != null)
                        this.rootItem.Items.Add(item);
            }

            ThemeManager.SetStyleKey(this, MenuStyleKey);
        }

        /// <summary>
        /// Builds a submenu anchored to the hovered parent item view, copies the parent's
        /// Highlighted flag and follows later changes to it.
        /// </summary>
        internal ContextMenuView(ContextMenuView parentMenu, ContextMenuItemView parentItem, ContextMenuItem rootItem)
            : this()
        {
            this.rootItem = rootItem;
            this.parent = parentMenu;
            this.stick = GlobalRelativePoint.Create(parentItem, double.NaN, -2, -2, double.NaN);
            // Assigned before the style keys below change; the RefreshStyleKey call at the end
            // applies the final key whatever this setter applied.
            this.Highlighted = parent.Highlighted;

            parentPropertyChanged = (s, e) =>
            {
                if (e.PropertyName == "Highlighted")
                {
                    // Clearing the highlighted key makes MenuStyleKey_Highlighted fall back to
                    // MenuStyleKey, so a submenu uses the parent's ChildMenuStyleKey in both
                    // states; the keys are set before Highlighted so that the setter's
                    // RefreshStyleKey picks them up.
                    this.MenuStyleKey = parent.ChildMenuStyleKey;
                    this.MenuStyleKey_Highlighted = string.Empty;
                    this.Highlighted = parent.Highlighted;
                }
            };
            parent.PropertyChanged += parentPropertyChanged;
            this.MenuStyleKey = parent.ChildMenuStyleKey;
            this.MenuStyleKey_Highlighted = string.Empty;
            this.RefreshStyleKey();
        }

        #endregion
        #region Template Overrides

        string _menuStyleKey;
        /// <summary>
        /// Plain backing field; assigning it does not re-style the control, which only happens
        /// through RefreshStyleKey.
        /// </summary>
        public string MenuStyleKey
        {
            get
            {
                return _menuStyleKey;
            }
            set
            {
                _menuStyleKey = value;
            }
        }
        public string MenuStyleKey_Highlighted
        {
            get
            {
                string highlightedStyle = this.menuStyleKey_Highlighted;
                if (string.IsNullOrEmpty(highlightedStyle))
                    highlightedStyle = this.MenuStyleKey;

                return highlightedStyle;
            }
            set
            {
                this.menuStyleKey_Highlighted = value;
            }
        }

        public static DependencyProperty MenuItemStyleKeyProperty =
            DependencyProperty.Register("MenuItemStyleKey", typeof(string), typeof(ContextMenuView), null);
        public string MenuItemStyleKey
        {
            get { return (string)GetValue(MenuItemStyleKeyProperty); }
            set { SetValue(MenuItemStyleKeyProperty, value); }
        }

        public static DependencyProperty MenuSeparatorStyleKeyProperty =
            DependencyProperty.Register("MenuSeparatorStyleKey", typeof(string), typeof(ContextMenuView), null);
        public string MenuSeparatorStyleKey
        {
            get { return (string)GetValue(MenuSeparatorStyleKeyProperty); }
            set { SetValue(MenuSeparatorStyleKeyProperty, value); }
        }

        public static DependencyProperty MenuSectionTitleStyleKeyProperty =
            DependencyProperty.Register("MenuSectionTitleStyleKey", typeof(string), typeof(ContextMenuView), null);
        public string MenuSectionTitleStyleKey
        {
            get
            {
                return (string)GetValue(MenuSectionTitleStyleKeyProperty);
            }
            set
            {
                SetValue(MenuSectionTitleStyleKeyProperty, value);
            }
        }

        public static DependencyProperty ChildMenuStyleKeyProperty =
            DependencyProperty.Register("ChildMenuStyleKey", typeof(string), typeof(ContextMenuView), null);
        /// <summary>
        /// Returns the explicit value if set, otherwise this menu's own key for its current state;
        /// for example, when unset and Highlighted is true, it yields MenuStyleKey_Highlighted,
        /// "ContextMenuView_Highlighted" by default.
        /// </summary>
        public string ChildMenuStyleKey
        {
            get
            {
                string key = (string)GetValue(ChildMenuStyleKeyProperty);
                if (string.IsNullOrEmpty(key))
                    key = Highlighted == false ? MenuStyleKey : MenuStyleKey_Highlighted;

                return key;
            }
            set
            {
                SetValue(ChildMenuStyleKeyProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            FrameworkElement _root = GetTemplateChild("Root") as FrameworkElement;
            // Moves MouseEnter and MouseLeave handlers only when the Root part actually changed,
            // so applying the same template again never doubles the subscriptions.
            if (root != _root)
            {
                if (root != null)
                {
                    root.MouseEnter -= OnLayoutRootMouseEnter;
                    root.MouseLeave -= OnLayoutRootMouseLeave;
                }

                root = _root;

                if (root != null)
                {
                    root.MouseEnter += OnLayoutRootMouseEnter;
                    root.MouseLeave += OnLayoutRootMouseLeave;
                }
            }

            contentArea = GetTemplateChild("ContentArea") as FrameworkElement;

            Panel _presenter = GetTemplateChild("Presenter") as Panel;
            // Item views are built only when the Presenter instance changes; secondary items are
            // left out here and placed in SecondaryPresenter below.
            if (presenter != _presenter)
            {
                presenter = _presenter;

                if (presenter != null)
                {
                    foreach (ContextMenuItem item in rootItem.Items.Where(item => item.IsSecondary == false))
                    {
                        ContextMenuItemView itemView = new ContextMenuItemView(this, item);
                        presenter.Children.Add(itemView);

                        // Carries the hover onto the newly built view for the same item data, so a
                        // template change keeps the highlighted entry.
                        if (hoveredItemView != null && item == hoveredItemView.ItemData)
                        {
                            hoveredItemView = itemView;
                            hoveredItemView.MouseOver = true;
                        }
                    }
                }
            }
            

            secondaryPresenter = GetTemplateChild("SecondaryPresenter") as Panel;
            if (secondaryPresenter != null)
            {
                

                // Secondary item views get StyleOverriden and a fixed normal item style key rather
                // than the menu's item style.
                foreach (ContextMenuItem item in rootItem.Items.Where(item => (item.IsSecondary == true)))
                {
                    ContextMenuItemView itemView = new ContextMenuItemView(this, item);
                    itemView.StyleOverriden = true;
                    ThemeManager.SetStyleKey(itemView, "ContextMenuItemView_Normal");
                    secondaryPresenter.Children.Add(itemView);

                    if (hoveredItemView != null && item == hoveredItemView.ItemData)
                    {
                        hoveredItemView = itemView;
                        hoveredItemView.MouseOver = true;
                    }
                }
            }

            titleElement = GetTemplateChild("Title") as TextBlock;
            if (titleElement != null)
            {
                titleElement.Text = title;
            }

            // Takes the close action away from the previous title element before binding it to the
            // new one.
            if (menuTitle != null)
            {
                menuTitle.CloseAction = null;
            }

            menuTitle = GetTemplateChild("ContextMenuTitle") as ContextMenuViewTitle;
            if (menuTitle != null)
            {
                menuTitle.CloseAction = CloseAction;
            }


            rightConnectorTranslate = GetTemplateChild("RightConnectorTranslate") as TranslateTransform;
            leftConnectorTranslate = GetTemplateChild("LeftConnectorTranslate") as TranslateTransform;
            topConnectorTranslate = GetTemplateChild("TopConnectorTranslate") as TranslateTransform;
            bottomConnectorTranslate = GetTemplateChild("BottomConnectorTranslate") as TranslateTransform;

            // Resets the cached state names so RefreshVisualStyle applies both state groups to the
            // new template even if the names did not change.
            lastVisualState = lastMouseVisualState = string.Empty;

            // Casts RootVisual to Panel, so the root visual must be a Panel; for a root height of
            // 768 the limit becomes 718.
            if (double.IsPositiveInfinity(ContextMenuMaxHeight))
            {
                ContextMenuMaxHeight = ((Panel)Application.Current.RootVisual).ActualHeight - 50;
            }
            RefreshVisualStyle();
            UpdateTransform();
        }

        void OnLayoutRootMouseEnter(object sender, MouseEventArgs e)
        {
            mouseOver = true;
            RefreshVisualStyle();
        }

        void OnLayoutRootMouseLeave(object sender, MouseEventArgs e)
        {
            mouseOver = false;
            ItemHovered(null);
            RefreshVisualStyle();
        }

        private void RefreshVisualStyle()
        {
            // The Mouse group is "Embedded" when the visual parent is something other than a
            // Popup; otherwise it is "MouseOver" while the pointer is over the menu, a submenu is
            // open or this is itself a submenu, and "MouseOut" in every other case.
            string state = highlighted == true ? "Highlighted" : "Normal";
            var parent = VisualTreeHelper.GetParent(this);
            string mouseState = parent != null && !(parent is Popup) ? "Embedded" : mouseOver || child != null || this.parent != null ? "MouseOver" : "MouseOut";

            if (lastVisualState != state)
            {
                string _state;
                VisualStateManager.GoToState(this, lastVisualState = _state = state, true);
            }

            if (lastMouseVisualState != mouseState)
            {
                string _state;
                VisualStateManager.GoToState(this, lastMouseVisualState = _state = mouseState, true);
            }
        }
        /// <summary>
        /// Picks the normal or highlighted key and sets it only when it differs from the current
        /// one, avoiding a needless re-style.
        /// </summary>
        private void RefreshStyleKey()
        {
            string key = this.highlighted == false ? MenuStyleKey : MenuStyleKey_Highlighted;

            if (ThemeManager.GetStyleKey(this) != key)
                ThemeManager.SetStyleKey(this, key);
        }

        /// <summary>
        /// Invoked by the title's close button; raises MenuClosedFromButton first and then hides
        /// only when auto-close applies, which means root menus only.
        /// </summary>
        void CloseButtonAction()
        {
            if (MenuClosedFromButton != null)
                MenuClosedFromButton(this);

            if (AutoCloseMenu)
                Hide(null);
        }
        #endregion
        #region Logic

        internal void ItemHovered(ContextMenuItemView item)
        {
            // Reporting the same view again does nothing, so repeated MouseEnter calls from one
            // item do not recreate its submenu.
            if (hoveredItemView == item)
                return;

            // Leaving the menu while a submenu is open keeps the current hover; moving the pointer
            // into the submenu's separate popup raises MouseLeave on this root, and without this
            // check the submenu would close under the pointer.
            if (child != null && hoveredItemView != null && item == null)
                return;

            // Any open submenu belongs to the previous hover, so it is closed before the hover
            // switches.
            HideChildMenu();

            if (hoveredItemView != null)
            {
                hoveredItemView.MouseOver = false;
                hoveredItemView = null;
            }

            // A null or disabled item ends with no hovered view and no submenu.
            if (item == null || item.Disabled == true)
                return;

            hoveredItemView = item;
            if (hoveredItemView != null)
            {
                hoveredItemView.MouseOver = true;

                if (hoveredItemView.HasSubItems == true)
                {
                    // Left and Top alignment leave the stick point at the submenu's top-left
                    // corner in ComputeMenuPosition, so the submenu extends right and down from
                    // its anchor.
                    child = new ContextMenuView(this, hoveredItemView, hoveredItemView.ItemData);
                    child.MenuItemClicked += OnChildItemClick;
                    child.HorizontalAlignment = HorizontalAlignment.Left;
                    child.VerticalAlignment = VerticalAlignment.Top;
                    child.Show();
                }
            }
        }

        /// <summary>
        /// Handles a click on an item view: runs the item's own Clicked handler, raises
        /// MenuItemClicked and then closes the menu if auto-close applies.
        /// </summary>
        internal void ItemSelected(ContextMenuItemView item)
        {
            if (item == null || item.Disabled == true)
                return;

            try
            {
                lastSelectedItem = item.ItemData;

                item.ItemData.InvokeClicked();

                if (MenuItemClicked != null)
                    MenuItemClicked(this, item.ItemData);

                // Submenus never close themselves here because AutoCloseMenu is false for them;
                // their click reaches the root through OnChildItemClick instead.
                if (AutoCloseMenu && VisualTreeHelper.GetParent(this) == null)
                    Hide(item.ItemData);
            }
            finally
            {
                lastSelectedItem = null;
            }
        }

        /// <summary>
        /// Re-raises a submenu click with this menu as sender so the click travels up the chain;
        /// the root hides everything, while an embedded menu only collapses its submenus.
        /// </summary>
        void OnChildItemClick(ContextMenuView menu, ContextMenuItem item)
        {
            if (MenuItemClicked != null)
                MenuItemClicked(this, item);

            if (AutoCloseMenu)
            {
                if (VisualTreeHelper.GetParent(this) == null)
                    Hide(item);
                else
                {
                    HideChildMenu();
                    ItemHovered(null);
                }
            }
        }


        public bool Highlighted
        {
            get
            {
                return highlighted;
            }
            set
            {
                // Throws when changed while the menu is shown, because the style key and visual
                // state switch together with it.
                if (highlighted == value)
                    return;

                if (IsShown == true)
                    throw new InvalidOperationException("Cannot set highlighted property when menu is visible.");

                highlighted = value;
                RefreshStyleKey();
                RefreshVisualStyle();
                OnPropertyChanged("Highlighted");
            }
        }
        public bool HasTitle
        {
            get
            {
                return hasTitle;
            }
            set
            {
                if (hasTitle == value)
                    return;

                hasTitle = value;
                RefreshVisualStyle();
                OnPropertyChanged("HasTitle");
            }
        }
        public bool HasCloseButton
        {
            get
            {
                return hasCloseButton;
            }
            set
            {
                if (hasCloseButton == value)
                    return;

                hasCloseButton = value;
                RefreshVisualStyle();
                OnPropertyChanged("HasCloseButton");
            }
        }
        public Action CloseAction
        {
            get { return CloseButtonAction; }
        }
        public bool HasIcons
        {
            get
            {
                return hasIcons;
            }
            set
            {
                if (hasIcons == value)
                    return;

                hasIcons = value;
                RefreshVisualStyle();
                OnPropertyChanged("HasIcons");
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            // A non-empty title turns HasTitle on; clearing the title leaves HasTitle unchanged.
            set
            {
                if (title == value)
                    return;

                title = value;

                if (titleElement != null)
                    titleElement.Text = value;

                if (string.IsNullOrEmpty(title) == false)
                    HasTitle = true;

                OnPropertyChanged("Title");
            }
        }

        public GlobalPoint StickTo
        {
            get
            {
                // While shown, a flip computed by SetRuntimeOverrides takes precedence over the
                // configured anchor.
                return IsShown == true && this.runtimeStick != null ? this.runtimeStick : stick;
            }
            set
            {
                if (stick == value)
                    return;

                stick = value;

                // Only a visual parent is asked to re-arrange; a popup-hosted menu moves on its
                // next UpdateTransform.
                UIElement parent = VisualTreeHelper.GetParent(this) as UIElement;
                if (parent != null)
                    parent.InvalidateArrange();

                OnPropertyChanged("StickTo");
            }
        }

        public Corners MenuCorners
        {
            // Same rule as StickTo: runtimeCorners wins only while the menu is shown.
            get { return IsShown == true && this.runtimeCorners.HasValue ? this.runtimeCorners.Value : menuCorners; }
            set
            {
                if (menuCorners == value)
                    return;

                this.menuCorners = value;
                OnPropertyChanged("MenuCorners");
            }
        }
        public Corners TitleCorners
        {
            get { return IsShown == true && this.runtimeTitleCorners.HasValue ? this.runtimeTitleCorners.Value : titleCorners; }
            set
            {
                if (titleCorners == value)
                    return;

                this.titleCorners = value;
                OnPropertyChanged("TitleCorners");
            }
        }

        public bool IsShown
        {
            get
            {
                // An embedded menu counts as shown when Visible; a popup-hosted one only when its
                // own popup or the shared holder has it as child and is open.
                var parent = VisualTreeHelper.GetParent(this);
                if (parent != null && !(parent is Popup))
                    return this.Visibility == Visibility.Visible;

                return selfPopup != null && selfPopup.Child == this && selfPopup.IsOpen == true ||
                       menuHolder != null && menuHolder.Child == this && menuHolder.IsOpen == true;
            }
        }
        public bool IsHidden
        {
            get
            {
                return !IsShown;
            }
        }

        /// <summary>
        /// Alignment actually used for positioning, with the runtime flip applied while shown.
        /// </summary>
        private HorizontalAlignment ActualHorizontalAlignment
        {
            get { return IsShown == true && this.runtimeHorizontalAlignment != null ? this.runtimeHorizontalAlignment.Value : this.HorizontalAlignment; }
        }
        private VerticalAlignment ActualVerticalAlignment
        {
            get { return IsShown == true && this.runtimeVerticalAlignment != null ? this.runtimeVerticalAlignment.Value : this.VerticalAlignment; }
        }

        #endregion

        #region Auto Hide

        public bool AutoHideMenu
        {
            // Submenus always report false whatever was stored, so only the root of a chain
            // auto-hides or auto-closes.
            get { return parent == null ? autoHideEnabled : false; }
            set
            {
                if (autoHideEnabled == value)
                    return;

                autoHideEnabled = value;
                OnPropertyChanged("AutoHideMenu");
            }
        }

        public bool AutoCloseMenu
        {
            get { return parent == null ? autoCloseEnabled : false; }
            set
            {
                if (autoCloseEnabled == value)
                    return;

                autoCloseEnabled = value;
                OnPropertyChanged("AutoCloseMenu");
            }
        }

        private void AddGlobalLeftButtonDownHandler()
        {
            // Drops any stale listener before creating a new one so at most one subscription
            // exists per menu.
            if (autoHideGlobalHandleAdded)
                return;

            if (rootMouseLeftButtonDown != null)
            {
                rootMouseLeftButtonDown.Detach();
                rootMouseLeftButtonDown = null;
            }
            rootMouseLeftButtonDown = new WeakEventListener<ContextMenuView, object, RoutedEventArgs>(this);
            // The lambda reaches the menu through its instance argument rather than capturing
            // this.
            rootMouseLeftButtonDown.OnEventAction = (instance, source, eventArgs) => instance.OnVisualRootMouseLeftButtonDown(source, eventArgs);
            rootMouseLeftButtonDown.OnDetachAction = (weakEventListener) => Application.Current.RootVisual.MouseLeftButtonDown -= weakEventListener.OnEvent;
            // Passing true for handledEventsToo makes clicks that other elements already marked
            // handled still reach this menu.
            Application.Current.RootVisual.AddHandler(UIElement.MouseLeftButtonDownEvent,
                                                      new MouseButtonEventHandler(rootMouseLeftButtonDown.OnEvent), true);

            autoHideGlobalHandleAdded = true;
        }

        private void RemoveGlobalLeftButtonDownHandler()
        {
            if (autoHideGlobalHandleAdded == false)
                return;

            if (rootMouseLeftButtonDown != null)
            {
                rootMouseLeftButtonDown.Detach();
                rootMouseLeftButtonDown = null;
            }
            autoHideGlobalHandleAdded = false;
        }

        /// <summary>
        /// Ignores clicks inside this menu or any submenu down its chain; any other click hides an
        /// auto-hiding root or otherwise just collapses the open submenus.
        /// </summary>
        void OnVisualRootMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is UIElement)
            {
                UIElement _eventSource = (UIElement)e.OriginalSource;

                List<UIElement> allMenus = new List<UIElement>();
                // Walks the child links from this menu downward, since an open submenu lives in
                // its own popup outside this menu's element tree.
                for (ContextMenuView menu = this; menu != null; menu = menu.child)
                {
                    allMenus.Add(menu);
                }

                foreach (UIElement menu in allMenus)
                {
                    if (_eventSource.IsChildOf(menu))
                        return;
                }
            }

            if (AutoHideMenu)
                Hide(null);
            else
            {
                HideChildMenu();
                ItemHovered(null);
            }
        }

        #endregion

        #region Events

        public event Action<ContextMenuView, ContextMenuItem> MenuItemClicked;
        public event Action<ContextMenuView> MenuClosedFromButton;
        
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Show/Hide

        /// <summary>
        /// Single popup shared by all root menus, so opening one root menu through Show closes
        /// whichever root menu it held before.
        /// </summary>
        private static Popup menuHolder = null;
    
        /// <summary>
        /// Creates the shared popup once and hooks the root panel's LayoutUpdated for as long as
        /// the application runs.
        /// </summary>
        private static void InitializePopup()
        {
            if (menuHolder != null)
                return;
                
            menuHolder = new Popup();

            ((Panel)Application.Current.RootVisual).LayoutUpdated += OnLayoutUpdated;
        }

        /// <summary>
        /// Repositions the root menu held by the shared popup after each layout pass; its
        /// UpdateTransform also moves the open submenus.
        /// </summary>
        private static void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (menuHolder == null) return;

            if (menuHolder.Child == null) return;

            if (!(menuHolder.Child is ContextMenuView)) return;

            ((ContextMenuView)menuHolder.Child).UpdateTransform();
        }
        public void Show()
        {
            // Hide calls Dispose, so showing a view again after hiding it throws here.
            if (disposed)
                throw new InvalidOperationException("You can only show a context menu view once!");

            // Parent is the element's logical parent, while parent is the owning menu; only a root
            // menu with no logical parent closes the currently open root menu first.
            if (Parent == null)
            {
                if (parent == null)
                    HideMenu();
            }

            // Added for submenus too; their AutoHideMenu is false, so an outside click only
            // collapses their own submenus.
            AddGlobalLeftButtonDownHandler();

            Popup popup;
            if (parent == null)
            {
                // Only root menus start placeholder loading; submenus are never asked to load
                // asynchronous items here.
                LoadAsyncItems();

                // An embedded menu becomes visible in place and repositions on its own layout
                // passes instead of through a popup.
                if (VisualTreeHelper.GetParent(this) != null)
                {
                    OnPropertyChanged("IsShown");
                    OnPropertyChanged("IsHidden");
                    this.Visibility = Visibility.Visible;
                    RefreshVisualStyle();

                    this.LayoutUpdated += (s, a) =>
                    {
                        UpdateTransform();
                    };

                    return;
                }

                InitializePopup();
                popup = menuHolder;
            }
            else
            {
                if (selfPopup == null)
                    selfPopup = new Popup();
                popup = selfPopup;
            }

            // A popup that is not yet in the visual tree is added to the first Panel found by a
            // depth-first walk from RootVisual.
            if (VisualTreeHelper.GetParent(popup) == null)
            {
                Stack<DependencyObject> stack = new Stack<DependencyObject>();
                stack.Push(Application.Current.RootVisual);
                while (stack.Count > 0)
                {
                    DependencyObject current = stack.Pop();
                    if(current == null)
                        continue;
                    if (current is Panel)
                    {
                        ((Panel)current).Children.Add(popup);
                        break;
                    }
                    else
                        for(int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                            stack.Push(VisualTreeHelper.GetChild(current, i));
                }
            }
            if (popup.Child != null)        //Exposes bug in Silverlight that throws exception if try to set Child property twice in a row.  Must remove here first.
                popup.Child = null;

            popup.Child = this;

            // Runs before the popup opens; the getters honour the computed overrides only once
            // IsShown turns true, after which later UpdateTransform calls use them.
            SetRuntimeOverrides();
            UpdateTransform();
            popup.IsOpen = true;
            OnPropertyChanged("IsShown");
            OnPropertyChanged("IsHidden");

            // Raised after opening so bindings re-read getters that now return the runtime
            // overrides.
            FireRuntimePropertyChangedEvents();
        }

        /// <summary>
        /// Starts loading for each placeholder among the root items; both handlers are removed
        /// again on success or on error.
        /// </summary>
        private void LoadAsyncItems()
        {
            foreach (ContextMenuItem item in this.rootItem.Items)
            {
                if (item is ContextMenuPlaceholderItem)
                {
                    ContextMenuPlaceholderItem ph = (ContextMenuPlaceholderItem)item;
                    ph.ItemsLoaded += OnPlaceholderItemsLoaded;
                    ph.ErrorLoadingItems += OnPlaceholderErrorLoadingItems;
                    ph.LoadAsync();
                }
            }
        }

        /// <summary>
        /// On a failed load the placeholder's view stays in the menu as it was.
        /// </summary>
        void OnPlaceholderErrorLoadingItems(ContextMenuPlaceholderItem sender, Exception exception)
        {
            sender.ItemsLoaded -= OnPlaceholderItemsLoaded;
            sender.ErrorLoadingItems -= OnPlaceholderErrorLoadingItems;
        }

        void OnPlaceholderItemsLoaded(ContextMenuPlaceholderItem sender, ContextMenuItem[] items)
        {
            // Items can arrive before the template was applied, so the template is applied here to
            // create the presenter.
            if (presenter == null)
                base.ApplyTemplate();

            sender.ItemsLoaded -= OnPlaceholderItemsLoaded;
            sender.ErrorLoadingItems -= OnPlaceholderErrorLoadingItems;

            int index;
            for (index = 0; index < presenter.Children.Count; index++)
            {
                if (presenter.Children[index] is ContextMenuItemView && ((ContextMenuItemView)presenter.Children[index]).ItemData == sender)
                {
                    break;
                }
            }

            // If no view in the presenter holds this placeholder, the loaded items are dropped.
            if (index >= presenter.Children.Count)
            {
                return;
            }

            presenter.Children.RemoveAt(index);
            // Inserting in reverse order at one index keeps the original order: a placeholder at
            // index 2 with items A, B, C inserts C, then B, then A at 2, leaving A, B, C at
            // indices 2 to 4. A null array only removes the placeholder.
            foreach (ContextMenuItem item in (items ?? new ContextMenuItem[0]).Reverse())
            {
                presenter.Children.Insert(index, new ContextMenuItemView(this, item));
            }
        }


        /// <summary>
        /// With Left alignment the menu's left edge sits at the stick point, so it extends to the
        /// right of the component with a left connector pointing back at it.
        /// </summary>
        public void ShowAtRight(UIElement component)
        {
            StickTo = GlobalRelativePoint.Create(component, double.NaN, double.NaN, 0, double.NaN);
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Center;
            HasLeftConnector = true;
            Show();
        }

        /// <summary>
        /// Right alignment shifts the menu left by its full width, so it extends to the left of the
        /// component with a right connector.
        /// </summary>
        public void ShowAtLeft(UIElement component)
        {
            StickTo = GlobalRelativePoint.Create(component, 0, double.NaN, double.NaN, double.NaN);
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Center;
            HasRightConnector = true;
            Show();
        }

        /// <summary>
        /// Bottom alignment shifts the menu up by its height, so it sits above the component,
        /// horizontally centred, with a bottom connector.
        /// </summary>
        public void ShowAtTop(UIElement component)
        {
            StickTo = GlobalRelativePoint.Create(component, double.NaN, 0, double.NaN, double.NaN);
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Bottom;
            HasBottomConnector = true;
            Show();
        }

        /// <summary>
        /// Top alignment keeps the stick point at the menu's top edge, so it hangs below the
        /// component, centred, with a top connector.
        /// </summary>
        public void ShowAtBottom(UIElement component)
        {
            StickTo = GlobalRelativePoint.Create(component, double.NaN, double.NaN, double.NaN, 0);
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            HasTopConnector = true;
            Show();
        }


        /// <summary>
        /// Decides whether the configured placement fits the root visual and, if it does not,
        /// stores mirrored anchor, alignment, connector and corner values for use while shown.
        /// </summary>
        private void SetRuntimeOverrides()
        {
            // Embedded menus and menus without an anchor are never flipped.
            if (StickTo == null || VisualTreeHelper.GetParent(this) != null)
                return;

            var area = Rect.Empty;
            try
            {
                area = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
                // Measure refreshes DesiredSize for the overflow test; if this throws, the method
                // returns before resetting, leaving earlier overrides in place.
                this.Measure(new Size(area.Width, area.Height));
            }
            catch
            {
                return;
            }

            runtimeHasBottomConnector = null;
            runtimeHasLeftConnector = null;
            runtimeHasRightConnector = null;
            runtimeHasTopConnector = null;

            runtimeHorizontalAlignment = null;
            runtimeVerticalAlignment = null;

            runtimeStick = null;
            runtimeCorners = null;
            runtimeTitleCorners = null;

            double left, top;
            bool overflowVertical, overflowHorizontal;
            // Uses the configured fields rather than the property getters, so an override from an
            // earlier showing never affects this test.
            bool stickSuccess = ComputeMenuPosition(stick, this.HorizontalAlignment, this.VerticalAlignment,
                hasRightConnector, hasTopConnector, hasLeftConnector, hasBottomConnector, area,
                out left, out top, out overflowVertical, out overflowHorizontal);
            if (stickSuccess)
            {
                return;
            }

            // With a side connector and horizontal overflow the menu moves to the other side: the
            // connector side swaps, alignment, anchor and corners mirror horizontally; the new
            // position is not tested again.
            if ((hasRightConnector || hasLeftConnector) && overflowHorizontal == true)
            {
                runtimeHasLeftConnector = !this.hasLeftConnector;
                runtimeHasRightConnector = !this.hasRightConnector;
                runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
                runtimeStick = ReverseGlobalPoint(stick, true, false);
                runtimeCorners = ReverseCorners(menuCorners, true, false);
                runtimeTitleCorners = GetTitleCorners(runtimeCorners.Value);
            }
            else if ((hasTopConnector || hasBottomConnector) && overflowVertical == true)
            {
                runtimeHasTopConnector = !this.hasTopConnector;
                runtimeHasBottomConnector = !this.hasBottomConnector;
                runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
                runtimeStick = ReverseGlobalPoint(stick, false, true);
                runtimeCorners = ReverseCorners(menuCorners, false, true);
                runtimeTitleCorners = GetTitleCorners(runtimeCorners.Value);
            }
            else if (!hasRightConnector && !hasLeftConnector && !hasTopConnector && !hasBottomConnector)
            {
                if ((this.HorizontalAlignment == HorizontalAlignment.Left || this.HorizontalAlignment == HorizontalAlignment.Right) &&
                    ComputeMenuPosition(ReverseGlobalPoint(stick, true, false), ReverseAlignment(this.HorizontalAlignment), this.VerticalAlignment, 
                    false, false, false, false, area, out left, out top, out overflowVertical, out overflowHorizontal))
                {
                    runtimeStick = ReverseGlobalPoint(stick, true, false);
                    runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
                    runtimeCorners = ReverseCorners(menuCorners, true, false);
                    runtimeTitleCorners = GetTitleCorners(runtimeCorners.Value);
                }
                else if ((this.VerticalAlignment == VerticalAlignment.Top || this.VerticalAlignment == VerticalAlignment.Bottom) &&
                    ComputeMenuPosition(ReverseGlobalPoint(stick, false, true), this.HorizontalAlignment, ReverseAlignment(this.VerticalAlignment),
                    false, false, false, false, area, out left, out top, out overflowVertical, out overflowHorizontal))
                {
                    runtimeStick = ReverseGlobalPoint(stick, false, true);
                    runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
                    runtimeCorners = ReverseCorners(menuCorners, false, true);
                    runtimeTitleCorners = GetTitleCorners(runtimeCorners.Value);
                }
                else if ((this.HorizontalAlignment == HorizontalAlignment.Left || this.HorizontalAlignment == HorizontalAlignment.Right) &&
                         (this.VerticalAlignment == VerticalAlignment.Top || this.VerticalAlignment == VerticalAlignment.Bottom) && 
                         ComputeMenuPosition(ReverseGlobalPoint(stick, true, true), ReverseAlignment(this.HorizontalAlignment), ReverseAlignment(this.VerticalAlignment),
                         false, false, false, false, area, out left, out top, out overflowVertical, out overflowHorizontal))
                {
                    runtimeStick = ReverseGlobalPoint(stick, true, true);
                    runtimeHorizontalAlignment = ReverseAlignment(this.HorizontalAlignment);
                    runtimeVerticalAlignment = ReverseAlignment(this.VerticalAlignment);
                    runtimeCorners = ReverseCorners(menuCorners, true, true);
                    runtimeTitleCorners = GetTitleCorners(runtimeCorners.Value);
                }
            }
        }

        /// <summary>
        /// Raises change notifications only for overridden values so bindings re-read getters that
        /// now differ from the configured ones.
        /// </summary>
        private void FireRuntimePropertyChangedEvents()
        {
            if (this.runtimeHasBottomConnector != null)
                OnPropertyChanged("HasBottomConnector");
            if (this.runtimeHasLeftConnector != null)
                OnPropertyChanged("HasLeftConnector");
            if (this.runtimeHasRightConnector != null)
                OnPropertyChanged("HasRightConnector");
            if (this.runtimeHasTopConnector != null)
                OnPropertyChanged("HasTopConnector");
            if (this.runtimeCorners != null)
                OnPropertyChanged("MenuCorners");
            if (this.runtimeTitleCorners != null)
                OnPropertyChanged("TitleCorners");
        }

        /// <summary>
        /// Maps each Use corner flag to its mirror on the chosen axis; for example, UseTopLeft |
        /// UseBottomLeft mirrored horizontally becomes UseTopRight | UseBottomRight, and flags
        /// other than the four Use corners are dropped.
        /// </summary>
        private static Corners ReverseCorners(Corners corners, bool horizontally, bool vertically)
        {
            Corners result = Corners.None;

            // topRight becomes topLeft
            if (((corners & Corners.UseBottomLeft) == Corners.UseBottomLeft && vertically) ||
                ((corners & Corners.UseTopRight) == Corners.UseTopRight && horizontally))
                result |= Corners.UseTopLeft;
            // topLeft becomes topRight
            if (((corners & Corners.UseBottomRight) == Corners.UseBottomRight && vertically) ||
                ((corners & Corners.UseTopLeft) == Corners.UseTopLeft && horizontally))
                result |= Corners.UseTopRight;
            // bottomLeft becomes bottomRight
            if (((corners & Corners.UseTopRight) == Corners.UseTopRight && vertically) ||
                ((corners & Corners.UseBottomLeft) == Corners.UseBottomLeft && horizontally))
                result |= Corners.UseBottomRight;
            // bottomRight becomes bottomLeft
            if (((corners & Corners.UseTopLeft) == Corners.UseTopLeft && vertically) ||
                ((corners & Corners.UseBottomRight) == Corners.UseBottomRight && horizontally))
                result |= Corners.UseBottomLeft;

            return result;
        }

        /// <summary>
        /// Keeps only the top corners of the menu's corners; the title uses just those.
        /// </summary>
        private static Corners GetTitleCorners(Corners menuCorners)
        {
            return menuCorners & (Corners.UseTopLeft | Corners.UseTopRight);
        }

        /// <summary>
        /// Only GlobalRelativePoint instances are mirrored, by negating and exchanging the offsets
        /// of the chosen axis on the same Rectangle; any other GlobalPoint is returned as the same
        /// object.
        /// </summary>
        private static GlobalPoint ReverseGlobalPoint(GlobalPoint source, bool horizontally, bool vertically)
        {
            if (source is GlobalRelativePoint)
            {
                GlobalRelativePoint globalRelative = (GlobalRelativePoint)source;

                double left = horizontally ? -globalRelative.OffsetRight : globalRelative.OffsetLeft,
                       right = horizontally ? -globalRelative.OffsetLeft : globalRelative.OffsetRight,
                       bottom = vertically ? -globalRelative.OffsetBottom : globalRelative.OffsetTop,
                       top = vertically ? -globalRelative.OffsetTop : globalRelative.OffsetBottom;

                return new GlobalRelativePoint(globalRelative.Rectangle, left, bottom, right, top);
            }

            return source;
        }

        /// <summary>
        /// Swaps Left and Right; Center and Stretch come back unchanged, so they are never flipped.
        /// </summary>
        private static HorizontalAlignment ReverseAlignment(HorizontalAlignment align)
        {
            if (align == HorizontalAlignment.Left)
                return HorizontalAlignment.Right;
            else if (align == HorizontalAlignment.Right)
                return HorizontalAlignment.Left;
            return align;
        }

        private static VerticalAlignment ReverseAlignment(VerticalAlignment align)
        {
            if (align == VerticalAlignment.Top)
                return VerticalAlignment.Bottom;
            else if (align == VerticalAlignment.Bottom)
                return VerticalAlignment.Top;
            return align;
        }

        private void UpdateTransform()
        {
            // Without an anchor or when collapsed, nothing moves here, but an embedded menu still
            // passes the update to its open submenu.
            if (StickTo == null || this.Visibility == Visibility.Collapsed)
            {
                if (this.child != null && VisualTreeHelper.GetParent(this) != null)
                    this.child.UpdateTransform();
                return;
            }

            var area = Rect.Empty;
            try
            {
                area = new Rect(new Point(0, 0), Application.Current.RootVisual.RenderSize);
                this.Measure(new Size(area.Width, area.Height));
            }
            catch
            {
                return;
            }

            double left, top;
            bool overflowVertical, overflowHorizontal;
            ComputeMenuPosition(StickTo, ActualHorizontalAlignment, ActualVerticalAlignment,
                HasRightConnector, HasTopConnector, HasLeftConnector, HasBottomConnector, area,
                out left, out top, out overflowVertical, out overflowHorizontal);

            // An anchor that yields NaN coordinates closes the root menu held by the shared popup,
            // through the static HideMenu.
            if (double.IsNaN(left) || double.IsNaN(top))
            {
                HideMenu();
                return;
            }

            Popup popup = selfPopup ?? menuHolder;
            if (popup != null && popup.Child == this)
            {
                // Popup menus are clamped into the root area; for an area 800 wide and a menu 120
                // wide, a computed left of 750 becomes min(750, 680) = 680, and a negative left
                // becomes 0.
                left = Math.Max(area.Left, Math.Min(left, area.Width - this.DesiredSize.Width));
                top = Math.Max(area.Top, Math.Min(top, area.Height - this.DesiredSize.Height));
            }

            // Rounding to whole pixels keeps the menu on exact pixel positions.
            this.RenderTransform = new TranslateTransform()
            {
                X = Math.Round(left),
                Y = Math.Round(top)
            };

            if (root != null)
            {
                // Centres the connector on the anchor: for a point Y of 40.3 and ConnectorHeight
                // 12, the fraction 0.3 rounds up to 1, giving 40.3 - 6 + 1 = 35.3, while a whole Y
                // of 40 gives 34; the result is capped at the area's bottom.
                Point globalPoint = StickTo.GetPoint(root);

                double topFraction = globalPoint.Y - Math.Floor(globalPoint.Y),
                       unroundedTop = globalPoint.Y - ConnectorHeight / 2 + Math.Ceiling(topFraction);
                this.ConnectorVerticalOffset = Math.Min(unroundedTop, area.Bottom);

                double leftFraction = globalPoint.X - Math.Floor(globalPoint.X),
                       unroundedLeft = globalPoint.X - ConnectorWidth / 2 + Math.Ceiling(leftFraction);
                this.ConnectorHorizontalOffset = Math.Min(unroundedLeft, area.Right);
            }



            // Keeps the submenu chain attached as this menu moves.
            if (child != null)
                child.UpdateTransform();
        }


        /// <summary>
        /// Turns the anchor into the menu's top-left corner and reports overflow. With area 800 x
        /// 600, point (750, 100), DesiredSize 120 x 80, Left and Center alignment and a left
        /// connector: left 750, top 100 - 40 = 60, no connector shift because alignment is Center,
        /// and 750 + 120 &gt; 800 sets overflowHorizontal, so it returns false.
        /// </summary>
        private bool ComputeMenuPosition(GlobalPoint stickTo, HorizontalAlignment hAlign, VerticalAlignment vAlign, bool hasRightConnector, bool hasTopConnector, bool hasLeftConnector, bool hasBottomConnector, Rect area, out double left, out double top, out bool overflowVertical, out bool overflowHorizontal)
        {
            overflowHorizontal = overflowVertical = false;

            Point stickPoint = stickTo.GetPoint(Application.Current.RootVisual);

            left = stickPoint.X;
            top = stickPoint.Y;

            // An anchor that cannot be resolved gives NaN for both outputs and reports no
            // overflow.
            if (double.IsNaN(left) || double.IsNaN(top))
            {
                top = left = double.NaN;
                return false;
            }

            // The anchor is first clamped to the area's right and bottom edges, before alignment
            // moves it.
            if (left > area.Right)
                left = area.Right;

            if (top > area.Bottom)
                top = area.Bottom;

            if (hAlign == HorizontalAlignment.Center)
                left -= this.DesiredSize.Width / 2;
            else if (hAlign == HorizontalAlignment.Right)
                left -= this.DesiredSize.Width;

            if (vAlign == VerticalAlignment.Center)
                top -= this.DesiredSize.Height / 2;
            else if (vAlign == VerticalAlignment.Bottom)
                top -= this.DesiredSize.Height;

            // A side connector with Top or Bottom alignment moves the menu by half the connector
            // height so the connector, not the menu's corner, meets the anchor; top and bottom
            // connectors do the same horizontally.
            if ((hasRightConnector || hasLeftConnector) && vAlign == VerticalAlignment.Top)
                top -= this.ConnectorHeight / 2;
            else if ((hasRightConnector || hasLeftConnector) && vAlign == VerticalAlignment.Bottom)
                top += this.ConnectorHeight / 2;

            if ((hasTopConnector || hasBottomConnector) && hAlign == HorizontalAlignment.Left)
                left -= this.ConnectorWidth / 2;
            else if ((hasTopConnector || hasBottomConnector) && hAlign == HorizontalAlignment.Right)
                left += this.ConnectorWidth / 2;

            overflowHorizontal = left < area.Left || left + this.DesiredSize.Width > area.Right;
            overflowVertical = top < area.Top || top + this.DesiredSize.Height > area.Bottom;

            return !overflowHorizontal && !overflowVertical;
        }

        /// <summary>
        /// Public close with no selected item; MenuHidden still reports an item when this runs
        /// inside a click handler.
        /// </summary>
        public void Hide()
        {
            Hide(null);
        }
        private void Hide(ContextMenuItem selectedItem)
        {
            // Closing a menu that is not shown does nothing, so it raises no events and does not
            // dispose the view.
            if (IsShown == false)
                return;

            // Submenus, the outside-click handler and the hover are torn down before disposing,
            // since Dispose then disposes the item views.
            HideChildMenu();
            RemoveGlobalLeftButtonDownHandler();
            ItemHovered(null);
            Dispose();

            Popup popup;
            if (parent == null)
            {
                var parent = VisualTreeHelper.GetParent(this);
                // An embedded menu is only collapsed and raises neither change notifications nor
                // MenuHidden; it is still disposed above.
                if (parent != null && !(parent is Popup))
                {
                    this.Visibility = Visibility.Collapsed;
                    return;
                }

                InitializePopup();
                popup = menuHolder;
            }
            else
            {
                if (selfPopup == null)
                    selfPopup = new Popup();
                popup = selfPopup;
            }

            popup.IsOpen = false;
            // The popup's child is this view; Dispose is called on it again, and the disposed flag
            // makes that call do nothing.
            if (popup.Child != null)
            {
                if (popup.Child is IDisposable)
                    ((IDisposable)popup.Child).Dispose();

                popup.Child = null;
            }

            OnPropertyChanged("IsShown");
            OnPropertyChanged("IsHidden");

            if (null != MenuHidden)
                MenuHidden(this, new ContextMenuHiddenEventArgs(selectedItem ?? lastSelectedItem));
        }

        /// <summary>
        /// Closes the whole submenu chain recursively, because each child's Hide closes its own
        /// child first, and detaches the click forwarding.
        /// </summary>
        private void HideChildMenu()
        {
            if (child != null)
            {
                child.Hide(null);
                child.MenuItemClicked -= OnChildItemClick;
                child = null;
            }
        }

        /// <summary>
        /// Closes the root menu held by the shared popup and collapses open submenus of every
        /// embedded menu under the root visual.
        /// </summary>
        public static void HideMenu()
        {
            if (menuHolder != null && menuHolder.Child != null && menuHolder.Child is ContextMenuView)
                ((ContextMenuView)menuHolder.Child).Hide(null);

            // The descendants are copied into an array first, so the tree can change while
            // submenus close.
            foreach (ContextMenuView view in Application.Current.RootVisual.GetVisualDescendants().OfType<ContextMenuView>().ToArray())
            {
                if (view.child != null)
                {
                    view.HideChildMenu();
                    view.ItemHovered(null);
                }
            }
        }

        /// <summary>
        /// Checks only that the shared popup holds a menu, not that the popup is open.
        /// </summary>
        public static bool IsMenuVisible
        {
            get
            {
                return menuHolder != null && menuHolder.Child != null && menuHolder.Child is ContextMenuView;
            }
        }

        /// <summary>
        /// Returns the anchor of the root menu in the shared popup, with its runtime flip if shown,
        /// or null when no root menu is held.
        /// </summary>
        public static GlobalPoint GetStickTo()
        {
            GlobalPoint result = null;
            if (IsMenuVisible == true)
            {
                ContextMenuView rootMenu = menuHolder.Child as ContextMenuView;
                if (rootMenu != null)
                    result = rootMenu.StickTo;
            }

            return result;
        }
        #endregion

        #region Connector

        public static DependencyProperty ConnectorHeightProperty = DependencyProperty.Register("ConnectorHeight", typeof(double), typeof(ContextMenuView), new PropertyMetadata(OnConnectorSizeChanged));
        public static DependencyProperty ConnectorWidthProperty = DependencyProperty.Register("ConnectorWidth", typeof(double), typeof(ContextMenuView), new PropertyMetadata(OnConnectorSizeChanged));

        /// <summary>
        /// Connector size feeds into both menu placement and connector offset, so any change
        /// repositions the menu.
        /// </summary>
        private static void OnConnectorSizeChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            if (target is ContextMenuView)
                ((ContextMenuView)target).UpdateTransform();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double ConnectorHeight
        {
            get { return (double)GetValue(ConnectorHeightProperty); }
            set { SetValue(ConnectorHeightProperty, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double ConnectorWidth
        {
            get { return (double)GetValue(ConnectorWidthProperty); }
            set { SetValue(ConnectorWidthProperty, value); }
        }

        /// <summary>
        /// Configured connector sides; the public getters can swap them for runtime values while
        /// shown.
        /// </summary>
        private bool hasRightConnector = false;
        private bool hasLeftConnector = false;
        private bool hasTopConnector = false;
        private bool hasBottomConnector = false;

        public bool HasRightConnector
        {
            get { return IsShown == true && this.runtimeHasRightConnector.HasValue ? this.runtimeHasRightConnector.Value : this.hasRightConnector; }
            set
            {
                if (hasRightConnector == value)
                    return;

                hasRightConnector = value;
                OnPropertyChanged("HasRightConnector");

                // At most one connector side is on: setting one true clears the other three
                // through their setters, which return early when already false.
                if (hasRightConnector == true)
                    HasTopConnector = HasBottomConnector = HasLeftConnector = false;
            }
        }
        public bool HasLeftConnector
        {
            get { return IsShown == true && this.runtimeHasLeftConnector.HasValue ? this.runtimeHasLeftConnector.Value : this.hasLeftConnector; }
            set
            {
                if (hasLeftConnector == value)
                    return;

                hasLeftConnector = value;
                OnPropertyChanged("HasLeftConnector");

                if (hasLeftConnector == true)
                    HasTopConnector = HasBottomConnector = HasRightConnector = false;
            }
        }
        public bool HasTopConnector
        {
            get { return IsShown == true && this.runtimeHasTopConnector.HasValue ? this.runtimeHasTopConnector.Value : this.hasTopConnector; }
            set
            {
                if (hasTopConnector == value)
                    return;

                hasTopConnector = value;
                OnPropertyChanged("HasTopConnector");

                if (hasTopConnector == true)
                    HasLeftConnector = HasBottomConnector = HasRightConnector = false;
            }
        }
        public bool HasBottomConnector
        {
            get { return IsShown == true && this.runtimeHasBottomConnector.HasValue ? this.runtimeHasBottomConnector.Value : this.hasBottomConnector; }
            set
            {
                if (hasBottomConnector == value)
                    return;

                hasBottomConnector = value;
                OnPropertyChanged("HasBottomConnector");

                if (hasBottomConnector == true)
                    HasLeftConnector = HasTopConnector = HasRightConnector = false;
            }
        }

        double connectorVerticalOffset = 0;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double ConnectorVerticalOffset
        {
            get
            {
                return connectorVerticalOffset;
            }
            // Pushed into the left and right connector transforms so those connectors line up with
            // the anchor vertically.
            private set
            {
                if (connectorVerticalOffset == value)
                    return;

                connectorVerticalOffset = value;

                if (rightConnectorTranslate != null)
                    rightConnectorTranslate.Y = connectorVerticalOffset;

                if (leftConnectorTranslate != null)
                    leftConnectorTranslate.Y = connectorVerticalOffset;

                OnPropertyChanged("ConnectorVerticalOffset");
            }
        }

        double connectorHorizontalOffset = 0;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double ConnectorHorizontalOffset
        {
            get
            {
                return connectorHorizontalOffset;
            }
            // Pushed into the top and bottom connector transforms so those connectors line up with
            // the anchor horizontally.
            private set
            {
                if (connectorHorizontalOffset == value)
                    return;

                connectorHorizontalOffset = value;

                if (topConnectorTranslate != null)
                    topConnectorTranslate.X = connectorHorizontalOffset;

                if (bottomConnectorTranslate != null)
                    bottomConnectorTranslate.X = connectorHorizontalOffset;

                OnPropertyChanged("ConnectorHorizontalOffset");
            }
        }

        #endregion

        #region internal utilities for template selectors

        /// <summary>
        /// Returns -1 when the root item has no Items collection or the item is not in it.
        /// </summary>
        internal int IndexOf(ContextMenuItem item)
        {
            if (this.rootItem.Items == null)
                return -1;

            return this.rootItem.Items.IndexOf(item);
        }

        internal bool IsFirstSibling(ContextMenuItem item)
        {
            int i = IndexOf(item);
            return i == 0;
        }

        internal bool IsLastSibling(ContextMenuItem item)
        {
            int i = IndexOf(item);
            return i == this.rootItem.Items.Count - 1;
        }

        /// <summary>
        /// True only strictly between the ends; with four items, indices 1 and 2 qualify.
        /// </summary>
        internal bool IsInnerSibling(ContextMenuItem item)
        {
            int i = IndexOf(item);
            return i > 0 && i < this.rootItem.Items.Count - 1;
        }

        #endregion

        bool disposed = false;

        public void Dispose()
        {
            // When called off the UI thread, the work is handed to SilverDispatcher.Send and this
            // call returns.
            if ( !SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.Send(new Action(Dispose));
                return;
            }

            if (disposed == true)
                return;

            // Item views in both presenters are disposed, but they stay in the panels.
            if (presenter != null)
                foreach (ContextMenuItemView itemView in presenter.Children.OfType<ContextMenuItemView>())
                    itemView.Dispose();

            if (secondaryPresenter != null)
                foreach (ContextMenuItemView itemView in secondaryPresenter.Children.OfType<ContextMenuItemView>())
                    itemView.Dispose();

            // Stops following the parent's Highlighted changes, so the parent no longer calls into
            // this submenu.
            if (parent != null && parentPropertyChanged != null)
            {
                parent.PropertyChanged -= parentPropertyChanged;
                parentPropertyChanged = null;
            }

            // Clearing the anchors makes later UpdateTransform calls return early, and the flag
            // makes Show throw from now on.
            disposed = true;
            stick = null;
            runtimeStick = null;
        }
    }
}
