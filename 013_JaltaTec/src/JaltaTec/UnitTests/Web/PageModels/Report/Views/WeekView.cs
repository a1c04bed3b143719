using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class WeekView : CalendarView
    {
        private Common.ReportViewer reportViewer;

        public WeekView(Common.ReportViewer reportViewer) : base(reportViewer)
        {
            this.reportViewer = reportViewer;
        }
        /// <summary>
        /// Gets all Working days.
        /// </summary>
        /// <returns>
        /// List of day names
        /// </returns>
        public System.Collections.Generic.List<string> GetWorkingDays()
        {
            var days = new System.Collections.Generic.List<string>();
            var date = new System.Collections.Generic.List<string>();
            // Keeps only day columns containing at least one working-minute cell, i.e. days that
            // have working time.
            IWebElement[] column = ReportView.FindElements(By.ClassName("wijmo-wijev-daycolumn")).Where(i => i.FindElementSafe(By.ClassName("cv-working-minute")) != null).ToArray();
            IWebElement[] header = ReportView.FindElements(By.ClassName("wijmo-wijev-dayheadercolumn")).ToArray();
            for (var i = 0; i < column.Length; i++)
            {
                // Columns and headers are paired by the digits in their class attribute, not by
                // position.
                date.Add(string.Join("", column[i].GetAttribute("class").ToCharArray().Where(char.IsDigit)));
            }

            for (var j = 0; j < date.Count(); j++)
            {
                // First throws InvalidOperationException if no header carries the same digits as
                // the column.
                var day = header.First((i) => string.Join("", i.GetAttribute("class").ToCharArray().Where(char.IsDigit)).Equals(date[j])).Text;
                days.Add(Regex.Replace(day, @"\d", "").Trim());
            }

            return days;
        }
        /// <summary>
        /// Gets month number from month abbreviation.
        /// </summary>
        /// <returns>
        /// int
        /// </returns>
        private int GetMonthNumberFromMonthAbbreviation(string mmm)
        {
            var customCultureInfo = CultureInfo.CurrentCulture;
            string[] monthNames = customCultureInfo.DateTimeFormat.AbbreviatedMonthNames;
            // Exact, case-sensitive match against the current culture's abbreviations; an unknown
            // name gives 0.
            int monthNum = Array.IndexOf(monthNames, mmm) + 1;
            return monthNum;
        }

        /// <summary>
        /// Gets header label.
        /// </summary>
        /// <returns>
        /// Get tilte from header
        /// </returns>
        private string HeaderLabel
        {
            get { return ReportView.FindElement(By.ClassName("wijmo-wijev-header-title")).Text; }
        }
        /// <summary>
        /// Gets total days on header.
        /// </summary>
        /// <returns>
        ///  Gets total days on header and return array of elements of days
        /// </returns>
        private IWebElement[] TotalDaysOnHeader
        {
            get
            {
                return ReportView.FindElements(By.ClassName("wijmo-wijev-dayheadercolumn")).ToArray();
            }
        }
        /// <summary>
        /// Gets Selected Week.
        /// </summary>
        /// <returns>
        /// Return web element of selected week from nav
        /// </returns>
        private IWebElement SelectedWeek
        {
            get
            {
                return GetNavigationBar.FindElement(By.ClassName("ui-state-active"));
            }
        }
        /// <summary>
        /// Starting Date Of Selected Week.
        /// </summary>
        /// <returns>
        /// Return string value of selected weeks starting date
        /// </returns>
        private string StartingDateOfSelectedWeek()
        {
            string startingDayNumber = null;
            var firstDay = TotalDaysOnHeader.First().Text;
            // Concatenates every digit in the header text; null when it has none.
            for (int l = 0; l < firstDay.Length; l++)
                if (char.IsNumber(firstDay[l]))
                    startingDayNumber += firstDay[l].ToString();
            return startingDayNumber;
        }
        /// <summary>
        /// Ending Date Of Selected Week.
        /// </summary>
        /// <returns>
        /// Return string value of selected weeks ending date
        /// </returns>
        private string EndingDateOfSelectedWeek()
        {
            string endingDayNumber = null;
            var firstDay = TotalDaysOnHeader.Last().Text;
            for (int l = 0; l < firstDay.Length; l++)
                if (char.IsNumber(firstDay[l]))
                    endingDayNumber += firstDay[l].ToString();
            return endingDayNumber;
        }
        /// <summary>
        /// validate the dates displayed on header matches for corresponding days
        /// </summary>
        /// <returns>
        /// true or false
        /// </returns>
        public bool HasCorrectDaysOnHeaderDisplayed()
        {
            // Assumes a fixed layout where characters 4-5 hold the start day and 7-8 the end day,
            // with a leading zero dropped to match the header, e.g. "05" becomes "5".
            string startingDayFromNav = SelectedWeek.Text.Substring(4, 2);
            startingDayFromNav = startingDayFromNav.Substring(0, 1) == "0" ? startingDayFromNav.Substring(1, 1) : startingDayFromNav;
            string endingdayFromNav = SelectedWeek.Text.Substring(7, 2);
            endingdayFromNav = endingdayFromNav.Substring(0, 1) == "0" ? endingdayFromNav.Substring(1, 1) : endingdayFromNav;

            return StartingDateOfSelectedWeek().Equals(startingDayFromNav) && EndingDateOfSelectedWeek().Equals(endingdayFromNav);
        }
        /// <summary>
        /// validate the label displayed on header updates as per selected date in nav
        /// </summary>
        /// <returns>
        /// true or false
        /// </returns>
        public bool HasCorrectLabelOnHeaderDisplayed()
        {
            string selectedWeekText = null;
            string monthName = null;
            int monthNumberFromMonthAbbrevation;
            string selectedText = SelectedWeek.Text;
            // Letters only, so the selected week text must spell a single month abbreviation for
            // the lookup to succeed.
            for (int l = 0; l < selectedText.Length; l++)
                if (char.IsLetter(selectedText[l]))
                {
                    selectedWeekText += selectedText[l].ToString();
                }
            monthNumberFromMonthAbbrevation = GetMonthNumberFromMonthAbbreviation(selectedWeekText);
            // An ending day below 7 means the week runs into the next month, so both month names
            // are expected, e.g. "March - April".
            if (int.Parse(EndingDateOfSelectedWeek()) < 7)
                monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumberFromMonthAbbrevation) + " - " + CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumberFromMonthAbbrevation + 1);
            else
                monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthNumberFromMonthAbbrevation) ?? "";

            return HeaderLabel.Contains(monthName);

        }
    }
}
