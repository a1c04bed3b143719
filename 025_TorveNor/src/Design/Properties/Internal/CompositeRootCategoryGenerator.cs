/*
 * Keeps a root category whose children are named wrapper categories, one per registered context
 * provider, and lets callers add, look up and remove them by category name or by context ID. Each
 * wrapper is created with a single provider, so lookups return a wrapper's first provider.
 */
using System;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class CompositeRootCategoryGenerator : GenericCategoryGenerator
    {
        internal CompositeRootCategoryGenerator() : base(String.Empty)
        {
        }

        internal void AddProvider(string categoryName, IContextProvider provider)
        {
            if (String.IsNullOrEmpty(categoryName)) throw new ArgumentNullException("categoryName");
            if (provider == null) throw new ArgumentNullException("provider");

            // A name already in use is a no-op for the same provider and an error for any other
            // provider.
            var existing = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
            if (existing != null)
            {
                if (existing.Providers.Contains(provider)) return;
                throw new InvalidOperationException("Category name already exists.");
            }
            // A new wrapper sorts after every existing child: the first gets 100, and with
            // children keyed 100 and 101 the next gets 102.
            var ints = (this.Children ?? new IGenerator[0]).Select(g => g.SortKey).ToArray();
            this.AddGenerator(new WrapperRootCategoryGenerator(categoryName, new[] { provider })
            {
                SortKey = (ints == null || ints.Length == 0) ? 100 : (ints.Max() + 1)
            });
        }
        internal void RemoveProvider(string categoryName, EditCompleteType? completeType)
        {
            if (String.IsNullOrEmpty(categoryName)) throw new ArgumentNullException("categoryName");

            var generator = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == categoryName);
            if (generator == null) return;
            // When a completion type is given, open edit contexts are completed before the wrapper
            // leaves the tree; null skips that step.
            if (completeType != null) generator.CompleteAllSubContexts(completeType.Value);
            this.RemoveGenerator(generator);
        }
        internal void RemoveProviderById(string contextId, EditCompleteType? completeType)
        {
            // Every wrapper holding a provider with a matching ContextID is removed; the snapshot
            // keeps the removal from disturbing the enumeration.
            foreach (var generator in this.Children.OfType<WrapperRootCategoryGenerator>().Where(w => w.Providers.FirstOrDefault(p => p != null && p.ContextID == contextId) != null).ToArray())
            {
                if(generator == null) continue;
                if (completeType != null) generator.CompleteAllSubContexts(completeType.Value);
                this.RemoveGenerator(generator);
            }
        }

        internal IContextProvider GetProvider(string name)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("categoryName");
            var generator = this.Children.OfType<WrapperRootCategoryGenerator>().FirstOrDefault(c => c.Label == name);
            if (generator != null) return generator.Providers.FirstOrDefault();
            return null;
        }

        public IContextProvider[] Providers
        {
            get
            {
                // A wrapper with no provider contributes nothing.
                return this.Children.OfType<WrapperRootCategoryGenerator>().Select(g => g.Providers.FirstOrDefault()).Where(p => p != null).ToArray();
            }
        }
    }
}
