/*
 * Builds a category tree that shows only the properties which every registered provider exposes,
 * which support multi-edit, and which have matching editor configuration. Providers are registered
 * with AddProvider before Initialize runs. Initialize then feeds each provider's enumerated
 * properties through AddProperty, and NodeChanged events keep the tree current afterwards. The
 * properties dictionary keeps one IntersectionPropertyInfo per dotted path, and its wrapper
 * generator is attached while the info is valid and detached when it is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class IntersectionRootCategoryGenerator : GenericCategoryGenerator
	{
		#region Fields
		/// <summary>
		/// Set by Initialize. After that point AddProvider throws.
		/// </summary>
		private bool initialized;
		private bool createInfoNode;

		private List<IContextProvider> providers = new List<IContextProvider>();
		private Object initializeLock = new Object();
		private Dictionary<string, IntersectionPropertyInfo> properties = new Dictionary<string, IntersectionPropertyInfo>();
		#endregion


		#region Constructors
		public IntersectionRootCategoryGenerator(bool createInfoNode = false)
			: base(String.Empty)
		{
			this.createInfoNode = createInfoNode;
		}
		#endregion


		#region Properties
		internal IContextProvider[] Providers { get { return providers.ToArray(); } }
		#endregion


		#region Methods
		internal void AddProvider(String name, IContextProvider provider)
		{
			lock (initializeLock)
			{
				if (initialized)
				{
					throw new NotSupportedException("You can't add new providers after context provider was initialized.");
				}

				// The label uses the count before the provider is added, so the first provider is
				// shown as "Provider 0".
				if (createInfoNode)
				{
					// Add provider info node
					EnsureGenericCategory(new[] { "[Context Information]" }, -420).AddGenerator(new JustInfoProperty(String.Format("Provider {0}", providers.Count), name));
				}

				// Subscribe to events
				provider.NodeChanged += OnProviderNodeChanged;

				// Save for initialization process
				providers.Add(provider);
			}
		}

		private void OnProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			// Category node events are ignored, because categories are created from the property
			// paths.
			if (args.Node is ContextPropertyNode)
			{
				ContextPropertyNode property = (ContextPropertyNode)args.Node;
				
				if (args.EventType == ContextProviderEventType.Add)
				{
					// Add property to category
					AddProperty(sender, args.Path, property);
				}
				else if (args.EventType == ContextProviderEventType.Delete)
				{
					// Delete from category
					RemoveProperty(sender, args.Path);
				}
				else
				{
					// Update
					IGenerator generator = this.Navigate(args.Path, false);
					if (generator != null)
					{
						OnStructureChanged(new CategoryGeneratorEventArgs(generator, ContextProviderEventType.Update));
					}
				}
			}
		}

		internal void Initialize()
		{
			lock (initializeLock)
			{
				// With no providers, or on a repeated call, nothing is enumerated.
				if (providers == null || providers.Count == 0 || initialized) { return; }

				foreach (IContextProvider provider in providers)
				{
					var properties = provider.EnumerateProperties(null);
					foreach (var property in properties) { AddProperty(provider, property.Item1, property.Item2); }
				}

				initialized = true;
			}
		}

		private void AddProperty(IContextProvider provider, string[] path, ContextPropertyNode property)
		{
			// Short-hand property check
			if (!property.SupportsMultiEdit || !IntersectionContextProvider.IsEditorAllowed(property.MvcEditorName)) { return; }

			// Get property info
			var key = String.Join(".", path);
			if (!properties.ContainsKey(key)) { properties.Add(key, new IntersectionPropertyInfo(path)); }
			IntersectionPropertyInfo propertyInfo = properties[key];

			// Add wrapper property to node list
			propertyInfo.AddProperty(provider.ContextID, property);

			// Validate
			IDictionary<string, IContextProvider> providersById = providers.ToDictionary(p => p.ContextID);
			var isValid = propertyInfo.IsValid(providersById, providers.Count);
			if (propertyInfo.Generator == null && isValid)
			{
				// Add property to category
				var category = EnsureGenericCategory(propertyInfo.Category, 0);
				category.AddGenerator(propertyInfo.Generator = new WrapperMultiPropertyGenerator(this, propertyInfo));
			}
			else if (propertyInfo.Generator != null && !isValid)
			{
				// Remove property
				if (propertyInfo.Generator.Parent is GenericCategoryGenerator)
				{
					((GenericCategoryGenerator)propertyInfo.Generator.Parent).RemoveGenerator(propertyInfo.Generator);
					propertyInfo.Generator = null;
				}
			}
		}

		private void RemoveProperty(IContextProvider provider, string[] path)
		{
			string key = String.Join(".", path);
			// Paths that were never tracked are ignored.
			if (!properties.ContainsKey(key)) { return; }
			IntersectionPropertyInfo propertyInfo = properties[key];

			// Remove wrapper property
			propertyInfo.RemoveProperty(provider.ContextID);

			// Validate
			if (propertyInfo.Generator != null)
			{
				IDictionary<string, IContextProvider> providersById = providers.ToDictionary(p => p.ContextID);
				if (!propertyInfo.IsValid(providersById, providers.Count))
				{
					// Remove property
					if (propertyInfo.Generator.Parent is GenericCategoryGenerator)
					{
						((GenericCategoryGenerator)propertyInfo.Generator.Parent).RemoveGenerator(propertyInfo.Generator);
						propertyInfo.Generator = null;
					}
				}
			}
		}
		#endregion
	}
}
