/*
 * Builds a category tree that exposes only the properties every registered context provider has
 * with the same editor configuration. Providers are registered with AddProvider before Initialize,
 * which walks each provider's properties once and then blocks further registration. Each path is
 * tracked by an IntersectionPropertyInfo keyed by its dotted path. A WrapperMultiPropertyGenerator
 * is added to the tree when that info becomes valid and removed when it stops being valid.
 * NodeChanged events for property nodes keep the tree in step afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This generator acts as a root category generator for the intersection context provider.
    /// It collects the properties of several context providers and exposes only those
    /// that are present and editable in the same way in all of them.
    /// </summary>
    internal sealed class IntersectionRootCategoryGenerator : GenericCategoryGenerator
    {
        #region Constructors

        /// <summary>
        /// When createInfoNode is set, AddProvider also lists each provider's name in a read-only
        /// info category.
        /// </summary>
        public IntersectionRootCategoryGenerator(bool createInfoNode = false)
            : base(string.Empty)
        {
            this.createInfoNode = createInfoNode;
        }

        #endregion

        #region Properties

        internal IContextProvider[] Providers
        {
            get
            {
                return providers.ToArray();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add context provider to the internal list of providers.
        /// </summary>
        internal void AddProvider(string name, IContextProvider provider)
        {
            // The initialized check sits inside the same lock as Initialize, so a provider cannot
            // slip in while properties are being enumerated.
            lock (initializeLock)
            {
                if (this.initialized)
                    throw new NotSupportedException("You can't add new providers after context provider was initialized.");

                if(this.createInfoNode)
                {
                    // The info category is created on the first call and reused afterwards. Labels
                    // are numbered by the count before adding, so the first provider is "Provider
                    // 0".
                    var category = this.EnsureGenericCategory(new [] {"[Context Information]"}, -420);

                    category.AddGenerator(new JustInfoProperty(string.Format("Provider {0}", this.providers.Count), name));
                }

                provider.NodeChanged += this.OnProviderNodeChanged;
                this.providers.Add(provider);
            }
        }

        /// <summary>
        /// Handles update events on the context provider level (pass through).
        /// </summary>
        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Category node events are ignored. Any event type other than Add or Delete counts as
            // an update and raises OnStructureChanged for the generator at that path, if one
            // exists.
            if (args.Node is ContextPropertyNode)
            {
                var property = args.Node as ContextPropertyNode;

                if (args.EventType == ContextProviderEventType.Add)
                {
                    this.AddProperty(sender, args.Path, property);
                }
                else if (args.EventType == ContextProviderEventType.Delete)
                {
                    this.RemoveProperty(sender, args.Path);
                }
                else
                {
                    var generator = this.Navigate(args.Path, false);
                    if (generator != null)
                        this.OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update));
                }
            }
        }

        /// <summary>
        /// Enumerate over each one of the providers and create intersection properties via EnumerateProperties.
        /// </summary>
        internal void Initialize()
        {
            lock (initializeLock)
            {
                // With no providers, or once initialized, this returns at once, so a second call
                // adds nothing.
                if (this.providers == null || this.providers.Count == 0 || this.initialized)
                    return;

                // Properties found by EnumerateProperties go through the same AddProperty used for
                // Add events.
                foreach (var provider in this.providers)
                        foreach (var property in provider.EnumerateProperties())
                            this.AddProperty(provider, property.Item1, property.Item2);

                this.initialized = true;
            }
        }

        #endregion

        #region Private methods

        private void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode property)
        {
            // Properties without multi-edit support, or whose editor IntersectionContextProvider
            // does not allow, are never tracked.
            if ((!property.SupportsMultiEdit) || (!IntersectionContextProvider.IsEditorAllowed(property.MvcEditorName)))
                return;

            var key = string.Join(".", path);

            if (!this.properties.ContainsKey(key))
                this.properties.Add(key, new IntersectionPropertyInfo(path));

            var intersectionProperty = this.properties[key];
            intersectionProperty.AddProperty(provider.ContextID, property);

            // Rebuilt on each call; ToDictionary throws if two providers share a context ID.
            var dict = this.providers.ToDictionary(p => p.ContextID);
            var isValid = intersectionProperty.IsValid(dict, this.providers.Count);

            // Example with three providers: the generator appears only once the third node is
            // added and configurations match. If a later add makes the info invalid, the generator
            // is detached and cleared.
            if (intersectionProperty.Generator == null & isValid)
            {
                var category = this.EnsureGenericCategory(intersectionProperty.Category);
                category.AddGenerator(intersectionProperty.Generator = new WrapperMultiPropertyGenerator(this, intersectionProperty));
            }
            else if (intersectionProperty.Generator != null && !isValid && intersectionProperty.Generator.Parent is GenericCategoryGenerator)
            {
                (intersectionProperty.Generator.Parent as GenericCategoryGenerator).RemoveGenerator(intersectionProperty.Generator);
                intersectionProperty.Generator = null;
            }
        }

        /// <summary>
        /// Removing one provider's node drops the count below the provider count, so IsValid fails
        /// and a shown generator is detached. The info entry itself stays in the dictionary.
        /// </summary>
        private void RemoveProperty(IContextProvider provider, string[] path)
        {
            var key = string.Join(".", path);

            if (!this.properties.ContainsKey(key))
                return;

            var intersectionProperty = this.properties[key];
            intersectionProperty.RemoveProperty(provider.ContextID);

            if (intersectionProperty.Generator != null)
            {
                var dict = this.providers.ToDictionary(p => p.ContextID);
                if (!intersectionProperty.IsValid(dict, this.providers.Count) && intersectionProperty.Generator.Parent is GenericCategoryGenerator)
                {
                    (intersectionProperty.Generator.Parent as GenericCategoryGenerator).RemoveGenerator(intersectionProperty.Generator);
                    intersectionProperty.Generator = null;
                }
            }
        }

        #endregion

        #region Fields

        private bool createInfoNode;
        private List<IContextProvider> providers = new List<IContextProvider>();
        private object initializeLock = new object();
        private bool initialized = false;

        /// <summary>
        /// Entries are created on the first add of a path and never removed.
        /// </summary>
        private Dictionary<string, IntersectionPropertyInfo> properties = new Dictionary<string, IntersectionPropertyInfo>();

        #endregion
    }
}
