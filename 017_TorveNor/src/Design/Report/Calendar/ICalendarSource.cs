/*
 * Source that supplies the calendar providers used to build calendar items.
 */
namespace TorveNor.Design.Report.Calendar
{
    public interface ICalendarSource
    {
        ICalendarProvider[] GetCalendarProviders();
    }
}
