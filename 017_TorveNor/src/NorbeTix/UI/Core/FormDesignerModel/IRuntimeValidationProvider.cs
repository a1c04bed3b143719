/*
 * Contract returning an array of ValidationIssue found at runtime.
 */
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IRuntimeValidationProvider
    {
        ValidationIssue[] GetRuntimeValidationIssues();
    }
}
