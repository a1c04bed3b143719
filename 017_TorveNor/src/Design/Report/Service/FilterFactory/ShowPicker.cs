/*
 * Whether a filter shows a picker, and whether its items come from a specified list, distinct
 * values, or a flow.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum ShowPicker
    {
        No,
        SpecifiedList,
        DistinctList,
        FromFlow
    }
}
