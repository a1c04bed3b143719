/*
 * Builds a category holding one property generator per defined data value, with sort keys 10, 20,
 * 30 and onward in input order; a null or empty array is rejected.
 */
using System;

namespace TorveNor.Design.Properties.Internal
{
    internal sealed class DefinedDataRootGenerator : GenericCategoryGenerator
    {
        public DefinedDataRootGenerator(string category, AbstractDefinedData[] values)
            : base(category)
        {
            if(values == null || values.Length == 0) throw new ArgumentNullException("values");
            int key = 0;
            foreach(var val in values)
            {
                this.AddGenerator(new DefinedDataPropertyGenerator(val, key = key + 10));
            }
        }

    }
}
