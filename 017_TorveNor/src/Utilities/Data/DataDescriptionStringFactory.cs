/*
 * Describes strings as having no advertised sub-properties while GetValue still answers Length,
 * "Is empty" and "Value", treating a null string like an empty one. Only "Value" can be written,
 * and CreateInstance gives an empty string.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// This class can generate a set of DataDescriptions for a given String Type.
	/// </summary>
	internal sealed class DataDescriptionStringFactory : DataDescriptionTypeBasedFactory
	{
		private const string Property_Length = "Length";
		private const string Property_Empty = "Is empty";
		
		public DataDescriptionStringFactory()
			:base(typeof(string))
		{
		    //It is empty by design.
		}

		internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
		{
			// False for every flag value, and GetDescriptions below returns an empty array, yet
			// GetValue still answers the members named above.
			return false;
		}

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{		
			if((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
				return new DataDescription[0];

			List<DataDescription> list = new List<DataDescription>();

			return list.ToArray();
		}

		internal override object GetValue(object source, string member, bool throwError = true)
		{
			// Null is accepted as a source and is read as an empty string by every member below.
			if (source != null && !(source is string))
				throw new ArgumentException("Invalid source object type.", nameof(source));

			string str = source as string;

			if(member == Property_Length)
				return str == null ? 0 : str.Length;
			if(member == Property_Empty)
				return str == null || string.IsNullOrEmpty(str);
            if(member == "Value")
                return str ?? string.Empty;

			if(throwError)
				throw new InvalidOperationException($"Member '{member}' not found.");

			return null;
		}

		internal override object SetValue(object target, string member, object value)
		{
			// Writing "Value" returns the new value itself as the result, ignoring target, so the
			// caller must keep the returned object.
			if(member == "Value")
				return value;

			throw new InvalidOperationException("String has no writable properties.");
		}

		internal override object CreateInstance(params object[] args)
		{
			return string.Empty;
		}
	}
}
