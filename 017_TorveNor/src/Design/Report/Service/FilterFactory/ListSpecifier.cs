/*
 * Whether a filter's list is a constant or is supplied from a flow.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum ListSpecifier
    {
        Constant,
        FromFlow
    }
}
