/*
 * A templated control that draws one menu entry: a normal item, a separator or the overflow
 * indicator, with the kind choosing the theme style key. It listens for mouse events on the
 * template's "Selector" rectangle, tracks hover and selection flags and turns them into visual
 * states. A click on an unselected view raises MenuItemClick so the owning menu can select it. A
 * click on an already selected view asks the owner to show its options, and losing selection asks
 * the owner to hide them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Themes;
using System.Windows.Shapes;
using System.Windows.Input;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.Menu {
    /// <summary>
    /// Represents item in a SilverMenuView
    /// </summary>
    public class SilverMenuItemView : Control,INotifyPropertyChanged {
        SilverMenuItem model;
        bool isSelected;
        bool isMouseOver;
        MenuItemViewType viewType;
        Rectangle selector;
        SilverMenuView owner;
        public event EventHandler<MenuItemViewEventArgs> MenuItemClick;

        /// <summary>
        /// The type goes through the property so the normal style key is applied from construction.
        /// </summary>
        public SilverMenuItemView() {
            ViewType = MenuItemViewType.Normal;
        }
        /// <summary>
        /// Only views given an owner can forward option requests; separators are built with the
        /// parameterless constructor and so forward nothing.
        /// </summary>
        public SilverMenuItemView(SilverMenuView owner) : this() {
            this.owner = owner;
        }

        public MenuItemViewType ViewType {
            get { return viewType; }
            set {
                viewType = value;
                UpdateStyle();
            }
        }

        public bool IsSelected {
            get { return isSelected; }
            set {
                // Only a real change acts, so setting false on an unselected view does not ask the
                // owner to hide options.
                if (isSelected != value) {
                    isSelected = value;
                    if (!isSelected)
                        HideOptions();
                    UpdateVisualState();
                }
            }
        }

        public bool IsMouseOver {
            get { return isMouseOver; }
            set {
                isMouseOver = value;
                UpdateVisualState();
            }
        }

        public SilverMenuItem Model {
            get { return model; }
            set {
                model = value;
                OnPropertyChanged("Model");
            }
        }
        public SilverMenuView Owner {
            get { return owner; }                
        }
        public bool IsCurrentView { get;set; }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            // Handlers come off the previous selector first, so reapplying the template never
            // leaves them on an old rectangle or adds them twice to the same one.
            if (selector != null) {
                selector.MouseLeftButtonUp -= OnSelectorMouseLeftButtonUp;
                selector.MouseEnter -= OnSelectorMouseEnter;
                selector.MouseLeave -= OnSelectorMouseLeave;
            }
            selector = GetTemplateChild("Selector") as Rectangle;            
            if (selector != null) {
                selector.MouseLeftButtonUp += OnSelectorMouseLeftButtonUp;
                selector.MouseEnter += OnSelectorMouseEnter;
                selector.MouseLeave += OnSelectorMouseLeave;
            }
            // Reapplies the current hover and selection states to the new template.
            UpdateVisualState();
        }
        void OnSelectorMouseLeave(object sender, MouseEventArgs e) {
            IsMouseOver = false;
        }

        void OnSelectorMouseEnter(object sender, MouseEventArgs e) {
            IsMouseOver = true;
        }

        void OnSelectorMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {            
            if (IsSelected) {
                ShowOptions();
            }
            else if (MenuItemClick != null) {
                MenuItemClick(this, new MenuItemViewEventArgs(this));
            }
        }

        /// <summary>
        /// Hover and selection are entered by separate calls, so a hovered selected view ends up in
        /// both MouseOver and Selected.
        /// </summary>
        void UpdateVisualState() {
            if (isMouseOver)
                VisualStateManager.GoToState(this, "MouseOver", true);
            else
                VisualStateManager.GoToState(this, "Normal", true);
            if (isSelected)
                VisualStateManager.GoToState(this, "Selected", true);
            else
                VisualStateManager.GoToState(this, "UnSelected", true);
        }

        void UpdateStyle() {
            if (viewType == MenuItemViewType.ItemsIndicator)
                ThemeManager.SetStyleKey(this, "SilverMenuItemViewIndicatorStyle");
            else if (viewType == MenuItemViewType.Separator)
                ThemeManager.SetStyleKey(this, "SilverMenuItemViewSeparatorStyle");
            else
                ThemeManager.SetStyleKey(this, "SilverMenuItemViewStyle");
        }
        void ShowOptions() {
            if (owner != null)
                owner.OnShowItemOption(this);
        }
        void HideOptions() {
            if (owner != null)
                owner.OnHideItemOptions(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
