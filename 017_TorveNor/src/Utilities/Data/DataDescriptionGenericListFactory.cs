/*
 * Exposes a list type to the mapping layer. Its element type is the first generic argument of the
 * list's native type. Read members are Count, First Item, Last Item and All Items as Array, and
 * GetValue also accepts numeric index members. Write members are Add Item and Replace items, which
 * change the target IList in place and return it. CreateInstance produces an empty List of the
 * element's native type.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Utilities.Data
{

    internal sealed class DataDescriptionGenericListFactory : DataDescriptionFactory
    {
        /// <summary>
        /// For List&lt;string&gt; this is string; a non-generic native type is used as the element
        /// type itself.
        /// </summary>
        private DecisionsType elementType;

        private const string Property_Read_Count = "Count";
        internal const String Property_Read_First = "First Item";
        private const string Property_Read_Last = "Last Item";
        private const string Property_Read_All_Prefix = "All Items as Array";

        internal const string Property_Write_Add = "Add Item";
        private const string Property_Write_Replace = "Replace items";

        public DataDescriptionGenericListFactory(DecisionsType listDataType)
        {
            if(listDataType == null)
            {
                throw new ArgumentNullException("elementType");
            }

            this.elementType = this.GetDecisionsTypeFromList(listDataType);
        }

        private DecisionsType GetDecisionsTypeFromList(DecisionsType listDataType)
        {
            Type type = listDataType.GetNativeType();
            if (type.IsGenericType)
            {
                // Only the first generic argument is taken, so a type with several arguments keeps
                // only its first one.
                return new QuameVex(type.GetGenericArguments()[0]);
            }

            return new QuameVex(type);
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return true;
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            List<DataDescription> descriptions = new List<DataDescription>();

            if (descriptionType == DataDescriptionType.Read)
            {
                descriptions.Add(new DataDescription(new QuameVex(typeof(int)), Property_Read_Count, false, false, true));
                descriptions.Add(new DataDescription(this.elementType, Property_Read_First, false, false, true));
                descriptions.Add(new DataDescription(this.elementType, Property_Read_Last, false, false, true));
                descriptions.Add(new DataDescription(this.elementType, Property_Read_All_Prefix, true, true, false));
            }
            else if (descriptionType == DataDescriptionType.Write)
            {
                // The Write members are sealed, unlike the Read ones.
                descriptions.Add(new DataDescription(this.elementType, Property_Write_Add, false, false, false) { IsSealed = true });
                descriptions.Add(new DataDescription(this.elementType, Property_Write_Replace, true, false, false) { IsSealed = true });
            }

            return descriptions.ToArray();
        }

        /// <summary>
        /// A source that is not an IList throws, even when throwError is false.
        /// </summary>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            IList list = source as IList;
            if (list == null)
            {
                throw new ArgumentException("Invalid source object type.", "source");
            }

            if (member == Property_Read_Count)
            {
                return list.Count;
            }
            else if (member == Property_Read_First)
            {
                // Empty lists give null for First Item and Last Item instead of throwing.
                if (list.Count <= 0)
                    return null;
                return list[0];
            }
            else if (member == Property_Read_Last)
            {
                if (list.Count <= 0)
                    return null;
                return list[list.Count - 1];
            }
            else if (member == Property_Read_All_Prefix)
            {
                // Copies into a typed array of the element's native type with the same length as
                // the list.
                Array retVal = Array.CreateInstance(this.elementType.GetNativeType(), list.Count);
                list.CopyTo(retVal, 0);
                return retVal;
            }
            else
            {
                int ordinal;
                // Numeric members index from the front when non-negative and from the back when
                // negative. For a list of 3, "-1" gives list[2], "-3" gives list[0], and both "-4"
                // and "3" give null.
                if (int.TryParse(member, out ordinal))
                {
                    if (ordinal >= 0)
                    {
                        if (ordinal >= list.Count)
                        {
                            return null;
                        }
                        return list[ordinal];
                    }
                    else
                    {
                        if (-ordinal > list.Count)
                        {
                            return null;
                        }
                        return list[list.Count + ordinal];
                    }
                }
            }

            // Unknown, non-numeric members throw only when throwError is set; otherwise they
            // return null.
            if (throwError)
            {
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            }

            return null;
        }

        internal override object SetValue(object target, string member, object value)
        {
            IList list = target as IList;
            if (list == null)
            {
                throw new ArgumentException("Invalid target object type.", "target");
            }

            // This is null when the value is not an IList, and Replace items then fails the check
            // below.
            IList argsList = value as IList;

            // Add Item checks that the single value can be assigned to the element type.
            if (member.Equals(Property_Write_Add) && !this.elementType.CanAssignValue(value))
            {
                throw new Exception("value '" + (value == null ? "null" : value.ToString()) + "' is not assignable to type '" +  this.elementType.ToString() + "'");
            }
            if (member.Equals(Property_Write_Replace))
            {
                // Only the first element is checked, and an empty list passes, so Replace items
                // with no values simply clears the target.
                if (argsList == null || (argsList.Count > 0 && !this.elementType.CanAssignValue(argsList[0])))
                {
                    throw new Exception("values '" + (value == null ? "null" : value.ToString()) + "' are not assignable to type '" + this.elementType.ToString() + "'");
                }
            }

            if (member == Property_Write_Add)
            {
                list.Add(value);
            }
            else if (member == Property_Write_Replace)
            {
                // The target is cleared before the copy, and the same list object is returned.
                list.Clear();

                foreach(var arg in argsList)
                {
                    list.Add(arg);
                }
            }
            else
            {
                // Unknown write members always throw, with no throwError option.
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            }

            return list;
        }

        internal override object CreateInstance(params object[] args)
        {
            // A new instance is always an empty List of the element type, so items can be added to it.
            return Activator.CreateInstance(typeof(List<>).MakeGenericType(this.CreateArrayInstance(0).GetType().GetElementType()));
        }

        /// <summary>
        /// The array serves to obtain the native element type; CreateInstance uses a zero-length
        /// one.
        /// </summary>
        private Array CreateArrayInstance(int length)
        {
            Type type = null;

            // An Unknown element type maps to DynamicObject, so CreateInstance then yields a
            // List<DynamicObject>.
            if (this.elementType == DecisionsDefinedType.Unknown)
            {
                type = typeof(DynamicObject);
            }
            else
            {
                type = DataUtilities.GetNativeType(this.elementType);
            }

            return Array.CreateInstance(type, length);
        }

        /// <summary>
        /// Lists have no default value; null is returned.
        /// </summary>
        internal override object GetDefaultValue()
        {
            return null;
        }
    }
}
