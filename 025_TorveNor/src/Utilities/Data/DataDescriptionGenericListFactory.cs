/*
 * Describes and accesses generic list data, such as List<T>. The constructor takes the list's own
 * type and keeps its first generic argument as the element type. That element type then types the
 * published members and the arrays and lists created here. GetDescriptions lists Count, First
 * Item, Last Item and an all-items array for reading, and Add Item and Replace items for writing.
 * GetValue and SetValue resolve those names against any IList, and writes always change the given
 * list in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ProcessModel;

namespace TorveNor.Utilities.Data {
    internal sealed class DataDescriptionGenericListFactory : DataDescriptionFactory {

        private const string Property_Read_Count = "Count";
        internal const string Property_Read_First = "First Item";
        private const string Property_Read_Last = "Last Item";
        private const string Property_Read_All_Prefix = "All Items as Array";
        internal const string Property_Write_Add = "Add Item";
        private const string Property_Write_Replace = "Replace items";

        private DecisionsType elementType;

        public DataDescriptionGenericListFactory(DecisionsType listDataType) {
            if (listDataType == null)
                throw new ArgumentNullException("elementType");

            // For example, a List<int> type yields int. A non-generic type is used as the element
            // type itself.
            this.elementType = GetDecisionsTypeFromList(listDataType);
        }

        private DecisionsType GetDecisionsTypeFromList(DecisionsType listDataType)
        {
            var nativeType = listDataType.GetNativeType();
            // Only the first generic argument is used.
            if (nativeType.IsGenericType)
            {
                return new QuameVex(nativeType.GetGenericArguments()[0]);
            }
            return new QuameVex(nativeType);
        }

        /// <summary>
        /// Always true; description types other than Read and Write get an empty array.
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
                descriptions.Add(new DataDescription(elementType, Property_Read_All_Prefix, true, true, false));
            } else if (descriptionType == DataDescriptionType.Write) {
                descriptions.Add(new DataDescription(elementType, Property_Write_Add, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(elementType, Property_Write_Replace, true, false, false) { IsSealed = true });
            }
            return descriptions.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true) {
            IList list = source as IList;
            if (list == null)
                throw new ArgumentException("Invalid source object type.", "source");

            // First Item and Last Item return null on an empty list instead of throwing.
            if (member == Property_Read_Count)
                return list.Count;
            else if (member == Property_Read_First)
                return list.Count > 0 ? list[0] : null;
            else if (member == Property_Read_Last)
                return list.Count > 0 ? list[list.Count - 1] : null;
            else {
                int index;
                if (member == Property_Read_All_Prefix)
                {
                    // Copies the whole list into a new array of the element's native type. An
                    // empty list gives an empty array.
                    var data = Array.CreateInstance(elementType.GetNativeType(), list.Count);
                    list.CopyTo(data, 0);
                    return data;
                }
                
                // With 4 items, "-1" gives the last item, while "-5" and "4" both give null. A
                // non-numeric unknown name throws only when throwError is set.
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
            IList valueList = value as IList;
            if (list == null)
                throw new ArgumentException("Invalid target object type.", "target");

            // Add checks the single value against the element type before the list is touched.
            if (member.Equals(Property_Write_Add) && !elementType.CanAssignValue(value))
            {
                throw new Exception("value '" + (value == null ? "null" : value.ToString()) + "' is not assignable to type '" + elementType.ToString() + "'");
            }

            if (member.Equals(Property_Write_Replace))
            {
                // Replace needs an IList value and checks only its first item against the element
                // type. An empty value list passes the check and simply clears the target.
                if (valueList == null || (valueList.Count > 0 && !elementType.CanAssignValue(valueList[0])))
                {
                    throw new Exception("values '" + (value == null ? "null" : value.ToString()) + "' are not assignable to type '" + elementType.ToString() + "'");
                }
            }

            if (member == Property_Write_Add){
                list.Add(value);
            }else if (member == Property_Write_Replace){
                // Clears the target, then copies every item of the value list in order, so the
                // target ends up holding the same items as the value.
                list.Clear();
                foreach (var val in valueList)
                {
                    list.Add(val);
                }
            }else {
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            }
            // The same list instance is returned after the change; no new collection is created.
            return list;
        }

        internal override object CreateInstance(params object[] args) {
            // Builds an empty List<T>, taking T from a zero-length array made by
            // CreateArrayInstance. An Unknown element type therefore gives List<DynamicObject>.
            return Activator.CreateInstance(typeof(List<>).MakeGenericType(CreateArrayInstance(0).GetType().GetElementType()));
        }

        private Array CreateArrayInstance(int length){
            Type type = null;
            // The Unknown element type maps to DynamicObject. Every other type maps through
            // DataUtilities.GetNativeType.
            if (elementType == DecisionsDefinedType.Unknown){
                type = typeof(DynamicObject);
            }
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
