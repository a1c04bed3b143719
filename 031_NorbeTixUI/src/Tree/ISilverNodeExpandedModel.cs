/*
 * Tree node that exposes whether it is expanded.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeExpandedModel : ISilverNodeModel
    {
        bool IsExpanded { get; }
        
    }
}
