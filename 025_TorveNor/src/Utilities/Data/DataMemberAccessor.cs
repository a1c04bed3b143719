using System;
using System.Collections.Concurrent;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.Data
{

	/// <summary>
	/// Given a reflections member info, create a type that acts if it were just a field or a property self contained and able to read/write.
	/// </summary>
	public sealed class DataMemberAccessor : IComparable, IComparable<DataMemberAccessor>
	{

		/// <summary>
		/// The shared empty result for "no attributes". Every accessor returns this same instance,
		/// so callers must not write into it.
		/// </summary>
		private static object[] BLANK = new object[0];

		/// <summary>
		/// The key for IDataAccessorSetFast targets. It is fetched at most once per accessor, and
		/// null means the fast path is skipped.
		/// </summary>
		private long? fieldUniqueKey;

		private bool triedToFetchFieldUniqueKey;

		/// <summary>
		/// Attribute caches keyed by attribute type, with typeof(object) holding the full list.
		/// Both are created together or both are left null.
		/// </summary>
		internal SyncDictionary<Type, object[]> AttributesByTypeName;
		internal SyncDictionary<Type, object[]> AttributesByTypeNameNonInherited;
		private bool? needsArrayConversion;

		private bool isSetPublic;

		private bool isGetPublic;


		private bool targetIsFastAccess;
		private Type listType;

        /// <summary>
        /// The backing member info.
        /// </summary>
		public MemberInfo Target { get; private set; }

		/// <summary>
		/// The name of the member
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The declared type member.
		/// </summary>
		public Type DataType { get; private set; }

        /// <summary>
        /// Whether or not this accessor is from a property or a field.
        /// </summary>
        public bool IsProperty { get; private set; }

        /// <summary>
        /// Whether the underlying member can be read.
        /// </summary>
        public bool CanRead { get; private set; }

        /// <summary>
        /// Whether the underlying member can be written.
        /// </summary>
        public bool CanWrite { get; private set; }

        /// <summary>
        /// Returns the declaring type of the original member requested.
        /// </summary>
		public Type DeclaringType { get; private set; }
		
		/// <summary>
		/// Whether an array conversion is needed, generally for BODs.
		/// </summary>
		public bool? NeedsArrayConversion
		{
            get
            {
				return needsArrayConversion;
            }
			set
            {
				this.needsArrayConversion = value;
            }
		}

        /// <summary>
        /// Whether the setter is public. 
        /// </summary>
		public bool IsSetPublic
		{
            get
            {
				return isSetPublic;
            }
		}
        
        /// <summary>
        /// Whether the getter is public.
        /// </summary>
		public bool IsGetPublic
        {
            get
            {
				return isGetPublic;
            }
        }



        internal DataMemberAccessor(MemberInfo info, bool publicOnly)
        {
            this.Target = info;
            this.Name = info.Name;

			// Fast access is decided by the declaring type, not by the runtime type of the target.
			// GetValue and SetValue cast the target to IDataAccessorSetFast whenever this is set.
			this.targetIsFastAccess = typeof(IDataAccessorSetFast).IsAssignableFrom(info.DeclaringType);

            if (info is PropertyInfo)
            {
                IsProperty = true;
                PropertyInfo getInfo = (PropertyInfo)info;
                DataType = getInfo.PropertyType;
                CanRead = getInfo.CanRead;
				// These public flags look only at public accessors and ignore publicOnly. CanRead
				// and CanWrite below do honour publicOnly.
				isSetPublic = getInfo.GetSetMethod() != null && getInfo.GetSetMethod().IsPublic;
				isGetPublic = getInfo.GetGetMethod() != null && getInfo.GetGetMethod().IsPublic;
                this.DeclaringType = info.DeclaringType;

                if (CanRead)
                {
                    // With publicOnly, a property whose getter is non-public is reported as
                    // unreadable.
                    MethodInfo mi = getInfo.GetGetMethod(!publicOnly);
                    if (mi == null)
                        CanRead = false;
                }
                CanWrite = getInfo.CanWrite;
                if (CanWrite)
                {
                    MethodInfo mi = getInfo.GetSetMethod(!publicOnly);
                    if (mi == null)
                        CanWrite = false;

                }
            }
            else if(info is FieldInfo)
            {
                IsProperty = false;
                FieldInfo getInfo = (FieldInfo)info;
				isSetPublic = getInfo.IsPublic;
				isGetPublic = getInfo.IsPublic;
				this.DeclaringType = getInfo.DeclaringType;
                DataType = getInfo.FieldType;
                CanRead = true;
                // Readonly fields are reported as not writable.
                CanWrite = !getInfo.IsInitOnly;
            }
            else
                throw new InvalidOperationException();
			
			// For list-like members, DataType becomes the element array type and listType keeps
			// the declared type so values can be converted back. For example, a List<int> member
			// is reported as int[].
			this.listType = null;
			if(!DataType.IsArray && TypeUtilities.ShouldTreatAsArray(DataType, out Type iEnumerableType))
			{
				this.listType = DataType;
				DataType = iEnumerableType.MakeArrayType();
			}
        }




		/// <summary>
		/// Gets the value of the attribute out of the given target.
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public object GetValue(object target)
		{
			try
			{
				
				FieldInfo fieldInfo;

				// Lookups run in this order: the fast path, then the generated accessor, then
				// plain reflection. Each step falls through when the one before it does not
				// produce a value.
				if (targetIsFastAccess)
				{
					// The key is fetched from the first target seen and reused for every later
					// target of this member.
					if (triedToFetchFieldUniqueKey == false)
					{
						triedToFetchFieldUniqueKey = true;
						fieldUniqueKey = ((IDataAccessorSetFast) target).GetUniqueFieldNameValueForFieldName(DeclaringType, Name);
					}

					if (fieldUniqueKey != null )
					{
						object o = null;

						if (((IDataAccessorSetFast)target).GetValueFast(DeclaringType, (long) fieldUniqueKey, out o))
							return (listType != null && o != null) ? TypeUtilities.ConvertGenericToArray(o) : o;
					}
				}

				if (isGetPublic)
				{

					var generatedAccessor = GetAccessor(target.GetType());

					if (generatedAccessor != null)
					{
						object o = null;
						if (generatedAccessor.GetGenericValue(Name, target, out o, false, false)) // we can't check data at this level.
							return o;
					}					
				}	


				object valToReturn = null;
				if (IsProperty)
				{
                    valToReturn = ((PropertyInfo)Target).GetValue(target, new object[0]);
				}
                else
                {
                    valToReturn = ((FieldInfo)Target).GetValue(target);
                }
				// Null values are returned as null without conversion.
				if (listType != null && valToReturn != null)
					return TypeUtilities.ConvertGenericToArray(valToReturn);
				return valToReturn;

			}
			catch (Exception ex)
			{
				// Any failure is wrapped with the member name and the target's type. When the
				// target's assembly differs from the declaring type's assembly, both assemblies
				// and their locations are reported instead of the inner message.
				string diffAssemblies = null;
				try
				{
					if (target.GetType().Assembly != Target.DeclaringType.Assembly)
					{
						diffAssemblies = string.Format("Assemblies are different {0}/{1} vs {2}/{3}", target.GetType().Assembly, target.GetType().Assembly.Location, Target.DeclaringType.Assembly, Target.DeclaringType.Assembly.Location);
					}
				}
				catch { }
				if( diffAssemblies == null )
				{
					diffAssemblies = ExceptionUtilities.GetFirstNonReflectionException(ex).Message;
				}
				throw new Exception("Could not get value " + Name + " on [" + target.GetType().Name + "]. " + diffAssemblies + " ", ex);
			}
		}


		/// <summary>
		/// Sets the value of the attribute out of the given target.
		/// </summary>
		/// <param name="target"></param>
		public void SetValue(object target, object value)
		{

			// Array values are converted back to the declared list type before any write path
			// runs. Non-array values pass through unchanged.
			if (listType != null && value != null && value.GetType().IsArray)
				value = TypeUtilities.ConvertArrayToGenericType(value as Array, listType);

			if (targetIsFastAccess)
			{
				if (triedToFetchFieldUniqueKey == false)
				{
					triedToFetchFieldUniqueKey = true;
					fieldUniqueKey = ((IDataAccessorSetFast)target).GetUniqueFieldNameValueForFieldName(DeclaringType, Name);
				}

				if (fieldUniqueKey != null)
				{
					if (((IDataAccessorSetFast)target).SetValueFast(DeclaringType, (long) fieldUniqueKey, value))
						return;
				}
			}

			if (isSetPublic)
			{
				var generatedAccessor = GetAccessor(target.GetType());

				if (generatedAccessor != null)
				{
					if (generatedAccessor.SetGenericValue(Name, target, value, false, false)) // we can't check data at this level.
						return;
				}
			}

			// Properties without write access throw before reflection is tried. Fields are left to
			// the reflection call.
			if (IsProperty)
			{
				if (!CanWrite)
					throw new Exception("cannot write to property " + Name + " on type " + target.GetType().Name);
			}
            try
            {
                if (IsProperty)
                {
                    ((PropertyInfo) Target).SetValue(target, value, new object[0]);
                }
                else
                {
                    ((FieldInfo) Target).SetValue(target, value);
                }
            }
            catch (Exception ex)
            {
                // The write is retried once after converting the value to the member type, for
                // example an int into a long field. If the retry fails, the first exception is
                // reported.
                try
                {
                    if (IsProperty)
                    {
                        value = TypeUtilities.ChangeType(value, ((PropertyInfo) Target).PropertyType);
                        ((PropertyInfo) Target).SetValue(target, value, new object[0]);
                    }
                    else
                    {
                        value = TypeUtilities.ChangeType(value, ((FieldInfo) Target).FieldType);
                        ((FieldInfo) Target).SetValue(target, value);
                    }
                }
                catch
                {
                    string diffAssemblies = "";
                    try
                    {
                        if (target.GetType().Assembly != Target.DeclaringType.Assembly)
                        {
                            diffAssemblies = string.Format("Assemblies are different {0}/{1} vs {2}/{3}", target.GetType().Assembly, target.GetType().Assembly.Location,
                                Target.DeclaringType.Assembly, Target.DeclaringType.Assembly.Location);
                        }
                    }
                    catch
                    {
                    }

                    throw new Exception("Could not set value " + Name + " on object of type " + target.GetType().FullName + ". " + diffAssemblies + " ",
                        ex);
                }
            }
		}







		/// <summary>
		/// Objects that are not accessors compare as equal.
		/// </summary>
		int IComparable.CompareTo(object other)
		{
			if (other is DataMemberAccessor)
				return CompareTo((DataMemberAccessor)other);
			else
				return 0;
		}

		/// <summary>
		/// CompareTo boilerplate
		/// </summary>
		public int CompareTo(DataMemberAccessor other)
		{
			// Orders by Name using the culture-sensitive string comparison.
			return other != null ? Name.CompareTo(other.Name) : 0;
		}

		/// <summary>
		/// Retrieves a custom attribute of a specified type that is applied to a specified member.
		/// </summary>
		/// <typeparam name="A">The type of attribute to search for.</typeparam>
		/// <param name="inherit">Specifies whether to search this member's inheritance chain to find the attributes.</param>
		/// <returns></returns>
		public A GetCustomAttribute<A>(bool inherit)
			where A : Attribute
		{
			return GetCustomAttributes(typeof(A), inherit).FirstOrDefault() as A;
		}

		/// <summary>
		/// Returns an array of all of the custom attributes.
		/// </summary>
		/// <param name="inherit">Specifies whether to search this member's inheritance chain to find the attributes.</param>
		/// <returns></returns>
		public object[] GetCustomAttributes(bool inherit)
		{
			// The typeof(object) key stores the full attribute list for the chosen inherit mode.
			var objType = typeof(object);
			var dictionary = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;

			object[] output = null;
	
			// A checked member with no dictionary has no attributes at all, so reflection is
			// skipped.
			if (dictionary == null && attributesChecked)
				return BLANK; 

			if(dictionary != null && dictionary.TryGetValue(objType, out output ))
				return output;

			output = Target.GetCustomAttributes(inherit);
			if (ArrayUtilities.IsEmpty(output) == true)
			{
				if (attributesChecked == false)
				{
					var allAttributes = Target.GetCustomAttributes(true);
					var nonInheritedAttributes = Target.GetCustomAttributes(false);
					// When there are no attributes in either mode, nothing is cached.
					// attributesChecked is still set so that later calls return BLANK at once.
					if (ArrayUtilities.IsEmpty(allAttributes) == true && ArrayUtilities.IsEmpty(nonInheritedAttributes) == true)
					{	}	// if we don't have any attributes, don't permenatly cache anything.
					else
					{
						AttributesByTypeName = new SyncDictionary<Type, object[]>();
						AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();

						AttributesByTypeName[objType] = allAttributes ?? BLANK;
						AttributesByTypeNameNonInherited[objType] = nonInheritedAttributes ?? BLANK;
					}
					attributesChecked = true;
				}
				return BLANK;
			}

			if (dictionary == null)
			{
				AttributesByTypeName = new SyncDictionary<Type, object[]>();
				AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();
				dictionary = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
			}
			dictionary[objType] = output;

			return output;
		}

		/// <summary>
		/// Retrieves an array of custom attributes applied to a member and identified by Type.
		/// </summary>
		/// <param name="type">The type of attribute to search for.</param>
		/// <param name="inherit">Specifies whether to search this member's inheritance chain to find the attributes.</param>
		/// <returns></returns>
		public object[] GetCustomAttributes(Type type, bool inherit)
		{
			var dictionary = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;

			object[] output = null;

            if (dictionary == null && attributesChecked)
                return BLANK;

            if (dictionary != null && dictionary.TryGetValue(type, out output))
				return output;

			output = Target.GetCustomAttributes(type,inherit);
			if (ArrayUtilities.IsEmpty(output))
			{
				if (attributesChecked == false)
				{
					// Fills the caches and sets attributesChecked so that later lookups for any
					// attribute type can return early.
					GetCustomAttributes(inherit);
					
				}
				dictionary = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;

				if (dictionary != null)
				{
					// A miss is cached as BLANK only when the dictionaries exist.
					dictionary[type] = BLANK;
				}
				return BLANK;
			}
			if (dictionary == null)
			{
				AttributesByTypeName = new SyncDictionary<Type, object[]>();
				AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();
				dictionary = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
			}
			dictionary[type] = output;
			
			return output;
		}

		/// <summary>
		/// Returns a list of PropertyGridKnownTypeAttribute sorted by most recent.
		/// </summary>
		/// <returns></returns>
		public PropertyGridKnownTypeAttribute[] KnownTypeAttributes 
		{ 
			get 
			{
				if (Target == null)
					return null;
				// Not cached, so reflection runs on every read.
				return Target.GetCustomAttributes(typeof(PropertyGridKnownTypeAttribute), true).OfType<PropertyGridKnownTypeAttribute>().ToArray();	
			}
		}


		private IDataClassAccessorBase GetAccessor(Type t)
		{
			return null;
		}

		private bool attributesChecked = false;
	}
}
