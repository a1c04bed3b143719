/*
 * Builds the category tree of property generators for one DynamicObject and acts as the store they
 * read and write. At construction, each property description of the object's defined type that has
 * a name and type is sorted by name, ignoring case, and placed under its category path, or under a
 * "[Dynamic Data]" category when it has none; sort keys follow that order. GetValue and SetValue
 * find the object's DataPair entries by exact name, appending a new pair for a missing name.
 * UpdateValues pushes incoming pairs back through the matching property generators so their
 * conversions and change events apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DynamicObjectRootCategoryGenerator : GenericCategoryGenerator
    {
        /// <summary>
        /// Set only by the public constructor; once set, Target follows the provider's current
        /// target instead of the object captured at construction.
        /// </summary>
        internal DynamicObjectContextProvider provider;
        private DynamicObject target;
        /// <summary>
        /// Looked up by context ID in OnChildProviderAfterEditComplete to find which property an
        /// edited reflection provider belongs to.
        /// </summary>
        private Dictionary<string, DataDescription> nativeProviders;

        /// <summary>
        /// Chains to the private constructor with the provider's target, so the tree is built
        /// before provider is assigned and Target returns the captured object while generators read
        /// their initial values.
        /// </summary>
        public DynamicObjectRootCategoryGenerator(DynamicObjectContextProvider provider) : this(String.Empty, provider.Target)
        {
            this.provider = provider;
        }
        private DynamicObjectRootCategoryGenerator(string label, DynamicObject target)
            : base(label)
        {
            // The target must exist and have a DecisionsDefinedType as its data type; anything
            // else throws.
            if (target == null || !(target.GetDataType(true) is DecisionsDefinedType))
                throw new InvalidOperationException("Dynamic object context provider must have a valid target.");
            this.target = target;

            this.nativeProviders = new Dictionary<string, DataDescription>();

            // Categories are cached by their path joined with '/', so {"A", "B"} becomes "A/B" and
            // each path is ensured only once.
            var categoryLookup = new Dictionary<string, GenericCategoryGenerator>();
            GenericCategoryGenerator dynamicDataRoot = this.EnsureGenericCategory(new string[] { "[Dynamic Data]" }, -1);
            var properties = SelveNo.GetProperties(target.GetDataType(true));
            if (properties != null && properties.Length > 0)
            {
                int sortKey = 0;
                // sortKey counts only the descriptions kept by the filter, in name order ignoring
                // case: names b, A, c get A=0, b=1, c=2.
                foreach (DataDescription p in properties.Where(d => d != null && !String.IsNullOrEmpty(d.Name) && d.Type != null).OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase))
                {
                    GenericCategoryGenerator category;
                    if (p.Categories == null || p.Categories.Length == 0)
                        category = dynamicDataRoot;
                    else
                    {
                        string catKey = String.Join("/", p.Categories);
                        if (categoryLookup.ContainsKey(catKey))
                            category = categoryLookup[catKey];
                        else
                        {
                            category = this.EnsureGenericCategory(p.Categories, 0);
                            categoryLookup[catKey] = category;
                        }
                    }

                    string displayLabel = p.DisplayName ?? p.Name;
                    category.AddGenerator(new DynamicObjectPropertyGenerator(this, p, displayLabel) { SortKey = sortKey++ });
                }
            }
        }


        private void OnChildProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null) return;
            // Only saved edits from reflection providers registered in nativeProviders are written
            // back, under the registered property's name.
            if (sender is ReflectionContextProvider && this.nativeProviders.ContainsKey(sender.ContextID) && args.Result == EditCompleteType.Saved && this.Target != null)
            {
                DataDescription originalDescription = this.nativeProviders[sender.ContextID];

                object val = ((ReflectionContextProvider)sender).Target;
                this.SetValue(originalDescription.Name, val);
            }
        }

        internal DynamicObject Target
        {
            get
            {
                if (this.provider != null)
                    return this.provider.Target;
                else
                    return target;
            }
        }

        internal object GetValue(string propertyName)
        {
            DynamicObject dynamicObject = this.Target;
            if (dynamicObject == null) throw new InvalidOperationException("No target object found.");
            // A missing Data array counts as empty and a missing pair gives null, so an absent
            // property and a null value read the same.
            DataPair data = (dynamicObject.Data ?? new DataPair[0]).FirstOrDefault(p => p.Name == propertyName);
            if (data == null) return null;
            return data.OutputValue;
        }

        internal T GetValue<T>(string propertyName, bool force, DataDescription data) where T : class
        {
            T value = this.GetValue(propertyName) as T;
            if (value == null)
            {
                if (force && data != null)
                {
                    value = DataUtilities.CreateInstance(data.Type, data.IsList) as T;
                    this.SetValue(propertyName, value);
                }
            }
            return value;
        }

        internal void SetValue(string propertyName, object value)
        {
            DynamicObject dynamicObject = this.Target;
            if (dynamicObject == null) throw new InvalidOperationException("No target object found.");
            DataPair data = (dynamicObject.Data ?? new DataPair[0]).FirstOrDefault(p => p.Name == propertyName);
            // A new name is added by replacing the Data array with a copy one longer that ends
            // with the new pair.
            if (data == null)
            {
                data = new DataPair() { Name = propertyName };
                dynamicObject.Data = (dynamicObject.Data ?? new DataPair[0]).Concat(new DataPair[] { data }).ToArray();
            }
            data.OutputValue = value;
        }

        /// <summary>
        /// Skipped when no target was captured. Each pair goes through the first property generator
        /// with that data name found breadth-first, so its setter conversion and ValueChanged
        /// apply; pairs with no matching generator are ignored.
        /// </summary>
        public void UpdateValues(DataPair[] data)
        {
            if (target == null) 
                return;

            foreach (var pair in data)
            {
                var propGen = this.Descendants<DynamicObjectPropertyGenerator>().FirstOrDefault(g => g.Data.Name == pair.Name);
                if (propGen != null)
                    propGen.Value = pair.OutputValue;
            }
        }

        private static Log log = new Log("Utilities");

    }
}
