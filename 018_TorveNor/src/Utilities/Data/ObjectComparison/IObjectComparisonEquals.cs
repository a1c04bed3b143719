/*
 * Contract through which an object reports whether another object counts as the same one.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public interface IObjectComparisonEquals
    {
        bool IsSameObject(object o);
    }
}
