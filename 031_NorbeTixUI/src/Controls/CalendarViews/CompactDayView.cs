/*
 * Shows one calendar day as a selectable cell: its day number and month text, a list of calendar
 * items that may be capped, and an optional "Show Data" button. Setting Day rewrites the text and
 * enables or hides the cell. ItemsSource and DisplayItems feed the template's list through
 * SetDisplayItems. OnApplyTemplate looks up the named template parts and rewires their handlers,
 * and it can run again for a new template. Each state flag pushes the cell into its visual states
 * through ChangeVisualState. Clicks, selection changes and the drill-down button are passed on to
 * Click, SelectedItemChanged and the Controller's DataDrillDownLoader. ShowCalendarItemActions
 * opens a context menu whose actions load through a loader chosen by the Controller.
 */
namespace NorbeTix.UI.Controls.CalendarViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using TorveNor.Design.Report.Calendar;
    using TorveNor.Design.Report.Service.Comunication;
    using NorbeTix.UI.Forms;
    using NorbeTix.UI.Utilities;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Controls.CalendarViews;
    using NorbeTix.UI.Providers;

    /// <summary>
    /// Represents a control that can be selected and that displays a day inside
    /// a calendar.
    /// </summary>
    [TemplateVisualState(Name = "Active", GroupName = "ActiveStates")]
    [TemplateVisualState(Name = "Inactive", GroupName = "ActiveStates")]
    public class CompactDayView : ContentControl
    {
        #region DisplayItems

        /// <summary>
        /// Gets or sets the maximum number of items displayed for the day.
        /// </summary>
        public int? DisplayItems
        {
            get { return (int?)GetValue(DisplayItemsProperty); }
            set { SetValue(DisplayItemsProperty, value); }
        }

        /// <summary>
        /// Handles changes to the DisplayItemsProperty property.
        /// </summary>
        private static void OnDisplayItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change to DisplayItems re-runs SetDisplayItems, so the new cap shows at once.
            // Objects that are not a CompactDayView are ignored.
            CompactDayView target = d as CompactDayView;
            if (target != null)
                target.SetDisplayItems();
        }



        #endregion


        // Fields
        private bool isInactive;
        private bool isCurrent;
        private bool isToday;
        private bool isSelected;
        private DateTime? day;
        /// <summary>
        /// These template parts are filled in by OnApplyTemplate. Each is null if the template
        /// lacks the named part, and the code that uses them checks for null first.
        /// </summary>
        private TextBlock dayElement;
        private TextBlock monthElement;
        private Button moreItemsButton;
        private Rectangle selector;
        private bool isMouseOver;
        private bool isFocused;
        private bool isPressed;
        private ListBox itemsHost;
        /// <summary>
        /// Starts as an empty list, so HasItems is false until ItemsSource is assigned.
        /// </summary>
        private IEnumerable<CalendarItemModel> items;

        // Events
        public event EventHandler Click;
        public event EventHandler<SelectedCalendarItemChangedArgs> SelectedItemChanged;

        /// <summary>
        /// The default of null means no cap: SetDisplayItems shows every item.
        /// </summary>
        public static readonly DependencyProperty DisplayItemsProperty
           = DependencyProperty.Register(
                "DisplayItems",
                typeof(int?),
                typeof(CompactDayView),
                new PropertyMetadata(null, new PropertyChangedCallback(OnDisplayItemsPropertyChanged)));

        #region Report properties

        #region ReportContextId

        private string _ReportContextID;
        /// <summary>
        /// A plain field-backed property with no change callback. Setting it does not refresh the
        /// view.
        /// </summary>
        public string ReportContextId
        {
            get
            {
                return _ReportContextID;
            }
            set
            {
                _ReportContextID = value;
            }
        }

        #endregion

        #region ReportColumns

        private ReportColumnInfo[] _ReportColumns;
        public ReportColumnInfo[] ReportColumns
        {
            get
            {
                return _ReportColumns;
            }
            set
            {
                _ReportColumns = value;
            }
        }

        #endregion

        #region DataDrillView

        private string _DataDrillView;
        public string DataDrillView
        {
            get
            {
                return _DataDrillView;
            }
            set
            {
                _DataDrillView = value;
            }
        }

        #endregion

        #endregion

        // Constructors
        public CompactDayView()
        {
            this.items = new List<CalendarItemModel>();
            // The cell itself is not a tab stop; keyboard focus is left to the template's
            // elements.
            IsTabStop = false;
        }

        #region ItemsSource

        public IEnumerable<CalendarItemModel> ItemsSource
        {
            get
            {
                return this.items;
            }
            set
            {
                // If the template is already applied, the cap and button are refreshed at once.
                // Otherwise OnApplyTemplate applies them later.
                this.items = value;
                this.SetDisplayItems();
            }
        }

        #endregion ItemsSource

        #region Controller

        private CalendarController _Controller;
        /// <summary>
        /// Read by SetDisplayItems, the "Show Data" click and ShowCalendarItemActions. Assigning it
        /// does not refresh the button, which updates only on the next SetDisplayItems.
        /// </summary>
        public CalendarController Controller
        {
            get
            {
                return _Controller;
            }
            set
            {
                _Controller = value;
            }
        }

        #endregion

        #region HasItems

        /// <summary>
        /// Gets a value indicating whether the day has any items.
        /// </summary>
        public bool HasItems
        {
            get
            {
                // Count() walks the whole sequence each time this is read, including any deferred
                // query assigned as ItemsSource.
                bool items = this.items.Count() > 0;
                return items;
            }
        }
        #endregion HasItems

        #region SetDisplayItems

        /// <summary>
        /// Does nothing until the template supplies ItemsHost. With DisplayItems = 3 and five
        /// items, Take yields the first three; with null, all five are shown; with 0, none are
        /// shown.
        /// </summary>
        private void SetDisplayItems()
        {
            if (this.itemsHost != null)
            {
                // Take is deferred, so the list box holds a query over items, not a copy. It is
                // evaluated again whenever it is enumerated.
                this.itemsHost.ItemsSource = (this.DisplayItems != null) 
                    ? this.items.Take((int)this.DisplayItems) 
                    : this.items;

                if (this.moreItemsButton != null)
                {
                    // The button is changed only when a drill-down loader exists. Otherwise it
                    // keeps whatever visibility and content the template gave it.
                    if (this.Controller != null && this.Controller.DataDrillDownLoader != null)
                    {
                        // Visible only when at least one item is actually displayed after the cap,
                        // so DisplayItems = 0 collapses it even if items exist.
                        this.moreItemsButton.Visibility = this.itemsHost.ItemsSource.Count() > 0 ? Visibility.Visible : Visibility.Collapsed;
                        this.moreItemsButton.Content = "Show Data";
                    }
                }
            }
        }

        #endregion SetDisplayItems

        #region Day

        /// <summary>
        /// Gets the date represented by this component.
        /// </summary>
        public DateTime? Day
        {
            get
            {
                return day;
            }
            set
            {
                // Rewrites the text parts and resets enabled, selected and opacity state. Setting
                // any Day therefore clears the selection.
                day = value;
                UpdateDisplayElements();
            }
        }
        #endregion

        #region Index

        private int _Index;
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        #endregion

        #region IsActive

        /// <summary>
        /// The setters for IsInactive, IsCurrent, IsToday and IsSelected always refresh the visual
        /// state, even when the value does not change. IsMouseOver, IsFocused and IsPressed refresh
        /// only on a real change.
        /// </summary>
        internal bool IsInactive
        {
            get
            {
                return isInactive;
            }
            set
            {
                isInactive = value;
                ChangeVisualState(true);
            }
        }
        #endregion

        #region IsCurrent

        internal bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                isCurrent = value;
                ChangeVisualState(true);
            }
        }

        #endregion

        #region IsToday

        internal bool IsToday
        {
            get
            {
                return isToday;
            }
            set
            {
                isToday = value;
                ChangeVisualState(true);
            }
        }
        #endregion

        #region IsSelected

        /// <summary>
        /// Gets a value indicating if this component is in the selected state.
        /// </summary>
        internal bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                ChangeVisualState(true);
            }
        }
        #endregion

        #region IsMouseOver

        /// <summary>
        /// Gets a value indicating if the users mouse is currently over this component.
        /// </summary>
        internal bool IsMouseOver
        {
            get
            {
                return isMouseOver;
            }
            private set
            {
                // Ignores repeated enter or leave notifications, so states are not re-entered
                // needlessly.
                if (isMouseOver == value)
                    return;

                isMouseOver = value;
                ChangeVisualState(true);
            }
        }
        #endregion

        #region IsFocused

        /// <summary>
        /// Gets a value indicating if this item currently has the focus.
        /// </summary>
        internal bool IsFocused
        {
            get
            {
                return isFocused;
            }
            set
            {
                if (isFocused != value)
                {
                    isFocused = value;
                    ChangeVisualState(true);
                }
            }
        }
        #endregion

        #region IsPressed

        /// <summary>
        /// Gets a value indicating if this component has the mouse button currently
        /// pressed.
        /// </summary>
        internal bool IsPressed
        {
            get
            {
                return isPressed;
            }
            set
            {
                if (isPressed != value)
                {
                    isPressed = value;
                    ChangeVisualState(true);
                }
            }
        }
        #endregion

        #region IsEnabled

        /// <summary>
        /// Gets or sets a value indicating if this control is currently enabled.
        /// </summary>
        /// <remarks>
        /// This property will prevent the control from being selected as well.
        /// </remarks>
        public bool IsEnabled
        {
            // This hides the base Control.IsEnabled. Only assignments made through a
            // CompactDayView reference run ChangeVisualState; writes through a Control reference
            // or the dependency property skip it.
            get
            {
                return base.IsEnabled;
            }
            set
            {
                if (base.IsEnabled == value)
                    return;

                base.IsEnabled = value;
                ChangeVisualState(true);
            }
        }

        #endregion IsEnabled

        // Methods

        #region OnApplyTemplate

        /// <summary>
        /// <see cref="OnApplyTemplate"/>
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.dayElement = base.GetTemplateChild("PART_Day") as TextBlock;
            this.monthElement = base.GetTemplateChild("PART_Month") as TextBlock;

            #region Selector

            // Handlers are detached from the previous part before the lookup, so applying a new
            // template leaves no subscriptions on elements that are no longer used.
            if (this.selector != null)
            {
                this.selector.MouseEnter -= new MouseEventHandler(this.OnSelectorMouseEnter);
                this.selector.MouseLeave -= new MouseEventHandler(this.OnSelectorMouseLeave);
                this.selector.MouseLeftButtonDown -= new MouseButtonEventHandler(
                    this.OnSelectorMouseLeftButtonDown);
                this.selector.MouseLeftButtonUp -= new MouseButtonEventHandler(
                    this.OnSelectorMouseLeftButtonUp);
            }

            // The "Background" rectangle is the hit target for hover, press and Click.
            this.selector = base.GetTemplateChild("Background") as Rectangle;
            if (this.selector != null)
            {
                this.selector.MouseEnter += new MouseEventHandler(this.OnSelectorMouseEnter);
                this.selector.MouseLeave += new MouseEventHandler(this.OnSelectorMouseLeave);
                this.selector.MouseLeftButtonDown += new MouseButtonEventHandler(
                    this.OnSelectorMouseLeftButtonDown);
                this.selector.MouseLeftButtonUp += new MouseButtonEventHandler(
                    this.OnSelectorMouseLeftButtonUp);
            }

            #endregion Selector

            #region MoreItemsButton

            if (this.moreItemsButton != null)
            {
                this.moreItemsButton.Click -= this.OnMoreItemsButtonClick;
            }
            this.moreItemsButton = base.GetTemplateChild("PART_MoreItems") as Button;
            if (this.moreItemsButton != null)
            {
                this.moreItemsButton.Click += this.OnMoreItemsButtonClick;
            }

            #endregion MoreItemsButton

            #region ItemsHost

            if (this.itemsHost != null)
            {
                this.itemsHost.SelectionChanged -= this.OnCalendarItemSelectionChanged;
                // Clearing the old host's source releases the items query from an element that is
                // no longer displayed.
                this.itemsHost.ItemsSource = null;
            }

            this.itemsHost = base.GetTemplateChild("ItemsHost") as ListBox;
            if (this.itemsHost != null)
            {
                // The cap and button are applied before the selection handler is attached, so
                // filling the list cannot raise SelectedItemChanged here.
                this.SetDisplayItems();
                this.itemsHost.SelectionChanged += this.OnCalendarItemSelectionChanged;
            }

            #endregion itemsHost

            // Text from a Day set before the template existed is written now. The state is applied
            // without transitions, so the first display does not animate.
            UpdateDisplayElements();
            ChangeVisualState(false);
        }

        #endregion OnApplyTemplate

        // Message handling
        private void OnSelectorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsPressed = true;
        }
        private void OnSelectorMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Click fires on every left-button release over the selector; it does not check
            // whether the press started here.
            IsPressed = false;
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
        private void OnSelectorMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
        }
        private void OnSelectorMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
        }

        private void OnMoreItemsButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null && this.Controller.DataDrillDownLoader != null)
            {
                // A null Day becomes DateTime.MinValue, and the drill-down range is computed for
                // that value.
                DateTime d = this.Day.GetValueOrDefault();

                DateTime start, end;

                DateTimeUtilities.GetDateTimeRangeForDay(d, out start, out end);

                this.Controller.DataDrillDownLoader(
                    start,
                    end);
            }
        }

        private void OnCalendarItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedItemChanged != null)
            {
                // SelectedItem is cast with as, so a selection that is not a CalendarItem is
                // reported as null.
                SelectedItemChanged(this, new SelectedCalendarItemChangedArgs
                {
                    SelectedItem = this.itemsHost.SelectedItem as CalendarItem,
                });
            }
        }

        #region ShowCalendarItemActions

        /// <summary>
        /// Returns silently when there is no controller, no element, no item data, no entity
        /// actions, or no PageContext. Otherwise it opens a menu whose single placeholder item
        /// holds the loader and the text "loading actions...".
        /// </summary>
        internal void ShowCalendarItemActions(FrameworkElement element)
        {
            if (this.Controller == null)
                    return;

            if (element == null)
                return;

            // A null DataContext, or one that is not a CalendarItemModel, gives null and returns below.
            CalendarItemModel itemModel = element.DataContext as CalendarItemModel;
            CalendarItem calendarItem = itemModel != null ? itemModel.Data : null;
            if (calendarItem == null)
                return;

            if (calendarItem.EntityActions == null)
                return;

            // Calendar items with no entity actions get no menu at all, instead of an empty one.
            if (calendarItem.EntityActions.Length == 0)
                return;

            // get page context for folder

            PageContext pageContext = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<PageContext>(this);

            // The page context supplies the folder id that the Controller passes to the actions
            // loader.
            if (pageContext == null)
                return;

            IContextMenuItemsLoader actionsLoader = this.Controller.GetCalendarItemActionsLoader(
                calendarItem,
                pageContext.FolderId);

            // build context menu

            ContextMenuView contextMenu = new ContextMenuView(new ContextMenuItem[] { 
                new ContextMenuPlaceholderItem(actionsLoader, "loading actions...")
            });

            contextMenu.HorizontalAlignment = HorizontalAlignment.Left;
            contextMenu.VerticalAlignment = VerticalAlignment.Top;
            // With auto close and auto hide set, the menu is shown next to the right side of the
            // clicked element.
            contextMenu.AutoCloseMenu = true;
            contextMenu.AutoHideMenu = true;

            contextMenu.ShowAtRight(element);
        }

        #endregion ShowCalendarItemActions

        /// <summary>
        /// Updates the text elements on the control.
        /// </summary>
        private void UpdateDisplayElements()
        {
            // With a date, the cell shows the day-of-month number and the abbreviated month
            // ("MMM") using the current date format, and becomes visible and enabled. With null,
            // it clears both texts and becomes transparent and disabled, though it keeps its
            // layout space.
            if (day.HasValue)
            {
                if (dayElement != null)
                    dayElement.Text = day.Value.Day.ToString(DateTimeUtilities.GetCurrentDateFormat());

                if (monthElement != null)
                    monthElement.Text = day.Value.ToString("MMM", DateTimeUtilities.GetCurrentDateFormat());

                Opacity = 1;
                // These assignments go through the CompactDayView setters, so each one can call
                // ChangeVisualState again.
                IsEnabled = true;
                IsSelected = false;

            }
            else
            {
                if (dayElement != null)
                    dayElement.Text = string.Empty;

                if (monthElement != null)
                    monthElement.Text = string.Empty;

                Opacity = 0;
                IsEnabled = false;
                IsSelected = false;
            }
        }
        /// <summary>
        /// Updates the visual state of the control.
        /// </summary>
        /// <param name="useTransitions">
        /// True if transitions should be used; otherwise false.
        /// </param>
        private void ChangeVisualState(bool useTransitions)
        {
            // Sets one state in each of five groups independently: common (Normal, MouseOver,
            // Pressed, Disabled), day kind, selection, active, and focus. A press counts only
            // while the mouse is over the cell: pressed and hovering gives "Pressed", while
            // pressed after leaving gives "Normal".
            if (IsEnabled)
            {
                if (IsMouseOver)
                    if (IsPressed)
                        VisualStateManager.GoToState(this, "Pressed", useTransitions);
                    else
                        VisualStateManager.GoToState(this, "MouseOver", useTransitions);
                else
                    VisualStateManager.GoToState(this, "Normal", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }

            if (IsToday)
                VisualStateManager.GoToState(this, "Today", useTransitions);
            else
                VisualStateManager.GoToState(this, "RegularDay", useTransitions);

            if (IsSelected)
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            else
                VisualStateManager.GoToState(this, "Unselected", useTransitions);

            if (IsInactive)
                VisualStateManager.GoToState(this, "Inactive", useTransitions);
            else
                VisualStateManager.GoToState(this, "Active", useTransitions);

            // The "Focused" state follows IsCurrent on an enabled cell, not IsFocused, so a
            // disabled current day shows "Unfocused".
            if (IsCurrent && IsEnabled)
                VisualStateManager.GoToState(this, "Focused", useTransitions);
            else
                VisualStateManager.GoToState(this, "Unfocused", useTransitions);
        } 
    }
}
