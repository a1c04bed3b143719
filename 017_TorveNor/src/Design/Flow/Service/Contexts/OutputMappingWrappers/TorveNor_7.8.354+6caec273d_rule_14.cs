/*
 * Adds a "Last Item" child category under an output mapping category whose data is a list, and
 * writes that child's mapping back to the parent. CreateGenerators builds the child from a
 * non-list clone of the parent's data and seeds it with parent.ArrayLastMapping. UpdateMapping
 * later stores the final mapping of the first OutputMappingCategory among the generators in that
 * same property.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal static class OutputLastArrayItemProperty
    {
        internal static void CreateGenerators(OutputMappingCategory parent)
        {
            // Verify that the parent is a list.
            DataDescription dataDescription = parent.Data;
            // Only list data has a last item, so for non-list data no child is added.
            if(!dataDescription.IsList)
            {
                return;
            }

            // Clone the type and modify it so that it is a single item.
            dataDescription = dataDescription.CloneData();
            dataDescription.Name = "Last Item";
            dataDescription.IsList = false;
            parent.AddGenerator(new OutputMappingCategory(parent, dataDescription, parent.ArrayLastMapping) { OwnerMappingType = "Array - Last Item", SortKey = 200 });
        }

        internal static void UpdateMapping(OutputMappingCategory parent, IGenerator[] generators)
        {
            // A null array is treated as empty, and with no OutputMappingCategory present the
            // mapping is set to null.
            OutputMappingCategory first = (generators ?? new IGenerator[0]).OfType<OutputMappingCategory>().FirstOrDefault();
            parent.ArrayLastMapping = first == null ? null : first.GetFinalMapping();
        }
    }
}
