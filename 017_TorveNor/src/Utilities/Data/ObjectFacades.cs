/*
 * Describes the properties of a CLR type for display and mapping, and orders them.
 * ReflectionObjectFacade reads the type's data member accessors and turns each one into an
 * ObjectPropertyInfo. It takes the category, order and display name from
 * PropertyClassificationAttribute, and list element types from TypeUtilities.ShouldTreatAsArray.
 * Nullable types are unwrapped, and members whose generic arguments are System.Collections types
 * are left out. ObjectPropertyInfoComparer sorts the results by category path, then SortIndex,
 * then display name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Mutable description of one property, filled in by ReflectionObjectFacade; SortIndex is
    /// rewritten by ObjectFacadeFactory when it sorts.
    /// </summary>
    public class ObjectPropertyInfo
    {

        public ObjectPropertyInfo()
        {
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public DecisionsType Type { get; set; }
        public bool IsList { get; set; }
        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool IsHiddenForMapping { get; set; }
        public bool IsHiddenForMerge { get; set; }
        public string[] CategoryPath { get; set; }
        public int SortIndex { get; set; }
        public PropertyEditorAttribute EditorAttribute { get; set; }
        public IDataMemberAccessor Accessor { get; set; }
        public bool CanBeNull { get; set; }
    }

    /// <summary>
    /// Ordering: nulls last, then category path joined with "." and compared ordinally, then
    /// SortIndex, then display name (Name when the display name is blank) ignoring case.
    /// </summary>
    public sealed class ObjectPropertyInfoComparer : System.Collections.IComparer, System.Collections.Generic.IComparer<ObjectPropertyInfo>
    {
        public int Compare(ObjectPropertyInfo x, ObjectPropertyInfo y)
        {
            // Two nulls are equal, and a null on either side sorts after any non-null entry.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }

            // compare categories
            string leftPath = string.Join(".", x.CategoryPath ?? new string[0]) ?? String.Empty;
            string rightPath = string.Join(".", y.CategoryPath ?? new string[0]) ?? String.Empty;
            // An ordinal comparison of the joined paths puts a parent path before its children,
            // e.g. "A" before "A.B".
            int result = StringComparer.Ordinal.Compare(leftPath, rightPath);
            if (result != 0)
            {
                return result;
            }

            // compare sort orders
            if (x.SortIndex != y.SortIndex)
            {
                // Only reached when both category paths are equal, so SortIndex orders properties
                // within one category.
                return (x.SortIndex).CompareTo(y.SortIndex);
            }

            // compare names 
            return StringComparer.OrdinalIgnoreCase.Compare(
                    string.IsNullOrWhiteSpace(x.DisplayName) ? x.Name : x.DisplayName, 
                    string.IsNullOrWhiteSpace(y.DisplayName) ? y.Name : y.DisplayName);
        }

        /// <summary>
        /// The non-generic form serves callers that use the untyped IComparer.
        /// </summary>
        int System.Collections.IComparer.Compare(object x, object y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            // Objects that are not ObjectPropertyInfo become null here, so they sort last in the
            // same way as nulls.
            ObjectPropertyInfo xInfo = x as ObjectPropertyInfo;
            ObjectPropertyInfo yInfo = y as ObjectPropertyInfo;

            return Compare(xInfo, yInfo);
        }
    }

    /// <summary>
    /// Facade over a single CLR type; the type is fixed at construction and must not be null.
    /// </summary>
    public sealed class ReflectionObjectFacade : IObjectFacade
    {
        private Type type;

        public ReflectionObjectFacade(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.type = type;
        }

        /// <summary>
        /// Returns properties in accessor order, unsorted; sorting is left to
        /// ObjectFacadeFactory.GetObjectProperties.
        /// </summary>
        public ObjectPropertyInfo[] GetProperties(bool respectCutOff)
        {
            DataMemberAccessor[] memberAccessors = DataUtilities.GetDataMemberAccessorsForClass(this.type, true, true, respectCutOff);
            System.Collections.Generic.List<ObjectPropertyInfo> list = new System.Collections.Generic.List<ObjectPropertyInfo>();
            System.Collections.Generic.List<string> registeredCategories = new System.Collections.Generic.List<string>();
            // A null accessor list is treated as empty, so the result is never null.
            if (memberAccessors == null)
            {
                memberAccessors = new DataMemberAccessor[0];
            }
            foreach (DataMemberAccessor dataMemberAccessor in memberAccessors)
            {
                ObjectPropertyInfo objectPropertyInfo = new ObjectPropertyInfo();
                objectPropertyInfo.Name = dataMemberAccessor.Name;
                objectPropertyInfo.CanRead = dataMemberAccessor.CanRead;
                objectPropertyInfo.CanWrite = dataMemberAccessor.CanWrite;
                objectPropertyInfo.Accessor = dataMemberAccessor;
                
                // CanBeNull comes from the declared member type, before any nullable or list
                // unwrapping below.
                objectPropertyInfo.CanBeNull = dataMemberAccessor.DataType.IsNullable();

                // Only the first hidden attribute found is consulted, and only its mapping flag is
                // used.
                AbstractPropertyHiddenAttribute attr = dataMemberAccessor.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true).FirstOrDefault() as AbstractPropertyHiddenAttribute;
                objectPropertyInfo.IsHiddenForMapping = attr != null && attr.IsHiddenInMapping();
                Type[] genericArgTypes = TypeUtilities.GetGenericTypeAttributes(dataMemberAccessor.DataType);

                // Any generic argument whose full name contains "System.Collections", such as a
                // List<T>, causes the member to be skipped entirely, before it is added to the
                // list.
                if(genericArgTypes != null && genericArgTypes.Length >0){

                    bool containsConcurrent = false;

                    foreach(Type t in genericArgTypes)
                    {
                        if (t.FullName != null && t.FullName.Contains("System.Collections"))
                        {
                            containsConcurrent = true;
                            break;
                        }
                    }

                    if (containsConcurrent)
                    {
                        continue;
                    }
                }

                // Without a classification attribute, the property gets an empty path, SortIndex 0
                // and its own name as display name.
                PropertyClassificationAttribute categoryAttribute = (dataMemberAccessor.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]).OfType<PropertyClassificationAttribute>().FirstOrDefault();
                if (categoryAttribute != null)
                {
                    objectPropertyInfo.CategoryPath = categoryAttribute.Node ?? new string[0];
                    objectPropertyInfo.SortIndex = categoryAttribute.Order;
                    // A blank override name falls back to the member name.
                    objectPropertyInfo.DisplayName = string.IsNullOrWhiteSpace(categoryAttribute.OverridePropertyName) ? objectPropertyInfo.Name : categoryAttribute.OverridePropertyName;
                }
                else
                {
                    objectPropertyInfo.CategoryPath = new string[0];
                    objectPropertyInfo.SortIndex = 0;
                    objectPropertyInfo.DisplayName = objectPropertyInfo.Name;
                }


                Type propDataType = dataMemberAccessor.DataType;
                Type replaceType = null;
                // List-like members are described by the replacement type that ShouldTreatAsArray
                // returns, with IsList set to true.
                if (TypeUtilities.ShouldTreatAsArray(propDataType, out replaceType))
                {
                    objectPropertyInfo.IsList = true;
                    // Nullable types are unwrapped to their first generic argument, e.g. int? is
                    // reported as int.
                    if (replaceType.IsNullable())
                    {
                        objectPropertyInfo.Type = new QuameVex(replaceType.GetGenericArguments().First());
                    }
                    else
                    {
                        objectPropertyInfo.Type = new QuameVex(replaceType);
                    }
                }
                else
                {
                    objectPropertyInfo.IsList = false;
                    if (propDataType.IsNullable())
                    {
                        objectPropertyInfo.Type = new QuameVex(propDataType.GetGenericArguments().First());
                    }
                    else
                    {
                        objectPropertyInfo.Type = new QuameVex(propDataType);
                    }
                }

                // An editor attribute on the member takes precedence; when there is none, the
                // attribute on the member's own type is used.
                objectPropertyInfo.EditorAttribute = (dataMemberAccessor.GetCustomAttributes(typeof(PropertyEditorAttribute), true) ?? new object[0]).OfType<PropertyEditorAttribute>().FirstOrDefault();
                if (objectPropertyInfo.EditorAttribute == null)
                {
                    // The fallback takes only the first matching attribute, and the cast below
                    // leaves EditorAttribute null if that attribute is not a
                    // PropertyEditorAttribute.
                    var propertyEditAttrib = (dataMemberAccessor.DataType.GetCustomAttributes(typeof (PropertyEditorAttribute), true) ?? new object[0]).FirstOrDefault();
                    if (propertyEditAttrib != null)
                    {
                        objectPropertyInfo.EditorAttribute = propertyEditAttrib as PropertyEditorAttribute;
                    }
                }
                list.Add(objectPropertyInfo);

                // keep track of categories that are registered
                string category = string.Join(".", objectPropertyInfo.CategoryPath ?? new string[0]);
                if (!registeredCategories.Contains(category))
                {
                    registeredCategories.Add(category);
                }

            }
            return list.ToArray();
        }
    }
}
