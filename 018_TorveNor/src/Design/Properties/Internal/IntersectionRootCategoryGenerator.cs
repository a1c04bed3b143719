/*
 * Shows only the properties that every registered context provider has, so they can be edited
 * together. Providers are added with AddProvider before Initialize, which loads every provider's
 * properties. Each property is grouped by its dotted path in an IntersectionPropertyInfo. A
 * WrapperMultiPropertyGenerator is placed in the tree once the path is valid across all providers,
 * and removed again when it stops being valid. NodeChanged events for property nodes keep the
 * grouping current after initialization.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class IntersectionRootCategoryGenerator : GenericCategoryGenerator
    {
        /// <summary>
        /// When set, each added provider also gets a read-only entry in a "[Context Information]"
        /// category. Its sort key of -420 sets it apart from the 0 used for property categories.
        /// </summary>
        private bool createInfoNode;
        private List<IContextProvider> providers = new List<IContextProvider>();
        private object initializeLock = new object();
        private bool initialized = false;

        private Dictionary<string, IntersectionPropertyInfo> properties = new Dictionary<string, IntersectionPropertyInfo>();

        public IntersectionRootCategoryGenerator(bool createInfoNode = false)
            : base(string.Empty)
        {
            this.createInfoNode = createInfoNode;
        }

        internal IContextProvider[] Providers
        {
            get { return providers.ToArray(); }
        }

        /// <summary>
        /// Providers are refused once Initialize has run, since the intersection is computed from
        /// the full set. The info entry is labelled with the provider's index, e.g. the first one
        /// added is "Provider 0".
        /// </summary>
        internal void AddProvider(string name, IContextProvider provider)
        {
            lock (initializeLock)
            {
                if (initialized)
                    throw new NotSupportedException("You can't add new providers after context provider was initialized.");

                if (createInfoNode)
                {
                    var categoryGen = EnsureGenericCategory(new string[] { "[Context Information]" }, -420);
                    categoryGen.AddGenerator(new JustInfoProperty(string.Format("Provider {0}", providers.Count), name));
                }

                provider.NodeChanged += OnProviderNodeChanged;

                providers.Add(provider);
            }
        }

        /// <summary>
        /// Only property nodes are handled; category events are ignored. Event types other than Add
        /// and Delete are treated as updates of an existing generator.
        /// </summary>
        private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (args.Node is ContextPropertyNode)
            {
                var propertyNode = args.Node as ContextPropertyNode;

                if (args.EventType == ContextProviderEventType.Add)
                {
                    AddProperty(sender, args.Path, propertyNode);
                }
                else if (args.EventType == ContextProviderEventType.Delete)
                {
                    RemoveProperty(sender, args.Path);
                }
                else
                {
                    var generator = this.Navigate(args.Path, false);
                    if (generator != null)
                        OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update));
                }
            }
        }

        /// <summary>
        /// Runs once, under the same lock as AddProvider. With no providers it returns without
        /// marking itself initialized, so providers can still be added.
        /// </summary>
        internal void Initialize()
        {
            lock (initializeLock)
            {
                if (this.providers == null || this.providers.Count == 0)
                    return;

                if (initialized)
                    return;

                foreach (var provider in this.providers)
                {
                    foreach (var pair in provider.EnumerateProperties())
                    {
                        AddProperty(provider, pair.Item1, pair.Item2);
                    }
                }

                initialized = true;
            }
        }

        /// <summary>
        /// Properties without multi-edit support, or whose editor IntersectionContextProvider does
        /// not allow, are skipped. Example with two providers: the first add leaves one node under
        /// the key, so IsValid fails; the second add makes two and, if the configurations match,
        /// creates the generator. ToDictionary throws if two providers share a ContextID.
        /// </summary>
        private void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode property)
        {
            if (!(property.SupportsMultiEdit && IntersectionContextProvider.IsEditorAllowed(property.MvcEditorName)))
                return;

            var key = string.Join(".", path);
            if (!properties.ContainsKey(key))
                properties.Add(key, new IntersectionPropertyInfo(path, null));

            var container = properties[key];
            container.AddProperty(provider.ContextID, property);

            var dict = providers.ToDictionary(p => p.ContextID);
            var valid = container.IsValid(dict, providers.Count);
            if (container.Generator == null && valid)
            {
                var category = EnsureGenericCategory(container.Category, 0);
                category.AddGenerator(container.Generator = new WrapperMultiPropertyGenerator(this, container));
            }
            else if (container.Generator != null && !valid && (container.Generator as IGenerator).Parent is GenericCategoryGenerator)
            {
                ((container.Generator as IGenerator).Parent as GenericCategoryGenerator).RemoveGenerator(container.Generator as IGenerator);
                container.Generator = null;
            }
        }

        /// <summary>
        /// Losing one provider's node drops the count below the provider count, so an existing
        /// generator is taken out of the tree. The IntersectionPropertyInfo stays in the
        /// dictionary, so a later Add can make it valid again.
        /// </summary>
        private void RemoveProperty(IContextProvider provider, string[] path)
        {
            var key = string.Join(".", path);
            if (!properties.ContainsKey(key))
                return;

            var container = properties[key];
            container.RemoveProperty(provider.ContextID);

            if (container.Generator != null)
            {
                var dict = providers.ToDictionary(p => p.ContextID);
                if (!container.IsValid(dict, providers.Count))
                {
                    if ((container.Generator as IGenerator).Parent is GenericCategoryGenerator)
                    {
                        ((container.Generator as IGenerator).Parent as GenericCategoryGenerator).RemoveGenerator(container.Generator as IGenerator);
                        container.Generator = null;
                    }
                }
            }
        }
    }
}
