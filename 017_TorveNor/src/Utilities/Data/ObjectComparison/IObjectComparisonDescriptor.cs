/*
 * Gives an object a descriptor string for use in object comparison.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public interface IObjectComparisonDescriptor
    {
        string Descriptor { get; }
    }
}
