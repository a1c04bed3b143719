/*
 * Returns an array of ValidationIssue entries for a type given by name.
 */
namespace TorveNor.Design.DataStructure
{
    public interface ICanDeleteTypeChecker
    {
        ValidationIssue[] GetTypeDeleteIssues(string typeName);
    }
}
