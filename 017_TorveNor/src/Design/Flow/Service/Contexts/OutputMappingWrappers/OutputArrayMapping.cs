/*
 * Keeps an array-type output mapping category in step with a user-chosen item count. A count
 * property generator reads and writes the count through OutputArrayBuilder. SetItemCount adds or
 * removes child categories that carry their index in Tag. UpdateMapping then gathers those
 * children's final mappings back into ArrayItemsMappings in index order. CreateGenerators builds
 * the count property and the first children, and the count methods ignore any parent whose
 * MappingType is not "Array - Items".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using Newtonsoft.Json;
using TorveNor.Design.Properties.Internal;

namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    public static class OutputArrayBuilder
    {
        /// <summary>
        /// Counts only the item children: categories owned by "Array - Items" whose Tag is an int.
        /// Returns a boxed 0 for other mapping types; a null Children list counts as no items.
        /// </summary>
        internal static object GetItemCount(OutputMappingCategory parent)
        {
            if (parent.MappingType != "Array - Items")
            {
                return 0;
            }

            return (parent.Children ?? new IGenerator[0])
                .OfType<OutputMappingCategory>()
                .Where(c => c != null && c.OwnerMappingType == "Array - Items" &&
                                c.Tag is int)
                .Count();
        }

        internal static void SetItemCount(OutputMappingCategory parent, int count)
        {
            if (parent.MappingType != "Array - Items")
            {
                return;
            }

            // A negative count or one above 42 throws. A count equal to the current number of
            // items adds and removes nothing.
            if (count < 0 || count > 42)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // The same filter as GetItemCount, kept in the order parent.Children returns it. The
            // trim below removes entries from the end of this list.
            List<OutputMappingCategory> iteratorChildren =
                new List<OutputMappingCategory>((parent.Children ?? new IGenerator[0])
                    .OfType<OutputMappingCategory>()
                    .Where(c => c != null && c.OwnerMappingType == "Array - Items" &&
                                c.Tag is int));

            if (iteratorChildren.Count < count)
            {
                // Add the missing values.
                IOutputMapping[] mappings = parent.ArrayItemsMappings ?? new IOutputMapping[0];
                // New items continue from the current count. With 2 existing items and count 5,
                // items 2, 3 and 4 are added, named "Item 2" to "Item 4", with SortKey 203 to 205
                // and Tag 2 to 4.
                for (int i = iteratorChildren.Count; i < count; i++)
                {
                    // Each item starts from CloneData of the parent's data, renamed, with IsList
                    // set false so it stands for a single element.
                    var outputData = parent.Data.CloneData();
                    outputData.Name = string.Format("Item {0}", i);
                    outputData.IsList = false;
                    // A saved mapping at index i is reused when ArrayItemsMappings is long enough;
                    // past its end the item starts with a null mapping. Keys of 201 + i stay above
                    // the 200 given to the count property.
                    var item = new OutputMappingCategory(parent, outputData, mappings.Length > i ? mappings[i] : null)
                    {
                        OwnerMappingType = "Array - Items",
                        SortKey = 201 + i,
                        Tag = i
                    };
                    parent.AddGenerator(item);
                }
            }
            else if (iteratorChildren.Count > count)
            {
                // Trim the existing list.
                for (int i = iteratorChildren.Count - 1; i >= count; i--)
                {
                    // Removal runs from the last entry back to index count. With 5 items and count
                    // 3, entries 4 and then 3 are removed.
                    parent.RemoveGenerator(iteratorChildren[i]);
                }
            }
        }

        /// <summary>
        /// Adds the count editor and then one child per stored mapping, so three saved item
        /// mappings give three items. More than 42 stored mappings make SetItemCount throw.
        /// </summary>
        internal static void CreateGenerators(OutputMappingCategory parent)
        {
            parent.AddGenerator(new OutputArrayItemsCountProperty(parent));

            SetItemCount(parent, (parent.ArrayItemsMappings ?? new IOutputMapping[0]).Length);
        }

        /// <summary>
        /// Rebuilds the array from Children sorted by the int Tag, so ArrayItemsMappings ends in
        /// index order whatever order the children are in.
        /// </summary>
        internal static void UpdateMapping(OutputMappingCategory parent, IGenerator[] generators)
        {
            parent.ArrayItemsMappings = (parent.Children ?? new IGenerator[0])
                .OfType<OutputMappingCategory>()
                .Where(c => c != null && c.OwnerMappingType == "Array - Items" &&
                                c.Tag is int)
                .OrderBy(c => (int)c.Tag)
                .Select(c => c.GetFinalMapping())
                .ToArray();
        }
    }

    /// <summary>
    /// Shows the item count in the editor registered for int, which is looked up once when the
    /// property is built.
    /// </summary>
    internal sealed class OutputArrayItemsCountProperty : MappingPropertyGeneratorBase<OutputMappingCategory, IOutputMapping>
    {
        private PropertyEditorAttribute attribute;

        internal OutputArrayItemsCountProperty(OutputMappingCategory parent)
            :
            base(parent, 200, "_arrayItems", "Item count", "Array - Items")
        {
            this.attribute = DefaultEditorRegistry.GetEditorForType(typeof(int));
        }

        public override string EditorClassName
        {
            get
            {
                return attribute.ClassName;
            }
        }

        public override string MvcViewName
        {
            get
            {
                return attribute.ClassName;
            }
        }

        public override IDictionary<string, object> EditorData
        {
            get
            {
                // Editor data comes only from a data-provider attribute, called with a null first
                // argument and int member information; any other attribute gives null.
                return attribute is PropertyEditorDataProviderAttribute ?
                    ((PropertyEditorDataProviderAttribute)attribute).GetEditorData(null, new MemberInformation(typeof(int))) :
                    null;
            }
        }

        public override object Value
        {
            get
            {
                return OutputArrayBuilder.GetItemCount(this.parent);
            }

            set
            {
                // The value is unboxed to int, so a boxed long or a string throws
                // InvalidCastException. The children are adjusted before OnValueChanged is raised.
                OutputArrayBuilder.SetItemCount(this.parent, (int)value);
                this.OnValueChanged();
            }
        }
    }
}
