/*
 * Hosts a templated MatrixView and relays layout settings, data and user selections between it and
 * its owner. Sizing values live in fields so they can be set before the template exists:
 * OnApplyTemplate copies all of them and MatrixSource into the template's matrix, and the column,
 * row and ItemsAcrossIntersection setters forward later changes while a matrix is present. Callers
 * assign MatrixSource and call ShowMatrixOutput. Cell and item selections leave through the public
 * delegate fields, and ShowCellData opens a data browser for one cell. While hovered, the control
 * follows mouse moves on the root visual and, when ShowConfiguration is set, uses two timer
 * storyboards to add or remove a config button in an adorner layer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using TorveNor.Design.Flow;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Matrix;
using TorveNor.SL;
using TorveNor.Utilities;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// The template is expected to hold a MatrixView named PART_Matrix; if it is absent, matrix
    /// stays null and members that use it without a null check will throw.
    /// </summary>
    [TemplatePart(Name = MatrixTemplatePart, Type = typeof(MatrixView))]
    [TemplatePart(Name = ConfigButtonTemplatePart, Type=typeof(MatrixView))]
    public class MatrixOutputHost : Control, INotifyPropertyChanged
    {
        #region private fields

        private const string MatrixTemplatePart = "PART_Matrix";
        private const string ConfigButtonTemplatePart = "PART_ConfigButton";

        private MatrixView matrix;
        private Button configButton;

        /// <summary>
        /// Column and row sizing defaults; the desired width and height stay 0 until a caller sets
        /// them.
        /// </summary>
        private MatrixCellSizeMode columnSizeMode = MatrixCellSizeMode.Auto;
        private double minimumColumnWidth = 42;
        private double columnDesiredWidth;

        private MatrixCellSizeMode rowSizeMode = MatrixCellSizeMode.Auto;
        private double minimumRowHeight = 21;
        private double rowDesiredHeight;

        /// <summary>
        /// The item settings are copied into the matrix only in OnApplyTemplate, because their
        /// setters only store the value and raise PropertyChanged.
        /// </summary>
        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;
        private int itemsAcrossIntersection = 1;

        /// <summary>
        /// True while the pointer counts as over the control, the config button or the matrix
        /// headers; UpdateVisualState picks the show or hide timer from it.
        /// </summary>
        private bool isMouseOver;
        /// <summary>
        /// Set while a menu opened by this control is visible, so mouse-leave handling and root
        /// mouse-move tracking pause and the config adorner is not hidden under the open menu.
        /// </summary>
        private bool ignoreMouseLeave;

        /// <summary>
        /// A 2x2 grid built on first show and reused as the adorner content that holds the config
        /// button.
        /// </summary>
        private Grid layerRoot;

        /// <summary>
        /// Both storyboards have no children and act only as timers whose Completed events show or
        /// hide the config adorner.
        /// </summary>
        private readonly Storyboard showAdornerStoryboard;
        private readonly Storyboard hideAdornerStoryboard;
        #endregion

        /// <summary>
        /// Called with a cell the user selected, only when the cell has a computed value.
        /// </summary>
        public Action<IntersectionData> CellDataLoader;
        /// <summary>
        /// Given the data behind a selected item inside a cell, returns the loader for its
        /// context-menu actions; a null result means no menu is shown.
        /// </summary>
        public Func<IntersectionDisplayData, IContextMenuItemsLoader> CellItemDataLoader;
        /// <summary>
        /// Called with the config button each time it is clicked.
        /// </summary>
        public Func<UIElement, IMiniWizardPanel> WizardHandler;
        /// <summary>
        /// Builds the configuration menu. It receives an action that clears ignoreMouseLeave; once
        /// a non-null menu is shown, hover tracking stays paused until that action runs.
        /// </summary>
        public Func<Action, ContextMenuView> ConfigureMenuBuilder;

        public MatrixOutputHost()
        {
            ThemeManager.SetStyleKey(this, "MatrixOutputHost");

            // Show waits 150 ms and hide waits 2 s, so brief exits do not make the config button
            // flicker.
            showAdornerStoryboard = new Storyboard { Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(150)) };
            showAdornerStoryboard.Completed += OnShowAdornerStoryboardCompleted;
            hideAdornerStoryboard = new Storyboard { Duration = new System.Windows.Duration(TimeSpan.FromSeconds(2)) };
            hideAdornerStoryboard.Completed += HideAdornerStoryboardCompleted;
        }

        #region DataLimitExceed

        /// <summary>
        /// DataLimitExceed Dependency Property
        /// </summary>
        public static readonly DependencyProperty DataLimitExceedProperty =
            DependencyProperty.Register("DataLimitExceed", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the DataLimitExceed property.
        /// </summary>
        public bool DataLimitExceed
        {
            get { return (bool)GetValue(DataLimitExceedProperty); }
            set { SetValue(DataLimitExceedProperty, value); }
        }

        #endregion

        #region IsDataLoaded

        /// <summary>
        /// IsDataLoaded Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsDataLoadedProperty =
            DependencyProperty.Register("IsDataLoaded", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsDataLoaded property.
        /// </summary>
        public bool IsDataLoaded
        {
            get { return (bool)GetValue(IsDataLoadedProperty); }
            set { SetValue(IsDataLoadedProperty, value); }
        }

        #endregion

        #region IsBusy

        /// <summary>
        /// IsBusy Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsBusy property.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        #endregion

        #region ShowConfiguration

        /// <summary>
        /// ShowConfiguration Dependency Property
        /// </summary>
        public static readonly DependencyProperty ShowConfigurationProperty =
            DependencyProperty.Register("ShowConfiguration", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false, OnShowConfigurationChanged));

        /// <summary>
        /// Gets or sets the ShowConfiguration property.
        /// </summary>
        public bool ShowConfiguration
        {
            get { return (bool)GetValue(ShowConfigurationProperty); }
            set { SetValue(ShowConfigurationProperty, value); }
        }

        /// <summary>
        /// Handles changes to the ShowConfiguration property.
        /// </summary>
        private static void OnShowConfigurationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // If the template has not been applied yet, nothing is forwarded here; OnApplyTemplate
            // copies ShowConfiguration into the matrix later.
            MatrixOutputHost ctrl = o as MatrixOutputHost;
            if (ctrl != null)
            {
                if (ctrl.matrix != null)
                    ctrl.matrix.ShowRemoveControl = (bool)e.NewValue;
            }
        }
        #endregion

        #region HasData

        /// <summary>
        /// HasData Dependency Property
        /// </summary>
        public static readonly DependencyProperty HasDataProperty =
            DependencyProperty.Register("HasData", typeof(bool), typeof(MatrixOutputHost), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the HasData property.
        /// </summary>
        public bool HasData
        {
            get { return (bool)GetValue(HasDataProperty); }
            set { SetValue(HasDataProperty, value); }
        }

        #endregion

        /// <summary>
        /// Clears the matrix's local Data value and the flags but keeps MatrixSource, so a later
        /// OnApplyTemplate or ShowMatrixOutput assigns the same source again.
        /// </summary>
        public void Reset()
        {
            if (matrix != null)
                matrix.ClearValue(MatrixView.DataProperty);

            IsDataLoaded = false;
            HasData = false;
        }

        /// <summary>
        /// ShowCellData reads Configuration and SubTotals from this context, so it must be set,
        /// with a Configuration, before any cell data is shown.
        /// </summary>
        public ReportViewContext ReportViewContext { get; set; }
        public Output MatrixSource { get; set; }

        /// <summary>
        /// This handler property and the three after it pass straight through to the matrix with no
        /// null check, so they may only be used after the template part was found.
        /// </summary>
        public Action<DataDimension> ShowRowDimensionHandler
        {
            get { return matrix.ShowRowDimensionHandler; }
            set { matrix.ShowRowDimensionHandler = value; }
        }

        public Action<DataDimension> HideRowDimensionHandler
        {
            get { return matrix.HideRowDimensionHandler; }
            set { matrix.HideRowDimensionHandler = value; }
        }

        public Action<DataDimension> ShowColumnDimensionHandler
        {
            get { return matrix.ShowColumnDimensionHandler; }
            set { matrix.ShowColumnDimensionHandler = value; }
        }

        public Action<DataDimension> HideColumnDimensionHandler
        {
            get { return matrix.HideColumnDimensionHandler; }
            set { matrix.HideColumnDimensionHandler = value; }
        }

        /// <summary>
        /// Same pattern for every sizing setter: an equal value returns early without notifying, a
        /// new value is forwarded when a matrix exists, and otherwise OnApplyTemplate picks it up
        /// later.
        /// </summary>
        public MatrixCellSizeMode ColumnSizeMode
        {
            get { return columnSizeMode; }
            set
            {
                if (columnSizeMode == value)
                    return;

                columnSizeMode = value;
                if (matrix != null)
                    matrix.ColumnSizeMode = columnSizeMode;
                OnPropertyChanged("ColumnSizeMode");
            }
        }

        public double MinimumColumnWidth
        {
            get { return minimumColumnWidth; }
            set
            {
                if (minimumColumnWidth == value)
                    return;

                minimumColumnWidth = value;
                if (matrix != null)
                    matrix.MinimumColumnWidth = minimumColumnWidth;
                OnPropertyChanged("MinimumColumnWidth");
            }
        }

        public double ColumnDesiredWidth
        {
            get { return columnDesiredWidth; }
            set
            {
                if (columnDesiredWidth == value)
                    return;

                columnDesiredWidth = value;
                if (matrix != null)
                    matrix.ColumnDesiredWidth = columnDesiredWidth;
                OnPropertyChanged("ColumnDesiredWidth");
            }
        }

        public MatrixCellSizeMode RowSizeMode
        {
            get { return rowSizeMode; }
            set
            {
                if (rowSizeMode == value)
                    return;

                rowSizeMode = value;
                if (matrix != null)
                    matrix.RowSizeMode = rowSizeMode;
                OnPropertyChanged("RowSizeMode");
            }
        }

        public double MinimumRowHeight
        {
            get { return minimumRowHeight; }
            set
            {
                if (minimumRowHeight == value)
                    return;

                minimumRowHeight = value;
                if (matrix != null)
                    matrix.MinimumRowHeight = minimumRowHeight;
                OnPropertyChanged("MinimumRowHeight");
            }
        }

        public double RowDesiredHeight
        {
            get { return rowDesiredHeight; }
            set
            {
                if (rowDesiredHeight == value)
                    return;

                rowDesiredHeight = value;
                if (matrix != null)
                    matrix.RowDesiredHeight = rowDesiredHeight;
                OnPropertyChanged("RowDesiredHeight");
            }
        }

        /// <summary>
        /// A plain accessor: it raises no PropertyChanged and does not restart hover tracking by
        /// itself.
        /// </summary>
        public bool IgnoreMouseLeave
        {
            get { return ignoreMouseLeave; }
            set { ignoreMouseLeave = value; }
        }

        /// <summary>
        /// Stored and announced only; the matrix gets this value at the next OnApplyTemplate.
        /// </summary>
        public MatrixCellSizeMode ItemSizeMode
        {
            get { return itemSizeMode; }
            set
            {
                if (itemSizeMode == value)
                    return;

                itemSizeMode = value;
                OnPropertyChanged("ItemSizeMode");
            }
        }

        public double ItemWidth
        {
            get { return itemWidth; }
            set
            {
                if (itemWidth == value)
                    return;

                itemWidth = value;
                OnPropertyChanged("ItemWidth");
            }
        }

        public double ItemHeight
        {
            get { return itemHeight; }
            set
            {
                if (itemHeight == value)
                    return;

                itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }

        /// <summary>
        /// Unlike the other item settings, this one is also forwarded to a live matrix.
        /// </summary>
        public int ItemsAcrossIntersection
        {
            get { return itemsAcrossIntersection; }
            set
            {
                if (itemsAcrossIntersection == value)
                    return;

                itemsAcrossIntersection = value;
                if (matrix != null)
                    matrix.ItemsAcrossIntersection = itemsAcrossIntersection;
                OnPropertyChanged("ItemsAcrossIntersection");
            }
        }

        #region Init

        /// <summary>
        /// Unhooks the previous matrix first, so a view from an old template no longer calls into
        /// this host. Then it takes the new part, hooks it and copies every stored setting and the
        /// data into it. A part of another type makes the cast throw.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (matrix != null)
            {
                matrix.IntersectionDataSelected -= OnMatrixCellChecked;
                matrix.IntersectionItemSelected -= OnIntersectionDisplayDataSelected;
            }

            matrix = (MatrixView)GetTemplateChild(MatrixTemplatePart);
            
            if (matrix != null)
            {
                matrix.IntersectionDataSelected += OnMatrixCellChecked;
                matrix.IntersectionItemSelected += OnIntersectionDisplayDataSelected;
                matrix.ColumnSizeMode = columnSizeMode;
                matrix.MinimumColumnWidth = minimumColumnWidth;
                matrix.ColumnDesiredWidth = columnDesiredWidth;
                matrix.RowSizeMode = rowSizeMode;
                matrix.MinimumRowHeight = minimumRowHeight;
                matrix.RowDesiredHeight = rowDesiredHeight;
                matrix.ItemSizeMode = itemSizeMode;
                matrix.ItemWidth = itemWidth;
                matrix.ItemHeight = itemHeight;
                matrix.ItemsAcrossIntersection = itemsAcrossIntersection;
                matrix.ShowRemoveControl = ShowConfiguration;
                matrix.Data = MatrixSource;
            }
        }

        /// <summary>
        /// Both delegates may run on one click. The menu opens below the button, and
        /// ignoreMouseLeave is set only after it is shown; the closure passed to the builder clears
        /// the flag again.
        /// </summary>
        private void OnConfigButtonClick(object sender, RoutedEventArgs e)
        {
            if (WizardHandler != null)
            {
                var wizard = WizardHandler(sender as UIElement);
            }

            if (ConfigureMenuBuilder != null)
            {
                var menu = ConfigureMenuBuilder(() => ignoreMouseLeave = false);
                if (menu != null)
                {
                    menu.ShowAtBottom(sender as UIElement);
                    ignoreMouseLeave = true;
                }
            }
        }

        #endregion

        #region Data handling

        /// <summary>
        /// IsDataLoaded becomes true even with no source. In that case HasData and DataLimitExceed
        /// keep their previous values. With a source, its IntersectionData must not be null.
        /// </summary>
        public void ShowMatrixOutput()
        {
            IsDataLoaded = true;
            if (MatrixSource != null)
            {
                DataLimitExceed = MatrixSource.DataLimitExceed;
                HasData = MatrixSource.IntersectionData.Count > 0;
            }
            if (matrix != null)
            {
                matrix.Data = MatrixSource;
            }
        }

        /// <summary>
        /// Cells with no computed value are ignored, so the loader never sees an empty cell.
        /// </summary>
        private void OnMatrixCellChecked(IntersectionData intersection)
        {
            if (intersection != null && CellDataLoader != null && intersection.ComputedValue.HasValue)
                CellDataLoader(intersection);
        }

        /// <summary>
        /// Builds a title from the column and row paths, from outer parent to leaf, and opens the
        /// designer's data browser with the given rows and the context's columns, groups, sorts and
        /// subtotals. For example, column Jan under Q1 and row North with no parent give the title
        /// "Q1 &gt; Jan x North data". An empty column part drops the " x " separator and gives
        /// "North data". The intersection's Column and Row must not be null.
        /// </summary>
        public void ShowCellData(IntersectionData intersection, ReportRow[] rows)
        {
            if (intersection == null)
                return;

            string columns = intersection.Column.Name;
            DataDimension parent = intersection.Column.Parent;
            while (parent != null)
            {
                columns = parent.Name + " > " + columns;
                parent = parent.Parent;

            }
            string rows1 = intersection.Row.Name;
            DataDimension parent1 = intersection.Row.Parent;
            while (parent1 != null)
            {
                rows1 = parent1.Name + " > " + rows1;
                parent1 = parent1.Parent;

            }

            // Each path is tested with IsNullOrWhiteSpace, so a null or blank leaf name with no
            // parent leaves that part out of the title.
            string title = string.Format("{0}{1} data", string.IsNullOrWhiteSpace(columns) ? string.Empty : string.Format("{0} x ", columns), string.IsNullOrWhiteSpace(rows1) ? string.Empty : rows1);
            LocalServicesHelper.DesignerService.BrowseData(title, ReportViewContext.Configuration.Columns, rows, ReportViewContext.Configuration.Groups, ReportViewContext.Configuration.Sorts, ReportViewContext.SubTotals);
        }

        #endregion

        #region Handle User's Actions

        /// <summary>
        /// The item's DataContext is passed with an as-cast, so the loader can receive null when
        /// the context has another type.
        /// </summary>
        private void OnIntersectionDisplayDataSelected(RichCellItem item)
        {
            if (item == null)
                return;

            if (CellItemDataLoader == null)
                return;

            var loader = CellItemDataLoader(item.DataContext as IntersectionDisplayData);
            if (loader != null)
            {
                // The menu starts with a single placeholder entry that fetches the real actions
                // through the loader.
                var menu = new ContextMenuView(new[] { new ContextMenuPlaceholderItem(loader, "loading actions...") })
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    AutoCloseMenu = true,
                    AutoHideMenu = true,
                    Highlighted = true
                };
                // Both flags stay true until MenuHidden resets them, which keeps the item marked
                // and hover tracking paused while the menu is open.
                item.IsMenuVisible = ignoreMouseLeave = true;
                menu.ShowAtRight(item);
                menu.MenuHidden += (sender, e) => { item.IsMenuVisible = ignoreMouseLeave = false; };
            }
        }

        /// <summary>
        /// A weak listener, so the root visual's MouseMove subscription does not keep this control
        /// alive.
        /// </summary>
        private WeakEventListener<MatrixOutputHost, object, MouseEventArgs> rootMouseHandler;

        /// <summary>
        /// Any earlier listener is detached first, so repeated mouse enters do not stack handlers
        /// on the root visual.
        /// </summary>
        private void AttachToVisualRootEvents()
        {
            if (rootMouseHandler != null)
            {
                rootMouseHandler.Detach();
                rootMouseHandler = null;
            }

            // The detach action removes the handler from Application.Current.RootVisual, so the
            // root visual must still exist when Detach runs.
            rootMouseHandler = new WeakEventListener<MatrixOutputHost, object, MouseEventArgs>(this)
                {
                    OnEventAction = (instance, source, eventArgs) => instance.OnRootVisualMouseMove(source, eventArgs),
                    OnDetachAction = (weakEventListener) => Application.Current.RootVisual.MouseMove -= weakEventListener.OnEvent
                };
            Application.Current.RootVisual.MouseMove += rootMouseHandler.OnEvent;
        }

        private void DetachFromVisualRootEvents()
        {
            if (rootMouseHandler != null)
            {
                rootMouseHandler.Detach();
                rootMouseHandler = null;
            }
        }

        /// <summary>
        /// Checks the pointer against the config button and the matrix headers. Because the config
        /// button lives in the adorner layer and not inside this control, plain enter and leave
        /// events on the control cannot see it.
        /// </summary>
        private void OnRootVisualMouseMove(object sender, MouseEventArgs e)
        {
            if (ignoreMouseLeave)
                return;

            var point = new GlobalPoint(e);
            bool insideVisuals = true;

            // With no config button, insideVisuals stays true and the headers are never tested, so
            // the pointer counts as inside.
            if (configButton != null)
            {
                insideVisuals = point.IsInside(configButton);
            }

            if (!insideVisuals)
            {
                insideVisuals = matrix.PointIsInsideHeaders(point);
            }

            // Either branch leaves isMouseOver equal to insideVisuals.
            if (isMouseOver != insideVisuals)
            {
                if (isMouseOver && !insideVisuals)
                {
                    isMouseOver = insideVisuals;
                }
                else
                {
                    isMouseOver = insideVisuals;
                }
            }

            // UpdateVisualState runs on every tracked move, not only when isMouseOver changes.
            if (ShowConfiguration)
                UpdateVisualState();

            // Cell highlighting follows every tracked move, whether or not ShowConfiguration is
            // set, and needs a non-null matrix.
            matrix.HighlightCell(point);
        }

        /// <summary>
        /// Entering marks the pointer as inside and starts root-level tracking, which lasts until a
        /// mouse leave detaches it.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // moving inside the head
            isMouseOver = true;
            if (ShowConfiguration)
            {
                UpdateVisualState();
            }

            AttachToVisualRootEvents();
        }

        /// <summary>
        /// While a menu is open, leaving does nothing. Otherwise it marks the pointer outside,
        /// stops root tracking and, if configuration is shown, starts the 2-second hide timer.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!ignoreMouseLeave)
            {
                // leaving the head
                isMouseOver = false;

                DetachFromVisualRootEvents();

                if (ShowConfiguration)
                {
                    // also start the timer to hide the adorners,
                    //   but only after leaving the head (or after 2 second has passed while hovering the cell)
                    UpdateVisualState();
                }
            }
        }

        #endregion

        /// <summary>
        /// Calls from a background thread are passed synchronously to the UI thread and re-enter
        /// this method there; the popup is shown only on the UI thread.
        /// </summary>
        public void HandleException(Exception ex)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<Exception>(HandleException, ex);
                return;
            }

            SilverErrorPopup.ShowExeption(ex);
        }


        /// <summary>
        /// Off the UI thread the update is queued with BeginInvoke, so IsBusy may still hold its
        /// old value when this call returns.
        /// </summary>
        public void SetIsBusy(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                IsBusy = value;
            }
            else
            {
                SilverDispatcher.BeginInvoke(this, () => IsBusy = value);
            }
        }

        #region Config Adorner

        /// <summary>
        /// Stopping the opposite storyboard first means only one of the two Completed handlers
        /// fires. A pointer that comes back within 2 s cancels a pending hide.
        /// </summary>
        private void UpdateVisualState()
        {
            if (isMouseOver)
            {
                hideAdornerStoryboard.Stop();
                showAdornerStoryboard.Begin();
            }
            else
            {
                showAdornerStoryboard.Stop();
                hideAdornerStoryboard.Begin();
            }
        }

        private void OnShowAdornerStoryboardCompleted(object sender, EventArgs e)
        {
            ShowConfigurationAdorner();
        }

        private void HideAdornerStoryboardCompleted(object sender, EventArgs e)
        {
            HideConfigurationAdorner();
        }

        /// <summary>
        /// Does nothing unless an adorner layer provider is found and it returns the layer named
        /// MatrixOutputLayer.
        /// </summary>
        private void ShowConfigurationAdorner()
        {
            IAdornerLayerProvider adornerLayerProvider = this.GetProvidedStuff<IAdornerLayerProvider>();

            if (adornerLayerProvider == null)
                return;

            var layer = adornerLayerProvider.GetAdornerLayer("MatrixOutputLayer");
            if (layer != null)
            {
                if (layerRoot == null)
                {
                    layerRoot = new Grid();
                    layerRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    layerRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, System.Windows.GridUnitType.Star) });
                    layerRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    layerRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, System.Windows.GridUnitType.Star) });
                }

                // A new button is built whenever HideConfigurationAdorner has released the
                // previous one. The translate moves it 10 right and 18 up from the grid's top-left
                // cell.
                if (configButton == null)
                {
                    configButton = new Button();
                    ThemeManager.SetStyleKey(configButton, "MatrixConfigButton");
                    configButton.RenderTransform = new TranslateTransform { X = 10, Y = -18 };
                    configButton.Click += OnConfigButtonClick;
                    layerRoot.Children.Add(configButton);
                }
                

                // Attaches the grid as this control's adorner at offset 0,0.
                layer.EnsureAdorner(this, layerRoot, 0, 0);
            }
        }

        /// <summary>
        /// Collapses the button and removes every adorner in the MatrixOutputLayer layer, not only
        /// this control's. It then unhooks and drops the button, so the next show builds a fresh
        /// one.
        /// </summary>
        private void HideConfigurationAdorner()
        {
            if (configButton != null)
            {
                configButton.Visibility = Visibility.Collapsed;
            }

            IAdornerLayerProvider adornerLayerProvider = this.GetProvidedStuff<IAdornerLayerProvider>();
            if (adornerLayerProvider != null)
            {
                var layer = adornerLayerProvider.GetAdornerLayer("MatrixOutputLayer");
                if (layer != null)
                {
                    layer.RemoveAllAdorners();
                }
            }
            if (configButton != null)
            {
                configButton.Click -= OnConfigButtonClick;
                configButton = null;
            }
        }

        #endregion


        #region INotifyPropertyChanged

        /// <summary>
        /// Raised only for the CLR sizing properties; the dependency properties above do not raise
        /// it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Has no effect when no handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
