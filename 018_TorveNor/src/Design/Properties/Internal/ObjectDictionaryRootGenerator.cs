/*
 * Builds a property tree for a string-keyed dictionary: an unnamed root holding one "Values"
 * category, which holds one property generator per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace TorveNor.Design.Properties.Internal
{
	internal sealed class ObjectDictionaryRootGenerator : GenericCategoryGenerator
	{
		public ObjectDictionaryRootGenerator(IDictionary<string, object> values)
			:base(string.Empty)
		{
			if (values == null)
				throw new ArgumentNullException("values");

			this.AddGenerator(new ObjectDictionaryRootGenerator(values, true));
		}

		private ObjectDictionaryRootGenerator(IDictionary<string, object> values, bool isSecondLevel)
			: base("Values")
		{
			if (!isSecondLevel)
				throw new ArgumentException("Invalid value for this parameter.", "isSecondLevel");

			if (values == null)
				throw new ArgumentNullException("values");

			int currentSortKey = 0;
			// Keys are sorted before numbering, so sort keys follow that order; keys "b" and "a"
			// give "a" 0 and "b" 1.
			foreach (string key in values.Keys.OrderBy(x => x))
			{
				this.AddGenerator(new ObjectDictionaryPropertyGenerator(values, key, currentSortKey++));
			}
		}
	}
}
