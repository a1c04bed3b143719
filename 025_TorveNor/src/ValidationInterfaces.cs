/*
 * Validation contracts: a provider checks any object, a source reports its own issues, and an info
 * provider describes the source.
 */
namespace TorveNor
{
    public interface IValidationProvider
    {
        ValidationIssue[] GetValidationIssues(object o);
    }

    public interface IValidationSource
    {
        ValidationIssue[] GetValidationIssues();
    }

    public interface IValidationSourceInfoProvider
    {
        string SourceInfo { get; }
    }
}
