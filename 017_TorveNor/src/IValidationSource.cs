/*
 * Produces its own validation issues with no arguments.
 */
namespace TorveNor
{
    public interface IValidationSource
    {
        ValidationIssue[] GetValidationIssues();
    }
}
