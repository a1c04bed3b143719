/*
 * Base for context providers that edit a set of mappings through a generator tree. It requires a
 * non-null root category and leaves subclasses to expose the mappings built so far. Two private
 * helpers resolve a category from a path of labels and a property by its label within that
 * category.
 */
namespace TorveNor.Design.Flow.Service.Contexts
{
    using TorveNor.Design.Properties;

    using System;

    using TorveNor.Design.Properties.Internal;

    
    public abstract class MappingContextProviderBase<MappingType> : GeneratorBasedContextProvider
    {

        internal abstract MappingType[] NewMappings { get; }

        public MappingContextProviderBase(ICategoryGenerator rootGenerator)
        {
            if (rootGenerator == null)
            {
                throw new ArgumentNullException("rootGenerator");
            }

            this.RootGenerator = rootGenerator;
        }

        /// <summary>
        /// Matches each path element against the labels of child categories, level by level, and
        /// takes the first match. A null or empty path gives the root. For example, ["A","B"] finds
        /// child A of the root and then B under A. A missing label, or a level with no children,
        /// gives null.
        /// </summary>
        private ICategoryGenerator FindCategory(string[] propertyPath)
        {
            ICategoryGenerator category = this.RootGenerator;

            if (propertyPath == null)
            {
                return category;
            }

            for (int i = 0; i < propertyPath.Length; i++)
            {
                string categoryName = propertyPath[i];

                IGenerator[] children = category.Children;

                if (children == null || children.Length == 0)
                {
                    return null;
                }

                bool found = false;

                foreach (IGenerator child in children)
                {
                    if (child is ICategoryGenerator)
                    {
                        ICategoryGenerator childCategory = (ICategoryGenerator)child;
                        if (childCategory.Label == categoryName)
                        {
                            category = childCategory;
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    return null;
                }
            }

            return category;
        }

        /// <summary>
        /// Finds the category for the path, then its first property child with the given label.
        /// Returns null when either one is missing.
        /// </summary>
        private IPropertyGenerator FindProperty(string[] propertyPath, string propertyName)
        {
            ICategoryGenerator category = this.FindCategory(propertyPath);

            if (category == null)
            {
                return null;
            }

            IGenerator[] children = category.Children;


            if (children == null || children.Length == 0)
            {
                return null;
            }

            foreach (IGenerator child in children)
            {
                if (child is IPropertyGenerator)
                {
                    IPropertyGenerator childProperty = (IPropertyGenerator)child;
                    if (childProperty.Label == propertyName)
                    {
                        return childProperty;
                    }
                }
            }

            return null;
        }
    }
}
