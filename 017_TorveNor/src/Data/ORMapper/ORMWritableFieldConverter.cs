/*
 * Stores a member as an ObjectGraphSerializer byte payload. GetValue wraps arrays whose element
 * type is an interface or abstract class in a WritableHolder before serializing. SetValue
 * deserializes the bytes and, when a holder comes back, unpacks its content into a new array of
 * childPropertyType.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Data.ORMapper
{
	public class ORMWritableFieldConverter : BaseConverter
	{
		public ORMWritableFieldConverter() :
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_byteArray, false)
		{
		}

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			if (value == null || !(value is byte[]))
			{
				return;
			}
			object rawValue = ObjectGraphSerializer.Deserialize((byte[])value, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
			if (rawValue is WritableHolder holder)
			{
				// The holder gives back one item alone and several as an object array: they are
				// set as an array of the field's item type.
				object[] items = holder.Value as object[] ?? (holder.Value == null ? new object[0] : new[] { holder.Value });
				// Array.Copy checks each item against childPropertyType and throws if one cannot
				// be stored. A holder with a null value gives an empty array, and one with a
				// single item gives a one-element array.
				Array array = Array.CreateInstance(childPropertyType, items.Length);
				Array.Copy(items, array, items.Length);
				rawValue = array;
			}
			// Results that are not holders, including null, are set on the member as they are.
			accessor.SetValue(owner, rawValue);

		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			object value = accessor.GetValue(owner);

			if (value == null)
			{
				return null;
			}
			// An array of an interface or abstract type (items of several kinds, e.g. an assignment's
			// escalation handlers) goes in a holder, whose items are written as writables; an array
			// at the top is data-contract serialized, which knows none of the kinds.
			Type elementType = value.GetType().GetElementType();
			// Values that are not arrays have no element type and are serialized as they are, as
			// are arrays of concrete types.
			if (elementType != null && (elementType.IsInterface || elementType.IsAbstract))
			{
				value = new WritableHolder() { Value = value };
			}
			return ObjectGraphSerializer.Serialize(value);
		}
    }
}
