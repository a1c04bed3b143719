/*
 * Date-type page filter whose value is always a FilterDateRange. Assigning any other value type
 * clears it, and reading an unset value returns a new, empty FilterDateRange each time.
 */
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.FilterFactory;

namespace TorveNor.Design.Page.Filters
{
	public class DateRangeDataFilter : AbstractDataFilter
	{
		private FilterDateRange dateRange;

		public DateRangeDataFilter() : base(DataAwareFilterType.Date)
		{

		}

		public override IDataFilterValue Value
		{
			get => dateRange ?? new FilterDateRange();
			set => dateRange = value as FilterDateRange;
		}

		public override PropertyEditorAttribute GetEditorAttribute()
		{
			return new FilterDateRangeEditorAttribute();
		}
	}
}
