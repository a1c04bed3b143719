/*
 * Exposes lists and arrays as named virtual properties: Count, First, Last and one "All "
 * projection per element property for reads, and add, insert and replace operations for writes.
 * GetDescriptions advertises these names and GetValue and SetValue match the same constant
 * strings, so a name added to one must also be handled in the other. Any IList is accepted as
 * source or target. A fixed-size one such as an array is copied into a List<object>, changed, and
 * returned as a new array typed by the element type, while a growable list is changed in place and
 * returned unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Descripts arrays and lists.
	/// </summary>
	internal sealed class DataDescriptionArrayFactory : DataDescriptionFactory
	{
		/// <summary>
		/// Declared item type of the list; it types First, Last and the write descriptions,
		/// supplies the "All " sub-properties, is checked against every written value, and sets the
		/// element type of arrays this factory creates.
		/// </summary>
		private DecisionsType elementType;

		private const string Property_Read_Count = "Count";
		internal const string Property_Read_First = "First";
		private const string Property_Read_Last = "Last";
		/// <summary>
		/// Prefixed to each element read property name, e.g. an element property "Name" is offered
		/// as "All Name"; GetValue rebuilds the same joined names to find a match.
		/// </summary>
		private const string Property_Read_All_Prefix = "All ";
		internal const string Property_Write_Add = "Add at end";
		private const string Property_Write_Insert = "Insert at begining";
		private const string Property_Write_Replace = "Replace items";

		public DataDescriptionArrayFactory(DecisionsType elementType)
		{
			if(elementType == null)
				throw new ArgumentNullException("elementType");

            this.elementType = elementType;
		}

		internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
		{
            // It always has this because of the virtual sub properties.
			return true;
		}

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{
			List<DataDescription> list = new List<DataDescription>();

			if(descriptionType == DataDescriptionType.Read)
			{
				list.Add(new DataDescription(new QuameVex(typeof(int)), Property_Read_Count, false, false, true));
				// First and Last share the element type, so their values can be read with the
				// element's own factory.
				list.Add(new DataDescription(elementType, Property_Read_First, false, false, true));
				list.Add(new DataDescription(elementType, Property_Read_Last, false, false, true));

                // This gets the read set of this object, and makes an "All " list of it. 
                // This lets you "get all" of any subproperty on the elements of the list.
                foreach (DataDescription description in DataDescriptionFactory.CreateFactory(elementType, false).GetDescriptions(DataDescriptionType.Read) ?? new DataDescription[0])
                {
                    // The clone, not the description returned by the element factory, is flagged
                    // as a list and renamed.
                    DataDescription newDescription = description.CloneData();
                    newDescription.IsList = true;
                    newDescription.Name = Property_Read_All_Prefix + description.Name;
                    list.Add(newDescription);
                }
			}
			else if(descriptionType == DataDescriptionType.Write)
			{
				list.Add(new DataDescription(elementType, Property_Write_Add, false, false, false){IsSealed = true});
				list.Add(new DataDescription(elementType, Property_Write_Insert, false, false, false){IsSealed = true});
				list.Add(new DataDescription(elementType, Property_Write_Replace, false, false, false){IsSealed = true});
			}

			return list.ToArray();
		}

		internal override object GetValue(object source, string member, bool throwError = true)
		{
			// Any source that is not an IList, null included, throws here before the member is
			// looked at.
			IList list = source as IList;
			if (list == null)
				throw new ArgumentException("Invalid source object type.", nameof(source));

			if(member == Property_Read_Count)
				return list.Count;

			if(member == Property_Read_First)
			{
				// An empty list yields null for First rather than throwing; Last below behaves the
				// same way.
				if(list.Count <= 0)
					return null;
				return list[0];
			}

			if(member == Property_Read_Last)
			{
				if(list.Count <= 0)
					return null;
				return list[list.Count - 1];
			}

            // The null check keeps StartsWith from throwing; a null member then fails int.TryParse
            // below and ends in the not-found path.
            if (member != null && member.StartsWith(Property_Read_All_Prefix))
            {
                // The element descriptions are fetched again on each read to find which one the
                // requested name was built from; "All X", where X is not an element read property,
                // falls through to index parsing and then to not found.
                foreach (DataDescription description in DataDescriptionFactory.CreateFactory(elementType, false).GetDescriptions(DataDescriptionType.Read) ?? new DataDescription[0])
                {
                    string name = Property_Read_All_Prefix + description.Name;
                    if (member == name)
                    {
                        List<object> listValues = new List<object>();
                        // Null elements are skipped, and a sub-value that is itself an IList is
                        // flattened, e.g. elements whose "Tags" are [a, b] and [c] give [a, b, c];
                        // the array length is therefore the flattened count, not the list count.
                        foreach (object subObject in list)
                        {
                            if (subObject == null)
                                continue;
                            object result = DataUtilities.GetValue(subObject, description.Name, false);
                            if (result is IList)
                                listValues.AddRange(((IList)result).OfType<object>());
                            else
                                listValues.Add(result);
                        }

						Type arrayType = DataUtilities.GetNativeType(description.Type); // getting native type, in case it is a nullable.
						if ( arrayType.IsValueType )
							arrayType = typeof(Nullable<>).MakeGenericType(arrayType); // array must be nullable, if it is for a value type.
						Array array = Array.CreateInstance(arrayType, listValues.Count);
                        for ( int i = 0; i < listValues.Count; i++ )
                        {
                            object current = listValues[i];
                            array.SetValue(current, i);
                        }
                        return array;
                    }
                }
            }

            int index;
			// A numeric member indexes the list, counting from the start when non-negative and
			// from the end when negative: with 3 items "-1" gives item 2, "-3" gives item 0, and
			// "3" or "-4" give null.
			if(int.TryParse(member, out index))
			{
				if(index >= 0)
				{		
					if(index >= list.Count)
						return null;
					return list[index];
				}
	
				if(-index > list.Count)
					return null;
			
				return list[list.Count + index];
			}

			if(throwError)
				throw new InvalidOperationException($"Member '{member}' not found.");

			return null;
		}

		internal override object SetValue(object target, string member, object value)
		{
			IList list = target as IList;
			if (list == null)
				throw new ArgumentException("Invalid target object type.", nameof(target));

			// The value is checked against the element type before the list is touched, so a
			// rejected value leaves the target unchanged.
			if(!elementType.CanAssignValue(value))
				throw new Exception("value '" + (value == null ? "null" : value.ToString()) + "' is not assignable to type '" + elementType.ToString() + "'");

			// This will copy the array into a modifiable list.
			bool modifiedInPlace = true;
			// Arrays report a fixed size, so they are copied into a growable list; the caller then
			// receives a new array and must use the returned object instead of the original
			// target.
			if(list.IsFixedSize)
			{
				if(list.Count > 0)
				{
					object[] newObjects = new object[list.Count];
					list.CopyTo(newObjects, 0);
					list = new List<object>(newObjects);
				}
				else
					list = new List<object>();
				modifiedInPlace = false;
			}

			if(member == Property_Write_Add)
			{
				list.Add(value);
			}
			else if(member == Property_Write_Insert)
			{
				list.Insert(0, value);
			}
			else if(member == Property_Write_Replace)
			{
				// Replace leaves exactly one item, the new value, whatever the list held before.
				list.Clear();
				list.Add(value);
			}
			else
				throw new InvalidOperationException($"Member '{member}' not found.");

			if(modifiedInPlace)
				return target;

			// The result is rebuilt through CreateArrayInstance, so its element type follows
			// elementType rather than object.
			Array newArray = CreateArrayInstance(list.Count);
			list.CopyTo(newArray, 0);
			return newArray;
		}

		internal override object CreateInstance(params object[] args)
		{
			// The arguments are ignored and an empty array of the element type is returned.
			return CreateArrayInstance(0);
		}

		private Array CreateArrayInstance(int length)
		{
			Type arrayType = null;
			// It's fine, so long as the references are the same.
			if(elementType == DecisionsDefinedType.Unknown)
				arrayType = typeof(DynamicObject);
			else
				arrayType = DataUtilities.GetNativeType(elementType);

			return Array.CreateInstance(arrayType, length);
		}

		internal override object GetDefaultValue()
		{
			return null;
		}
	}
}
