/*
 * Turns a string dictionary into a two-level tree: an unlabelled root holding a single category
 * labelled "Values", with one string property per key. All property generators share the caller's
 * dictionary, so edits change it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DictionaryRootGenerator : GenericCategoryGenerator
    {
        public DictionaryRootGenerator(IDictionary<string, string> values)
            : base(string.Empty)
        {
            if (values == null)
                throw new ArgumentNullException("values");

            // The nested category is built through the private constructor, which takes the same
            // dictionary.
            AddGenerator(new DictionaryRootGenerator(values, true));
        }

        /// <summary>
        /// The flag only distinguishes this constructor's signature from the public one; any value
        /// other than true throws.
        /// </summary>
        private DictionaryRootGenerator(IDictionary<string, string> values, bool isSecondLevel)
            : base("Values")
        {
            if (!isSecondLevel)
                throw new ArgumentException("Invalid value for this parameter.", "isSecondLevel");
            if (values == null)
                throw new ArgumentNullException("values");

            int sortKey = 0;
            // Keys are ordered with the default string comparer and numbered from 0, so keys "b"
            // and "a" get sort keys a = 0 and b = 1.
            foreach (string key in values.Keys.OrderBy(x => x))
            {
                AddGenerator(new DictionaryPropertyGenerator(values, key, sortKey++));
            }
        }
    }
}
