/*
 * Tree model flags for fake leaves and child loading.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeModelEx : ISilverTreeModel
    {
        bool IsFakeLeaf { get; }
        bool LoadChildrenNodes { get; }
    }
}
