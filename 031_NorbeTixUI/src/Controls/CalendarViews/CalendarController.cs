/*
 * Turns view commands and key presses into changes to a CalendarModel that CalendarView and
 * CompactDayView bind to. Each Command property hands out a CalendarCommand wrapping one of the
 * public navigation methods, so a view can bind buttons to them while code calls the same methods
 * directly. Day and week steps work from SelectedDay, month and year steps work from CurrentDay,
 * and all of them set CurrentDay first and then copy it into SelectedDay. Arrow keys move only
 * SelectedDay, and only within the month and year of CurrentDay. The host sets the two loader
 * properties; a null actions loader yields an empty context menu loader.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TorveNor.SL;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Actions;

/// <summary>
/// Controller for CalendarView and CompactDayView.
/// </summary>
namespace NorbeTix.UI.Controls.CalendarViews
{
    public class CalendarController
    {
        /// <summary>
        /// Created in the constructor, so it is non-null unless the CalendarModel setter is given
        /// null; every navigation method dereferences it without a check.
        /// </summary>
        private CalendarModel model;
        private Action<DateTime, DateTime> loadCalendarDataDrillDownMethod;
        /// <summary>
        /// When this is null, GetCalendarItemActionsLoader returns an empty loader instead of one
        /// that queries item actions.
        /// </summary>
        private EntityActionsAsyncLoader loadCalendarItemActionsAsyncMethod;

        /// <summary>
        /// Create the initial controller that will be manipulated before being 
        /// passed to the CalendarView.
        /// </summary>
        public CalendarController()
        {
            model = new CalendarModel();
        }

        /// <summary>
        /// Data model that will be controlled by this class. The model is data bound
        /// to CalendarView and CompactDayView.
        /// </summary>
        public CalendarModel CalendarModel
        {
            get { return model; }
            set { model = value; }
        }

        public Action<DateTime, DateTime> DataDrillDownLoader
        {
            get { return this.loadCalendarDataDrillDownMethod; }
            set { this.loadCalendarDataDrillDownMethod = value; }
        }

        public EntityActionsAsyncLoader CalendarItemActionsAsyncLoader
        {
            get { return this.loadCalendarItemActionsAsyncMethod; }
            set { this.loadCalendarItemActionsAsyncMethod = value; }
        }

        /// <summary>
        /// Builds the context menu loader for one calendar item. The entity id and type come from
        /// the item's first EntityActions entry, so with a non-null async loader the item must have
        /// at least one entry.
        /// </summary>
        public IContextMenuItemsLoader GetCalendarItemActionsLoader(TorveNor.Design.Report.Calendar.CalendarItem calendarItem, string folderId)
        {
            if (this.CalendarItemActionsAsyncLoader == null)
                return new EmptyMenuItemsActionsLoader();

            return new EntityMenuItemsActionsLoader()
            {
                EntityId = calendarItem.EntityActions[0].EntityID,
                EntityTypeName = calendarItem.EntityActions[0].EntityTypeName,
                FolderId = folderId,
                AsyncLoader = this.CalendarItemActionsAsyncLoader
            };
        }

        /// <summary>
        /// Actions to switch calendar views.
        /// </summary>
        public ICommand GoToTodayCommand
        {
            // A new CalendarCommand is created on every read; nothing is cached, so each binding
            // read gets its own command instance over the same method.
            get { return new CalendarCommand(GoToToday); }
        }

        public void GoToToday()
        {
            // CurrentDay is set before SelectedDay so that SelectedDayChanged handlers already see
            // the month being shown; both setters raise nothing when the value is unchanged.
            this.model.CurrentDay = DateTime.Today;
            this.model.SelectedDay = this.model.CurrentDay;
        }

        public ICommand MoveToCurrentMonthCommand
        {
            get { return new CalendarCommand(MoveToCurrentMonth); }
        }
        public void MoveToCurrentMonth()
        {
            // Unlike GoToToday, this brings today's month into view but leaves SelectedDay as it
            // was, which may be a day outside the shown month.
            this.model.CurrentDay = DateTime.Today;
        }

        /// <summary>
        /// Actions to switch range to current day, month, year.
        /// </summary>
        public ICommand MoveToNextDayCommand
        {
            get { return new CalendarCommand(MoveToNextDay); }
        }
        public void MoveToNextDay()
        {
            // Day and week steps start from SelectedDay, or today when nothing is selected, and
            // SelectedDay then follows CurrentDay, so the next step goes on from there. A null
            // result leaves the model unchanged.
            DateTime? date = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), 1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToPrevDayCommand
        {
            get { return new CalendarCommand(MoveToPrevDay); }
        }
        public void MoveToPrevDay()
        {
            // Same pattern as MoveToNextDay with a step of -1; the new day may fall in the
            // previous month, and CurrentDay follows it there.
            DateTime? date = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), -1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToPrevWeekCommand
        {
            get { return new CalendarCommand(MoveToPrevWeek); }
        }
        public void MoveToPrevWeek()
        {
            // A step of -7 from the selection, or from today when none is set; CurrentDay moves
            // with it, so the displayed month can change.
            DateTime? date = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), -7);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToNextWeekCommand
        {
            get { return new CalendarCommand(MoveToNextWeek); }
        }
        public void MoveToNextWeek()
        {
            DateTime? date = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), 7);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToPrevMonthCommand
        {
            get { return new CalendarCommand(MoveToPrevMonth); }
        }
        public void MoveToPrevMonth()
        {
            // Month and year steps start from DiscardDayTime applied to CurrentDay, not from
            // SelectedDay. The selection therefore lands on that shifted result rather than
            // keeping the previously selected day.
            DateTime? date = DateTimeUtilities.AddMonths(DateTimeUtilities.DiscardDayTime(this.model.CurrentDay), -1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToNextMonthCommand
        {
            get { return new CalendarCommand(MoveToNextMonth); }
        }
        public void MoveToNextMonth()
        {
            DateTime? date = DateTimeUtilities.AddMonths(DateTimeUtilities.DiscardDayTime(this.model.CurrentDay), 1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToPrevYearCommand
        {
            get { return new CalendarCommand(MoveToPrevYear); }
        }
        public void MoveToPrevYear()
        {
            // Same as the month steps but with AddYears; a null result from AddYears leaves both
            // dates untouched.
            DateTime? date = DateTimeUtilities.AddYears(DateTimeUtilities.DiscardDayTime(this.model.CurrentDay), -1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        public ICommand MoveToNextYearCommand
        {
            get { return new CalendarCommand(MoveToNextYear); }
        }
        public void MoveToNextYear()
        {
            DateTime? date = DateTimeUtilities.AddYears(DateTimeUtilities.DiscardDayTime(this.model.CurrentDay), 1);
            if (date.HasValue)
            {
                this.model.CurrentDay = date.Value;
                this.model.SelectedDay = this.model.CurrentDay;
            }
        }

        /// <summary>
        /// Maps an arrow key to a new SelectedDay and marks the key handled. The move is applied
        /// only if the new day stays in the month of CurrentDay.
        /// </summary>
        public void ProcessKey(KeyEventArgs e, FlowDirection flowDirection)
        {
            // Key requires us to choose new selection.
            DateTime? newSelection = null;

            Key key = e.Key;

            // In RTL flow, reverse left and right.
            if (flowDirection == FlowDirection.RightToLeft)
            {
                // The swap reads e.Key rather than key, so it happens exactly once; in
                // right-to-left layout, pressing Left moves forward one day.
                if (e.Key == Key.Left)
                    key = Key.Right;
                else if (e.Key == Key.Right)
                    key = Key.Left;
            }

            // Key changes selection.
            switch (key)
            {
                // These keys are recognised but leave newSelection null and e.Handled as it was.
                case Key.Space:
                case Key.Enter:
                    break;
                case Key.PageUp:
                case Key.PageDown:
                case Key.Home:
                case Key.End:
                    break;
                case Key.Left:
                    newSelection = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), -1);
                    // The key is consumed even when the move is later rejected for leaving the
                    // month.
                    e.Handled = true;
                    break;
                case Key.Right:
                    newSelection = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), 1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    // Up and Down move a whole week, e.g. from 10 March to 3 March or to 17 March.
                    newSelection = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), -7);
                    e.Handled = true;
                    break;
                case Key.Down:
                    newSelection = DateTimeUtilities.AddDays(this.model.SelectedDay.GetValueOrDefault(DateTime.Today), 7);
                    e.Handled = true;
                    break;
            }

            // Keyboard moves change only SelectedDay, never CurrentDay. For example, Right on 31
            // January with January shown gives 1 February; IsNewSelectionValid rejects it when
            // CompareYearMonth finds another month, so the selection stays on 31 January.
            if (e.Handled && IsNewSelectionValid(newSelection))
                this.model.SelectedDay = newSelection;
        }

        /// <summary>
        /// A null date counts as valid; otherwise CompareYearMonth against CurrentDay must return
        /// 0.
        /// </summary>
        private bool IsNewSelectionValid(DateTime? newSelectedDate)
        {
            if (newSelectedDate.HasValue)
                return DateTimeUtilities.CompareYearMonth(newSelectedDate.Value, this.model.CurrentDay) == 0;
            else
                return true;
        }
    }
}
