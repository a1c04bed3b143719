/*
 * Builds the model for a month calendar view. CalenderModel fixes CurrentDay (today when none is
 * given) and a Gregorian calendar, works out the neighbouring month dates, and offers month
 * bounds, a leading-day count and culture-formatted names; CalendarViewModel adds the neighbouring
 * year dates. Each CalanderDayModel takes the month model and the month's items, keeps the items
 * whose start date falls on its day, and flags days outside the current month. Day cells and title
 * cells share a column letter taken from their sequence number. WijmoCalendarModel and
 * CalendarItemModel copy report-viewer settings and item data for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Calendar;

namespace Decisions.Model
{
	public class CalenderModel
	{
		/// <summary>
		/// Both lists start empty in the constructor, and nothing in this class fills them.
		/// </summary>
		public List<CalanderDayModel> CalanderDays { get; set; }
		public List<CalenderDayTitleModel> CalenderDayTitles { get; set; } 

		public CalenderModel( DateTime? dateTime = null)
		{
      // PreviousMonthDays and LastDateOfMonth read this calendar; because the property is public,
      // a caller can swap it afterwards.
      Calendar = new System.Globalization.GregorianCalendar();

			// A null argument means today.
			CurrentDay = !dateTime.HasValue ? DateTime.Today : dateTime.Value;
			CalanderDays = new List<CalanderDayModel>();
			CalenderDayTitles = new List<CalenderDayTitleModel>();
			// Both neighbour dates are computed once here from CurrentDay, so assigning CurrentDay
			// later does not refresh them.
			PreviousMonthDate = PrevMonth(CurrentDay);
			NextMonthDate = NextMonth(CurrentDay);
		}
		public DateTime CurrentDay { get; set; }
    
    public System.Globalization.Calendar Calendar { get; set; }

    public int PreviousMonthDays()
    {
      return PreviousMonthDays(FirstDateOfMonth());
    }

		private DateTime? PrevMonth(DateTime dateTime)
		{
      dateTime = RalroRel.Utilities.DateTimeUtilities.DiscardDayTime(dateTime);
			return RalroRel.Utilities.DateTimeUtilities.AddMonths(dateTime, -1);
		}

		private DateTime? NextMonth(DateTime dateTime)
		{
      dateTime = RalroRel.Utilities.DateTimeUtilities.DiscardDayTime(dateTime);
      return RalroRel.Utilities.DateTimeUtilities.AddMonths(dateTime, 1);
		}

    public int PreviousMonthDays(DateTime firstOfMonth)
    {
      var day = this.Calendar.GetDayOfWeek(firstOfMonth);
      var firstDay = (int)RalroRel.Utilities.DateTimeUtilities.GetCurrentDateFormat(System.Globalization.CultureInfo.CurrentCulture).FirstDayOfWeek;
      // This is the offset of the first day from the culture's first day of the week, kept in 0..6
      // by adding 7 before taking the remainder. A Sunday in a Monday-first week gives (0 - 1 + 7)
      // % 7 = 6, and a Wednesday in a Sunday-first week gives 3. Because zero is mapped to 7, the
      // result always lies in 1..7.
      var val = (((int)day - firstDay) + 7) % 7;
      return val == 0 ? 7 : val; // Ensure that we aren't returning 0.
    }

    public DateTime FirstDateOfMonth()
    {
      return FirstDateOfMonth(CurrentDay);
    }

		public DateTime FirstDateOfMonth(DateTime dateTime)
		{
			// The same DiscardDayTime call that PrevMonth and NextMonth apply before they shift
			// the month.
			return RalroRel.Utilities.DateTimeUtilities.DiscardDayTime(dateTime);
		}

    public DateTime LastDateOfMonth()
    {
      return LastDateOfMonth(CurrentDay);
    }

		public DateTime LastDateOfMonth(DateTime dateTime)
		{
			// The day count comes from Calendar, while the year and month come from the DateTime
			// itself.
			int daysInCurrentMonth = this.Calendar.GetDaysInMonth(dateTime.Year, dateTime.Month);

			// Returns the last whole second of the month's last day; for a 30-day month that is
			// day 30 at 23:59:59. A time after that second, such as 23:59:59.5 on the same day,
			// falls later than the result.
			return new DateTime(dateTime.Year, dateTime.Month, daysInCurrentMonth, 23, 59, 59);
            
		}

		public string MonthAndYear
		{
      get
      {
        // Format "Y" is the year-month pattern of the provider that GetCurrentDateFormat returns
        // for the current culture, so word order and wording follow the culture; Month and Year
        // use the same provider.
        return CurrentDay.ToString("Y", RalroRel.Utilities.DateTimeUtilities.GetCurrentDateFormat(System.Globalization.CultureInfo.CurrentCulture));
      }
		}

		public string Month
		{
      get
      {
        return CurrentDay.ToString("MMMM", RalroRel.Utilities.DateTimeUtilities.GetCurrentDateFormat(System.Globalization.CultureInfo.CurrentCulture));
      }
		}

		public string Year
		{
      get
      {
        return CurrentDay.ToString("yyyy", RalroRel.Utilities.DateTimeUtilities.GetCurrentDateFormat(System.Globalization.CultureInfo.CurrentCulture));
      }
		}

		/// <summary>
		/// Set only by the constructor.
		/// </summary>
		public DateTime? NextMonthDate { get; private set; }
		public DateTime? PreviousMonthDate { get; private set; }

	  public string InstanceId { get; set; }

    public string ContextId { get; set; }
	}

  public class CalendarViewModel : CalenderModel
  {
    public CalendarViewModel(DateTime? datetime = null)
      : base(datetime)
    {
      // Like the month neighbours, the year neighbours are fixed at construction from the base's
      // CurrentDay.
      PreviousYearDate = PrevYear(CurrentDay);
      NextYearDate = NextYear(CurrentDay);
    }

    private DateTime? PrevYear(DateTime dateTime)
    {
      dateTime = RalroRel.Utilities.DateTimeUtilities.DiscardDayTime(dateTime);
      return RalroRel.Utilities.DateTimeUtilities.AddYears(dateTime, -1);
    }

    private DateTime? NextYear(DateTime dateTime)
    {
      dateTime = RalroRel.Utilities.DateTimeUtilities.DiscardDayTime(dateTime);
      return RalroRel.Utilities.DateTimeUtilities.AddYears(dateTime, 1);
    }

    public DateTime? PreviousYearDate { get; private set; }
    public DateTime? NextYearDate { get; private set; }
  }

  public abstract class AbstractCalenderDayModel
	{

		protected AbstractCalenderDayModel(int sequenceNo)
		{
			// The column letter is fixed at construction from the sequence number.
			BlockCharacter = GetBlockChar(sequenceNo);
		}

		public string BlockCharacter { get; private set; }

		public static string GetBlockChar(int sequenceNo)
		{
      // Sequence numbers wrap every seven, so 9 maps to 2 and returns "c". In C# a negative number
      // keeps a negative remainder, so it reaches default and returns null.
      sequenceNo = sequenceNo % 7;
			switch (sequenceNo)
			{
				case 0:
					return "a";
				case 1:
					return "b";
				case 2:
					return "c";
				case 3:
					return "d";
				case 4:
					return "e";
				case 5:
					return "f";
				case 6:
					return "g";
        default:
          return null;
			}
		}
	}
	public class CalanderDayModel : AbstractCalenderDayModel
	{
		public const int MAX_ITEM_TO_SHOW_IN_SINGLE_DAY = 5;
    public CalanderDayModel(DateTime day, int seqNo, CalenderModel calenderModel, IEnumerable<CalendarItem> calenderItemsForMonth) : base(seqNo)
		{
			this.Day = day;

      // A day is marked inactive when CompareYearMonth reports that it differs from the model's
      // CurrentDay.
      this.IsInactive = RalroRel.Utilities.DateTimeUtilities.CompareYearMonth(day, calenderModel.CurrentDay) != 0; 

      // This is exact equality, so a day that carries any time-of-day part never counts as today.
      this.IsToday = day == DateTime.Today;

      // This is a deferred query: it runs again on every enumeration of CalenderItemsForDay, over
      // whatever calenderItemsForMonth holds at that moment.
      this.CalenderItemsForDay = calenderItemsForMonth.Where(item => IncludeCalendarItem(item, day));

      // Counting runs the query once, now; ItemCount keeps that snapshot even if the query would
      // give a different count later.
      this.ItemCount = CalenderItemsForDay.Count();

      // A new GUID string is made on each construction, so a rebuilt day gets a different id.
      DayId = Guid.NewGuid().ToString();

    }

		public DateTime Day { get; set; }
		public int ItemCount { get; set; }
    public bool IsInactive { get; set; }
    public bool IsToday { get; set; }
    public string ContextId { get; set; }
		public IEnumerable<CalendarItem> CalenderItemsForDay { get; set; }

    private bool IncludeCalendarItem( CalendarItem item, DateTime date )
    {
      // Only StartDate is compared, so an item that spans several days is listed only on the day
      // it starts.
      return RalroRel.Utilities.DateTimeUtilities.CompareDays(item.StartDate, date) == 0;
    }

		public string DayId { get; set; }
	}

	public class CalenderDayTitleModel : AbstractCalenderDayModel
{
		public CalenderDayTitleModel(string dayTitle, int sequenceNo)
			: base(sequenceNo)
		{
			DayName = dayTitle;
		}

		public string DayName { get; set; }
	}

  public class WijmoCalendarModel
  {
    public WijmoCalendarModel() {}
    public WijmoCalendarModel (ZalvoVia.Mvc.Host.Models.ReportViewCommonModel commonModel)
    {
      // commonModel and the nested objects read in this constructor are dereferenced directly, so
      // each must be non-null.
      InstanceId = commonModel.ReportViewerModel.InstanceId;
      ReportContextId = commonModel.ReportContextInfo.ReportViewContext.ContextId;

      // Null or empty view modes fall back to a single Month mode, so this constructor never
      // leaves CalendarViewModes empty.
      if ( commonModel.ReportViewerPart.CalendarViewModes == null || commonModel.ReportViewerPart.CalendarViewModes.Length == 0 )
      {
        CalendarViewModes = new Welnotec.Components.Page.ReportViewer.CalendarViewMode[] { Welnotec.Components.Page.ReportViewer.CalendarViewMode.Month };
      }
      else
      {
        CalendarViewModes = commonModel.ReportViewerPart.CalendarViewModes;
      }

      IsCalendarNavigationBarVisible = commonModel.ReportViewerPart.IsCalendarNavigationBarVisible;
      CalendarTimeInterval = commonModel.ReportViewerPart.CalendarTimeInterval;
      CalendarStartHour = commonModel.ReportViewerPart.CalendarStartHour;
      CalendarEndHour = commonModel.ReportViewerPart.CalendarEndHour;
      WorkingCalendarDays = commonModel.ReportViewerPart.WorkingCalendarDays;
      DefaultCalendarViewMode = commonModel.ReportViewerPart.DefaultCalendarView;

      OverrideDrillDownTitle = commonModel.ReportContextInfo.ReportViewContext.OverrideDrillDownTitle;
      DrillDownTitle = commonModel.ReportContextInfo.ReportViewContext.DrillDownTitle;
    }

    public string InstanceId { get; set; }

    public string ReportContextId { get; set; }

    public Welnotec.Components.Page.ReportViewer.CalendarViewMode[] CalendarViewModes { get; set; }

    public bool IsCalendarNavigationBarVisible { get; set; }

    public Welnotec.Components.Page.ReportViewer.CalendarViewMode? DefaultCalendarViewMode { get; set; }

    public int CalendarTimeInterval { get; set; } 

    public int CalendarStartHour { get; set; } 
  
    public int CalendarEndHour { get; set; } 

    public DayOfWeek[] WorkingCalendarDays { get; set; }

    public bool OverrideDrillDownTitle { get; set; }

    public string DrillDownTitle { get; set; }
  }

  public class CalendarItemModel
  {
    public CalendarItemModel(CalendarItem calendarItem, Microsoft.AspNetCore.Mvc.ControllerContext controllerContext)
    {
      EntityId = calendarItem.EntityId;
      EntityType = calendarItem.EntityType;
      EntityName = calendarItem.EntityName;
      EntityActions = calendarItem.EntityActions;
      StartDate = calendarItem.StartDate;
      EndDate = calendarItem.EndDate;
      // InstanceId is set before the colour block because Color is built from it.
      InstanceId = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();

      // Color and StyleBuilder are filled only when the item has colours; otherwise both stay null.
      if ( calendarItem.Colors != null )
      {
        // For an InstanceId x, Color becomes "rowStyle__x" and the event class becomes
        // "wijmo-wijev-event-color-rowStyle__x".
        Color = String.Format( "rowStyle__{0}", InstanceId );
        var wijmoCalendarEventStyle = String.Format("wijmo-wijev-event-color-{0}", Color );
        // The view renders the row style from StyleBuilder, as the report rows do.
        StyleBuilder = new RalroRel.Areas.HtmlPage.Models.Report.ReportRowStyleGenrator( controllerContext, calendarItem.Colors, wijmoCalendarEventStyle, "" );
      }
    }

    public string InstanceId { get; set; }
    
    public string EntityId { get; set; }

    public String EntityType { get; set; }

    public String EntityName { get; set; }

    public EntityReportAction[] EntityActions { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public String Color { get; set; }

    public String Style { get; set; }

    public RalroRel.Areas.HtmlPage.Models.Report.ReportRowStyleGenrator StyleBuilder { get; set; }
  }
}
