/*
 * Calendar provider that adds a settable end date field name for timelines.
 */
namespace TorveNor.Design.Report.Calendar
{
	public interface ICalendarTimelineProvider : ICalendarProvider
	{
		string EndDateFieldName { get; set;  }
	}
}
