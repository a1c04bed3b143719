/*
 * Extension methods that fill date or date-and-time editors found by data label. Each sets the
 * culture, plus the hour format for date-time, before picking the value from the calendar. Each
 * returns the same grid so calls can be chained, as in grid.SetDate(...).SetDateTime(...).
 */
using System;
using TorveNor.ServiceLayer.Services.Portal;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid
{
    public static class PropertyGridUtilities
    {
        public static BasePropertyGrid SetDateTime(this BasePropertyGrid propertyGrid, string dataLabel, DateTime value, string culture = "en-US", TimeFormats timeFormat = TimeFormats.Use12HourFormat)
        {
            var dateTimeEditor = propertyGrid.GetEditorByDataLabel<DateAndTimeEditor>(dataLabel);
            // Culture and time format are set on the editor before the selection runs; the
            // defaults are en-US and 12-hour format.
            dateTimeEditor.DateControl.Culture = culture;
            dateTimeEditor.TimeFormat = timeFormat;
            dateTimeEditor.SelectDateTimeFromCalendar(value, false);
            return propertyGrid;
        }

        public static BasePropertyGrid SetDate(this BasePropertyGrid propertyGrid, string dataLabel, DateTime value, string culture = "en-US")
        {
            var dateEditor = propertyGrid.GetEditorByDataLabel<DateEditor>(dataLabel);
            dateEditor.DateControl.Culture = culture;
            dateEditor.SelectDateFromCalendar(value, false);
            return propertyGrid;
        }
    }
}
