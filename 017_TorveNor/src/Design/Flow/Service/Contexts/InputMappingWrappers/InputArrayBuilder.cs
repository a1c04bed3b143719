using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    /// <summary>
    /// Manages InputMappingCategory instances that represent array items in a 'Build Array' input mapping's generator hierarchy.
    /// </summary>
    internal static class InputArrayBuilder
    {
        /// <summary>
        /// Tries to get information about a generator that is an array item in a 'Build Array' mapping hierarchy.
        /// </summary>
        /// <param name="generator">The generator to get the information of.</param>
        /// <returns>The array item information if the generator is an array item in the 'Build Array' mapping Hierarchy, otherwise null.</returns>
        internal static ArrayItemInfo GetArrayItemInfo(IGenerator generator)
        {
            if (generator == null || !(generator is InputMappingCategory))
            {
                return null;
            }

            InputMappingCategory category = (InputMappingCategory)generator;
            if (category.OwnerMappingType != "Build Array")
            {
                return null;
            }

            // Item sort keys start at 200, so the index is the key minus 200: a key of 203 gives
            // index 3.
            return new ArrayItemInfo() { Index = category.SortKey - 200 };
        }

        /// <summary>
        /// Creates generators for an existing array mapping with sub-mappings.
        /// </summary>
        /// <param name="parent">The parent generator to create array item generators for.</param>
        internal static void CreateGenerators(InputMappingCategory parent)
        {
            DataDescription subData = parent.Data;
            if (!subData.IsList)
            {
                throw new InvalidOperationException("Data is not a list.");
            }

            // Each item describes one element, so a clone of the list description is taken with
            // IsList cleared, leaving the parent's description untouched.
            subData = subData.CloneData();
            subData.IsList = false;

            // Null sub-mappings are dropped before numbering, so indexes and sort keys stay
            // consecutive with no gaps.
            IInputMapping[] subMappings = (parent.ArraySubMappings ?? new IInputMapping[] { })
                .Where(m => m != null)
                .ToArray();

            for (int i = 0; i < subMappings.Length; i++)
            {
                var mapping = subMappings[i];
                // Sort keys 200 + i keep items in stored order and match the index rule used when
                // reading item info.
                parent.AddGenerator(new InputMappingCategory(parent, subData, mapping, $"Item {i}", null)
                {
                    OwnerMappingType = "Build Array",
                    SortKey = 200 + i
                });
            }
        }

        /// <summary>
        /// Updates the sub-mapping of an array builder parent mapping from the current parent generator's state.
        /// </summary>
        /// <param name="parent">The parent generator to update.</param>
        /// <param name="generators">The result of the GenerateGenerator or UpdateGenerator method of the parent generator.</param>
        internal static void UpdateMapping(InputMappingCategory parent, IGenerator[] generators)
        {
            // We have an array of items - at runtime though we need a single, predictable mapping - so create it in here.
            parent.ArraySubMappings = (generators ?? new IGenerator[] { })
                .OfType<InputMappingCategory>()
                .OrderBy(c => c.SortKey)
                .Select(c => c.GetFinalMapping())
                .ToArray();
        }

        /// <summary>
        /// Once GenerateGenerator is done and validation succeeds, set the mapping to an initialized array mapping.
        /// </summary>
        internal static void SetMappingNoDefault(InputMappingCategory parent)
        {
            // The mapping type is set first because RemoveAllListItems does nothing unless the
            // parent is already "Build Array".
            parent.MappingType = "Build Array";
            RemoveAllListItems(parent);
        }

        internal static void AddListItem(InputMappingCategory parent)
        {
            // Only a parent whose mapping is "Build Array" takes items; any other parent is left
            // unchanged.
            if (parent.MappingType != "Build Array")
            {
                // Ignore.
                return;
            }

            DataDescription subData = parent.Data;
            if (!subData.IsList)
            {
                throw new InvalidOperationException("Data is not a list.");
            }

            subData = subData.CloneData();
            subData.IsList = false;

            // Only existing array items count toward the next key, so other children of the parent
            // don't affect numbering.
            int[] itemIds = (parent.Children ?? new IGenerator[] { })
                .OfType<InputMappingCategory>()
                .Where(c => c != null && c.OwnerMappingType == "Build Array")
                .Select(c => c.SortKey)
                .ToArray();

            // The new key is one above the highest, not the count, so after removals it never
            // clashes: keys 200 and 202 give 203, labelled "Item 3".
            int nextId = itemIds.Length == 0 ? 200 : itemIds.Max() + 1;

            parent.AddGenerator(new InputMappingCategory(parent, subData, null, $"Item {nextId - 200}", null)
            {
                OwnerMappingType = "Build Array",
                SortKey = nextId
            });
        }

        internal static void RemoveListItem(InputMappingCategory item)
        {
            // Safeguard.
            if (item == null || item.OwnerMappingType != "Build Array")
            {
                return;
            }

            // Get parent... if not valid, don't try any more.
            InputMappingCategory parent = item.Parent as InputMappingCategory;
            // Removal is skipped unless the owning parent is still a "Build Array" mapping.
            if (parent == null || parent.MappingType != "Build Array")
            {
                return;
            }

            parent.RemoveGenerator(item);
        }

        internal static void RemoveAllListItems(InputMappingCategory parent)
        {
            if (parent.MappingType != "Build Array")
            {
                // Ignore.
                return;
            }

            // The matching children are copied into an array first so removing generators does not
            // change the sequence being looped over.
            foreach (var child in (parent.Children ?? new IGenerator[] { })
                    .OfType<InputMappingCategory>()
                    .Where(c => c != null && c.OwnerMappingType == "Build Array")
                    .ToArray())
            {
                parent.RemoveGenerator(child);
            }
        }
    }
}
