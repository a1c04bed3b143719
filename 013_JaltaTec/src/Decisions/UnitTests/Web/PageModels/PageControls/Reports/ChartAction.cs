/*
 * Enumerations for the actions on a chart entry row and for chart number formats.
 */
namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
    public enum ChartEntryRowActions { Edit, Remove, MoveUp, MoveDown }

    public enum ChartNumberFormats { Fixed, Number, Percent, Currency }
}
