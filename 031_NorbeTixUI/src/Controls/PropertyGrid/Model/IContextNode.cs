/*
 * Tree node model wrapping a named context node, comparable with context nodes and refreshed
 * through Update; a second contract only exposes a context provider.
 */
using System;
using NorbeTix.UI.Tree;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
    public interface IContextNode : ISilverNodeModel, IComparable<ContextNode>
    {
        string Name { get; }
        ContextNode ContextNode { get; }

        void Update(ContextNode node);
    }

    public interface IContextProviderNode
    {
        IContextProvider ContextProvider { get; }
    }
}
