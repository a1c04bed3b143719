/*
 * Tracks one property path across several context providers: which providers, keyed by context ID,
 * currently supply a node for the path, and the generator shown for it, if any. IsValid decides
 * whether all providers share the path with matching editor configuration.
 */
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class IntersectionPropertyInfo
    {
        private string[] path;
        private Dictionary<string, ContextPropertyNode> properties;

        internal string[] Path { get { return path; } }
        /// <summary>
        /// The path without its last element, or empty for a single-element path.
        /// </summary>
        internal string[] Category { get { return path.Length > 1 ? path.Take(path.Length - 1).ToArray() : new string[0]; } }
        internal string Key { get { return string.Join(".", Path); } }
        internal Dictionary<string, ContextPropertyNode> Properties { get { return properties; } }
        internal IPropertyGenerator Generator { get; set; }

        internal IntersectionPropertyInfo(string[] path, Dictionary<string, ContextPropertyNode> properties)
        {
            this.path = path;
            this.properties = properties ?? new Dictionary<string, ContextPropertyNode>();
            this.Generator = null;
        }

        /// <summary>
        /// A second node from the same context ID replaces the first.
        /// </summary>
        internal void AddProperty(string contextId, ContextPropertyNode property)
        {
            properties[contextId] = property;
        }

        internal void RemoveProperty(string contextId)
        {
            if (properties.ContainsKey(contextId))
                properties.Remove(contextId);
        }

        /// <summary>
        /// Valid only when nodes came from exactly providersCount contexts and each provider's
        /// editor configuration at the path has the same keys and equal values as the first
        /// provider's. Every provider is compared against the first one only.
        /// </summary>
        internal bool IsValid(IDictionary<string, IContextProvider> providers, int providersCount)
        {
            // Do we have all the providers?
            if (properties.Count != providersCount)
                return false;

            var contextIds = providers.Keys.ToArray();
            var configuration = providers[contextIds[0]].GetEditorConfigurationValue(path);
            for (int i = 1; i < contextIds.Length; i++)
            {
                var conf = providers[contextIds[i]].GetEditorConfigurationValue(path);

                // Do they have the same keys?
                var keys = configuration.Keys.ToArray();
                if (!ArrayUtilities.AreArraysEqual(keys, conf.Keys.ToArray(), true))
                    return false;

                foreach (var key in keys)
                {
                    if (!ArrayUtilities.AreElementsEqual(configuration[key], conf[key], true))
                        return false;
                }
            }

            return true;
        }
    }
}
