using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    /// <summary>
    /// Manages InputMappingCategory instances that represent array items in a 'Join Arrays' input mapping's generator hierarchy.
    /// </summary>
    internal static class InputArrayConcatenator
    {
        /// <summary>
        /// Tries to get information about a generator that is an array item in a 'Join Arrays' mapping hierarchy.
        /// </summary>
        /// <param name="generator">The generator to get the information of.</param>
        /// <returns>The array item information if the generator is an array item in the 'Join Arrays' mapping Hierarchy, otherwise null.</returns>
        internal static ArrayItemInfo GetArrayItemInfo(IGenerator generator)
        {
            // Item sort keys start at 200, and the index read back is the key minus 200.
            if (generator == null || !(generator is InputMappingCategory))
            {
                return null;
            }

            InputMappingCategory category = (InputMappingCategory)generator;
            if (category.OwnerMappingType != "Join Arrays")
            {
                return null;
            }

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

            // Unlike the array builder, IsList stays set, since each item here is itself a list to
            // be joined.
            subData = subData.CloneData();

            // Null sub-mappings are dropped first, so the remaining items get consecutive keys
            // from 200.
            IInputMapping[] subMappings = (parent.ConcatArraysSubMappings ?? new IInputMapping[] { })
                .Where(m => m != null)
                .ToArray();

            for (int i = 0; i < subMappings.Length; i++)
            {
                var mapping = subMappings[i];
                // Sort keys 200 + i keep the joined lists in stored order, which UpdateMapping
                // restores by ordering on the key.
                parent.AddGenerator(new InputMappingCategory(parent, subData, mapping, $"Item {i}", null)
                {
                    OwnerMappingType = "Join Arrays",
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
            parent.ConcatArraysSubMappings = (generators ?? new IGenerator[] { })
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
            // The type must be "Join Arrays" before clearing, because RemoveAllListItems ignores
            // any other parent.
            parent.MappingType = "Join Arrays";
            RemoveAllListItems(parent);
        }

        internal static void AddListItem(InputMappingCategory parent)
        {
            // Items are only added under a "Join Arrays" parent; otherwise the call does nothing.
            if (parent.MappingType != "Join Arrays")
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

            // Only children owned by "Join Arrays" supply existing keys for numbering.
            int[] itemIds = (parent.Children ?? new IGenerator[] { })
                .OfType<InputMappingCategory>()
                .Where(c => c != null && c.OwnerMappingType == "Join Arrays")
                .Select(c => c.SortKey)
                .ToArray();

            // One above the highest key, so a key freed by removal is never reused; with no items
            // the first key is 200.
            int nextId = itemIds.Length == 0 ? 200 : itemIds.Max() + 1;

            parent.AddGenerator(new InputMappingCategory(parent, subData, null, $"Item {nextId - 200}", null)
            {
                OwnerMappingType = "Join Arrays",
                SortKey = nextId
            });
        }

        internal static void RemoveListItem(InputMappingCategory item)
        {
            // Safeguard.
            if (item == null || item.OwnerMappingType != "Join Arrays")
            {
                return;
            }

            // Get parent... if not valid, don't try any more.
            InputMappingCategory parent = item.Parent as InputMappingCategory;
            // Removal is skipped unless the owning parent is still a "Join Arrays" mapping.
            if (parent == null || parent.MappingType != "Join Arrays")
            {
                return;
            }

            parent.RemoveGenerator(item);
        }

        internal static void RemoveAllListItems(InputMappingCategory parent)
        {
            if (parent.MappingType != "Join Arrays")
            {
                // Ignore.
                return;
            }

            // Copied to an array first so children can be removed while looping.
            foreach (var child in (parent.Children ?? new IGenerator[] { })
                    .OfType<InputMappingCategory>()
                    .Where(c => c != null && c.OwnerMappingType == "Join Arrays")
                    .ToArray())
            {
                parent.RemoveGenerator(child);
            }
        }
    }
}
