/*
 * Displays a given set of validation issues.
 */
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IRuntimeValidationUIProvider
    {
        void ShowValidation(ValidationIssue[] issues);
    }
}
