/*
 * Builds the category tree for a DynamicObject's properties and reads and writes their values by
 * name. The constructor takes the property descriptions of the target's data type, drops those
 * without a name or type, and sorts the rest by name, ignoring case. Each property goes into the
 * category path it declares, or into the "[Dynamic Data]" category when it declares none. GetValue
 * and SetValue look up the DataPair with that name in the object's Data array. SetValue appends a
 * new pair when none exists. Target prefers the provider's current target over the object given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DynamicObjectRootCategoryGenerator : GenericCategoryGenerator
    {
        private DynamicObjectContextProvider provider;
        private DynamicObject target;

        private Dictionary<string, DataDescription> nativeProviders = null;
        
        /// <summary>
        /// The provider must be non-null, because its Target is read before this body runs.
        /// </summary>
        public DynamicObjectRootCategoryGenerator(DynamicObjectContextProvider provider)
            : this(string.Empty, provider.Target)
        {
            this.provider = provider;
        }


        private DynamicObjectRootCategoryGenerator(string label, DynamicObject target)
            : base(label)
        {
            // Only objects whose data type is a DecisionsDefinedType are accepted.
            if (target == null || !(target.GetDataType(true) is DecisionsDefinedType))
                throw new InvalidOperationException("Dynamic object context provider must have a valid target.");
            this.target = target;
            nativeProviders = new Dictionary<string, DataDescription>();

            // Build categories...
            Dictionary<string, GenericCategoryGenerator> categoryGenerators = new Dictionary<string, GenericCategoryGenerator>();

            // There is always the generic dynamic data category...
            GenericCategoryGenerator genericCategory = EnsureGenericCategory(new string[] { "[Dynamic Data]" }, -1, null);
            // The generic category is created before any property is placed, so it exists even
            // when the type has no properties.
            DataDescription[] properties = SelveNo.GetProperties(target.GetDataType(true));
            if (properties != null && properties.Length != 0)
            {
                int sortKey = 0;
                // The sort key runs across all categories in name order, ignoring case. For
                // example, "beta" and "Alpha" get 1 and 0.
                foreach (DataDescription prop in properties.Where(d => d != null && !string.IsNullOrEmpty(d.Name) && d.Type != null).OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase))
                {
                    // Find out which category to assign the property to...
                    GenericCategoryGenerator parentCategory;
                    if (prop.Categories == null || prop.Categories.Length == 0)
                        parentCategory = genericCategory;
                    else
                    {
                        // The joined path is the cache key, so ["A", "B"] becomes "A/B", and
                        // properties with the same path share one category.
                        string key = string.Join("/", prop.Categories);
                        if (categoryGenerators.ContainsKey(key))
                            parentCategory = categoryGenerators[key];
                        else
                        {
                            parentCategory = EnsureGenericCategory(prop.Categories, 0, null);
                            categoryGenerators[key] = parentCategory;
                        }
                    }

                    var label = prop.DisplayName ?? prop.Name;
                    
                    parentCategory.AddGenerator(new DynamicObjectPropertyGenerator(this, prop, label)
                    {
                        SortKey = sortKey++
                    });
                }
            }
        }

        private void OnChildProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender != null && sender is ReflectionContextProvider && this.nativeProviders.ContainsKey(sender.ContextID) && args.Result == EditCompleteType.Ok && this.Target != null)
            {
                DataDescription data = this.nativeProviders[sender.ContextID];
                object value = ((ReflectionContextProvider)sender).Target;

                this.SetValue(data.Name, value);
            }
        }

        internal DynamicObject Target
        {
            // When a provider exists, its current Target is used, so a target swapped on the
            // provider is picked up by later reads and writes.
            get { return provider == null ? target : provider.Target; }
        }

        internal object GetValue(string propertyName)
        {
            DynamicObject dynamicObject = this.Target;
            if (dynamicObject == null)
                throw new InvalidOperationException("No target object found.");

            // The first pair whose name matches exactly, case included, is used, and a null Data
            // array counts as empty. A missing pair returns null, the same as a stored null.
            var pair = (dynamicObject.Data ?? new ServiceLayer.Services.ContextData.DataPair[0]).FirstOrDefault(p => p.Name == propertyName);
            if (pair == null)
                return null;

            return pair.OutputValue;
        }
        internal T GetValue<T>(string propertyName, bool force, DataDescription data) where T : class
        {
            T result = this.GetValue(propertyName) as T;
            // A missing value, or a value that is not a T, is replaced with a fresh instance only
            // when force is true and data is given. Otherwise null is returned.
            if (result == null)
            {
                if (force && data != null)
                {
                    result = DataUtilities.CreateInstance(data.Type, data.IsList) as T;
                    this.SetValue(propertyName, result);
                }
            }
            return result;
        }
        internal void SetValue(string propertyName, object value)
        {
            DynamicObject dynamicObject = this.Target;
            if (dynamicObject == null)
                throw new InvalidOperationException("No target object found.");

            var pair = (dynamicObject.Data ?? new ServiceLayer.Services.ContextData.DataPair[0]).FirstOrDefault(p => p.Name == propertyName);
            // A missing pair is appended by building a new, longer array and assigning it to Data.
            // An existing pair is updated in place.
            if (pair == null)
            {
                pair = new ServiceLayer.Services.ContextData.DataPair() { Name = propertyName };
                dynamicObject.Data = (dynamicObject.Data ?? new ServiceLayer.Services.ContextData.DataPair[0]).Concat(new[] { pair }).ToArray();
            }

            pair.OutputValue = value;
        }

        public void UpdateValues(ServiceLayer.Services.ContextData.DataPair[] data)
        {
            if (target == null)
                return;
            // Each incoming pair is routed to the descendant generator with the same property
            // name, and its Value setter converts the value and raises ValueChanged. Names with no
            // generator are skipped.
            foreach (var pair in data)
            {
                var loopProvider = this.Descendants<DynamicObjectPropertyGenerator>().FirstOrDefault(g => g.Data.Name == pair.Name);
                if (loopProvider == null)
                {
                    continue;
                }
                loopProvider.Value = pair.OutputValue;
            }
        }

        private static Log log = new Log("Utilities");
    }
}
