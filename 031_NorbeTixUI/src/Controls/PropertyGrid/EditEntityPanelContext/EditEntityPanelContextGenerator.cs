using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal;
using System.Linq;
using System.Collections;
using NorbeTix.UI;

namespace NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext
{
    /// <summary>
    /// This is a type of GenericCategoryGenerator that is specifically aware of the fact
    /// that it exists in the EditEntityPanel. In the EditEntityPanel, among other bits,
    /// ContextCategoryNodes exist which contain EITHER another ContextCategoryNodes or
    /// ContextPropertyNodes. This is as intended and no hack is needed in those cases.
    /// 
    /// However, if a ContextCategoryNode contains only one ContextCategoryNode, the hack
    /// will automatically promote that node's content as if it were the parent's content.
    /// 
    /// i.e. 
    /// -Root
    /// ---- A
    /// -------------- C
    /// -------------- D
    /// 
    /// This would be presented as 
    /// 
    /// Root
    /// -C
    /// -D
    /// </summary>
    public class EditEntityPanelContextGenerator : GenericCategoryGenerator
    {
        /// <summary>
        /// Pairs of (real path, displayed path). Each entry maps a category that was folded into
        /// its parent to the parent's path, e.g. ["Root","A"] to ["Root"].
        /// </summary>
        private IContextProvider context;
        private List<Tuple<string[], string[]>> pathOverrides = new List<Tuple<string[], string[]>>();

        public EditEntityPanelContextGenerator(IContextProvider context)
            : base(string.Empty)
        {
            if (context == null) throw new ArgumentNullException("context");
            this.context = context;

            // Breadth-first walk over category paths, starting from every root category; root
            // property nodes are skipped.
            var queue = new Queue<string[]>();

            var roots = this.context.GetRootNodes() ?? new ContextNode[0];
            foreach (var root in roots)
                {
                    if (!(root is ContextCategoryNode))
                        continue;
                    queue.Enqueue(new[] { root.Name });
                }

            while (queue.Count > 0)
            {
                var path = queue.Dequeue();
                var children = this.context.GetChildrenNodes(path) ?? new ContextNode[0];
                if (children.Length == 1 && children[0] is ContextCategoryNode)
                {
                    // We are going to just promote the content of the 
                    // child as if it were the content of the parent
                    // For example:
                    // -Parent
                    // ---Child
                    // ------GrandChild
                    //
                    // will change to...
                    //
                    // Parent
                    // -GrandChild
                    //

                    var newPath = path.Concat(new[] { children[0].Name }).ToArray();
                    // Records the fold so that HackPath rewrites every later path under newPath to
                    // sit under the displayed path of path instead. Deeper folds go first so that
                    // they are matched before their ancestors.
                    pathOverrides.Insert(0, new Tuple<string[], string[]>(newPath, HackPath(path)));
                    queue.Enqueue(newPath);
                }
                else
                {
                    // Real paths are still used for reading children and for the property
                    // generators; only the displayed category path is rewritten.
                    var pathToAddTo = HackPath(path);
                    foreach (var node in children)
                    {
                        if (node is ContextCategoryNode)
                        {
                            this.EnsureGenericCategory(pathToAddTo.Concat(new[] { node.Name }).ToArray(), ((ContextCategoryNode)node).Index);
                            queue.Enqueue(path.Concat(new[] { node.Name }).ToArray());
                        }
                        else if (node is ContextPropertyNode)
                        {
                            // Index 0 is used when the category for a property has not been
                            // created yet by its own category node.
                            var parent = this.EnsureGenericCategory(pathToAddTo, 0);
                            parent.AddGenerator(new WrapperPropertyGenerator(this.context, path.Concat(new[] { node.Name }).ToArray(), (ContextPropertyNode)node, null));
                        }
                    }
                }
            }

            this.context.NodeChanged += this.OnContextNodeChanged;
        }

        /// <summary>
        /// Rewrites a real path to its displayed path using the first override whose real path is a
        /// prefix. Example: override (["Root","A"], ["Root"]) turns ["Root","A","C"] into
        /// ["Root","C"]. Paths that match no override come back unchanged.
        /// </summary>
        private string[] HackPath(string[] path)
        {
            foreach (var o in this.pathOverrides)
            {
                if (path.StartsWith(o.Item1))
                {
                    // New length is the displayed prefix length plus the suffix left after the
                    // real prefix: 1 + (3 - 2) = 2 in the example above.
                    var newPath = new string[o.Item2.Length + (path.Length - o.Item1.Length)];
                    Array.Copy(o.Item2, 0, newPath, 0, o.Item2.Length);
                    Array.Copy(path, o.Item1.Length, newPath, o.Item2.Length, newPath.Length - o.Item2.Length);
                    return newPath;
                }
            }
            return path;

        }

        protected virtual void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Ignores events from any provider except the one this generator was built from.
            if (sender != this.context) return;
            if (args.EventType == ContextProviderEventType.Update)
            {
                var path = args.Path;
                // When the event path ends with the node's own name it is trimmed to the parent
                // path, so the node name is appended exactly once below.
                if (path != null && path.Length > 0 && path[path.Length - 1] == args.Node.Name)
                    path = path.Take(path.Length - 1).ToArray();

                path = HackPath(path);
                if (args.Node is ContextCategoryNode)
                {
                    this.EnsureGenericCategory(path.Concat(new[] { args.Node.Name }).ToArray(), ((ContextCategoryNode)args.Node).Index);
                }
                else if (args.Node is ContextPropertyNode)
                {
                    var parent = this.EnsureGenericCategory(path, 0);
                    // The property generator keeps the untrimmed, unrewritten args.Path because it
                    // reads and writes values on the real provider.
                    parent.AddGenerator(new WrapperPropertyGenerator(this.context, args.Path, (ContextPropertyNode)args.Node, null));
                }
            }
            else if (args.EventType == ContextProviderEventType.Delete)
            {
                var path = args.Path;
                path = HackPath(path);
                this.RemoveGenerator(path);
            }
        }
    }
}
