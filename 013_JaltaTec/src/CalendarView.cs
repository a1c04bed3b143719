/*
 * Models a calendar report view whose sub-mode (month, day, list or week) is picked by setting
 * CalendarViewMode, which builds the matching view object and exposes it through the typed
 * MonthMode, DayMode, ListMode and WeekMode getters. Other members read the widget's markup: the
 * today cell, the navigation bar, the time ruler and the working-minute slots. Times are recovered
 * from the first run of digits in each element's class attribute, treated as minutes, and the
 * interval and working hours are derived from those numbers. Culture must be set before parsing
 * dates from event text.
 */
using JaltaTec.UnitTests.Web.
PageModels.Report.Common;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace JaltaTec.UnitTests.Web.
PageModels.Report.Views;

/// <summary>
/// Calendar View Mapping for Page Model
/// </summary>
public class CalendarView : BaseReportView
{
    private const string CALENDER_SELECTOR = "calendarView";
    private ReportViewer reportViewer;

    public enum CalendarType
    {
        Month,
        Day,
        List,
        Week
    }
    /// <summary>
    /// Defaults to Month, but ViewMode stays null until the CalendarViewMode setter is actually
    /// called.
    /// </summary>
    private CalendarType calendarViewMode;
    public CalendarView ViewMode { get; set; }
    public string Culture { get; set; }

    public CalendarView(ReportViewer reportViewer) : base(reportViewer, CALENDER_SELECTOR)
    {
        
        this.reportViewer = reportViewer;
    }

    public CalendarType CalendarViewMode
    {
        get
        {
            return calendarViewMode;
        }

        set
        {
            // Each assignment builds a fresh mode object even when the same mode is set again,
            // replacing the earlier instance.
            calendarViewMode = value;
            if (calendarViewMode == CalendarType.Month)
                ViewMode = new MonthView(reportViewer);
            else if (CalendarViewMode == CalendarType.Day)
                ViewMode = new DayView(reportViewer);
            else if (CalendarViewMode == CalendarType.List)
                ViewMode = new ListView(reportViewer);
            else if (CalendarViewMode == CalendarType.Week)
                ViewMode = new WeekView(reportViewer);
        }
    }
    /// <summary>
    /// Through "as", each typed getter returns null when ViewMode holds another mode or has not
    /// been set.
    /// </summary>
    public MonthView MonthMode { get => ViewMode as MonthView; }


    public DayView DayMode { get => ViewMode as DayView; }

    public ListView ListMode { get => ViewMode as ListView; }

    public WeekView WeekMode { get => ViewMode as WeekView; }

    public override bool IsViewLoaded()
    {

        // Waits up to two seconds and then tests again, so the result describes the page at return
        // time.
        reportViewer.WaitUntil(() => ReportView.Displayed&& ReportView.HasClass(CALENDER_SELECTOR),TimeSpan.FromSeconds(2));
        return ReportView.Displayed && ReportView.HasClass(CALENDER_SELECTOR);
    }

    #region Calendar extra action

    private Size CalendarSize => 
        WaitableDriver
        .GetElementByCssSelector
            (ReportView, "[id*='calendar-container-']:visible").Size;



    public bool IsHorizontalScrollBarDisplayed()
    {
       // A scroll bar counts as shown only when the view is narrower than its visible calendar
       // container and its overflow is "auto"; GetSize first waits up to one second for nonzero
       // dimensions.
       return GetSize(1).Width < CalendarSize.Width && ReportView.GetCssValue("overflow")=="auto";
    }

    public bool IsVerticalScrollBarDisplayed()
    {
      return GetSize(1).Height < CalendarSize.Height && ReportView.GetCssValue("overflow") == "auto";
    }

    public bool IsTextWithCurrentDateTimeOnCurrentDateMatching(string textToMatch)
    {
        var dobText = GetCurrentDate.FindElement(By.CssSelector(".wijmo-wijev-event-title p")).Text;
        var dob = GetCurrentDate.FindElement(By.CssSelector(".wijmo-wijev-event-title span[label='dob']")).Text;
        DateTime dateTime;
        // If parsing fails, dateTime keeps DateTime.MinValue and the time check below returns
        // false; a null Culture makes GetCultureInfo throw ArgumentNullException.
        DateTime.TryParse(dob, CultureInfo.GetCultureInfo(Culture), DateTimeStyles.None, out dateTime);
        return dobText.Equals(textToMatch) && IsDateTimeEqualToCurrentDateTime(dateTime);
    }

    public void ClickOnCurrentDate()
    {
        GetCurrentDate.Click();
    }

    public void ClickOnEventTitle(int index = 0)
    {
        var eventTitles = ReportView.FindElements(By.ClassName("wijmo-wijev-title")).ToArray();
        WebElementHelper.ExecuteClickEvent(eventTitles[index], _driver);
    }

    private bool IsDateTimeEqualToCurrentDateTime(DateTime date)
    {
        var dateTime = DateTime.Now;

        // Seconds and milliseconds are cleared from both values so only minutes are compared.
        date = date.AddSeconds(-date.Second).AddMilliseconds(-date.Millisecond);
        dateTime = dateTime.AddSeconds(-dateTime.Second).AddMilliseconds(-dateTime.Millisecond);


        // Because && binds tighter than ||, this reads as exact equality or same date and hour
        // with a minute difference below 2. For example, a parsed 10:14:59 against a current
        // 10:15:30 becomes 10:14 and 10:15, and 15 - 14 = 1 passes.
        return date == dateTime || date.Date == dateTime.Date 
            && date.Hour==dateTime.Hour && ((dateTime.Minute - date.Minute) < 2);
    }

    private IWebElement[] GetWorkingSchedule => ReportView.FindElements(By.ClassName("cv-working-minute")).ToArray();

    /// <summary>
    /// The first working-minute slot gives the start; for example, a class holding 540 means 540
    /// minutes, which is 9:00.
    /// </summary>
    private int WorkStartTimeInMinutes => Convert.ToInt32(Regex.Match(GetWorkingSchedule.First().GetAttribute("class"), @"\d+").Value);

    /// <summary>
    /// The last slot marks where the final interval starts, so one interval is added to reach the
    /// end. For example, with a last slot of 990 and a 30-minute interval, the end is 1020.
    /// </summary>
    private int WorkEndTimeInMinutes => Convert.ToInt32(Regex.Match(GetWorkingSchedule.Last().GetAttribute("class"), @"\d+").Value) + GetTimeIntervalInMinutes();

    protected IWebElement GetCurrentDate => ReportView.FindElement(By.CssSelector("div.wijmo-wijev-today"));

    private IWebElement[] GetTimeIntervals => ReportView.FindElements(By.ClassName("wijmo-wijev-timerulerinterval")).ToArray();

    protected IWebElement GetNavigationBar => ReportView.FindElement(By.ClassName("wijmo-wijev-navigationbar"));

    public bool IsNavigationBarDisplayed => GetNavigationBar.Displayed;

    public void ClickOnTodayButtonOfNavigationBar()
    {
        GetNavigationBar.FindElement(By.ClassName("wijmo-wijev-today")).Click();
    }

    public void ClickOnPreviousButtonOfNavigationBar()
    {
        GetNavigationBar.FindElementSafe(By.ClassName("wijmo-wijdatepager-decrement")).Click();
    }

    public void ClickOnNextButtonOfNavigationBar()
    {
        GetNavigationBar.FindElementSafe(By.ClassName("wijmo-wijdatepager-increment")).Click();
    }

    public void ClickOnLabelOfNavigationBar(string label)
    {
        GetNavigationBar.FindElements(By.ClassName("wijmo-wijdatepager-pagelabel")).ToArray()
            .First(i => i.Text.Equals(label)).Click();
    }

    public bool IsNavigationBarAtTop => ReportView.HasClass("calendar-top-navigation-bar");

    public int GetTimeIntervalInMinutes()
    {
        // Uses the second and third ruler entries, so at least three must exist; for example, 30
        // and 60 give an interval of 30.
        var n1 = Convert.ToInt32(Regex.Match(GetTimeIntervals[1].GetAttribute("class"), @"\d+").Value);
        var n2 = Convert.ToInt32(Regex.Match(GetTimeIntervals[2].GetAttribute("class"), @"\d+").Value);
        return n2 - n1;
    }
    
    public int GetTotalWorkingHours()
    {
        // Integer division drops partial hours: 540 to 1020 gives 8, while 540 to 1050 also gives
        // 8.
        return (WorkEndTimeInMinutes - WorkStartTimeInMinutes) / 60;
    }
    public string GetStartTimeOfWorking()
    {
        // First throws InvalidOperationException when no ruler entry's number equals the start
        // minute, for example if the ruler step does not line up with the working slots.
        return GetTimeIntervals.First(i => Regex.Match(i.GetAttribute("class"), @"\d+").Value 
            == Convert.ToString(WorkStartTimeInMinutes)).Text;
    }

    public string GetEndTimeOfWorking()
    {
        return GetTimeIntervals.First(i => Regex.Match(i.GetAttribute("class"), @"\d+").Value 
            == Convert.ToString(WorkEndTimeInMinutes)).Text;
    }

    #endregion
}
