/*
 * Builds a category with one property generator for each defined data item, in array order, with
 * sort keys 10, 20, 30 and so on.
 */
using System;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DefinedDataRootGenerator : GenericCategoryGenerator
    {
        public DefinedDataRootGenerator(string category, AbstractDefinedData[] values)
            : base(category)
        {
            // A null or empty array is rejected, so the category always has at least one property.
            if (values == null || values.Length == 0)
                throw new ArgumentNullException("values");

            int sortKey = 0;
            foreach (AbstractDefinedData item in values)
            {
                AddGenerator(new DefinedDataPropertyGenerator(item, sortKey += 10));
            }
        }
    }
}
