/*
 * Tracks one property path across several providers, keyed by provider context id, and decides
 * whether that path can be shown as a single merged property. It is merged only when every
 * provider has the property and all of them return matching editor configuration for the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class IntersectionPropertyInfo
	{
		private string[] path;

		private Dictionary<string, ContextPropertyNode> properties;


		internal string[] Path { get { return this.path; } }
		internal string[] Category
		{
			get
			{
				// A path with one segment or none belongs to the root category.
				if (this.path.Length <= 1) { return new string[0]; }
				return this.path.Take(this.path.Length - 1).ToArray();
			}
		}
		/// <summary>
		/// Segments are joined with dots, so ["Layout","Width"] gives "Layout.Width".
		/// </summary>
		internal String Key { get { return String.Join(".", this.Path); } }
		internal Dictionary<string, ContextPropertyNode> Properties { get { return this.properties; } }
		internal IPropertyGenerator Generator { get; set; }


		internal IntersectionPropertyInfo(String[] path, Dictionary<string, ContextPropertyNode> properties = null)
		{
			this.path = path;
			this.properties = properties ?? new Dictionary<string, ContextPropertyNode>();

			this.Generator = null;
		}

		internal void AddProperty(String contextId, ContextPropertyNode property)
		{
			// The indexer replaces any earlier entry for the same context id.
			this.properties[contextId] = property;
		}

		internal void RemoveProperty(String contextId)
		{
			if (this.properties.ContainsKey(contextId))
			{
				this.properties.Remove(contextId);
			}
		}

		/// <summary>
		/// Valid if property is present for each provider and all properties have identical configuration settings.
		/// </summary>
		internal bool IsValid(IDictionary<string, IContextProvider> providers, int providersCount)
		{
			// Is property present in all available providers?
			if (properties.Count != providersCount) { return false; }

			// Every other provider's configuration is compared against the first provider's, so at
			// least one provider is expected.
			string[] providerIds = providers.Keys.ToArray();
			var first = providers[providerIds[0]].GetEditorConfigurationValue(path);
			for (int i = 1; i < providerIds.Length; i++)
			{
				var other = providers[providerIds[i]].GetEditorConfigurationValue(path);

				// Are keys identical
				if (!first.Keys.ToArray().AreArraysEqual(other.Keys.ToArray(), true)) { return false; }

				// Are values inside identical
				foreach (var key in first.Keys)
				{
					// The key sets are known to be equal at this point, so the lookup in other
					// finds each key.
					if (!first[key].AreElementsEqual(other[key], true)) { return false; }
				}
			}

			return true;
		}
	}
}
