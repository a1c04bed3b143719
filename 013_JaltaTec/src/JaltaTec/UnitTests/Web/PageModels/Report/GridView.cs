/*
 * Grid paging moves and the first or last page targets.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public enum GridNavigation
    {
        Next,
        Previous,
        FirstPage,
        LastPage,
    }

    public enum GridPage
    {
        FirstPage,
        LastPage
    }
}
