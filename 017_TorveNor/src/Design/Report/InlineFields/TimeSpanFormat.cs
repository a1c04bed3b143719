/*
 * Time span display layouts, with Custom for other formats.
 */
namespace TorveNor.Design.Report.InlineFields
{
    public enum TimeSpanFormat
    {
        HoursAndMinutes,
        HoursMinutesAndSeconds,
        DaysHoursMinutesAndSeconds,
        Custom
    }
}
