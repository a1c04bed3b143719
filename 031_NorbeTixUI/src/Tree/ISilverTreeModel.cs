/*
 * Tree model that exposes its nodes as an array.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeModel
    {
        ISilverNodeModel[] Nodes { get; }
    }
}
