/*
 * Builds the settings of a calendar report view by copying them from a ReportViewCommonModel. The
 * instance id and the viewer-part options, such as view modes, navigation bar, time interval and
 * hours, are copied. So are the view context values: context id, drill-down titles and the event
 * limit per cell.
 */
using System;
using ZalvoVia.Mvc.Host.Models;
using Welnotec.Components.Page.ReportViewer;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class WijmoCalendarModel
    {
        /// <summary>
        /// Leaves CalendarViewModes and the other references null and the numbers 0, for callers
        /// that set properties themselves.
        /// </summary>
        public WijmoCalendarModel()
        {

        }

        /// <summary>
        /// Reads ReportViewerModel, ReportContextInfo.ReportViewContext and ReportViewerPart
        /// without checks, so any of them being null throws NullReferenceException.
        /// </summary>
        public WijmoCalendarModel(ReportViewCommonModel commonModel)
        {
            InstanceId = commonModel.ReportViewerModel.InstanceId;
            ReportContextId = commonModel.ReportContextInfo.ReportViewContext.ContextId;
            // An empty or null mode list falls back to Month alone, so CalendarViewModes is never
            // empty after this constructor.
            if (commonModel.ReportViewerPart.CalendarViewModes != null && commonModel.ReportViewerPart.CalendarViewModes.Length > 0)
            {
                CalendarViewModes = commonModel.ReportViewerPart.CalendarViewModes;
            }
            else
            {
                CalendarViewModes = new CalendarViewMode[] { CalendarViewMode.Month };
            }

            IsCalendarNavigationBarVisible = commonModel.ReportViewerPart.IsCalendarNavigationBarVisible;
            CalendarTimeInterval = commonModel.ReportViewerPart.CalendarTimeInterval;
            // The hours and interval are copied without range checks.
            CalendarStartHour = commonModel.ReportViewerPart.CalendarStartHour;
            CalendarEndHour = commonModel.ReportViewerPart.CalendarEndHour;
            WorkingCalendarDays = commonModel.ReportViewerPart.WorkingCalendarDays;
            // Null is allowed and passed through unchanged.
            DefaultCalendarViewMode = commonModel.ReportViewerPart.DefaultCalendarView;
            CalendarNavigationBarPosition = commonModel.ReportViewerPart.CalendarNavigationBarPosition;

            OverrideDrillDownTitle = commonModel.ReportContextInfo.ReportViewContext.OverrideDrillDownTitle;
            DrillDownTitle = commonModel.ReportContextInfo.ReportViewContext.DrillDownTitle;
            OverrideDrillDownReportTitle = commonModel.ReportContextInfo.ReportViewContext.OverrideDrillDownReportTitle;
            DrillDownReportTitle = commonModel.ReportContextInfo.ReportViewContext.DrillDownReportTitle;
            MaxNumberOfEventsInCell = commonModel.ReportContextInfo.ReportViewContext.MaxNumberOfEventsInCell;
        }
        public string InstanceId { get; set; }
        public string ReportContextId { get; set; }
        public CalendarViewMode[] CalendarViewModes { get; set; }
        public bool IsCalendarNavigationBarVisible { get; set; }
        public CalendarViewMode? DefaultCalendarViewMode { get; set; }
        public int CalendarTimeInterval { get; set; }
        public int CalendarStartHour { get; set; }
        public int CalendarEndHour { get; set; }
        public DayOfWeek[] WorkingCalendarDays { get; set; }
        public CalendarNavigationBarPosition CalendarNavigationBarPosition { get; set; }
        public bool OverrideDrillDownTitle { get; set; }
        public string DrillDownTitle { get; set; }
        public bool OverrideDrillDownReportTitle { get; set; }
        public string DrillDownReportTitle { get; set; }
        public int MaxNumberOfEventsInCell { get; set; }
    }
}
