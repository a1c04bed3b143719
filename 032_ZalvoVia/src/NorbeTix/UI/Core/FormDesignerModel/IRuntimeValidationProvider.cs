/*
 * Lets a component return its own runtime validation issues as an array.
 */
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IRuntimeValidationProvider
    {
        ValidationIssue[] GetRuntimeValidationIssues();
    }
}
