/*
 * Holds event args that pair a node with its position, plus extension methods that walk a node
 * tree depth-first in pre-order and yield only the nodes of type T.
 */
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Tree
{
    public sealed class SilverTreeModelEventArgs : EventArgs
    {
        public ISilverNodeModel Node { get; private set; }
        public int NodePosition { get; private set; }
        public SilverTreeModelEventArgs(ISilverNodeModel node, int nodePosition)
        {
            Node = node;
            NodePosition = nodePosition;
        }
    }

    public static class SilverTreeExtenders
    {
        /// <summary>
        /// Yields the node itself before its subtree. A node that is not a T is skipped, but its
        /// children are still visited.
        /// </summary>
        public static IEnumerable<T> GetDescendantsAndSelf<T>(this ISilverNodeModel node) where T : ISilverNodeModel
        {
            if (node is T)
                yield return (T)node;

            foreach (T nodeChild in node.GetDescendants<T>())
                yield return nodeChild;
        }
        public static IEnumerable<T> GetDescendants<T>(this ISilverNodeModel node) where T : ISilverNodeModel
        {
            // A null node, Children or Nodes ends the walk on that branch. Async models that have
            // not loaded return empty Nodes, so their branches yield nothing.
            if (node != null && node.Children != null && node.Children.Nodes != null)
            {
                foreach (ISilverNodeModel childNode in node.Children.Nodes)
                {
                    foreach (T nodeChild in childNode.GetDescendantsAndSelf<T>())
                        yield return nodeChild;
                }
            }
        }
    }
}
