/*
 * Builds a category holding one DefinedDataPropertyGenerator per value, with sort keys 10, 20, 30
 * and so on in array order; a null or empty array throws.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Internal
{
	internal sealed class DefinedDataRootGenerator : GenericCategoryGenerator
	{
		public DefinedDataRootGenerator(string category, AbstractDefinedData[] values)
			: base(category)
		{
			if (values == null || values.Length==0)
				throw new ArgumentNullException(nameof(values));

			int sorts = 0;
			foreach (var def in values)
				AddGenerator(new DefinedDataPropertyGenerator(def, sorts+=10));
		}
	}
}
