/*
 * Produces validation issues for any object passed in.
 */
namespace TorveNor
{
    public interface IValidationProvider
    {
        ValidationIssue[] GetValidationIssues(object o);
    }
}
