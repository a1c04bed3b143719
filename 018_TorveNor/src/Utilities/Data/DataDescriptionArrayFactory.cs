/*
 * Describes and edits list-typed values for the data description framework, given the
 * DecisionsType of the elements. GetDescriptions publishes readable members (Count, First, Last,
 * and an "All " entry for each readable member of the element type) and three sealed writable
 * members. GetValue and SetValue resolve those member names against any IList source, and reads
 * also accept positive or negative numeric indexes. Writes to fixed-size lists such as arrays work
 * on a copy and return a new array typed from the element type, while growable lists are changed
 * in place.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    internal sealed class DataDescriptionArrayFactory : DataDescriptionFactory
    {
        /// <summary>
        /// Element type passed to the constructor. It drives the nested descriptions, the type of
        /// arrays created and the assignability check on writes.
        /// </summary>
        private DecisionsType elementType;

        private const string Property_Read_Count = "Count";
        internal const string Property_Read_First = "First";
        private const string Property_Read_Last = "Last";
        /// <summary>
        /// Prefix joined to each element member name, so an element member "Name" is exposed as
        /// "All Name". GetValue relies on the same prefix to recognize these members.
        /// </summary>
        private const string Property_Read_All_Prefix = "All ";

        internal const string Property_Write_Add = "Add at end";
        private const string Property_Write_Insert = "Insert at begining";
        private const string Property_Write_Replace = "Replace items";

        public DataDescriptionArrayFactory(DecisionsType elementType)
        {
            if (elementType == null)
                throw new ArgumentNullException("elementType");

            this.elementType = elementType;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return true;
        }

        /// <summary>
        /// Any description type other than Read or Write yields an empty array.
        /// </summary>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            List<DataDescription> descriptions = new List<DataDescription>();

            if (descriptionType == DataDescriptionType.Read)
            {
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Read_Count, false, false, true));
                descriptions.Add(new DataDescription(elementType, Property_Read_First, false, false, true));
                descriptions.Add(new DataDescription(elementType, Property_Read_Last, false, false, true));

                // The element's read descriptions are fetched again on each call, and a null
                // result is treated as none.
                DataDescription[] elementDescriptions = DataDescriptionFactory
                    .CreateFactory(elementType).GetDescriptions(DataDescriptionType.Read);

                foreach (DataDescription description in elementDescriptions ?? new DataDescription[0])
                {
                    // The description is cloned so that marking it as a list and renaming it
                    // leaves the element factory's own description unchanged.
                    DataDescription listDescription = description.CloneData();
                    listDescription.IsList = true;
                    listDescription.Name = Property_Read_All_Prefix + description.Name;

                    descriptions.Add(listDescription);
                }
            }
            else if (descriptionType == DataDescriptionType.Write)
            {
                descriptions.Add(new DataDescription(elementType, Property_Write_Add, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(elementType, Property_Write_Insert, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(elementType, Property_Write_Replace, false, false, false) { IsSealed = true });
            }

            return descriptions.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // Any IList is accepted as the source; anything else, including null, throws
            // ArgumentException.
            IList array = source as IList;
            if (array == null)
                throw new ArgumentException("Invalid source object type.", "source");

            // First and Last return null on an empty list instead of throwing.
            if (member == Property_Read_Count)
                return array.Count;
            else if (member == Property_Read_First)
                return array.Count > 0 ? array[0] : null;
            else if (member == Property_Read_Last)
                return array.Count > 0 ? array[array.Count - 1] : null;
            else
            {
                // For "All X", looks up element member X and gathers its value from every non-null
                // element. List-valued results are flattened, so elements whose X holds [1,2] and
                // [3] give [1,2,3].
                if (member != null && member.StartsWith(Property_Read_All_Prefix))
                {
                    DataDescription[] elementDescriptions = DataDescriptionFactory
                        .CreateFactory(elementType).GetDescriptions(DataDescriptionType.Read);

                    foreach (DataDescription description in elementDescriptions ?? new DataDescription[0])
                    {
                        string search = Property_Read_All_Prefix + description.Name;

                        if (member == search)
                        {
                            List<object> items = new List<object>();

                            foreach (object element in array)
                            {
                                if (element == null)
                                    continue;

                                object value = DataUtilities.GetValue(element, description.Name, false, true);

                                if (value is IList)
                                    items.AddRange(((IList)value).OfType<object>());
                                else
                                    items.Add(value);
                            }

                            // This local shadows the field of the same name and holds the element
                            // member's native type, not the list's. Value types are widened to
                            // Nullable<T> so that null values gathered from elements fit in the
                            // result array.
                            Type elementType = DataUtilities.GetNativeType(description.Type);
                            if (elementType.IsValueType)
                                elementType = typeof(Nullable<>).MakeGenericType(elementType);

                            Array result = Array.CreateInstance(elementType, items.Count);

                            for (int i = 0; i < items.Count; i++)
                            {
                                object item = items[i];
                                result.SetValue(item, i);
                            }

                            return result;
                        }
                    }
                }

                // Any other member is tried as an index. On a three-item list, "1" gives the
                // second item, "-1" the last (3 + -1 = 2) and "-3" the first, while "3" or "-4"
                // give null. A null, non-numeric or unmatched "All " member throws only when
                // throwError is true; otherwise it returns null.
                int index;

                if (int.TryParse(member, out index))
                {
                    if (index >= 0)
                        return index < array.Count ? array[index] : null;
                    else
                        return -index <= array.Count ? array[array.Count + index] : null;
                }
                else
                {
                    if (throwError)
                        throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));

                    return null;
                }
            }
        }

        internal override object SetValue(object target, string member, object value)
        {
            IList array = target as IList;
            if (array == null)
                throw new ArgumentException("Invalid target object type.", "target");
            // Values the element type cannot accept are rejected before the list is touched.
            if (!elementType.CanAssignValue(value))
                throw new Exception("value '" + (value == null ? "null" : value.ToString()) + "' is not assignable to type '" + elementType.ToString() + "'");

            Boolean isArray = true;

            // A fixed-size list cannot grow, so its items are copied into a List<object> that
            // takes the edit. isArray is cleared so that a new typed array is built at the end.
            if (array.IsFixedSize)
            {
                if (array.Count > 0)
                {
                    object[] elements = new object[array.Count];
                    array.CopyTo(elements, 0);
                    array = new List<object>(elements);
                }
                else
                    array = new List<object>();

                isArray = false;
            }

            // Add appends, Insert puts the value at index 0, and Replace leaves a one-item list
            // holding only the value; any other member throws.
            if (member == Property_Write_Add)
                array.Add(value);
            else if (member == Property_Write_Insert)
                array.Insert(0, value);
            else if (member == Property_Write_Replace)
            {
                array.Clear();
                array.Add(value);
            }
            else
                throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));

            // A growable target was changed in place and is returned as the same object.
            if (isArray)
                return target;
                       
            // For example, adding to a two-item int array returns a new int[3] and leaves the
            // original array as it was.
            Array typedArray = CreateArrayInstance(array.Count);
            array.CopyTo(typedArray, 0);
            return typedArray;
        }

        /// <summary>
        /// Ignores args and returns an empty array of the element type.
        /// </summary>
        internal override object CreateInstance(params object[] args)
        {
            return CreateArrayInstance(0);
        }

        /// <summary>
        /// An Unknown element type produces a DynamicObject array; any other type uses the element
        /// type's native CLR type.
        /// </summary>
        private Array CreateArrayInstance(int length)
        {
            Type type = null;

            if(elementType == DecisionsDefinedType.Unknown)
                type = typeof(DynamicObject);
            else
            {
                type = DataUtilities.GetNativeType(elementType);
            }
            return Array.CreateInstance(type, length);
        }

        internal override object GetDefaultValue()
        {
            return null;
        }
    }
}
