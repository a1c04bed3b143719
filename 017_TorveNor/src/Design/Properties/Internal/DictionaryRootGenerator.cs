/*
 * Builds an empty-labelled root holding one "Values" sub-category, which gets one
 * DictionaryPropertyGenerator per key in sorted key order with sort keys 0, 1, 2 and so on; a null
 * dictionary throws.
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
				throw new ArgumentNullException(nameof(values));
			this.AddGenerator(new DictionaryRootGenerator(values, true));
		}
        /// <summary>
        /// The "Values" sub-category; passing false for isSecondLevel throws.
        /// </summary>
        private DictionaryRootGenerator(IDictionary<string, string> values, bool isSecondLevel)
            : base("Values")
		{
			if (!isSecondLevel)
				throw new System.ArgumentException("Invalid value for this parameter.", nameof(isSecondLevel));
			if (values == null)
				throw new ArgumentNullException(nameof(values));
			int sorts = 0;
            foreach (string key in values.Keys.OrderBy(x => x))
                this.AddGenerator(new DictionaryPropertyGenerator(values, key, sorts++));
		}
	}
}
