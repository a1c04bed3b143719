/*
 * Describes and accesses list-valued data for one element type, through the DataDescriptionFactory
 * overrides. GetDescriptions publishes readable members (Count, First, Last, and one "All " member
 * for each readable member of the element type) and writable members (Add at end, Insert at
 * begining, Replace items). GetValue and SetValue resolve those same names against any IList.
 * GetValue rebuilds the element descriptions on each "All " read, so the prefix used there and in
 * GetDescriptions must stay the same. Writes to fixed-size lists such as arrays return a new
 * array, while growable lists are changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data {

    internal sealed class DataDescriptionArrayFactory : DataDescriptionFactory {
        private const string Property_Read_Count = "Count";
        internal const string Property_Read_First = "First";
        private const string Property_Read_Last = "Last";
        private const string Property_Read_All_Prefix = "All ";
        internal const string Property_Write_Add = "Add at end";
        private const string Property_Write_Insert = "Insert at begining";
        private const string Property_Write_Replace = "Replace items";

        /// <summary>
        /// The constructor rejects null, so this is never null. It sets the type of First, Last and
        /// the write members, and the element type of arrays this class creates.
        /// </summary>
        private DecisionsType elementType;

        public DataDescriptionArrayFactory(DecisionsType elementType) {
            if (elementType == null)
                throw new ArgumentNullException("elementType");
            this.elementType = elementType;
        }

        /// <summary>
        /// Always true, even for description types other than Read and Write, which get an empty
        /// array from GetDescriptions.
        /// </summary>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType) {
            return true;
        }
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType) {
            List<DataDescription> descriptions = new List<DataDescription>();
            if (descriptionType == DataDescriptionType.Read) {
                descriptions.Add(new DataDescription(typeof(int), Property_Read_Count, false, false, true));
                descriptions.Add(new DataDescription(elementType, Property_Read_First, false, false, true));
                descriptions.Add(new DataDescription(elementType, Property_Read_Last, false, false, true));
                // Each readable member of the element type becomes a list-valued member: an
                // element member Name becomes "All Name". A null result from the element factory
                // adds nothing.
                DataDescription[] elementDescriptions = DataDescriptionFactory.CreateFactory(elementType, false).GetDescriptions(DataDescriptionType.Read);
                foreach (DataDescription dd in elementDescriptions ?? new DataDescription[0]) {
                    // The description is cloned so that setting IsList and the prefixed name
                    // leaves the element factory's own description unchanged.
                    DataDescription newDD = dd.CloneData();
                    newDD.IsList = true;
                    newDD.Name = Property_Read_All_Prefix + dd.Name;
                    descriptions.Add(newDD);
                }
            } else if (descriptionType == DataDescriptionType.Write) {
                descriptions.Add(new DataDescription(elementType, Property_Write_Add, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(elementType, Property_Write_Insert, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(elementType, Property_Write_Replace, false, false, false) { IsSealed = true });
            }
            return descriptions.ToArray();
        }
        internal override object GetValue(object source, string member, bool throwError = true) {
            IList list = source as IList;
            if (list == null)
                throw new ArgumentException("Invalid source object type.", "source");

            // First and Last return null on an empty list instead of throwing.
            if (member == Property_Read_Count)
                return list.Count;
            else if (member == Property_Read_First)
                return list.Count > 0 ? list[0] : null;
            else if (member == Property_Read_Last)
                return list.Count > 0 ? list[list.Count - 1] : null;
            else {
                // Names are matched by rebuilding the same prefixed list as GetDescriptions. A
                // member that starts with the prefix but matches none falls through to the index
                // parsing below.
                if (member != null && member.StartsWith(Property_Read_All_Prefix)) {
                    DataDescription[] elementDescriptions = DataDescriptionFactory.CreateFactory(elementType, false).GetDescriptions(DataDescriptionType.Read);
                    foreach (DataDescription dd in elementDescriptions ?? new DataDescription[0]) {
                        string name = Property_Read_All_Prefix + dd.Name;
                        if (member == name) {
                            List<object> listValues = new List<object>();
                            foreach (object subObject in list) {
                                // Null elements are skipped, so the result can be shorter than the
                                // list.
                                if (subObject == null)
                                    continue;
                                object result = DataUtilities.GetValue(subObject, dd.Name, false, true);
                                // List-valued element members are flattened: two elements whose
                                // member yields two values each give a four-item array.
                                if (result is IList)
                                    listValues.AddRange(((IList)result).OfType<object>());
                                else
                                    listValues.Add(result);
                            }
                            Type arrayType = DataUtilities.GetNativeType(dd.Type);
                            // Value types are widened to Nullable so that null results from
                            // DataUtilities.GetValue can be stored in the array.
                            if (arrayType.IsValueType)
                                arrayType = typeof(Nullable<>).MakeGenericType(arrayType);
                            Array array = Array.CreateInstance(arrayType, listValues.Count);
                            for (int i = 0; i < listValues.Count; i++) {
                                object current = listValues[i];
                                array.SetValue(current, i);
                            }
                            return array;
                        }
                    }
                }
                int index;
                // A numeric member name indexes the list, and a negative one counts from the end.
                // With 3 items, "-1" gives list[2], while "-4" and "3" both give null.
                if (int.TryParse(member, out index)) {
                    if (index < 0)
                        return -index <= list.Count ? list[list.Count + index] : null;
                    else
                        return index < list.Count ? list[index] : null;
                } else {
                    if (throwError)
                        throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                    return null;
                }
            }
        }
        internal override object SetValue(object target, string member, object value) {
            IList list = target as IList;
            if (list == null)
                throw new ArgumentException("Invalid target object type.", "target");
            // Assignability is checked before any change, so a rejected value leaves the target as
            // it was.
            if (!elementType.CanAssignValue(value))
                throw new Exception("value '" + (value == null ? "null" : value.ToString()) + "' is not assignable to type '" + elementType.ToString() + "'");
            bool sameInstance = true;
            // Fixed-size lists cannot grow, so their items are copied into a new List<object> and
            // the result is later returned as a new array. Growable lists are changed in place,
            // and the same target is returned.
            if (list.IsFixedSize) {
                object[] newObjects;
                if (list.Count > 0) {
                    newObjects = new object[list.Count];
                    list.CopyTo(newObjects, 0);
                    list = newObjects.ToList();
                } else
                    list = new List<object>();
                sameInstance = false;
            }

            if (member == Property_Write_Add)
                list.Add(value);
            else if (member == Property_Write_Insert)
                list.Insert(0, value);
            else if (member == Property_Write_Replace) {
                // Replace leaves exactly one item: the given value.
                list.Clear();
                list.Add(value);
            } else
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            
            if (sameInstance)
                return target;

            // The edited items are copied into an array of the element's native type, built by
            // CreateArrayInstance.
            Array newArray = CreateArrayInstance(list.Count);
            list.CopyTo(newArray, 0);
            return newArray;
        }

        /// <summary>
        /// Every new value starts as an empty array of the element type; args are not used.
        /// </summary>
        internal override object CreateInstance(params object[] args) {
            return CreateArrayInstance(0);
        }

        private Array CreateArrayInstance(int length) {
            Type type = null;
            // The Unknown element type maps to DynamicObject arrays. Every other type maps through
            // DataUtilities.GetNativeType.
            if (elementType == DecisionsDefinedType.Unknown)
                type = typeof(DynamicObject);
            else {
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
