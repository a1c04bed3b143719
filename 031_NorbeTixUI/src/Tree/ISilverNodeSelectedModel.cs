/*
 * Tree node that exposes whether it is selected.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeSelectedModel: ISilverNodeModel
    {
        bool IsSelected { get; }
        
    }
}
