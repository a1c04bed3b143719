/*
 * Tree nodes that report whether they have context menu actions and return them.
 */
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeActionModel
    {
        bool HasActions { get; }
        ContextMenuItem[] GetActions();
    }
}
