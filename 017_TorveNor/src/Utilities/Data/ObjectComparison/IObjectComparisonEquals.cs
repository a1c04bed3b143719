/*
 * Lets an object decide whether another object counts as the same one.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public interface IObjectComparisonEquals
    {
        bool IsSameObject(object o);
    }
}
