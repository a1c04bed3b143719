/*
 * Copies an object's members to and from named values in read and write streams, decides whether a
 * type is writable, and wraps a graph serializer for byte-array reading, writing and cloning. The
 * stream methods come in two pairs. One pair moves every writable member. The other moves only
 * members marked with DataMemberAttribute. IsWritable keeps its results in two static sets so that
 * repeat checks skip reflection and trial serialization.
 */
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
	public class WritableHelper
	{
		
		/// <summary>
		/// Types already found writable. This set has its own lock object, separate from the
		/// not-writable set, so each set is locked on its own.
		/// </summary>
		private static HashSet<Type> isWritableSet = new HashSet<Type>();
		private static object isWritableSetSyncRoot = new object();
		/// <summary>
		/// Types found not writable, kept so that later calls for the same type skip the attribute
		/// checks and the trial serialization.
		/// </summary>
		private static HashSet<Type> isNotWritableSet = new HashSet<Type>();
		private static object isNotWritableSetSyncRoot = new object();

		#region Helper Methods

		#region Simple Writable attribute methods

		/// <summary>
		/// Sets every writable member whose name the stream contains, even when the stored value is
		/// null. Members absent from the stream keep their current values. Returns true only if at
		/// least one stored value was non-null, so an empty stream or one holding only nulls yields
		/// false.
		/// </summary>
		public static bool ReadObject(object o, ReadStream rs)
		{
			DataMemberAccessor[] accs = DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(),true,false);
			bool atLeastOne = false;
			foreach (DataMemberAccessor acc in accs)
			{
				if (rs.ContainsValue(acc.Name)) 
				{
					object dbValue = rs.GetValue(acc.Name, acc.DataType);
					if (dbValue != null) atLeastOne = true;
					acc.SetValue(o, dbValue);
				}
			}
			return atLeastOne;
		}

		/// <summary>
		/// Adds every writable member's current value under its name, nulls included. ReadObject
		/// reads these back by the same names.
		/// </summary>
		public static void WriteObject(object o, WriteStream ws)
		{
			DataMemberAccessor[] accs = DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(),true,false);
			foreach (DataMemberAccessor acc in accs)
			{
				ws.Add(acc.Name, acc.GetValue(o));
			}
		}

		#endregion

		#region Serializable Writable Methods
		/// <summary>
		/// Walks all data members but sets only those marked with DataMemberAttribute (inherited
		/// attributes count) that are also present in the stream. It returns nothing, unlike
		/// ReadObject.
		/// </summary>
		public static void ReadDataContractObject(object o, ReadStream rs)
		{
			DataMemberAccessor[] accs = DataUtilities.GetDataMemberAccessorsForClass(o.GetType(),true,false);
			foreach (DataMemberAccessor acc in accs)
			{
				if (rs.ContainsValue(acc.Name))
				{
					if (!ArrayUtilities.IsEmpty(acc.GetCustomAttributes(typeof(DataMemberAttribute),true)))
					{
						acc.SetValue(o, rs.GetValue(acc.Name, acc.DataType));
					}
				}
			}
		}

		/// <summary>
		/// Applies the same DataMemberAttribute filter as ReadDataContractObject, so unmarked
		/// members are never written.
		/// </summary>
		public static void WriteDataContractObject(object o, WriteStream ws)
		{
			DataMemberAccessor[] accs = DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false);
			foreach (DataMemberAccessor acc in accs)
			{
				if (!ArrayUtilities.IsEmpty(acc.GetCustomAttributes(typeof(DataMemberAttribute), true)))
				{
					ws.Add(acc.Name, acc.GetValue(o));
				}
			}
		}
		#endregion

		/// <summary>
		/// Determines if a type is writable. 
		/// </summary>
		public static bool IsWritable(Type t)
		{


			lock (isWritableSetSyncRoot)
			{
				if (isWritableSet.Contains(t))
					return true;
			}

			// NotWritableAttribute is tested before any positive marker, so it overrides
			// IWritable, WritableAttribute and DataContractAttribute on the same type.
			lock (isNotWritableSetSyncRoot)
			{
				if (isNotWritableSet.Contains(t))
					return false;

				// A type marked NotWritable is recorded as not writable and reported so at once.
				if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(NotWritableAttribute), true)))
				{
					isNotWritableSet.Add(t);
					return false;
				}
			}

			// Checks in order: IWritable implementation, then WritableAttribute, then
			// DataContractAttribute. The first match is cached as writable.
			if (typeof(IWritable).IsAssignableFrom(t))
			{
				lock (isWritableSetSyncRoot)
				{
					isWritableSet.Add(t);
				}
				return true;
			}
			else if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(WritableAttribute), true)))
			{
				lock (isWritableSetSyncRoot)
				{
					isWritableSet.Add(t);
				}
				return true;
			}
			else if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(DataContractAttribute), true)))
			{
				lock (isWritableSetSyncRoot)
				{
					isWritableSet.Add(t);
				}
				return true;
			} 
			else
			{
				
				// The fallback applies only to public non-array types. Such a type counts as
				// writable if a default instance can be created and serialized by
				// DataContractSerializer. A missing parameterless constructor or any serializer
				// exception marks it as failed.
				if (t.IsPublic && ! t.IsArray)
				{
					bool failed = false; 
					using (MemoryStream ms = new MemoryStream())
					{
						// Try to serialize with a data contract serializer.
						try
						{
							object o = Activator.CreateInstance(t);
							DataContractSerializer ser = new DataContractSerializer(t);
							ser.WriteObject(ms, o);
						} 
						catch 
						{							
							failed = true;
						}
						finally 
						{
							ms.Close();
						}
						if (!failed)
						{
							lock (isWritableSetSyncRoot)
							{
								isWritableSet.Add(t);
							}
							return true;
						}
					}
				}
				// Failed, non-public and array types are cached as not writable, so they are never
				// retried.
				lock (isNotWritableSetSyncRoot)
				{
					isNotWritableSet.Add(t);
				}
				return false;
			}

		}
		/// <summary>
		/// Convenience method for reading things that have been saved
		/// </summary>
		public static object Read(byte[] data)
		{
			// Both convenience overloads use the Inherit reference policy.
			return Read(data, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		/// <summary>
		/// Convenience method for reading things that have been saved
		/// </summary>
		public static T Read<T>(byte[] data)
		{
			return Read<T>(data, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		/// <summary>
		/// Reads a data object
		/// </summary>
		public static object Read(byte[] data, DataGraph.ReferenceUpdatePolicy forceReferenceUpdate)
		{
			return ObjectGraphSerializer.Deserialize(data, forceReferenceUpdate);
		}

		/// <summary>
		/// Reads a data object
		/// </summary>
		public static T Read<T>(byte[] data, DataGraph.ReferenceUpdatePolicy forceReferenceUpdate)
		{
			return ObjectGraphSerializer.Deserialize<T>(data, forceReferenceUpdate);
		}

		/// <summary>
		/// Writes a data object
		/// </summary>
		public static byte[] Write(object o)
		{
			return ObjectGraphSerializer.Serialize(o);
		}

		/// <summary>
		/// Clones a data object
		/// </summary>
		public static T Clone<T>(T input)
		{
			// Copies by serializing to bytes and reading them back, with NoUpdate instead of the
			// Inherit policy that the plain Read overloads use.
			return Read<T>(Write(input), DataGraph.ReferenceUpdatePolicy.NoUpdate);
		}
		#endregion
	}

	/// <summary>
	/// The Writable Value Attribute can be used to attach a writable value to an object that is in-line with that object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public sealed class WritableValueAttribute : Attribute
	{
	}

}
