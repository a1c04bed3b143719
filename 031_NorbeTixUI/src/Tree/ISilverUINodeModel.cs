/*
 * Nodes that are given the UI element that displays them.
 */
using System.Windows;

namespace NorbeTix.UI.Tree
{
    public interface ISilverUINodeModel
    {
        void SetView(UIElement element);
    }
}
