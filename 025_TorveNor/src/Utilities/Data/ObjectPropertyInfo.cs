/*
 * Describes the data members of a type as ObjectPropertyInfo records and orders them.
 * ReflectionObjectFacade builds one record per accessor from DataUtilities, filling in category,
 * order, display name, element type and editor from attributes. ObjectPropertyInfoComparer sorts
 * records by category path, then SortIndex, then display name. GetProperties returns records in
 * accessor order, so sorting is up to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data
{
    public class ObjectPropertyInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// When IsList is true this is the element type; GetProperties strips nullable wrappers
        /// before storing it.
        /// </summary>
        public DecisionsType Type { get; set; }
        public bool IsList { get; set; }
        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }

        public bool IsHiddenForMapping { get; set; }
        public bool IsHiddenForMerge { get; set; }

        /// <summary>
        /// Category folders from outer to inner; GetProperties sets an empty array when there are
        /// none, and the comparer also accepts null.
        /// </summary>
        public string[] CategoryPath { get; set; }
        public int SortIndex { get; set; }

        public PropertyEditorAttribute EditorAttribute { get; set; }
    }

    public sealed class ObjectPropertyInfoComparer : IComparer<ObjectPropertyInfo>, IComparer
    {


        public int Compare(ObjectPropertyInfo x, ObjectPropertyInfo y)
        {
            if (x == null && y == null) return 0;
            // Nulls sort after every non-null record.
            if (x == null) return 1;
            if (y == null) return -1;

            // Compare the complete category path as a single key so siblings
            // from shallow categories do not interleave properties.
            var leftPath = string.Join(".", x.CategoryPath ?? new string[0]) ?? string.Empty;
            var rightPath = string.Join(".", y.CategoryPath ?? new string[0]) ?? string.Empty;
            // Ordinal comparison of the joined path puts a parent ahead of its children, e.g. ""
            // before "A", "A" before "A.B", and "A.B" before "B".
            var pathCompare = StringComparer.Ordinal.Compare(leftPath, rightPath);
            if (pathCompare != 0) return pathCompare;

            // Within one category a lower SortIndex comes first; properties without a
            // classification have 0.
            if (x.SortIndex != y.SortIndex)
                return x.SortIndex.CompareTo(y.SortIndex);

            // Ties go to the shown name, ignoring case; a blank DisplayName falls back to Name.
            return StringComparer.OrdinalIgnoreCase.Compare(
                string.IsNullOrWhiteSpace(x.DisplayName) ? x.Name : x.DisplayName,
                string.IsNullOrWhiteSpace(y.DisplayName) ? y.Name : y.DisplayName);
        }

        int IComparer.Compare(object x, object y)
        {
            if (x == null && y == null) return 0;
            // Objects of any other type become null, so they sort after records, and two of them
            // compare as equal.
            var left = x as ObjectPropertyInfo;
            var right = y as ObjectPropertyInfo;
            return Compare(left, right);
        }
    }


    public sealed class ReflectionObjectFacade : IObjectFacade
    {
        private Type type;

        public ReflectionObjectFacade(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            this.type = type;
        }

        public ObjectPropertyInfo[] GetProperties(bool respectCutOff)
        {
            // respectCutOff is passed straight through; a null result is treated as no properties.
            DataMemberAccessor[] props = DataUtilities.GetDataMemberAccessorsForClass(type, true, true, respectCutOff);
            var collectionOfProp = new List<ObjectPropertyInfo>();
            var categoryPath = new List<string>();

            foreach (DataMemberAccessor p in props ?? new DataMemberAccessor[0])
            {
                var pro = new ObjectPropertyInfo();
                pro.Name = p.Name;
                pro.CanRead = p.CanRead;
                pro.CanWrite = p.CanWrite;
                var abstractHidden = p.GetCustomAttributes(typeof(AbstractPropertyHiddenAttribute), true).FirstOrDefault() as AbstractPropertyHiddenAttribute;
                // Hidden for mapping only when the attribute is present and reports it;
                // IsHiddenForMerge is not set here and stays false.
                pro.IsHiddenForMapping =  abstractHidden != null && abstractHidden.IsHiddenInMapping();

                // generic lists were coming thru as being nulllable, so ignore these
                Type[] genericAttributes = TypeUtilities.GetGenericTypeAttributes(p.DataType);
                // The accessor is left out of the result when any type from
                // GetGenericTypeAttributes has "System.Collections" in its full name.
                if (genericAttributes != null && genericAttributes.Length > 0)
                {
                    bool matchAttribute = false;

                    //for some reason Contains is not matching so doing lookup by hand here
                    foreach (Type ga in genericAttributes)
                    {
                        if (ga.FullName != null && ga.FullName.Contains("System.Collections"))
                        {
                            matchAttribute = true;
                            break;
                        }
                    }
                    if (matchAttribute)
                    {
                        continue;
                    }
                }

                //fimd custom attribute
                var pa = (p.GetCustomAttributes(typeof(PropertyClassificationAttribute), true) ?? new object[0]).OfType<PropertyClassificationAttribute>().FirstOrDefault();
                // Without the classification attribute a property gets an empty path, order 0 and
                // its own name.
                if (pa != null)
                {
                    pro.CategoryPath = pa.Node ?? new string[]{};//fimd folder
                    pro.SortIndex = pa.Order;
                    // A blank override name keeps the member name as the display name.
                    pro.DisplayName = string.IsNullOrWhiteSpace(pa.OverridePropertyName) ? pro.Name : pa.OverridePropertyName;
                }
                else
                {
                    pro.CategoryPath = new string[] { };
                    pro.SortIndex = 0;
                    pro.DisplayName = pro.Name;
                }



                Type proType = p.DataType;
                Type outputType = null;
                // For list-like types IsList is set, and the type recorded is the outputType
                // reported by ShouldTreatAsArray, not the collection type.
                if (TypeUtilities.ShouldTreatAsArray(proType, out outputType))
                {
                    pro.IsList = true;
                    // A nullable type is reduced to its first generic argument, so both a list of
                    // nullable values and a single nullable value are recorded by their underlying
                    // type.
                    if (outputType.IsNullable())
                    {
                        pro.Type = new QuameVex(outputType.GetGenericArguments().First());
                    }
                    else
                    {
                        pro.Type = new QuameVex(outputType);
                    }
                }
                else
                {
                    pro.IsList = false;
                    if (proType.IsNullable())
                    {
                        pro.Type = new QuameVex(proType.GetGenericArguments().First());
                    }
                    else
                    {
                        pro.Type = new QuameVex(proType);
                    }
                }

                pro.EditorAttribute = (p.GetCustomAttributes(typeof(PropertyEditorAttribute), true) ?? new object[0]).OfType<PropertyEditorAttribute>().FirstOrDefault();
                // The member's own editor attribute wins; only when it has none is the first such
                // attribute on the member's data type used.
                if (pro.EditorAttribute == null)
                {
                    // check base class
                    var attributes = p.DataType.GetCustomAttributes(typeof(PropertyEditorAttribute), true);
                    var attr = (attributes ?? new object[] { }).FirstOrDefault();
                    if (attr != null)
                    {
                        pro.EditorAttribute = attr as PropertyEditorAttribute;
                    }
                }

                collectionOfProp.Add(pro);
                var mainCategory = string.Join(".", pro.CategoryPath ?? new string[] { });
                if (!categoryPath.Contains(mainCategory))
                    categoryPath.Add(mainCategory);
            }

            return collectionOfProp.ToArray();
        }
    }
}
