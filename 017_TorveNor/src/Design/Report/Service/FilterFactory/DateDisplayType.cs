/*
 * How a date filter input is shown: a picker, a calendar, or a date-time picker.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum DateDisplayType
    {
        Picker,
        Calendar,
        DateTimePicker
    }
}
