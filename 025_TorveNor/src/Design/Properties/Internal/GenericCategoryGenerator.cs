using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This implementation of the category generator represents a generic
    /// container for other generators that used to represent various nodes
    /// in the object/interface model.
    /// 
    /// It could be used as an envelope of sorts to group related properties,
    /// for example isolate related files in a Panel.
    /// </summary>
    public class GenericCategoryGenerator : CategoryGeneratorBase
    {
        public GenericCategoryGenerator(string label) : base(label)
        {
        }

        #region Methods

        /// <summary>
        /// Add either another category or full fledged property generator
        /// to this generic category.
        /// </summary>
        public virtual void AddGenerator(IGenerator generator)
        {
            this.Add(generator);
        }

        /// <summary>
        /// Remove any generator from this generic category.
        /// </summary>
        public virtual void RemoveGenerator(IGenerator generator)
        {
            this.Remove(generator);
        }

        /// <summary>
        /// Remove a generator based of a full path.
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
        /// Ensure that this generic category has a subcategory tree of
        /// given path, created if needed. sortKey parameter will specify
        /// the sort key of the front most sub-category created by this method.
        /// </summary>
        public GenericCategoryGenerator EnsureGenericCategory(string[] path, int sortKey = 0, ContextCategoryNode node = null)
        {
            if (path == null || path.Length == 0)
            {
                // Sort key -1 means "leave unchanged" unless the current key is still -1, in which
                // case the new value is taken anyway.
                if (this.SortKey == -1 || (this.SortKey != -1 && sortKey != -1))
                    this.SortKey = sortKey;

                if (node != null)
                {
                    this.IsInitiallyCollapsed = node.InitiallyCollapsed;
                    // Once popup editing is turned on for a category, later nodes cannot turn it
                    // back off.
                    if(!this.IsPopupEditor)
                    {
                        this.IsPopupEditor = node.UsePopupEditor;
                    }
                }

                return this;
            }

            // Children must not be null here, unlike in the null-tolerant navigation helpers.
            var generator = this.Children.FirstOrDefault(g => g.Label == path[0]);
            if (generator == null)
            {
                var category = new GenericCategoryGenerator(path[0]) { SortKey = sortKey };
                this.AddGenerator(category);
                return category.EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node);
            }

            if (generator is GenericCategoryGenerator)
            {
                return (generator as GenericCategoryGenerator).EnsureGenericCategory(path.Skip(1).ToArray(), sortKey, node);
            }

            // Thrown when a path segment names a property rather than a category.
            throw new InvalidOperationException("Generator path conflict.");
        }

        #endregion
    }
}
