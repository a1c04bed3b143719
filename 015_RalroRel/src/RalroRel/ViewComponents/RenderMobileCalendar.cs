/*
 * Builds a month calendar model for the mobile calendar view: seven localized day titles followed
 * by 42 day cells, which make a six-week grid that starts previousMonthDays before the first of
 * the month. Calendar items for the month come from the report service for the given report
 * context and are handed to every day cell. The month is taken from the supplied date, or from a
 * default CalenderModel when no date is given.
 */
using RalroRel.Helpers;
using RalroRel.Models;
using Decisions.Model;
using RalroRel.Utilities;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RenderMobileCalendar : ViewComponent
    {
        private readonly ContextHolder contextHolder;
        private readonly ReportViewService reportViewService;
        private readonly CultureInfoModel cultureInfoModel;

        public RenderMobileCalendar(ContextHolder contextHolder, ReportViewService reportViewService, CultureInfoModel cultureInfoModel)
        {
            this.contextHolder = contextHolder;
            this.reportViewService = reportViewService;
            this.cultureInfoModel = cultureInfoModel;
        }
        public async Task<IViewComponentResult> InvokeAsync(string reportContextId, string instanceId, DateTime? date = null)
        {
            CalenderModel calenderModel = date.HasValue ? new CalenderModel(date) : new CalenderModel();
            var userCulture = cultureInfoModel.GetUserCulture();
            var firstDateOfMonth = calenderModel.FirstDateOfMonth();
            int previousMonthDays = calenderModel.PreviousMonthDays(firstDateOfMonth); // in the current user's culture
            DateTime startDate;
            //To Make sure first 7 days of month that were belongs to Sunday of Previous Month rendered again.
            if (DateTimeUtilities.CompareYearMonth(firstDateOfMonth, DateTime.MinValue) > 0)
                startDate = calenderModel.Calendar.AddDays(firstDateOfMonth, -previousMonthDays);
            else
                startDate = firstDateOfMonth;

            // Day titles take indices 0 to 6 and the day cells below continue at 7, so the 49
            // slots each get a distinct index.
            for (int i = 0; i < 7; i++)
            {
                CalenderDayTitleModel calenderDayTitleModel = new CalenderDayTitleModel(DateTimeUtilities.GetShortestDayName(userCulture, i).ToUpper(), i);
                calenderModel.CalenderDayTitles.Add(calenderDayTitleModel);
            }
            var monthFirstDay = calenderModel.FirstDateOfMonth();
            var monthLastDay = calenderModel.LastDateOfMonth();
            // Items are fetched for the month's first-to-last-day range only, while the grid also
            // spans adjacent days; every cell receives this same collection.
            var calendarItems = reportViewService.GetCalendarForCalendarSummary(contextHolder.GetCurrentUserContext(), reportContextId,monthFirstDay,monthLastDay, null);

            // i runs from 7 to 48, giving 42 cells, that is six rows of seven days.
            for (int i = 7; i < 49; i++)
            {
                CalanderDayModel calanderDayModel = new CalanderDayModel(startDate, i, calenderModel, calendarItems);
                calenderModel.CalanderDays.Add(calanderDayModel);
                // Advancing stops once startDate reaches the date part of DateTime.MaxValue, so
                // AddDays never steps past the largest date; any remaining cells reuse that date.
                if (DateTimeUtilities.DiscardTime(DateTime.MaxValue) > startDate)
                    startDate = calenderModel.Calendar.AddDays(startDate, 1);
            }
            calenderModel.InstanceId = instanceId;
            calenderModel.ContextId = reportContextId;

            return View("~/Areas/HtmlPage/Views/Page/Calander.Mobile.cshtml", calenderModel);
        }
    }
}
