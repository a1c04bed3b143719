/*
 * Returns the validation issues found at run time.
 */
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IRuntimeValidationProvider
    {
        ValidationIssue[] GetRuntimeValidationIssues();
    }
}
