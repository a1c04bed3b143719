/*
 * Base for merge-data loaders that turns DataDescription arrays from a subclass's
 * LoadDataDescriptions into name lists for LoadData. On the first request for a path, LoadData
 * filters the descriptions by type when RestrictTypes is set, drops hidden entries, sorts them and
 * caches the names per path. GetLabel resolves a dotted path by splitting off its last segment and
 * reading the display name of the matching description. Clone creates a fresh instance of the
 * concrete type with the same type restriction settings.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// An abstract IMergeDataLoader that implements IMergeDataLoader.LoadData using LoadDataDescriptions
    /// </summary>
    public abstract class AbstractDataDescriptionsLoader : IMergeDataLoader
    {
        /// <summary>
        /// Held by LoadData around the whole look-up, load and store sequence.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Path to the ordered, filtered field names; an entry is added on the first LoadData for a
        /// path and kept until ClearCache.
        /// </summary>
        private Dictionary<string, string[]> dataCache = new Dictionary<string, string[]>();

        private bool restrictTypes;
        private string[] allowedTypes;

        public abstract bool IsLoadingAsync { get; }

        /// <summary>
        /// returns the data descriptions available at the supplied path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public abstract DataDescription[] LoadDataDescriptions(string path);


        public string[] AllowedTypes
        {
            get { return allowedTypes; }
            set { allowedTypes = value; }
        }

        public bool RestrictTypes
        {
            get { return restrictTypes; }
            set { restrictTypes = value; }
        }

        /// <summary>
        /// Returns valid data paths in the order specified by the data.  If RestrictTypes is set, it only returns paths whose types are allowed.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string[] LoadData(string path)
        {
            // Locking the whole miss path means concurrent first calls for one path reach
            // LoadDataDescriptions only once.
            lock (lockObj)
            {
                string[] data;
                // On a hit every caller gets the same array instance that was stored on the first
                // load.
                if (!dataCache.TryGetValue(path, out data))
                {
                    DataDescription[] dataDescriptions = LoadDataDescriptions(path);
                    // A null or empty path counts as the root level, and that only changes the
                    // sort order.
                    dataDescriptions = SortAndRestrictData(dataDescriptions, String.IsNullOrEmpty(path));
                    data = dataDescriptions.Select(dd => dd.Name).ToArray();
                    dataCache[path] = data;
                }
                return data;
            }
        }

        private DataDescription[] SortAndRestrictData(DataDescription[] dataDescriptions, bool isRoot)
        {
            // The type filter compares the full name of each description's native type, so it
            // needs a non-empty input and RestrictTypes set.
            if (RestrictTypes && !ArrayUtilities.IsEmpty(dataDescriptions))
                dataDescriptions = dataDescriptions.Where(def => IsTypeAllowed(def.Type.GetNativeType().FullName)).ToArray();

            // Root entries sort by DisplayName and fall back to Name when it is null. For example,
            // {Name "b"} and {Name "x", DisplayName "a"} come out as x, b. Deeper levels keep the
            // SortIndex order.
            if (isRoot)
                return dataDescriptions.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.DisplayName ?? dd.Name).ToArray();
            else
                return dataDescriptions.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.SortIndex).ToArray();
        }

        /// <summary>
        /// Returns a label (display name) if provided, or null.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public virtual string GetLabel(string path)
        {
            string label = null;
            DataDescription dataDescription = TryToFindDataDescriptionByPath(path);
            if (dataDescription != null && !string.IsNullOrWhiteSpace(dataDescription.DisplayName))
                label = dataDescription.DisplayName;

            return label;
        }

        /// <summary>
        /// Splits at the last period, so "Order.Customer.City" looks up field "City" under category
        /// "Order.Customer". A path without a period is searched at the root. This calls
        /// LoadDataDescriptions directly, so it uses neither the cache nor the type filter.
        /// </summary>
        private DataDescription TryToFindDataDescriptionByPath(string path)
        {
            string categoryName;
            string fieldName;
            DataDescription dataDescription = null;

            if (TextMergeVariableTreeHelper.TryToGetCategoryAndField(path, out categoryName, out fieldName))
            {
                DataDescription[] dds = LoadDataDescriptions(categoryName);
                if (!ArrayUtilities.IsEmpty(dds))
                    dataDescription = dds.FirstOrDefault(dd => dd.Name == fieldName && !dd.IsHiddenForMerge);
            }
            else
            {
                dataDescription = LoadDataDescriptions(string.Empty).FirstOrDefault(dd => dd.Name == path && !dd.IsHiddenForMerge);
            }

            return dataDescription;
        }

        protected bool IsTypeAllowed(string typeName)
        {
            // A null or empty AllowedTypes list lets every type through, even when RestrictTypes
            // is set.
            if (!RestrictTypes || ArrayUtilities.IsEmpty(AllowedTypes)) return true;

            // Exact, case-sensitive match against full type names such as "System.String".
            return AllowedTypes.Contains(typeName);
        }

        public void ClearCache()
        {
            dataCache.Clear();
        }

        public AbstractDataDescriptionsLoader Clone()
        {
            // This needs a public parameterless constructor on the concrete type;
            // Activator.CreateInstance throws otherwise.
            AbstractDataDescriptionsLoader cloneLoader = Activator.CreateInstance(GetType()) as AbstractDataDescriptionsLoader;

            if (cloneLoader != null)
            {
                // The clone starts with an empty cache and shares the same AllowedTypes array
                // reference.
                cloneLoader.RestrictTypes = RestrictTypes;
                cloneLoader.AllowedTypes = AllowedTypes;

                return cloneLoader;
            }

            return null;
        }
    }
}
