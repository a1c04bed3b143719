using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// A separate interface, so the data-only check can be implemented without the general runtime
    /// one.
    /// </summary>
    public interface IRuntimeDataValidationProvider
    {
        //like GetRuntimeValidationIssues, but for cases where validation
        //should only occur after only the data is validated (e.g. Data Grid)
        ValidationIssue[] GetDataValidationIssues();
    }
}
