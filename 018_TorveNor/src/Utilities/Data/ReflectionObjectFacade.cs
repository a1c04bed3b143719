/*
 * Describes the data members of a given type as ObjectPropertyInfo records, using reflection-based
 * data member accessors. For each accessor it fills in the name, access flags, hidden flags,
 * category path, sort order, display name, element type and editor attribute. Members with generic
 * type arguments from System.Collections are dropped. Category paths are collected while the
 * records are built. When the kept members span more than one distinct path, categorised display
 * names get their path appended in brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data
{
    public sealed class ReflectionObjectFacade : IObjectFacade
    {
        /// <summary>
        /// This is the type whose data members are described, and it is never null after
        /// construction.
        /// </summary>
        private Type type;

        public ReflectionObjectFacade(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            this.type = type;
        }

        #region IObjectFacade Members

        public ObjectPropertyInfo[] GetProperties(bool respectCutOff)
        {
            // A null accessor array is treated as empty, which gives an empty result.
            DataMemberAccessor[] properties = DataUtilities.GetDataMemberAccessorsForClass(type, true, true, respectCutOff);
            List<ObjectPropertyInfo> infos = new List<ObjectPropertyInfo>();
            // This list holds the distinct dotted category paths of kept members, with the
            // uncategorised path stored as the empty string.
            List<string> rootChildren = new List<string>();

            foreach (DataMemberAccessor accessor in properties ?? new DataMemberAccessor[0])
            {
                ObjectPropertyInfo info = new ObjectPropertyInfo();

                info.Name = accessor.Name;
                info.CanRead = accessor.CanRead;
                info.CanWrite = accessor.CanWrite;

                //Check for hidden
                AbstractPropertyHiddenAttribute hideAttribute = accessor.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true).FirstOrDefault() as AbstractPropertyHiddenAttribute;
                // Only the first hidden attribute found is consulted. Without one, the member is
                // visible for both mapping and merge.
                info.IsHiddenForMapping = hideAttribute != null && hideAttribute.IsHiddenInMapping();
                info.IsHiddenForMerge = hideAttribute != null && hideAttribute.IsHiddenInMerge();

                // Workaround for structures that are generic (no need to generate UI info for IDictionary<K,V>)
                Type[] genericTypes = TypeUtilities.GetGenericTypeAttributes(accessor.DataType);
                if (genericTypes != null && genericTypes.Length > 0)
                {
                    bool shouldSkip = false;

                    foreach (Type genericType in genericTypes)
                    {
                        // One matching type is enough to skip the whole member, so it gets no
                        // record and adds no category path.
                        if (genericType.FullName != null && genericType.FullName.Contains("System.Collections"))
                        {
                            shouldSkip = true;
                            break;
                        }
                    }

                    if (shouldSkip)
                    {
                        continue;
                    }
                }

                var attribute = 
                    (from attr in accessor.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]
                     select attr as PropertyClassificationAttribute).FirstOrDefault();

                if (attribute != null)
                {
                    // A null node on the attribute becomes an empty path, which groups the member
                    // with the uncategorised ones.
                    info.CategoryPath = attribute.Node ?? new string[0];
                    info.SortIndex = attribute.Order;
                    info.DisplayName = string.IsNullOrWhiteSpace(attribute.OverridePropertyName) ? info.Name : attribute.OverridePropertyName;
                }
                else
                {
                    info.CategoryPath = new string[0];
                    info.SortIndex = 0;
                    info.DisplayName = info.Name;
                }
                

                // This local shadows the field: it is the member's own data type, not the type
                // being described.
                Type type = accessor.DataType;
                Type enumerableType = null;

                // For list-like members the element type is described instead and IsList is set.
                // In either branch, a type reported as nullable is replaced by its first generic
                // argument, so int? is described as int.
                if (TypeUtilities.ShouldTreatAsArray(type, out enumerableType))
                {
                    info.IsList = true;
                    if (enumerableType.IsNullable())
                    {
                        info.Type = new QuameVex(enumerableType.GetGenericArguments().First());
                    }
                    else
                    {
                        info.Type = new QuameVex(enumerableType);
                    }
                }
                else
                {
                    info.IsList = false;
                    if (type.IsNullable())
                    {
                        info.Type = new QuameVex(type.GetGenericArguments().First());
                    }
                    else
                    {
                        info.Type = new QuameVex(type);
                    }
                }

                // First, try get attribute from property
                info.EditorAttribute =
                    (from attr in accessor.GetCustomAttributes(typeof(PropertyEditorAttribute), true) ?? new object[0]
                     select attr as PropertyEditorAttribute).FirstOrDefault();

                // If the property has no attribute, fall back to the one on the object type itself when present
                if (info.EditorAttribute == null)
                {
                    // This lookup runs only when the member itself carries no editor attribute, so
                    // a member's own attribute always wins over the type-level one.
                    object[] customAttributes = accessor.DataType.GetCustomAttributes(typeof(PropertyEditorAttribute), true);
                    object ea = (customAttributes ?? new object[0]).FirstOrDefault();

                    if (ea != null)
                    {
                        info.EditorAttribute = ea as PropertyEditorAttribute;
                    }
                }

                infos.Add(info);

                // A path of Advanced and Network joins to Advanced.Network. An empty path joins to
                // the empty string, which is recorded as a root of its own.
                string root = string.Join(".", info.CategoryPath ?? new string[0]);
                if (!rootChildren.Contains(root))
                    rootChildren.Add(root);
            }

            // Must use the new merge editor (MULTIPLE PROPERTYCATEGORIES)
            if (rootChildren.Count > 1)
            {
                // Decoration happens only when two or more distinct paths exist, and the empty
                // path counts as one. One uncategorised member beside one categorised member is
                // therefore enough to trigger it.
                foreach (ObjectPropertyInfo info in infos)
                {
                    var displayTitles = string.Join(".", info.CategoryPath ?? new string[0]);
                    if (string.IsNullOrWhiteSpace(displayTitles))
                        continue;

                    // The name comes first and the path follows in brackets, so Port with path
                    // Advanced.Network becomes Port [Advanced.Network]. Uncategorised members keep
                    // their plain name because of the skip above.
                    info.DisplayName = string.Format("{1} [{0}]", displayTitles, info.DisplayName);
                }
            }

            // The order follows the accessor array, since SortIndex is filled in but not applied
            // here.
            return infos.ToArray();
        }

        #endregion
    }
}
