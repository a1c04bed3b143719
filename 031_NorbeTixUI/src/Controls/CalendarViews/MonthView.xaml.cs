/*
 * Shows one month of calendar items as a grid built in code inside the templated LayoutRoot grid:
 * seven header cells above six rows of seven CompactDayView cells. The dates come from the
 * CalendarModel of the current CalendarController. When the template is applied, or the model
 * reports a Month change, the cells are given new dates and then each cell gets a filtered view of
 * the items. Clicking a cell, or selecting an item in it, writes CalendarModel.SelectedDay, and
 * the model's SelectedDayChanged event comes back here to mark the matching cell selected. While
 * the grid is missing, the refresh steps skip the cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Collections.ObjectModel;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Themes;
using System.Windows.Media.Effects;
using System.Collections;
using TorveNor.Design.Report.Calendar;
using TorveNor.Design.Report.Service.Comunication;
using System.ComponentModel;

namespace NorbeTix.UI.Controls.CalendarViews
{
	public class MonthView : Control
	{
		private const string LayoutRootElementName = "LayoutRoot";
		/// <summary>
		/// These are the wrapped items behind CalendarItems; each cell's ItemsSource is a deferred
		/// query over this one collection.
		/// </summary>
		private ObservableCollection<CalendarItemModel> source;
		private Grid layoutRoot;

		/// <summary>
		/// Changing the mode or RowHeight rewrites only the definitions of day rows 1 to 6; the
		/// header row keeps whatever size the template gives it.
		/// </summary>
		public static readonly DependencyProperty RowSizeModeProperty = DependencyProperty.Register(
			"RowSizeMode", typeof(RowSizeMode), typeof(MonthView), new PropertyMetadata(RowSizeMode.Auto, OnRowSizeModePropertyChanged));

		public RowSizeMode RowSizeMode
		{
			get { return (RowSizeMode)GetValue(RowSizeModeProperty); }
			set { SetValue(RowSizeModeProperty, value); }
		}

		private static void OnRowSizeModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MonthView monthView = d as MonthView;
			if (monthView != null)
			{
				monthView.UpdateRowSizeMode();
			}
		}

		/// <summary>
		/// RowHeight is used only when RowSizeMode is Specified, as a fixed pixel height for each
		/// of the six day rows.
		/// </summary>
		public static readonly DependencyProperty RowHeightProperty = DependencyProperty.Register(
			"RowHeight", typeof(double), typeof(MonthView), new PropertyMetadata(0.0, OnRowHeightPropertyChanged));

		public double RowHeight
		{
			get { return (double)GetValue(RowHeightProperty); }
			set { SetValue(RowHeightProperty, value); }
		}

		private static void OnRowHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MonthView monthView = d as MonthView;
			if (monthView != null)
			{
				monthView.UpdateRowSizeMode();
			}
		}

		/// <summary>
		/// The metadata default is null; each MonthView creates its own controller in its
		/// constructor, so views that never set CalendarController do not share one object.
		/// </summary>
		public static readonly DependencyProperty CalendarControllerProperty = DependencyProperty.Register(
			"CalendarController", typeof(CalendarController), typeof(MonthView), new PropertyMetadata(null, OnCalendarControllerPropertyChanged));

		public CalendarController CalendarController
		{
			get { return (CalendarController)GetValue(CalendarControllerProperty); }
			set { SetValue(CalendarControllerProperty, value); }
		}

		private static void OnCalendarControllerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MonthView monthView = d as MonthView;
			if (monthView != null)
				monthView.OnCalendarControllerChanged((CalendarController)e.OldValue, (CalendarController)e.NewValue);
		}

		/// <summary>
		/// The value is copied into each cell's DisplayItems when cells are built, and again on
		/// every change; null is passed through as it is.
		/// </summary>
		public static readonly DependencyProperty DayMaxItemsProperty = DependencyProperty.Register(
				"DayMaxItems", typeof(int?), typeof(MonthView), new PropertyMetadata(null, OnDayMaxItemsPropertyChanged));

		public int? DayMaxItems
		{
			get { return (int?)GetValue(DayMaxItemsProperty); }
			set { SetValue(DayMaxItemsProperty, value); }
		}

		private static void OnDayMaxItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MonthView monthView = d as MonthView;
			if (monthView != null)
				monthView.UpdateDayMaxItems();
		}

		/// <summary>
		/// The template is read only in CreateGridElements, so a new one takes effect at the next
		/// template application.
		/// </summary>
		public static readonly DependencyProperty DayTitleTemplateProperty = DependencyProperty.Register(
			"DayTitleTemplate", typeof(DataTemplate), typeof(MonthView), new PropertyMetadata(null));

		public DataTemplate DayTitleTemplate
		{
			get { return (DataTemplate)GetValue(DayTitleTemplateProperty); }
			set { SetValue(DayTitleTemplateProperty, value); }
		}

		// Occurs when the month changes.
		public event EventHandler MonthChanged;
		
		// Construct the month view
		public MonthView()
		{
			source = new ObservableCollection<CalendarItemModel>();
			// Because each view gets its own controller here, the model handlers in
			// OnCalendarControllerChanged are hooked from construction on, before any template
			// exists.
			this.CalendarController = new CalendarController();
			ThemeManager.SetStyleKey(this, "MonthViewStyle");
		}
		Action<DateTime, DateTime> dataDrillDownLoader = null;

		/// <summary>
		/// The loader is kept here and pushed to the current controller;
		/// OnCalendarControllerChanged hands it to any later controller and clears it on the one
		/// being replaced.
		/// </summary>
		public Action<DateTime, DateTime> DataDrillDownLoader
		{
			get { return dataDrillDownLoader; }
			set {
				dataDrillDownLoader = value;
				if (this.CalendarController != null)
					this.CalendarController.DataDrillDownLoader = DataDrillDownLoader;
				}
		}
		Style dayCellStyle;
		/// <summary>
		/// The style is applied only as cells are built, so a change reaches the cells only after
		/// the next OnApplyTemplate.
		/// </summary>
		public Style DayCellStyle
		{
			get { return dayCellStyle; }
			set { dayCellStyle = value; }
		}
		bool hightlightToday = false;
		/// <summary>
		/// The flag is read only while cells are dated, so a change shows after the next month
		/// change or template application.
		/// </summary>
		public bool HightlightToday
		{
			get { return hightlightToday; }
			set { hightlightToday = value; }
		}
		bool useShortestDayNames = false;
		public bool UseShortestDayNames
		{
			get { return useShortestDayNames; }
			set { useShortestDayNames = value; }
		}
	
		public CalendarModel CalendarModel
		{
			get
			{
				return this.CalendarController == null ? null : this.CalendarController.CalendarModel;
			}
		}

		/// <summary>
		/// StartDate and EndDate both dereference CalendarModel, so they throw
		/// NullReferenceException when CalendarController is null.
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return this.CalendarModel.FirstDateOfMonth();
			}
		}

		public DateTime EndDate
		{
			get
			{
				return this.CalendarModel.LastDateOfMonth();
			}
		}
		public IEnumerable<TorveNor.Design.Report.Calendar.CalendarItem> CalendarItems
		{
			get
			{
				return source.Select<CalendarItemModel, TorveNor.Design.Report.Calendar.CalendarItem>((item) => item.Data);
			}
			// Each item is wrapped in a CalendarItemModel, and the getter unwraps Data in the same
			// order. A non-null sequence also refreshes the item list of every cell.
			set
			{
				source.Clear();
				if (value != null)
				{
					foreach (TorveNor.Design.Report.Calendar.CalendarItem calendarItem in value)
					{
						source.Add(new CalendarItemModel(calendarItem));
					}
					SetDayCellsData();
				}
				
			}
		}
		string reportContextId;
		public string ReportContextId
		{
			get { return reportContextId; }
			set { reportContextId = value; }
		}
		ReportColumnInfo[] reportColumns;
		public ReportColumnInfo[] ReportColumns
		{
			get { return reportColumns; }
			set { reportColumns = value; }
		}
		string dataDrillView;
		public string DataDrillView
		{
			get { return dataDrillView; }
			set { dataDrillView = value; }
		}
		public bool HasData
		{
			get
			{
				return source.Count > 0;
			}
		}
		/// <summary>
		/// The order of steps matters: cells must exist before row sizes and dates are set, and
		/// dates must be set before SetDayCellsData filters the items by each cell's Day.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// if already applied then unhook and clear
			if (layoutRoot != null)
			{
				// clean up
				if (this.CalendarModel != null)
					this.CalendarModel.SelectedDayChanged -= CalendarModel_SelectedDayChanged;
				layoutRoot.Children.Clear();
			}

			layoutRoot = GetTemplateChild(LayoutRootElementName) as Grid;
			if (layoutRoot != null)
			{

				// Create the grid elements
				CreateGridElements();

				// update row mode
				UpdateRowSizeMode();

				// set day numbers as appropriate
				SetCalendarDayCells();

				// update UI
				SetDayCellsData();

				// Set events
				if (this.CalendarModel != null)
					this.CalendarModel.SelectedDayChanged += new EventHandler<SelectedDayChangedArgs>(CalendarModel_SelectedDayChanged);
			}
		}
		/// <summary>
		/// In Auto mode each cell gets an explicit size from the space offered: 10 is taken from
		/// the width and 35 from the height, then they are divided by 7 columns and 6 rows and
		/// clamped at 0. For 710 by 635 each cell becomes 100 by 100. An infinite dimension is left
		/// alone.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			var result = base.MeasureOverride(availableSize);
			if (RowSizeMode == RowSizeMode.Auto)
			{
				foreach (var dayView in this.DayViews)
				{
					if (!double.IsInfinity(availableSize.Width))
						dayView.Width = Math.Max(0, (availableSize.Width - 10) / 7);
					if (!double.IsInfinity(availableSize.Height))
						dayView.Height = Math.Max(0, (availableSize.Height - 35) / 6);
				}
			}
			return result;
		}
		#region Private Methods

		/// <summary>
		/// Every cell whose Day equals the new day is marked selected, and the flag is cleared on
		/// the rest.
		/// </summary>
		void CalendarModel_SelectedDayChanged(object sender, SelectedDayChangedArgs e)
		{
			foreach (var dayView in this.DayViews)
			{
				dayView.IsSelected = e.NewDay.Equals(dayView.Day);
			}
		}
		/// <summary>
		/// Both controllers are assumed to have a non-null CalendarModel. SelectedDayChanged is
		/// hooked here only once the grid exists, because OnApplyTemplate does that hook otherwise,
		/// so the handler is attached just once. Existing cells are pointed at the new controller
		/// but keep their dates.
		/// </summary>
		private void OnCalendarControllerChanged(CalendarController oldController, CalendarController newController)
		{
			if (oldController != null)
			{
				oldController.CalendarModel.PropertyChanged -= OnCalendarModelPropertyChanged;
				oldController.CalendarModel.SelectedDayChanged -= CalendarModel_SelectedDayChanged;
				oldController.DataDrillDownLoader = null;
			}
			if (newController != null)
			{
				newController.CalendarModel.PropertyChanged += OnCalendarModelPropertyChanged;
				if (layoutRoot != null)
					newController.CalendarModel.SelectedDayChanged += CalendarModel_SelectedDayChanged;
				newController.DataDrillDownLoader = DataDrillDownLoader;
			}
			foreach (var dayView in this.DayViews)
				dayView.Controller = newController;
		}
		/// <summary>
		/// MonthChanged is raised before the cells get new dates and items, so its handlers still
		/// see the previous month's cells.
		/// </summary>
		private void OnCalendarModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Month")
			{
				if (MonthChanged != null)
					MonthChanged(this, EventArgs.Empty);
				SetCalendarDayCells();
				SetDayCellsData();
				
			}
		}
		/// <summary>
		/// Children go in a fixed order: the 7 headers at indexes 0 to 6, then 42 cells row by row
		/// at indexes 7 to 48. DayViews and SetCalendarDayCells rely on these indexes.
		/// </summary>
		private void CreateGridElements()
		{
			if (layoutRoot == null)
				return;
			// clear existing elements
			layoutRoot.Children.Clear();

			// Add the day headers (1st row in grid)
			for (int columnIndex = 0; columnIndex < 7; columnIndex++)
			{
				FrameworkElement dayHeader = null;
				if (DayTitleTemplate != null)
				{
					// use template
					dayHeader = (FrameworkElement)DayTitleTemplate.LoadContent();
				}
				else
				{
					// auto generate
					TextBlock textBlock = new TextBlock();
					textBlock.SetBinding(TextBlock.TextProperty, new Binding());
					dayHeader = textBlock;
				}
				// Column 0 takes day name index 0. The name is upper-cased and set as DataContext,
				// which the default TextBlock shows through its pathless binding.
				dayHeader.DataContext = ((UseShortestDayNames)
					? DateTimeUtilities.GetShortestDayName(columnIndex).ToUpper()
					: DateTimeUtilities.GetDayName(columnIndex).ToUpper());

				// Set row and column
				dayHeader.SetValue(Grid.RowProperty, 0);
				dayHeader.SetValue(Grid.ColumnProperty, columnIndex);

				// Add to parent's children.
				layoutRoot.Children.Add(dayHeader);
			}

			// Add day cells (remainder of grid)
			int bottomMargin = 1;
			int rightMargin = 0;
			for (int rowIndex = 1; rowIndex < 7; rowIndex++)
			{
				for (int columnIndex = 0; columnIndex < 7; columnIndex++)
				{
					if (columnIndex > 0)
						rightMargin = 1;

					// build the compact day view
					CompactDayView dayView = BuildDayView();

					// Set the thickness
					dayView.Margin = new Thickness(rightMargin, 0, 0, bottomMargin);

					// Set the row and column index
					dayView.SetValue(Grid.RowProperty, rowIndex);
					dayView.SetValue(Grid.ColumnProperty, columnIndex);

					// Add to parent's children.
					layoutRoot.Children.Add(dayView);
				}
			}
		}

		/// <summary>
		/// The cell copies DayMaxItems, the controller, DayCellStyle, ReportColumns and
		/// DataDrillView at creation. Its Click and SelectedItemChanged events feed the selection
		/// handlers below.
		/// </summary>
		private CompactDayView BuildDayView()
		{
			var dayView = new CompactDayView
			{
				DisplayItems = DayMaxItems,
				Controller = this.CalendarController,
				Style = DayCellStyle,
				ReportColumns = ReportColumns,
				DataDrillView = DataDrillView,
			};
			// Add handlers
			dayView.Click += OnCellClick;
			dayView.SelectedItemChanged += OnCellSelectedItemChanged;
			return dayView;
		}


		/// <summary>
		/// The template grid must define at least 7 rows, because rows 1 to 6 are indexed directly.
		/// Any other mode value leaves the rows unchanged.
		/// </summary>
		private void UpdateRowSizeMode()
		{
			if (layoutRoot == null)
				return;
			for (int rowIndex = 1; rowIndex < 7; rowIndex++)
			{
				RowDefinition rowDef = layoutRoot.RowDefinitions[rowIndex];
				// Set row size mode
				if (RowSizeMode == RowSizeMode.Auto)
					rowDef.Height = new GridLength(1, System.Windows.GridUnitType.Star);
				else if (RowSizeMode == RowSizeMode.Specified)
					rowDef.Height = new GridLength(RowHeight);
				else if (RowSizeMode == RowSizeMode.GrowToFit)
					rowDef.Height = new GridLength(1, System.Windows.GridUnitType.Auto);
			}
		}

		/// <summary>
		/// The first cell starts PreviousMonthDays days before the 1st so that the 1st lands in its
		/// weekday column. If that returns 3, child 7 gets the 1st minus 3 days and the 1st falls
		/// at child 10, row 1 column 3. Each later cell is one day later, stepped through the
		/// model's Calendar.
		/// </summary>
		void SetCalendarDayCells()
		{
			if (layoutRoot == null)
				return;

			//Update the Calendar data
			if (this.CalendarModel == null)
				return;

			//Finds the date to start adding in the days
			DateTime date; 
			DateTime firstDayOfMonth = this.CalendarModel.FirstDateOfMonth();
			int previousDays = this.CalendarModel.PreviousMonthDays(firstDayOfMonth);

			//Starts on the first day of the month
			if (DateTimeUtilities.CompareYearMonth(firstDayOfMonth, DateTime.MinValue) > 0)
			{
				date = this.CalendarModel.Calendar.AddDays(firstDayOfMonth, -previousDays);
			}
			//Starts right away since there is no previous month
			else
			{
				date = firstDayOfMonth;
			}


			//Add the days to the control
			for (int Index = 49, i = 7; i < Index; i++)
			{
				CompactDayView currentTextBlock = layoutRoot.Children[i] as CompactDayView;
				currentTextBlock.Index = i;
				currentTextBlock.Day = date;

				//See if it is the same month
				currentTextBlock.IsInactive = !(DateTimeUtilities.CompareYearMonth(date, this.CalendarModel.CurrentDay) == 0);

				currentTextBlock.IsToday = this.HightlightToday && date == DateTime.Today;

				//check to see if the last day has been reached
				if (DateTime.Compare(DateTimeUtilities.DiscardTime(DateTime.MaxValue).Value, date) > 0)
				{
					date = this.CalendarModel.Calendar.AddDays(date, 1);
				}
				else
				{
					i++;

					//clear out the rest of the days
					for (int j = i; j < Index; j++)
					{
						currentTextBlock = layoutRoot.Children[j] as CompactDayView;
						currentTextBlock.Day = null;
						currentTextBlock.IsInactive = true;
						currentTextBlock.IsToday = false;
					}
					break;
				}
			}
		}
		/// <summary>
		/// The cells are yielded in row-major order from child index 7; before the template is
		/// applied nothing is yielded. A child that is not a CompactDayView comes out as null.
		/// </summary>
		IEnumerable<CompactDayView> DayViews
		{
			get
			{
				if (layoutRoot == null)
					yield break;
				// go through each child excluding day headers (first row)
				for (int i = 7; i < layoutRoot.Children.Count; i++)
				{
					yield return layoutRoot.Children[i] as CompactDayView;
				}
			}
		}
		/// <summary>
		/// The Where query is deferred, so each cell re-evaluates it against the shared collection
		/// whenever it is enumerated. A cell with no Day filters against default(DateTime). The
		/// measure pass is then invalidated so Auto sizing runs again.
		/// </summary>
		void SetDayCellsData()
		{
			foreach (var dayView in DayViews)
			{
				// update UI
				dayView.ReportContextId = ReportContextId;
				dayView.DataDrillView = DataDrillView;
				dayView.ReportColumns = ReportColumns;
				dayView.ItemsSource = source.Where<CalendarItemModel>((item) => IncludeCalendarItem(item, dayView.Day.GetValueOrDefault()));
			}
			this.InvalidateMeasure();
		}


		private void UpdateDayMaxItems()
		{
			foreach (var dayView in DayViews)
			{
				dayView.DisplayItems = DayMaxItems;
			}
		}

		#endregion

		#region Cell Event Handlers

		// Handle a click on a cell
		private void OnCellClick(object sender, EventArgs e)
		{
			CompactDayView dayView = sender as CompactDayView;
			OnCellClick(dayView);
		}

		/// <summary>
		/// CalendarModel is dereferenced without a null check. A cell cleared past the end of the
		/// range passes a null Day as SelectedDay.
		/// </summary>
		private void OnCellClick(CompactDayView dayView)
		{
			if (dayView != null)
			{
				// set selection
				this.CalendarModel.SelectedDay = dayView.Day;
			}
		}

		private void OnCellSelectedItemChanged(object sender, SelectedCalendarItemChangedArgs e)
		{
			// Set selection
			if (e.SelectedItem != null)
			{
				// SelectedDay receives the value DiscardTime returns rather than the item's full
				// start; a null item is ignored.
				this.CalendarModel.SelectedDay = DateTimeUtilities.DiscardTime(e.SelectedItem.StartDate);
			}
		}

		#endregion

		#region Filtering

		/// <summary>
		/// Together the two comparisons keep only items for which CompareDays against the cell's
		/// date returns 0, so an item shows only in the cell of its start day, whatever its end.
		/// </summary>
		private bool IncludeCalendarItem(CalendarItemModel item, DateTime date)
		{
			return DateTimeUtilities.CompareDays(item.StartDate, date) >= 0
				&& DateTimeUtilities.CompareDays(item.StartDate, date) <= 0;
		}

		#endregion
	}
}
