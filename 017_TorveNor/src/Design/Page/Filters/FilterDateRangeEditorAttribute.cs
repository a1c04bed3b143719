/*
 * Property-editor attribute that passes EDITOR_NAME for both base constructor arguments;
 * DateRangeDataFilter.GetEditorAttribute returns it.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
	public class FilterDateRangeEditorAttribute : PropertyEditorAttribute
	{
		private const string EDITOR_NAME = "FilterDateRange";

		public FilterDateRangeEditorAttribute() : base(EDITOR_NAME, EDITOR_NAME)
		{

		}
    }
}
