/*
 * Contract exposing a read-only Descriptor string for object comparison.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public interface IObjectComparisonDescriptor
    {
        string Descriptor{get;}
    }
}
