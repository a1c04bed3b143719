/*
 * Expand or collapse state of a report group header.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public enum GroupHeaderState
    {
        Expand,
        Collapse
    }
}
