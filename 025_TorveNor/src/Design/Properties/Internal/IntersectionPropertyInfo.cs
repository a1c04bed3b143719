/*
 * Tracks one property path across several context providers for the intersection root generator.
 * Each provider's property node is stored under its context ID. IsValid decides whether every
 * provider has the path with the same editor configuration. Category and Key derive the parent
 * path and the dotted lookup key, and Generator holds the multi-property generator while one is
 * shown.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Simple container class used for multi-edition (<see cref="IntersectionRootCategoryGenerator" />).
    /// </summary>
    internal sealed class IntersectionPropertyInfo
    {
        #region Constructors

        internal IntersectionPropertyInfo(string[] path, Dictionary<string, ContextPropertyNode> properties = null)
        {
            this.path = path;
            // A null dictionary becomes an empty one, so AddProperty and RemoveProperty need no
            // null check.
            this.properties = properties ?? new Dictionary<string, ContextPropertyNode>();
            this.Generator = null;
        }

        #endregion

        #region Properties

        internal string[] Path
        {
            get
            {
                return this.path;
            }
        }

        internal string[] Category
        {
            get
            {
                // Drops the last label: {"A","B","C"} gives {"A","B"}. A one-label path gives an
                // empty array, which EnsureGenericCategory resolves to the root itself.
                return (this.path.Length > 1) ? this.path.Take(this.path.Length - 1).ToArray() : new string[0];
            }
        }

        internal string Key
        {
            get
            {
                return string.Join(".", this.Path);
            }
        }

        internal Dictionary<string, ContextPropertyNode> Properties
        {
            get
            {
                return this.properties;
            }
        }

        internal IPropertyGenerator Generator { get; set; }

        #endregion

        #region Methods

        internal void AddProperty(string contextId, ContextPropertyNode property)
        {
            // Indexer assignment replaces a node already stored for the same context ID instead of
            // throwing on the duplicate.
            this.properties[contextId] = property;
        }

        internal void RemoveProperty(string contextId)
        {
            if (this.properties.ContainsKey(contextId))
                this.properties.Remove(contextId);
        }

        /// <summary>
        /// Valid only when every provider contributed a node. The first provider's editor
        /// configuration is then the reference, and each other provider must have the same keys
        /// with equal values.
        /// </summary>
        internal bool IsValid(IDictionary<string, IContextProvider> providers, int providersCount)
        {
            if (this.properties.Count != providersCount)
                return false;

            var providerIds = providers.Keys.ToArray();

            var information = providers[providerIds[0]].GetEditorConfigurationValue(this.path);

            for (var i = 1; i < providerIds.Length; i++)
            {
                var dict = providers[providerIds[i]].GetEditorConfigurationValue(this.path);

                if (!ArrayUtilities.AreArraysEqual(information.Keys.ToArray(), dict.Keys.ToArray(), true))
                    return false;

                foreach (var key in information.Keys)
                    if (!ArrayUtilities.AreElementsEqual(information[key], dict[key], true))
                        return false;
            }

            return true;
        }

        #endregion

        #region Fields

        private string[] path;
        private Dictionary<string, ContextPropertyNode> properties;

        #endregion
    }
}
