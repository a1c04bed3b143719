/*
 * Supplies the child editors and the save step for the "Expose Properties" mapping type.
 * CreateGenerators adds one nested OutputMappingCategory for each readable sub-element of the
 * parent's data. It seeds each one with the saved sub-mapping of the same name, or with a new
 * Ignore mapping. UpdateMapping gathers the final mapping of each such child back into the
 * parent's ExposedData.
 */
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping.OutputImpl;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    internal static class OutputObjectBuilder
    {
        internal static void CreateGenerators(OutputMappingCategory parent)
        {
            var data = parent.Data;
            if (!data.HasReadableSubElements)
            {
                return;
            }
            var properties = DataUtilities.GetDataDescriptions(data, DataDescriptionType.Read, true, -1);
            if (properties == null || properties.Length == 0)
            {
                return;
            }
            var exposedProperties = parent.ExposedData ?? new IOutputMapping[0];
            if (properties == null || properties.Length == 0)
            {
                return;
            }

            for (int i = 0; i < properties.Length; i++)
            {
                var currentData = properties[i];
                if (currentData == null)
                {
                    continue;
                }

                // Saved sub-mappings are matched to properties by OutputDataName, and the first
                // match is used.
                var map = exposedProperties.FirstOrDefault(m => m != null && m.OutputDataName == currentData.Name);

                if (map == null)
                {
                    // Create a default if it doesn't exist.
                    map = new IgnoreOutputMapping()
                    {
                        OutputScenarioName = string.Empty,
                        OutputDataName = currentData.Name,
                    };
                }
                // SortKey keeps the property order, so the third property gets 202. The
                // OwnerMappingType tag lets GetFinalMapping hand these children to UpdateMapping.
                parent.AddGenerator(new OutputMappingCategory(parent, currentData, map)
                {
                    OwnerMappingType = "Expose Properties",
                    SortKey = 200 + i,
                });
            }
        }

        internal static void UpdateMapping(OutputMappingCategory parent, IGenerator[] generators)
        {
            // A null generator array is treated as empty, and generators that are not
            // OutputMappingCategory are skipped.
            parent.ExposedData = (generators ?? new IGenerator[0]).OfType<OutputMappingCategory>().Select(c => c.GetFinalMapping()).ToArray();
        }
    }
}
