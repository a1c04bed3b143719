#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
#endregion

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// A factory for declared defined types, whose properties are
	/// looked up through <see cref="SelveNo"/>.
	/// </summary>
	internal sealed class DataDescriptionDeclaredFactory : DataDescriptionFactory
	{
		private DecisionsDefinedType type;
		private Dictionary<string, DataDescription> properties;
		private void Initialize()
		{
		}

		/// <summary>
		/// DataDescriptionDeclaredFactory constructor.
		/// </summary>
		/// <param name="type"></param>
		public DataDescriptionDeclaredFactory(DecisionsDefinedType type)
		{
			if(type == null)
				throw new ArgumentNullException("type");

			this.type = type;

			Initialize();
		}

		#region IDataDescriptionFactory Members
		private void Build()
		{
			// Properties are built once per factory instance and never refreshed, even if the
			// type's metadata is later invalidated.
			if(properties != null)
				return;

			properties = new Dictionary<string, DataDescription>();
			foreach(DataDescription prop in SelveNo.GetProperties(type))
			{
				// Property names must be unique per type. A duplicate fails the whole build here,
				// and properties stays a partly filled dictionary, so later calls do not run the
				// check again.
				if(properties.ContainsKey(prop.Name))
				{
					throw new Exception("A property of with the name " + prop.Name + " is duplicated on type " + type.Name);
				}
				properties.Add(prop.Name, prop);
			}
		}	

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{
			Build();

			List<DataDescription> resultList = new List<DataDescription>();
		
			foreach(DataDescription data in properties.Values)
			{
				// Each description is cloned so callers can change the returned items without
				// touching the cached property set.
				resultList.Add(data.CloneData());
			}
			DataDescription[] result = resultList.ToArray();

			// Sorts by name so callers get a stable order; the dictionary's order is not used. A
			// pair where either name is null compares as equal, so those entries keep no fixed
			// place.
			Array.Sort(result, (d1, d2) => {
			    if(d1.Name == null || d2.Name == null) return 0;
			    return d1.Name.CompareTo(d2.Name);});
			return result;
		}
		
		internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
		{
			Build();
			return properties.Count > 0;
		}
		
		internal override object GetValue(object source, string member, bool throwError = true)
		{			
			if(source == null)
				throw new ArgumentNullException("source");
			if(string.IsNullOrEmpty(member))
				throw new ArgumentNullException("member");			
			if(!(source is DynamicObject))
				throw new ArgumentException("Source must be a DynamicObject.", "source");
			// The name is looked up in the object's own Data, not in the built property set, so a
			// missing Data array gives null instead of an exception.
			var matchingData = (source as DynamicObject).Data?.FirstOrDefault(d => d.Name == member);
			// When throwError is false, a missing member returns null, the same as a member whose
			// value is null.
			if (matchingData == null && throwError)
				throw new Exception(string.Format("Invalid DynamicObject. Property {0}.{1} was not found.",type.Name,member));

			return matchingData?.OutputValue;
		}

		internal override object SetValue(object target, string member, object value)
		{			
			Build();
			if(target == null)
				throw new ArgumentNullException("target");
			if(string.IsNullOrEmpty(member))
				throw new ArgumentNullException("member");
			if(!(target is DynamicObject))
				throw new ArgumentException("Source type must be DynamicObject.", "target");
			// The member must be declared on the type and also present in the object's Data, so an
			// object built from older metadata can still fail at the second check.
			if(properties != null && !properties.ContainsKey(member))				
				throw new ArgumentException(string.Format("Type '{0}' does not have a property named '{1}'.", type.Name, member), "member");
			var matchingData = (target as DynamicObject).Data?.FirstOrDefault(d => d.Name == member);
			if (matchingData == null)
				throw new InvalidOperationException(string.Format("Invalid DynamicObject. Property {0}.{1} was not found.",type.Name,member));


			if(properties != null)
			{
				DataDescription desc = properties[member];
				// Null is stored as is when the property allows null or is a list. Otherwise null
				// reaches the single-item path, where CanAssignValue decides.
				if(value == null && (desc.CanBeNull || desc.IsList))
				{
					matchingData.OutputValue = value;
				}
				else
				{
					// A non-null value must match the property's list-ness: an array only goes to
					// a list property and a single item only to a non-list property.
					if((value is Array) != desc.IsList)
						throw new InvalidOperationException("Cannot assign a single item to/from an array.");
					
					if(value is Array) // Array --> Array
					{
						Array array = (Array)value;
						bool success = true;
						Type nativeType = null;
						if(desc.Type is QuameVex)
							nativeType = ((QuameVex)desc.Type).ToNativeType();

						bool areConvertible = true;
						bool typesMismatch = false;
						// The loop stops at the first element the property type refuses. Every
						// element is checked before any conversion happens, so a failure leaves
						// the stored value unchanged.
						for(int i = 0; i < array.Length; i++)
						{
							object val = array.GetValue(i);
							if(!desc.Type.CanAssignValue(val))
							{
								success = false;
								break;
							}
							if(nativeType != null && val != null)
							{
								if(!(val is IConvertible))
									areConvertible = false;
								else if(val.GetType() != nativeType)
									typesMismatch = true;
							}
						}
						if(!success)
							throw new InvalidOperationException("At least one array failed to convert.");
						// The converted copy is made only when every non-null element is
						// IConvertible and at least one has a different runtime type. When no
						// conversion is needed, the original array is stored as passed in.
						if(nativeType != null && areConvertible && typesMismatch)
						{
							// copy and convert array to desired type
							Array desiredArray = Array.CreateInstance(nativeType, array.Length);
							// Null elements are skipped below, so their slots keep the default
							// value of the native type. For example, a null in an int array
							// becomes 0.
							Array.Clear(desiredArray, 0, desiredArray.Length);
							for(int i = 0; i < array.Length; i++)
							{
								object val = array.GetValue(i);
								// For example, an Int64 element bound for an Int32 property is
								// narrowed by Convert.ChangeType, which throws if the value does
								// not fit.
								if(val != null && val.GetType() != nativeType)
									val = Convert.ChangeType(val, nativeType);
								if(val != null)
									desiredArray.SetValue(val, i);
							}
							array = desiredArray;
						}
						matchingData.OutputValue = array;
					}
					else // Item --> Item
					{
						if(desc.CanBeNull && value == null)
						{
							matchingData.OutputValue = value;
						}
						else
						{
							if( value != null 
								&& value is IConvertible
								&& desc.Type is QuameVex)
							{
								// Convert to target native type if it is possible.
								Type nativeType = ((QuameVex)desc.Type).ToNativeType();
								if(nativeType != value.GetType())
								{
									// Convert.ChangeType can throw on a failed or overflowing
									// conversion. The exception passes to the caller before
									// anything is stored.
									value = Convert.ChangeType(value, nativeType);
								}
							}
							if(!desc.Type.CanAssignValue(value))
							{
								throw new InvalidOperationException(string.Format("Cannot assign value '{0}' to property {1}.{2}.", value == null ? "<null>" : value.ToString(), type.Name, member));
							}
							matchingData.OutputValue = value;
						}
					}
				}
			}
						
			return target;
		}

		internal override object CreateInstance(params object[] args)
		{
			Build();
			DynamicObject result = new DynamicObject(type);
			List<DataPair> resultData = new List<DataPair>();
			foreach(DataDescription data in properties.Values)
			{				
				// Each property starts at its own factory's default value. Declared types give
				// null, so nested defined-type properties are not created eagerly.
				DataDescriptionFactory factory = CreateFactory(data);
				object value = factory.GetDefaultValue();
				resultData.Add(new DataPair { Name = data.Name, OutputValue = value});
			}
			result.Data = resultData.ToArray();
			return result;
		}

		internal override object GetDefaultValue()
		{
			return null;
		}
		#endregion
	}
	
	/// <summary>
	/// Provides method to scan defined types and project types to get properties.
	/// </summary>
	public static class SelveNo
	{
		private static int tempTypesCount = 0; // how many Temp Types have we introduced
		
		/// <summary>
		/// Resolver used for types that are not yet in the type registry.
		/// </summary>
		private static IDynamicTypeResolver resolver = null;
		
		/// <summary>
		/// Stores the metadata of the defined types by type name.
		/// </summary>
		private static SyncDictionary<string, DefinedTypeMetadata> types = null;
		
	    private static SyncDictionary<string, string[]> enumTypes = null;
		
		/// <summary>
		/// Creates an editable provider that represents the specified properties.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public static TorveNor.Design.Properties.DynamicObjectContextProvider GetEditableDynamicObjectContextProvider(DataDescription[] properties)
		{
			DecisionsDefinedType tempType = RegisterTempType(properties);
			object tempInstance = DataUtilities.CreateInstance(tempType, false);
			TorveNor.Design.Properties.DynamicObjectContextProvider provider = new TorveNor.Design.Properties.DynamicObjectContextProvider((DynamicObject)tempInstance);
			provider.AfterEditComplete += provider_AfterEditComplete;
			return provider;
		}
		
		/// <summary>
		/// Creates an editable provider that represents the specified properties, filled with the given values.
		/// </summary>
		/// <param name="properties"></param>
		/// <param name="values">Values to set; pairs whose name matches no property are ignored.</param>
		/// <returns></returns>
		public static TorveNor.Design.Properties.DynamicObjectContextProvider GetEditableDynamicObjectContextProvider(this DataDescription[] properties, DataPair[] values)
		{
			TorveNor.Design.Properties.DynamicObjectContextProvider provider = GetEditableDynamicObjectContextProvider(properties);
			if (values != null)
				provider.UpdateValues(values);
			return provider;
		}
		
		/// <summary>
		/// Creates an editable provider as above; with <paramref name="ensureClientSideData"/> the values are first
		/// brought to the form the client reads (see <see cref="EnsureClientSideData(DataPair[])"/>).
		/// </summary>
		public static TorveNor.Design.Properties.DynamicObjectContextProvider GetEditableDynamicObjectContextProvider(this DataDescription[] properties, DataPair[] values, bool ensureClientSideData)
		{
			return GetEditableDynamicObjectContextProvider(properties, ensureClientSideData ? EnsureClientSideData(values) : values);
		}
		
		/// <summary>
		/// Gets a copy of the data in the form the client can read: values of native classes become
		/// <see cref="DynamicObject"/>s and arrays of them <see cref="DynamicObject"/> arrays.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static DataPair[] EnsureClientSideData(DataPair[] data)
		{
			if (data == null)
				return null;
			return data.Select(EnsureClientSideData).ToArray();
		}
		
		public static DataPair EnsureClientSideData(DataPair data)
		{
			if (data == null)
				return null;
			return new DataPair(data.Name, ToClientSideValue(data.OutputValue));
		}
		
		public static DynamicObject EnsureClientSideData(DynamicObject obj)
		{
			if (obj == null)
				return null;
			return new DynamicObject()
			{
				Type = obj.Type,
				NativeTypeName = obj.NativeTypeName,
				Data = EnsureClientSideData(obj.Data)
			};
		}
		
		private static object ToClientSideValue(object value)
		{
			if (value == null || value is string || value.GetType().IsValueType)
				return value;
			if (value is DynamicObject)
				return EnsureClientSideData((DynamicObject)value);
			if (value is Array)
			{
				Array array = (Array)value;
				Type elementType = array.GetType().GetElementType();
				// Arrays of simple values are sent as they are.
				if (elementType == typeof(string) || elementType.IsValueType)
					return value;
				Array result = Array.CreateInstance(elementType == typeof(object) ? typeof(object) : typeof(DynamicObject), array.Length);
				for (int i = 0; i < array.Length; i++)
					result.SetValue(ToClientSideValue(array.GetValue(i)), i);
				return result;
			}
			// A native object is sent as a dynamic object of its type holding its readable properties.
			Type type = value.GetType();
			return new DynamicObject()
			{
				NativeTypeName = type.FullName,
				Data = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
					.Select(p => new DataPair(p.Name, ToClientSideValue(p.GetValue(value, null))))
					.ToArray()
			};
		}
		
		private static void provider_AfterEditComplete(TorveNor.Design.Properties.IContextProvider sender, TorveNor.Design.Properties.ContextProviderEditCompleteEventArgs args)
		{
			var prov = sender as TorveNor.Design.Properties.DynamicObjectContextProvider;
			if (prov == null || prov.Target == null || prov.Target.Type == null)
				return;

			// Dropping the cached metadata after an edit makes the next lookup go back to the
			// resolver for this type name.
			InvalidateDataType(prov.Target.Type.GetTypeName());
		}
		
		/// <summary>
		/// Registers a temp type in the type registry.
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		public static DecisionsDefinedType RegisterTempType(DataDescription[] properties)
		{
			// The counter makes each temp type name unique within the process, for example
			// TempType0, then TempType1. The increment is not atomic.
			string tempTypeName = "TempType" + tempTypesCount.ToString();
			string tempTypeFullName = "Decisions.Dynamic." + tempTypeName;
			tempTypesCount++;
			// Temp types are added to the same registry as resolved types. Nothing shown removes
			// them except an edit-complete invalidation.
			GetTypes()[tempTypeFullName] = new DefinedTypeMetadata
			{
				BaseClasses = new string[0],
				Properties = properties ?? new DataDescription[0],
			};
			return new DecisionsDefinedType()
			{
				DefinitionId = tempTypeFullName,
				Name = tempTypeName
			};
		}

		private static SyncDictionary<string, DefinedTypeMetadata> GetTypes()
		{
			// The lazy creation is not locked, so two threads that arrive at the same time may
			// each create a dictionary.
			if (types == null)
				types = new SyncDictionary<string, DefinedTypeMetadata>();
			return types;
		}
		
		private static SyncDictionary<string, string[]> GetEnumTypes()
		{
			if (enumTypes == null)
				enumTypes = new SyncDictionary<string, string[]>();
			return enumTypes;
		}

		private static DefinedTypeMetadata GetTypeMetadata(DecisionsType type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(type.GetTypeName()))
				throw new ArgumentException("type.DefinitionId cannot be null nor empty", "type");
			if (!GetTypes().ContainsKey(type.GetTypeName()))
			{
				if (resolver == null)
					return null; // there can't be a defined type metadata without a resolver, something has gone wrong
				// A type not yet cached is resolved once and its result cached, including a null
				// result, so ContainsKey stays true afterwards.
				GetTypes()[type.GetTypeName()] = resolver.Resolve(type);
			}
			return GetTypes()[type.GetTypeName()];
		}

		/// <summary>
		/// Registers an <see cref="IDynamicTypeResolver"/> to use for unknown defined types.
		/// </summary>
		/// <param name="typeResolver">The resolver to use.</param>
		public static void RegisterDefinedTypeResolver(IDynamicTypeResolver typeResolver)
		{
			if (typeResolver == null)
				throw new ArgumentNullException("typeResolver");
			resolver = typeResolver;
		}

		/// <summary>
		/// Gets an array of <see cref="DataDescription"/> objects that represents the properties of the specified type.
		/// </summary>
		/// <param name="type">The type to inspect.</param>
		/// <returns>An array of properties for the type.</returns>
		public static DataDescription[] GetProperties(DecisionsType type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(type.GetTypeName()))
				throw new ArgumentException("type.DefinitionId cannot be null nor empty", "type");
			Log log = new Log("SelveNo.GetProperties");
			DefinedTypeMetadata metadata = GetTypeMetadata(type);
			if (metadata == null)
			{
				log.Error("no type info is available for " + type.GetTypeName());
				return new DataDescription[0];
			}
			return metadata.Properties;			
		}

		/// <summary>
		/// Gets an array of <see cref="DataDescription"/> objects that represents the properties of the specified type.
		/// </summary>
		/// <param name="type">The type to inspect.</param>
		/// <returns>An array of properties for the type.</returns>
		public static DataDescription[] GetProperties(DecisionsDefinedType type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(type.DefinitionId))
				throw new ArgumentException("type.DefinitionId cannot be null nor empty", "type");
			Log log = new Log("SelveNo.GetProperties");
			DefinedTypeMetadata metadata = GetTypeMetadata(type);
			if (metadata == null)
			{
				log.Error("no type info is available for " + type.DefinitionId);
				return new DataDescription[0];
			}
			return metadata.Properties;
		}

        /// <summary>
		/// Indicates if instances of <paramref name="fromType"/> can be assigned to variables of the given type.
		/// </summary>
		/// <param name="type">The type to inspect.</param>
		/// <returns>True if the assignment is possible.</returns>
		public static bool IsAssignableFrom(this DecisionsType type, Type fromType)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (fromType == null)
				throw new ArgumentNullException("fromType");

			return IsAssignableFrom(type, new QuameVex(fromType));
		}
		
		/// <summary>
		/// Indicates if instances of <paramref name="fromType"/> can be assigned to variables of the given type.
		/// </summary>
		/// <param name="type">The type to inspect.</param>
		/// <returns>True if the assignment is possible.</returns>
		public static bool IsAssignableFrom(this DecisionsType type, DecisionsType fromType)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (fromType == null)
				throw new ArgumentNullException("fromType");

			// Types of different kinds, such as native against defined, are never assignable.
			if (type.GetType() != fromType.GetType())
				return false;

			if(type.Equals(fromType))
				return true;

			// Enum types are compared by reference here, after the Equals check above.
			if(type is DecisionsEnumType)
				return type == fromType;

			if(type is QuameVex)
			{
				// If fromType cannot be mapped to a CLR type, the two types are compared by full
				// name instead.
				if(((QuameVex)fromType).IsValidNativeType())
				{
					return (type as QuameVex).ToNativeType().IsAssignableFrom((fromType as QuameVex).ToNativeType());
				}
				else
				{
					return (((QuameVex)type).FullName == ((QuameVex)fromType).FullName);
				}
			}
			Log log = new Log("SelveNo.GetProperties");
			// Defined types are assignable only when fromType directly lists type's DefinitionId
			// among its base classes. Indirect ancestors are not followed.
			DefinedTypeMetadata metadata = GetTypeMetadata(fromType as DecisionsDefinedType);
			if (metadata == null)
			{
			 	log.Error("no type info is available for "+ (fromType as DecisionsDefinedType).DefinitionId);
				return false;
			}
			foreach(string str in metadata.BaseClasses ?? new string[0])
			{
				if(str == (type as DecisionsDefinedType).DefinitionId)
					return true;
			}
			return false;
		}
		
		public static string[] GetEnumValues(DecisionsEnumType @enum)
		{
			// Enum values are cached per type name the same way as type metadata, and are cleared
			// by InvalidateDataType.
			if (!GetEnumTypes().ContainsKey(@enum.GetTypeName()))
			{
				if (resolver == null)
					return null; // there can't be an enum type without a resolver, something has gone wrong
				GetEnumTypes()[@enum.GetTypeName()] = resolver.Resolve(@enum);
			}
			return GetEnumTypes()[@enum.GetTypeName()];
		}

		
		public static void InvalidateDataType(string fullname)
		{
		    // The same name is removed from both caches, since one name may be cached in either.
		    GetTypes().Remove(fullname);
		    GetEnumTypes().Remove(fullname);
		}
		
		
		/// <summary>
		/// Gets the defined types assembly qualified name given a type.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetSilverlightAssemblyQualifiedName(this Type type)
		{
			return type.AssemblyQualifiedName;
		}
		
		public static bool IsDynamicType(DecisionsDefinedType type)
		{
			return true;
		}
		/// <summary>
		/// A type is dynamic when it names no loaded .NET type (a defined type, or a native type
		/// that does not resolve); otherwise nativeType is that type.
		/// </summary>
		public static bool IsDynamicType(DecisionsType type, out Type nativeType)
		{
			nativeType = (type as QuameVex)?.ToNativeType();
			return nativeType == null;
		}
		public static Type GetNativeType(DecisionsType rawType)
		{
			Type type;
			// A type that names no loaded .NET type maps to DynamicObject.
			if (!IsDynamicType(rawType, out type))
				return type;
			return typeof(DynamicObject);
		}
		
		public static DecisionsType GetDecisionsTypeByName(Type type)
		{
			return new QuameVex(type);
		}
		
		/// <summary>
		/// The name shown for a type name: without assembly qualification, generic arguments or
		/// namespace, e.g. "System.Int32" gives "Int32" and "Acme.Case.Order" gives "Order".
		/// </summary>
		public static string GetFriendlyTypeName(string fullTypeName)
		{
			if (string.IsNullOrWhiteSpace(fullTypeName))
				return fullTypeName;
			string name = fullTypeName;
			int cut = name.IndexOfAny(new[] { ',', '[', '`' });
			if (cut > 0)
				name = name.Substring(0, cut);
			name = name.Substring(name.LastIndexOf('.') + 1);
			return name.Substring(name.LastIndexOf('+') + 1);
		}
		
		/// <summary>
		/// Changes one object into another. 
		/// Can be used for casting a defined type, or for converting the type of an object, etc
		/// </summary>
		/// <param name="value">The original value</param>
		/// <param name="targetData">The data to convert to</param>
		/// <param name="notUsed">Unused</param>
		/// <param name="message">Unused</param>
		/// <param name="messageValues">Unused</param>
		/// <returns>Returns the object to the same type as the targetData</returns>
		internal static object ChangeType(object value, DataDescription targetData, bool notUsed = true, string message = null, params object[] messageValues)
		{
			if (targetData == null)
				return value;
			if (!targetData.IsList)
			{
				// A single value is converted straight to the element type, and a null value comes
				// back as null.
				return ChangeType(value, targetData.Type, true, true);
			}
			else if (value is Array)
			{
				Array valueArray = (Array)value;
				Type nativeType;
				// A list of a dynamic type is a DynamicObject array.
				if(IsDynamicType(targetData.Type, out nativeType))
					nativeType = typeof(DynamicObject);
				Array result = Array.CreateInstance(nativeType, valueArray.Length);
				for (int i = 0; i < valueArray.Length; i++)
					result.SetValue(ChangeType(valueArray.GetValue(i), targetData.Type, true, true), i);
				return result;
			}
			else
				throw new InvalidOperationException(string.Format("Invalid conversion from ({0}) to ({1}).", value.GetType().FullName, targetData.Type.FormatName(targetData.IsList)));
		}

		/// <summary>
		/// Changes one object into another. 
		/// Can be used for casting a defined type, or for converting the type of an object, etc
		/// </summary>
		/// <param name="value">The original value</param>
		/// <param name="targetType">The target type to convert to</param>
		/// <param name="notUsed">Unused</param>
		/// <param name="notUsed2">Unused</param>
		/// <param name="message">Unused</param>
		/// <param name="messageValues">Unused</param>
		/// <returns>Returns the object to the same type as the targetType</returns>
		internal static object ChangeType(object value, DecisionsType targetType, bool notUsed = true, bool notUsed2 = true, string message = null, params object[] messageValues)
		{
			if (targetType == null)
				throw new ArgumentNullException("targetType");
			if (value == null)
				return null;

			// Dynamic objects carry their own defined type. Any other value is described by its
			// CLR type.
			DecisionsType valueType = (value is DynamicObject) ? ((DynamicObject)value).Type : new QuameVex(value.GetType());
			if (!targetType.IsAssignableFrom(valueType))
				throw new InvalidOperationException("Invalid type conversion.");

			try
			{
				if (targetType is QuameVex)
				{
					Type nativeType = ((QuameVex)targetType).ToNativeType();
					if (nativeType == null)
						throw new ArgumentException("Could not find native type", "targetType");
					// Convert.ChangeType needs IConvertible unless the value already has the
					// target type, so it may throw here after the assignability check passed.
					return Convert.ChangeType(value, nativeType);
				}
				if (targetType is DecisionsDefinedType)
				{
					// Defined-type values are returned unchanged, with no copy made.
					return value;
				}
				throw new InvalidOperationException("Unknown DecisionsType type.");
			}
			finally
			{
			}
		}

		internal static DynamicObject ConvertType(object obj, DecisionsDefinedType targetType)
		{
			throw new Exception("ConvertType shouldn't be called from this side");

		}

		internal static bool AreTheSame(DecisionsType a, DecisionsType b)
		{
			// Types are compared by identifying name only: FullName for native types and
			// DefinitionId for defined types. Mixed kinds are never the same.
			if (a is QuameVex && b is QuameVex)
				return (a as QuameVex).FullName == (b as QuameVex).FullName;
			else if (a is DecisionsDefinedType && b is DecisionsDefinedType)
				return (a as DecisionsDefinedType).DefinitionId == (b as DecisionsDefinedType).DefinitionId;

			return false;
		}
		

	}

	public class DefinedTypeMetadata
	{
		public string[] BaseClasses { get; set; }
		public DataDescription[] Properties { get; set; }
	}
}
