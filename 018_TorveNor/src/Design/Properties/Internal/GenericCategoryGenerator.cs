/*
 * A category generator that creates its subtree of categories on demand from string paths.
 * EnsureGenericCategory walks or builds the chain of child categories for a path and applies a
 * sort key and node settings to the last one. The RemoveGenerator overloads detach a generator
 * from its parent, either directly or after navigating to it by path.
 */
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    public class GenericCategoryGenerator : CategoryGeneratorBase
    {
        public GenericCategoryGenerator(string label)
            : base(label)
        {
        }

        public virtual void AddGenerator(IGenerator generator)
        {
            this.Add(generator);
        }

        public virtual void RemoveGenerator(IGenerator generator)
        {
            this.Remove(generator);
        }

        /// <summary>
        /// Does nothing when the path does not resolve, or resolves to a generator whose parent is
        /// not a GenericCategoryGenerator.
        /// </summary>
        public void RemoveGenerator(string[] path)
        {
            var generator = this.Navigate(path, false);
            if (generator != null && generator.Parent != null && generator.Parent is GenericCategoryGenerator)
            {
                (generator.Parent as GenericCategoryGenerator).RemoveGenerator(generator);
            }
        }

        /// <summary>
        /// Sort key -1 means keep the current key. With SortKey 5, passing -1 leaves 5 and passing
        /// 3 sets 3; a category still at -1 takes any value. Every category created along the way
        /// gets the passed sort key. A node can turn the popup editor flag on but never off. If a
        /// child with the same label exists but is not a GenericCategoryGenerator, this throws.
        /// </summary>
        public GenericCategoryGenerator EnsureGenericCategory(string[] path, int sortKey = 0, ContextCategoryNode node = null)
        {
            if (path == null || path.Length == 0)
            {
                // Apply sort key when not overriding an existing sort key with -1
                if (this.SortKey == -1 || (this.SortKey != -1 && sortKey != -1))
                    this.SortKey = sortKey;

                if (node != null)
                {
                    this.IsInitiallyCollapsed = node.InitiallyCollapsed;
                    if (!this.IsPopupEditor) 
                    {
                        this.IsPopupEditor = node.UsePopupEditor;
                    }
                }

                return this;
            }

            var child = Children.FirstOrDefault(g => g.Label == path[0]);
            if (child == null)
            {
                var it = new GenericCategoryGenerator(path[0]);
                it.SortKey = sortKey;
                AddGenerator(it);

                return it.EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node);
            }

            if (child is GenericCategoryGenerator)
            {
                return (child as GenericCategoryGenerator).EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node);
            }

            throw new System.InvalidOperationException("Generator path conflict.");
        }
    }
}
