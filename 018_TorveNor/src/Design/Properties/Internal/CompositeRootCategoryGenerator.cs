/*
 * Root category that groups context providers under named wrapper categories, one wrapper per
 * category name. Providers are registered, looked up and removed by that name, or removed by the
 * ContextID of a provider they hold. Before a wrapper is removed, its open sub-contexts may be
 * completed with a given completion type.
 */
using System;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class CompositeRootCategoryGenerator : GenericCategoryGenerator
    {
        internal CompositeRootCategoryGenerator()
            : base(string.Empty)
        {
        }

        internal void AddProvider(string categoryName, IContextProvider provider)
        {
            if (string.IsNullOrEmpty(categoryName))
                throw new ArgumentNullException("categoryName");
            if (provider == null)
                throw new ArgumentNullException("provider");

            // A name can map to only one wrapper: registering the same provider again is ignored,
            // while a different provider under a taken name throws.
            WrapperRootCategoryGenerator provCategory = Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
            if (provCategory != null)
            {
                if (provCategory.Providers.Contains(provider))
                    return; // Already registered.
                else
                    throw new InvalidOperationException("Category name already exists.");
            }

            // New wrappers are placed after all existing children: with no children the key is
            // 100, and with keys 100 and 105 it is 106.
            int[] sortKeys = (Children ?? new IGenerator[0]).Select(g => g.SortKey).ToArray();

            AddGenerator(new WrapperRootCategoryGenerator(categoryName, new[] { provider })
            {
                SortKey = sortKeys == null || sortKeys.Length == 0 ? 100 : sortKeys.Max() + 1,
            });
        }

        /// <summary>
        /// A null completeType removes the wrapper without completing its contexts; an unknown name
        /// does nothing.
        /// </summary>
        internal void RemoveProvider(string categoryName, EditCompleteType? completeType)
        {
            if (string.IsNullOrEmpty(categoryName))
                throw new ArgumentNullException("categoryName");

            // Get the provider to remove.
            var provider = Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
            if (provider == null)
                return;

            // Cleanup contexts for provider.
            if (completeType != null)
                provider.CompleteAllSubContexts(completeType.Value);

            // Remove the provider.
            RemoveGenerator(provider);
        }

        internal void RemoveProviderById(string contextId, EditCompleteType? completeType)
        {
            // Matching wrappers are collected into an array first, because removing them while
            // enumerating Children could break the query. Every wrapper holding a provider with
            // that ContextID is removed, not just the first.
            foreach (WrapperRootCategoryGenerator provider in Children.OfType<WrapperRootCategoryGenerator>().Where(w => w.Providers.FirstOrDefault(p => p != null && p.ContextID == contextId) != null).ToArray())
            {
                if (provider == null)
                    continue;

                // Cleanup contexts for provider.
                if (completeType != null)
                    provider.CompleteAllSubContexts(completeType.Value);

                // Remove the provider.
                RemoveGenerator(provider);
            }
        }

        /// <summary>
        /// Returns only the first provider of the named wrapper, or null when no wrapper has that
        /// label.
        /// </summary>
        internal IContextProvider GetProvider(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("categoryName");

            var provider = Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == name);
            if (provider != null)
                return provider.Providers.FirstOrDefault();
            else
                return null;
        }

        public IContextProvider[] Providers
        {
            // Takes the first provider from each wrapper and skips wrappers that have none.
            get { return Children.OfType<WrapperRootCategoryGenerator>().Select(g => g.Providers.FirstOrDefault()).Where(p => p != null).ToArray(); }
        }
    }
}
