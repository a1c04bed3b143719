/*
 * Drives one DataGrid column header's sort, group, filter and edit actions against the surrounding
 * SilverGridView. On load it finds the header and grid through GetProvidedStuff, hooks header
 * mouse events and grid events, and enables template buttons from the grid's CanSort, CanGroup,
 * CanFilter and CanEdit checks; on unload it detaches them and clears Column and Grid. Button
 * clicks call grid methods, then RefreshFromGrid copies the grid's sort, group and filter state
 * back into the buttons and raises PropertyChanged. When the grid provides row selection for the
 * column, the control acts as a select-all checkbox and skips the action wiring.
 * keepHeaderOptionsVisible pins the preview state while a context menu or filter popup is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using TorveNor.Design.Report;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.DataGrid
{
    /// <summary>
    /// Template parts looked up by name in OnApplyTemplate; a part missing from the template leaves
    /// its field null, and most uses check for that before touching it.
    /// </summary>
    [TemplatePart(Name = GroupButtonName, Type = typeof(SilverDataGridSortActionButton))]
    [TemplatePart(Name = FilterButtonName, Type = typeof(SilverDataGridFilterActionButton))]
    [TemplatePart(Name = SortButtonName, Type = typeof(SilverDataGridSortActionButton))]
    [TemplatePart(Name = ActionsPanelName, Type = typeof(UIElement))]
    [TemplatePart(Name = ButtonsPanelName, Type = typeof(UIElement))]
    [TemplatePart(Name = CheckCheckBoxName, Type = typeof(CheckBox))]
    public sealed class SilverDataGridColumnActions : ContentControl, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// These names must match the x:Name values in the control template; ActionsButton is
        /// looked up by name as well.
        /// </summary>
        private const string GroupButtonName = "GroupButton";
        private const string FilterButtonName = "FilterButton";
        private const string SortButtonName = "SortButton";
        private const string ActionsButtonName = "ActionsButton";
        private const string ActionsPanelName = "ActionsPanel";
        private const string ButtonsPanelName = "ButtonsPanel";
        private const string CheckCheckBoxName = "SelectCheckBox";

        /// <summary>
        /// Defines if the preview actions (sort, group and filter) should be shown on mouseover
        /// </summary>
        public static readonly DependencyProperty ShouldShowPreviewActionsProperty = DependencyProperty.Register(
            "ShouldShowPreviewActions",
            typeof(bool),
            typeof(SilverDataGridColumnActions),
            new PropertyMetadata(false, OnShouldShowPreviewActionsChanged)
            );

        private SilverDataGridSortActionButton btnSort;
        private SilverDataGridGroupActionButton btnGroup;
        private SilverDataGridFilterActionButton btnFilter;
        private SilverDataGridActionsButton btnActions;
        private CheckBox chkSelect;
        private UIElement actionsPanel;
        private UIElement buttonsPanel;
        private bool isGroupedBy;
        private bool isSortedBy;
        private Button filterTextButton;
        /// <summary>
        /// Debounces header width changes so the grid hears about a resize once, after it settles.
        /// </summary>
        private DispatcherTimer delayedNotificationTimer;
        /// <summary>
        /// Press position in this control's coordinates, kept only for presses outside the control;
        /// mouse up compares against it to decide whether the header was clicked.
        /// </summary>
        private Point? mouseDownPoint;
        /// <summary>
        /// While true, ShowPreviewActions keeps the next-state hints visible even if the preview
        /// property is false; set when a menu or popup opens and cleared when it closes.
        /// </summary>
        private bool keepHeaderOptionsVisible;
        /// <summary>
        /// Most recent context menu; its MenuHidden handler is removed before a new menu replaces
        /// it.
        /// </summary>
        private ContextMenuView contextMenu;

        public DataGridColumn Column { get; private set; }
        public SilverGridView Grid { get; private set; }

        public bool ShouldShowPreviewActions
        {
            get { return (bool)GetValue(ShouldShowPreviewActionsProperty); }
            set { SetValue(ShouldShowPreviewActionsProperty, value); }
        }

        #endregion

        /// <summary>
        /// Property-changed callback that pushes the new preview value straight into the buttons.
        /// </summary>
        private static void OnShouldShowPreviewActionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SilverDataGridColumnActions c = d as SilverDataGridColumnActions;
            if (c != null) c.ShowPreviewActions((bool)e.NewValue);
        }

        public SilverDataGridColumnActions()
        {
            // Each width change restarts this 250 ms interval, so changes at 0, 100 and 200 ms
            // give a single notification at about 450 ms.
            delayedNotificationTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(250) };
            delayedNotificationTimer.Tick += OnDelayedNotificationTimerTick;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Resolves Column and Grid from the providing header, then either sets up the selection
        /// checkbox or the column actions, and finally syncs button state.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader header = this.GetProvidedStuff<DataGridColumnHeader>();
            if (header != null)
            {
                // grid
                Grid = this.GetProvidedStuff<SilverGridView>();

                // column
                Column = header.Column;

                #region Dataform

                // Row-selection columns return early: they get no header mouse handlers, no button
                // enabling and no column-settings subscription. The checkbox is shown only if the
                // template was already applied and chkSelect found.
                if (Grid != null && Grid.ProvidesRowSelection(Column))
                {
                    if (chkSelect != null) chkSelect.Visibility = Visibility.Visible;

                    // grid selection changed
                    Grid.GridSelectionChanged += OnGridSelectionChanged;

                    // grid filter changed
                    Grid.FilterChanged += OnGridFilterChanged;

                    return;
                }

                #endregion

                // header mouse left button down
                header.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);

                // header mouse left button up
                header.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);

                // must have content and also user must have some permission actions
                if (header.Content != null)
                {
                    if (Column != null && Grid != null)
                    {
                        // The buttons panel appears when the user has at least one of the sort,
                        // group, filter or edit permissions for this column.
                        if (buttonsPanel != null && (Grid.CanSort(Column) || Grid.CanGroup(Column) || Grid.CanFilter(Column) || Grid.CanEdit(Column))) buttonsPanel.Visibility = Visibility.Visible;

                        if (btnSort != null) btnSort.IsEnabled = Grid.CanSort(Column);
                        if (btnGroup != null) btnGroup.IsEnabled = Grid.CanGroup(Column);
                        if (btnFilter != null) btnFilter.IsEnabled = Grid.CanFilter(Column);

                        if (filterTextButton != null) filterTextButton.Click -= OnFilterTextButtonClick;
                        // The filter text button lives in the header's template, not this
                        // control's, so it is found by name among the header's visual descendants;
                        // the old click handler is removed first so repeated loads do not stack
                        // subscriptions.
                        filterTextButton = (from item in header.GetVisualDescendants().OfType<Button>() where item.Name == "filterTextButton" select item).FirstOrDefault();
                        if (filterTextButton != null) filterTextButton.Click += OnFilterTextButtonClick;
                        if (btnActions != null) btnActions.IsEnabled = Grid.CanEdit(Column);

                        // grid columns settings changed
                        Grid.ColumnsSettingsChanged += OnGridColumnsSettingsChanged;

                        // header size changed
                        header.SizeChanged += OnDataGridColumnSizeChanged;
                    }
                }
            }

            // update button state
            RefreshFromGrid();
        }

        /// <summary>
        /// Undoes the subscriptions made in OnLoaded. RemoveHandler with a freshly built delegate
        /// works because delegates compare equal when target and method match.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DataGridColumnHeader header = this.GetProvidedStuff<DataGridColumnHeader>();
            if (header != null)
            {
                // header size changed
                header.SizeChanged -= OnDataGridColumnSizeChanged;

                // header mouse left button down
                header.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));

                // header mouse left button up
                header.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp));
            }

            if (Column != null)
            {
                Column = null;
            }

            if (Grid != null)
            {
                // grid columns settings changed
                Grid.ColumnsSettingsChanged -= OnGridColumnsSettingsChanged;

                // grid selection changed
                Grid.GridSelectionChanged -= OnGridSelectionChanged;

                // grid filter changed
                Grid.FilterChanged -= OnGridFilterChanged;

                // With Grid null, later clicks, timer ticks and refreshes stop at their null
                // checks.
                Grid = null;
            }
        }

        // apply template
        public override void OnApplyTemplate()
        {
            // Each part is unhooked from its previous instance before being replaced, so
            // reapplying the template never leaves duplicate click handlers.
            base.OnApplyTemplate();

            actionsPanel = GetTemplateChild(ActionsPanelName) as UIElement;
            buttonsPanel = GetTemplateChild(ButtonsPanelName) as UIElement;

            if (btnGroup != null) btnGroup.Click -= OnGroupButtonClick;
            btnGroup = GetTemplateChild(GroupButtonName) as SilverDataGridGroupActionButton;
            if (btnGroup != null) btnGroup.Click += OnGroupButtonClick;

            if (btnSort != null) btnSort.Click -= OnSortButtonClick;
            btnSort = GetTemplateChild(SortButtonName) as SilverDataGridSortActionButton;
            if (btnSort != null) btnSort.Click += OnSortButtonClick;

            if (btnFilter != null) btnFilter.Click -= OnFilterButtonClick;
            btnFilter = GetTemplateChild(FilterButtonName) as SilverDataGridFilterActionButton;
            if (btnFilter != null) btnFilter.Click += OnFilterButtonClick;

            if (btnActions != null) btnActions.Click -= OnActionsButtonClick;
            btnActions = GetTemplateChild(ActionsButtonName) as SilverDataGridActionsButton;
            if (btnActions != null) btnActions.Click += OnActionsButtonClick;

            #region Dataform

            if (chkSelect != null)
            {
                chkSelect.Click -= OnHeaderCheckBoxClicked;
            }
            chkSelect = GetTemplateChild(CheckCheckBoxName) as CheckBox;
            if (chkSelect != null)
            {
                chkSelect.Click += OnHeaderCheckBoxClicked;
            }
            #endregion
        }

        /// <summary>
        /// Showing previews makes each inactive button (no sort order, not grouped, not filtered)
        /// display its next state as a hint; active buttons keep showing their real state. Hiding
        /// restores every button's current state.
        /// </summary>
        private void ShowPreviewActions(bool showActions)
        {
            if (keepHeaderOptionsVisible) showActions = true;

            if (showActions)
            {
                if (btnSort != null && btnSort.SortOrder == SortOrder.None) btnSort.ShowNextState();
                if (btnGroup != null && !btnGroup.IsGrouped) btnGroup.ShowNextState();
                if (btnFilter != null && !btnFilter.IsFiltered) btnFilter.ShowNextState();
            }
            else
            {
                if (btnSort != null) btnSort.ShowCurrentState();
                if (btnGroup != null) btnGroup.ShowCurrentState();
                if (btnFilter != null) btnFilter.ShowCurrentState();
            }
        }

        #region DataGrid

        /// <summary>
        /// A filter change can change the grid's item count, so select-all may need to flip even
        /// though the selection did not change.
        /// </summary>
        private void OnGridFilterChanged(object sender, EventArgs e)
        {
            UpdateHeaderCheckBox();
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (chkSelect == null) return;
            // Skips the update when the template has no checkbox or the column is hidden or gone.
            if (Column == null || Column.Visibility == Visibility.Collapsed) return;
            UpdateHeaderCheckBox();
        }

        private void UpdateHeaderCheckBox()
        {
            // Checked only when every item is selected: 5 of 5 gives true, 4 of 5 gives false, and
            // an empty grid with nothing selected (0 of 0) gives true.
            chkSelect.IsChecked = Grid.SelectedItems.Count == Grid.GridItemCount;
        }

        #endregion

        #region DataGrid Header

        /// <summary>
        /// Marks a mouse operation on the grid until the matching mouse up, and records presses
        /// that land outside this control as possible header clicks.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // indicates that a click/resize operation is in progress so we should not 
            // process mouse events in the grid as they are invalid)
            if (Grid != null)
            {
                Grid.MouseOperationInProgress = true;
            }

            GlobalPoint gp = new GlobalPoint(e);

            // if user resizes column, left mouse button down is throwed twice
            // so ignore when user starts resizing column
            // and this event is called another time
            if (!this.IsInside(new GlobalPoint(e)))
            {
                // Presses inside this control are left to its buttons; the recorded point is later
                // compared in the same coordinate space.
                mouseDownPoint = gp.GetPoint(this);
                e.Handled = true;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GlobalPoint gp = new GlobalPoint(e);
            // Exact equality: the header click sorts only when released at the very point it was
            // pressed, so any drag such as a column resize skips sorting. A null mouseDownPoint
            // never matches.
            if (mouseDownPoint == e.GetPosition(this))
            {
                OnSort();
                // Cleared so the next release without a fresh outside press cannot sort again.
                mouseDownPoint = null;
                e.Handled = true;
            }

            // finished click/resize operation
            if (Grid != null)
            {
                Grid.MouseOperationInProgress = false;
            }
        }

        /// <summary>
        /// Ignores changes made while the grid is applying settings, and refreshes only when this
        /// column's binding path is among the changed columns.
        /// </summary>
        private void OnGridColumnsSettingsChanged(object sender, ColumnsChangedEventArgs e)
        {
            if (Grid.IsApplyingSettings) return;
            if (e.ChangedColumns.Contains(Column.GetPathFromBinding()))
                RefreshFromGrid();
        }

        private void OnGroupButtonClick(object sender, RoutedEventArgs e)
        {
            OnGroup();
        }

        /// <summary>
        /// Same order as the sort paths: change the grid, sync local state and buttons, raise the
        /// settings change, then run the optional refresh callback.
        /// </summary>
        private void OnGroup()
        {
            // cannot work without grid
            if (Grid == null || Column == null) return;

            // toggle grouping
            Grid.ToggleGrouping(Column);

            // Refreshing before raising the event means listeners see updated IsGroupedBy values.
            RefreshFromGrid();
            Grid.RaiseGridSettingsChanged();

            if (Grid.RefreshCallback != null) Grid.RefreshCallback();
        }

        private void OnSortButtonClick(object sender, RoutedEventArgs e)
        {
            OnSort();
        }

        /// <summary>
        /// If this column is not yet sorted but others are, a menu asks whether to add it as a sub
        /// sort or make it the only sort; otherwise it toggles sorting directly. With 'Name' and
        /// 'Date' sorted, clicking unsorted 'Price' offers "Add this as a sub sort to 'Name',
        /// 'Date'".
        /// </summary>
        private void OnSort()
        {
            // cannot work without grid or column
            if (Grid == null || Column == null) return;

            string sortedColumns;
            ContextMenuItem[] options;

            // Uses the cached isSortedBy, which is only as current as the last RefreshFromGrid.
            if (!IsSortedBy && Grid.SortByColumns.Length > 0)
            {
                sortedColumns = BuildSortedColumns();
                options = new ContextMenuItem[]{
                                                   new ContextMenuItem(string.Format("Add this as a sub sort to {0}", sortedColumns),
                                                                       menuItem => AddColumnToSorting()),
                                                   new ContextMenuItem(string.Format("Clear {0} sort and make this primary", sortedColumns),
                                                                       menuItem => SortOnlyByThisColumn())};

                // The old menu's handler is dropped so only the current menu can reset
                // keepHeaderOptionsVisible.
                if (contextMenu != null) contextMenu.MenuHidden -= OnContextMenuHidden;
                contextMenu = new ContextMenuView(options);
                contextMenu.Highlighted = true;
                contextMenu.AutoHideMenu = true;
                contextMenu.AutoCloseMenu = true;
                contextMenu.MenuHidden += OnContextMenuHidden;
                // Keeps the hints visible until OnContextMenuHidden runs.
                keepHeaderOptionsVisible = true;
                if (btnSort != null)
                    contextMenu.ShowAtBottom(btnSort);
                else
                    contextMenu.ShowAtBottom(this);
            }
            else
            {
                AddColumnToSorting();
            }
        }

        /// <summary>
        /// Replaces all sorting with this column alone, then follows the same refresh and notify
        /// sequence as AddColumnToSorting.
        /// </summary>
        private void SortOnlyByThisColumn()
        {
            Grid.SortOnlyBy(Column);
            RefreshFromGrid();
            Grid.RaiseGridSettingsChanged();
            if (Grid.RefreshCallback != null) Grid.RefreshCallback();
        }

        private void AddColumnToSorting()
        {
            // Also reached by plain clicks on an already sorted column; how the sort advances is
            // decided by the grid's ToggleSorting.
            Grid.ToggleSorting(Column);
            RefreshFromGrid();
            Grid.RaiseGridSettingsChanged();
            if (Grid.RefreshCallback != null) Grid.RefreshCallback();
        }

        private void OnFilterTextButtonClick(object sender, RoutedEventArgs e)
        {
            // display filter popup
            ShowFilterPopup(filterTextButton);
        }

        private void OnFilterButtonClick(object sender, RoutedEventArgs e)
        {
            // display filter popup
            ShowFilterPopup(btnFilter);
        }

        /// <summary>
        /// Builds an Edit/Delete menu anchored to the header; the delegates read Grid and Column
        /// when an item is chosen, not when the menu is built.
        /// </summary>
        private void OnActionsButtonClick(object sender, RoutedEventArgs e)
        {
            List<ContextMenuItem> options = new List<ContextMenuItem>();
            options.Add(new ContextMenuItem("Edit", delegate(ContextMenuItem item) { this.Grid.EditColumn(this.Column); }));
            options.Add(new ContextMenuItem("Delete", delegate(ContextMenuItem item) { this.Grid.DeleteColumn(this.Column); }));

            if (contextMenu != null) contextMenu.MenuHidden -= OnContextMenuHidden;
            contextMenu = new ContextMenuView(options.ToArray());
            contextMenu.StickTo = GlobalRelativePoint.Create(this.GetProvidedStuff<DataGridColumnHeader>(), double.NaN, double.NaN, 0, double.NaN);
            contextMenu.HasLeftConnector = true;
            contextMenu.Highlighted = true;
            contextMenu.HasIcons = true;
            contextMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            contextMenu.VerticalAlignment = VerticalAlignment.Center;
            // Both flags are set to true by one chained assignment.
            contextMenu.AutoCloseMenu = contextMenu.AutoHideMenu = true;
            contextMenu.MenuHidden += OnContextMenuHidden;
            keepHeaderOptionsVisible = true;
            contextMenu.Show();
        }

        /// <summary>
        /// Releases the hold and returns the buttons to whatever the preview property now asks for.
        /// </summary>
        private void OnContextMenuHidden(object sender, EventArgs e)
        {
            keepHeaderOptionsVisible = false;
            ShowPreviewActions(ShouldShowPreviewActions);
        }

        #endregion

        /// <summary>
        /// IsChecked is a nullable bool, so an indeterminate (null) state is treated like unchecked
        /// and clears the selection.
        /// </summary>
        private void OnHeaderCheckBoxClicked(object sender, RoutedEventArgs e)
        {
            // cannot work without grid
            if (Grid == null || Column == null) return;

            CheckBox chk = sender as CheckBox;
            if (chk == null) return;

            if (chk.IsChecked == true) Grid.SelectAll();
            else Grid.SelectNone();
        }

        private void OnDataGridColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height-only changes are ignored.
            if (e.PreviousSize.Width == e.NewSize.Width) return;
            if (Grid != null && Column != null)
            {
                // Stopping before starting restarts the interval instead of letting an earlier
                // change fire early.
                if (delayedNotificationTimer.IsEnabled) delayedNotificationTimer.Stop();
                delayedNotificationTimer.Start();
            }
        }

        /// <summary>
        /// One-shot: the tick stops the timer, so each burst of resizes gives exactly one
        /// OnColumnWidthChanged call.
        /// </summary>
        private void OnDelayedNotificationTimerTick(object sender, EventArgs e)
        {
            if (delayedNotificationTimer.IsEnabled) delayedNotificationTimer.Stop();
            if (Grid != null && Column != null) Grid.OnColumnWidthChanged(Column);
        }

        #region Methods

        /// <summary>
        /// Cached values updated only by RefreshFromGrid, which raises PropertyChanged when they
        /// change.
        /// </summary>
        public bool IsGroupedBy { get { return isGroupedBy; } }
        public bool IsSortedBy { get { return isSortedBy; } }

        // refresh column state
        private void RefreshFromGrid()
        {
            // cannot work without grid or column
            if (Grid == null || Column == null) return;

            // check invalid
            if (Column.Header == null) return;

            // grouping
            bool isGroupedByColumn = Grid.IsGroupedByColumn(Column);
            // PropertyChanged is raised only on a real change, so repeated refreshes stay quiet.
            if (isGroupedBy != isGroupedByColumn)
            {
                isGroupedBy = isGroupedByColumn;
                OnPropertyChanged("IsGroupedBy");
            }

            // sorting
            bool isSortedByColumn = Grid.IsSortedByColumn(Column);
            if (isSortedBy != isSortedByColumn)
            {
                isSortedBy = isSortedByColumn;
                OnPropertyChanged("IsSortedBy");
            }

            // filtering
            bool isFilteredByColumn = Grid.IsFilteredByColumn(Column);
            // The sort button gets the grid's sort mode for the column, which carries more detail
            // than the isSortedBy flag.
            if (btnSort != null) btnSort.SortOrder = Grid.GetColumnSortMode(Column);
            if (btnGroup != null) btnGroup.IsGrouped = isGroupedBy;
            if (btnFilter != null) btnFilter.IsFiltered = isFilteredByColumn;
            if (filterTextButton != null)
            {
                filterTextButton.Visibility = isFilteredByColumn ? Visibility.Visible : Visibility.Collapsed;
                // The active filter text is shown wrapped in double quotes, so abc becomes "abc";
                // without a filter the button is collapsed and emptied.
                filterTextButton.Content = isFilteredByColumn ? string.Format("\"{0}\"", Grid.GetColumnFilterText(Column)) : string.Empty;
            }

            // Reapplies the hints after the state changes above so newly inactive buttons show
            // their next state again while the preview is on.
            if (ShouldShowPreviewActions) ShowPreviewActions(true);
        }

        // build the list of sorted column headers
        private string BuildSortedColumns()
        {
            // Joins the headers of sorted columns, in the order of Grid.Columns, as quoted text
            // separated by commas, for example 'Name', 'Date'; an empty string results when none
            // are sorted.
            StringBuilder builder = new StringBuilder();
            foreach (DataGridColumn sortedColumn in Grid.Columns)
            {
                if (Grid.IsSortedByColumn(sortedColumn))
                    builder.Append(builder.Length > 0 ? ", " : string.Empty).AppendFormat("'{0}'", sortedColumn.Header.ToString());
            }
            return builder.ToString();
        }

        // show filter popup
        private void ShowFilterPopup(UIElement target)
        {
            // current column filter value if any
            string columnFilterValue = Grid.GetColumnFilterText(Column);

            // The dialog starts with the current filter text, or empty when the column has none.
            SilverDataGridColumnFilter columnFilter = new SilverDataGridColumnFilter();
            columnFilter.FilterText = columnFilterValue ?? string.Empty;
            FilterPopupWindow filterPopupWindow = new FilterPopupWindow(columnFilter, target);

            // filter popup window closed
            columnFilter.DialogClosed += (s, args) =>
            {

                bool filterChanged = false;

                // A null DialogResult keeps the previous value and reports no change, but the
                // filter is still reapplied below.
                if (columnFilter.DialogResult != null)
                {
                    string newFilterValue = null;
                    if (columnFilter.DialogResult == true)
                    {
                        // Accepting takes the typed text; cancelling sets null, which removes the
                        // filter. With an existing "abc", cancel gives null, so filterChanged is
                        // true and the filter is removed.
                        newFilterValue = columnFilter.FilterText;
                    }
                    else if (columnFilter.DialogResult == false)
                    {
                        newFilterValue = null;
                    }
                    // Plain string comparison: accepting empty text over no filter gives ""
                    // against null, which counts as a change even though the filter ends up
                    // removed.
                    filterChanged = columnFilterValue != newFilterValue;
                    columnFilterValue = newFilterValue;
                }

                // close popup
                filterPopupWindow.Close();

                // we have the column filter value now
                if (string.IsNullOrEmpty(columnFilterValue)) Grid.RemoveFilter(Column);
                else Grid.SetFilter(Column, columnFilterValue);

                // Selection is reset only when the filter value actually differed, since the
                // visible rows may have changed.
                if (filterChanged) Grid.ResetSelection();

                RefreshFromGrid();

                Grid.RaiseGridSettingsChanged();

                if (Grid.RefreshCallback != null) Grid.RefreshCallback();
            };

            // Hints stay pinned until the popup window closes, not just until the dialog returns.
            keepHeaderOptionsVisible = true;
            filterPopupWindow.Closed += (sender, e) =>
                                        {
                                            keepHeaderOptionsVisible = false;
                                            ShowPreviewActions(ShouldShowPreviewActions);
                                        };
            filterPopupWindow.Show();
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when anyone is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
