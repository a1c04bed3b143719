/*
 * Holds the ordered child list of one property-grid category and keeps it in step with a context
 * provider. The constructor asks the provider for the children at its path and passes each one to
 * AddNode. AddNode skips an item when a child of the same kind already has its name, finds a
 * sorted slot, wraps the item as a nested category, a property or an embedded grid, swaps in a new
 * array and raises NodeAdded. RemoveNode and UpdateNode find children by name; removal raises
 * NodeRemoved and then tears down the removed subtree. Categories flagged for a popup editor
 * report themselves as fake leaves with LoadChildrenNodes false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorbeTix.UI.Tree;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.Model
{
    public sealed class CategoryModel : ISilverTreeModelEx
    {
        /// <summary>
        /// Path of this category from the root; each child's path is this path plus the child's
        /// name.
        /// </summary>
        private string[] path;
        /// <summary>
        /// Replaced as a whole on every add or remove rather than edited in place, so an array read
        /// earlier from Nodes keeps its old contents. It stays null until the first child is added.
        /// </summary>
        private ISilverNodeModel[] nodes;
        private IContextProvider provider;

        /// <summary>
        /// Set only after the children are loaded, so a popup category still builds its full child
        /// list.
        /// </summary>
        private bool isPopup = false;

        public CategoryModel(IContextProvider provider, ContextCategoryNode node, string[] path)
        {
            this.path = path;
            this.provider = provider;
            ContextNode[] items = provider.GetChildrenNodes(path);
            if (items != null && items.Length > 0)
            {
                foreach (ContextNode item in items)
                    AddNode(item);
            }
            isPopup = node != null && node.UsePopupEditor;
        }

        public ISilverNodeModel[] Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// The fake-leaf flag and LoadChildrenNodes are both driven by the popup flag and always
        /// take opposite values.
        /// </summary>
        public bool IsFakeLeaf
        {
            get { return isPopup; }
        }
        public bool LoadChildrenNodes
        {
            get { return !isPopup; }
        }

        private SilverTreeModelEventHandler addedHandler;
        public event SilverTreeModelEventHandler NodeAdded
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and publish
            // it only if the field still holds what was read. If another thread changed the field
            // in the meantime, the loop retries with the new value.
            add
            {
                SilverTreeModelEventHandler handler = addedHandler;
                SilverTreeModelEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    SilverTreeModelEventHandler newHandler = (SilverTreeModelEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref addedHandler, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                SilverTreeModelEventHandler handler = addedHandler;
                SilverTreeModelEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    SilverTreeModelEventHandler newHandler = (SilverTreeModelEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref addedHandler, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        private SilverTreeModelEventHandler removedHandler;
        /// <summary>
        /// Uses the same compare-and-exchange retry pattern as NodeAdded, on its own delegate
        /// field.
        /// </summary>
        public event SilverTreeModelEventHandler NodeRemoved
        {
            add
            {
                SilverTreeModelEventHandler handler = removedHandler;
                SilverTreeModelEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    SilverTreeModelEventHandler newHandler = (SilverTreeModelEventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref removedHandler, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            remove
            {
                SilverTreeModelEventHandler handler = removedHandler;
                SilverTreeModelEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    SilverTreeModelEventHandler newHandler = (SilverTreeModelEventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref removedHandler, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }


        private void OnNodeAdded(ISilverNodeModel node, int index)
        {
            if (addedHandler != null)
                addedHandler(this, new SilverTreeModelEventArgs(node, index));
        }

        private void OnNodeRemoved(ISilverNodeModel node, int index)
        {
            if (removedHandler != null)
                removedHandler(this, new SilverTreeModelEventArgs(node, index));
        }

        /// <summary>
        /// A category and a property may share a name, because each is checked only against
        /// children of its own kind. This keeps repeated loads from duplicating entries.
        /// </summary>
        internal void AddNode(ContextNode contextNode)
        {
            if (contextNode is ContextPropertyNode)
            {
                var node = (nodes ?? new ISilverNodeModel[0]).OfType<PropertyNode>().Where(x => x.Name == contextNode.Name).FirstOrDefault();
                if (node != null)
                    return;
            }
            else if (contextNode is ContextCategoryNode)
            {
                var node = (nodes ?? new ISilverNodeModel[0]).OfType<CategoryNode>().Where(x => x.Name == contextNode.Name).FirstOrDefault();
                if (node != null)
                    return;
            }

            // The insertion index is the first existing child that compares greater than the new
            // item. Children that are not IContextNode are stepped over, and if none is greater
            // the item goes at the end. For example, categories with Index 1 and 3 and a new
            // category with Index 2 give index 1. Because a category compares greater than any
            // property, a new property lands before the first category.
            List<ISilverNodeModel> newNodes = new List<ISilverNodeModel>(nodes ?? new ISilverNodeModel[0]);
            int newIndex = 0;
            for (; newIndex < newNodes.Count; newIndex++)
            {
                var node = newNodes[newIndex] as IContextNode;
                if (node == null)
                    continue;
                if (node.CompareTo(contextNode) > 0)
                    break;
            }

            // Builds the child path, for example ["Layout"] plus "Margin" gives ["Layout",
            // "Margin"].
            string[] newPath = this.path.Concat(new[] { contextNode.Name }).ToArray();

            if (contextNode is ContextCategoryNode)
            {
                newNodes.Insert(newIndex, new CategoryNode(provider, newPath, (ContextCategoryNode)contextNode));
            }
            else if (contextNode is ContextPropertyNode)
            {
                var contextPropertyNode = (ContextPropertyNode)contextNode;
                // A property with this editor class name is shown as a nested property grid built
                // for the child path, instead of as a single property row.
                if (contextPropertyNode.EditorClassName == "default:gridEmbed")
                    newNodes.Insert(newIndex, new PropertyGridModel(new SubContextBuilder(provider, newPath, null) { FailOnError = false }, newPath));
                else
                    newNodes.Insert(newIndex, new PropertyNode(provider, newPath, contextPropertyNode));
            }

            nodes = newNodes.ToArray();

            // Raised after nodes is replaced, so handlers see the new array and the index matches
            // a position in it.
            if (addedHandler != null)
                addedHandler(this, new SilverTreeModelEventArgs(newNodes[newIndex], newIndex));
        }

        /// <summary>
        /// Matches by name only, so a category and a property with the same name are both removed.
        /// </summary>
        internal void RemoveNode(ContextNode contextNode)
        {
            foreach (var remNode in (nodes ?? new ISilverNodeModel[0])
                                .OfType<IContextNode>()
                                .Where(n => n.Name == contextNode.Name))
            {
                if (remNode == null)
                    continue;

                // Copies the current array, which earlier iterations may already have shrunk, so
                // nodeIndex is the position at the time of this particular removal.
                var newNodes = new List<ISilverNodeModel>(this.nodes);
                int nodeIndex = newNodes.IndexOf(remNode);
                if (nodeIndex == -1)
                {
                    continue;
                }
                newNodes.RemoveAt(nodeIndex);
                this.nodes = newNodes.ToArray();

                // fire node removed
                if (removedHandler != null)
                    removedHandler(this, new SilverTreeModelEventArgs(remNode, nodeIndex));
                // Runs after the event, so handlers still see the removed node intact.
                CleanUpNode(remNode);
            }
        }


        /// <summary>
        /// Walks the removed subtree breadth-first so that every descendant hosting an editor is
        /// told it was removed, not just the top node.
        /// </summary>
        private void CleanUpNode(ISilverNodeModel node)
        {
            Queue<ISilverNodeModel> nodes = new Queue<ISilverNodeModel>();
            nodes.Enqueue(node);
            while (nodes.Count > 0)
            {
                ISilverNodeModel current = nodes.Dequeue();
                if (current is IEditorHostNode)
                    ((IEditorHostNode)current).NodeRemoved();
                if (current.Children != null)
                {
                    ISilverNodeModel[] childrenNodes = current.Children.Nodes ?? new ISilverNodeModel[0];
                    foreach (var n in childrenNodes)
                        nodes.Enqueue(n);
                }
            }
        }


        /// <summary>
        /// Passes the new data to every child with the same name; a CategoryNode copies only the
        /// name, which also sets its label.
        /// </summary>
        internal void UpdateNode(ContextNode contextNode)
        {
            foreach (var remNode in (nodes ?? new ISilverNodeModel[0])
                 .OfType<IContextNode>()
                 .Where(n => n.Name == contextNode.Name))
                remNode.Update(contextNode);
        }

        internal IContextProvider ContextProvider { get { return provider; } }
    }
}
