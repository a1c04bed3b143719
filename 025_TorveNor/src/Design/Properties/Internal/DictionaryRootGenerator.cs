/*
 * Builds a two-level property tree for a string dictionary. The public constructor creates an
 * unlabelled root that holds a single "Values" category. The private constructor fills that
 * category with one DictionaryPropertyGenerator per key, in key order, and all of them share the
 * caller's dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DictionaryRootGenerator : GenericCategoryGenerator
    {
        public DictionaryRootGenerator(IDictionary<string, string> values)
            : base(string.Empty)
        {
            if (values == null)
                throw new ArgumentNullException("values");

            this.AddGenerator(new DictionaryRootGenerator(values, true));
        }

        private DictionaryRootGenerator(IDictionary<string, string> values, bool isSecondLevel) : base("Values")
        {
            // Only true is accepted, so the private overload can build nothing but the inner
            // category.
            if (!isSecondLevel)
                throw new ArgumentException("Invalid value for this parameter.", "isSecondLevel");
            if (values == null)
                throw new ArgumentNullException("values");

            int sortKey = 0;
            // Keys are sorted with the default string ordering. For keys "b" and "a", "a" gets
            // sort key 0 and "b" gets sort key 1.
            foreach (string key in values.Keys.OrderBy(x => x))
            {
                this.AddGenerator(new DictionaryPropertyGenerator(values, key, sortKey++));
            }
        }
    }
}
