/*
 * Enumerations for chart axes and for the actions on a report header dialog.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public enum Axis
    {
        X,
        Y
    }

    public enum HeaderDialogActions
    {
        Print,
        Save,
        AddChart,
        RemoveChart,
        ExpandCollapse,
        Clear,
        EditReport
    }
}
