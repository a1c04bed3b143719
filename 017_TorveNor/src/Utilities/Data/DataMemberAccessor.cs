/*
 * Wraps one reflected property or field so callers can read and write it on object instances
 * through the quickest path available. The constructor records the member's type, whether it can
 * be read or written, and whether its accessors are public. If the member's type is list-like,
 * DataType becomes an array type and values are converted in both directions. SetValue first lets
 * the target set itself through IDataAccessorSetFast. GetValue and SetValue then try a per-type
 * class accessor from DataClassAccessorFactory, and fall back to PropertyInfo or FieldInfo.
 * Attribute lookups are cached in two lazily created dictionaries, one for inherited and one for
 * non-inherited lookups.
 */
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using System;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This is a class to hold property and field information about a class.
    /// </summary>
    public sealed class DataMemberAccessor : IComparable, IComparable<DataMemberAccessor>, IDataMemberAccessor
    {
        public bool HasNoFieldAttribute { get; set; }
        public TorveNor.Data.ORMapper.ORMFieldAttribute FieldAttribute { get; set; }
        public TorveNor.Data.ORMapper.IORMFieldConverter FieldConverter { get; set; }
                        
        /// <summary>
        /// triedToGetAccessor limits the factory lookup in GetAccessor to one attempt per member.
        /// useAccessor marks the cached accessor as confirmed, so later calls only compare its
        /// TargetType.
        /// </summary>
        bool triedToGetAccessor= false;
        bool useAccessor = false;
        IDataClassAccessorBase accessor = null;
        long? fieldUniqueKey;
        /// <summary>
        /// Set in the constructor from the member's declaring type, so the IDataAccessorSetFast
        /// path in SetValue is tried for every target this member is used with.
        /// </summary>
        bool targetIsFastAccess;
        
        /// <summary>
        /// Picks the cached class accessor for runtime type t, or null to make the caller fall back
        /// to plain reflection. Once useAccessor is set, the cached accessor is returned only for
        /// its own target type.
        /// </summary>
        private IDataClassAccessorBase GetAccessor(Type t)
        {
            if (useAccessor)
                return accessor.TargetType == t ? accessor : null;
            // Second and later calls never ask the factory again. For example, the first call for
            // type Foo returns Foo's accessor, the second call for Foo sets useAccessor, and the
            // third returns at the line above.
            if (triedToGetAccessor)
            {
                if (accessor == null)
                    return null;
                if (accessor.TargetType != t)
                    return null;
                // A general wrapper with a filled Target is unwrapped and the inner accessor is
                // locked in. A wrapper with a null Target is still returned but not locked, so
                // these checks repeat on the next call.
                if (accessor is IGeneralDataAccessor && (accessor as IGeneralDataAccessor).Target != null)
                {
                    accessor = (accessor as IGeneralDataAccessor).Target;
                    useAccessor = true;
                }
                else if(!(accessor is IGeneralDataAccessor))
                {
                    useAccessor = true;
                }
                return accessor;
            }
            triedToGetAccessor = true;

            // Factory failures are swallowed, leaving accessor null so callers use reflection;
            // triedToGetAccessor is already true, so a failing type is not retried.
            try
            {
                accessor = DataClassAccessorFactory.GetDataAccessor(t);
            }
            catch
            {
                
            }

            // An accessor built for another type is kept but not handed out, and later calls with
            // the same mismatched type also get null at the TargetType check above.
            if (accessor != null && accessor.TargetType != t)
                return null;
					
            return accessor;

        }


        public string Name { get; set; }
        public Type DataType { get; private set; }
        public bool IsProperty { get; private set; }
        public bool CanRead { get; private set; }
        public bool CanWrite { get; private set; }

        public MemberInfo Target { get; private set; }
        
        public Type DeclaringType { get; private set; }

        /// <exclude/>
        public bool? NeedsArrayConversion
        {
            get { return needsArrayConversion; }
            set { needsArrayConversion = value; }
        }
        bool? needsArrayConversion;

        /// <summary>
        /// Gets a value indicating whether the Setter method is public.
        /// </summary>
        /// <value><c>true</c> if [target is public]; otherwise, <c>false</c>.</value>
        public bool IsSetPublic
        {
            get { return this.isSetPublic; }
        }
        bool isSetPublic = false;

        public bool IsGetPublic
        {
            get { return this.isGetPublic; }
        }
        bool isGetPublic = false;

        /// <summary>
        /// With publicOnly true, CanRead and CanWrite require a public getter or setter, while
        /// isGetPublic and isSetPublic always reflect only public accessors. Any MemberInfo that is
        /// neither a property nor a field throws InvalidOperationException.
        /// </summary>
        internal DataMemberAccessor(MemberInfo info, bool publicOnly)
        {
            this.Target = info;
            this.Name = info.Name;
            this.targetIsFastAccess = typeof(IDataAccessorSetFast).IsAssignableFrom(info.DeclaringType);

            if (info is PropertyInfo)
            {
                IsProperty = true;
                PropertyInfo p = (PropertyInfo)info;
                isSetPublic = p.GetSetMethod() != null && p.GetSetMethod().IsPublic;
                isGetPublic = p.GetGetMethod() != null && p.GetGetMethod().IsPublic;
                DataType = p.PropertyType;
                DeclaringType = info.DeclaringType;

                CanRead = p.CanRead;

                // GetGetMethod(!publicOnly) with publicOnly true asks for a public getter only, so
                // a property with a private getter ends with CanRead false.
                if (CanRead && p.GetGetMethod(!publicOnly) == null)
                    CanRead = false;

                CanWrite = p.CanWrite;
                if (CanWrite && p.GetSetMethod(!publicOnly) == null)
                    CanWrite = false;
            }
            else  if (info is FieldInfo)
            {
                IsProperty = false;
                FieldInfo f = (FieldInfo)info;

                isSetPublic = f.IsPublic;
                isGetPublic = f.IsPublic;
                DeclaringType = f.DeclaringType;
                DataType = f.FieldType;
                CanRead = true;
                // Readonly fields report CanWrite false, but SetValue checks CanWrite only for
                // properties, so writes to fields still go to FieldInfo.SetValue.
                CanWrite = !f.IsInitOnly;
            }
            else
            {
                throw new InvalidOperationException();
            }

            Type chainType = null;
            // When TypeUtilities.ShouldTreatAsArray reports an element type, the real member type
            // is kept in listType and DataType becomes an array. For example, an element type of
            // int gives DataType int[].
            if (!DataType.IsArray && TypeUtilities.ShouldTreatAsArray(DataType,out chainType))
            {
                listType = DataType;
                DataType = chainType.MakeArrayType();
            }
        }

        /// <summary>
        /// Tries a registered class accessor when the getter is public, then reads through
        /// reflection. Any failure is rethrown as LoggedException naming the member and the target
        /// type.
        /// </summary>
        public object GetValue(object target)
        {
            try
            {
                if (targetIsFastAccess && this.fieldUniqueKey.HasValue)
                {
                    object val = null;
                    if ((target as IDataAccessorSetFast).GetValueFast(Name, out val))
                        return (listType != null && val != null) ? TypeUtilities.ConvertGenericToArray(val) : val;

                }

                // The class accessor is used only for members with a public getter; when
                // GetGenericValue returns false, the read falls through to reflection.
                if (isGetPublic)
                {
                    IDataClassAccessorBase dataAccessor = GetAccessor(target.GetType());
                    if (dataAccessor != null)
                    {
                        object val = null;
                        if (dataAccessor.GetGenericValue(Name, target, out val ,false,false))
                            return val;
                    }
                }
                
                object memberValue = null;
                if (IsProperty)
                {
                    memberValue = ((PropertyInfo)Target).GetValue(target, new object[0]);
                }
                else
                {
                    memberValue = ((FieldInfo)Target).GetValue(target);
                }

                // Converts the list-like value back to an array so the result matches DataType; a
                // null value is returned unchanged.
                if (listType != null && memberValue != null)
                    return TypeUtilities.ConvertGenericToArray(memberValue);
                return memberValue;
            }
            catch (Exception ex)
            {
                // When the target and the member's declaring type come from different assemblies,
                // the message names both with their locations; otherwise it uses the first
                // non-reflection inner exception message.
                string addon = null;
                // Failures while building the assembly text are ignored so that the original error
                // is still reported.
                try
                {
                    if (target.GetType().Assembly != Target.DeclaringType.Assembly)
                        addon = string.Format("Assemblies are different {0}/{1} vs {2}/{3}", target.GetType().Assembly, target.GetType().Assembly.Location , Target.DeclaringType.Assembly, Target.DeclaringType.Assembly.Location);
                }
                catch { }

                if (addon == null)
                    addon = TorveNor.ExceptionUtilities.GetFirstNonReflectionException(ex).Message;

                throw new LoggedException("Could not get value " + this.Name + " on [" + target.GetType().Name + "]. " +
                    addon + " ", ex);

            }
        }

        public bool HideInDesigners { get; set; }

        /// <summary>
        /// Steps in order: convert an array to the real list type, let a fast-access target set
        /// itself, try the class accessor, then use reflection, retrying once with a converted
        /// value. Each successful path returns the same target instance.
        /// </summary>
        public object SetValue(object target, object value)
        {
            
            // Callers pass arrays matching DataType, so for list-like members the array is turned
            // back into listType before any setter sees it.
            if (listType != null && value!= null && value.GetType().IsArray)
                value = TypeUtilities.ConvertArrayToGenericType(value as Array, listType);

            var name = target.GetType().FullName;
            
            // When SetValueFast returns false, the write falls through to the class accessor and
            // reflection paths.
            if (targetIsFastAccess && (target as IDataAccessorSetFast).SetValueFast(Name, value))
                return target;
                        


            if (isSetPublic)
            {
                IDataClassAccessorBase dataAccessor = GetAccessor(target.GetType());
                                
                if (dataAccessor != null && dataAccessor.SetGenericValue(Name, target, value,false,false))
                    return target;
            }


            // A property without a usable setter fails here with a clear message instead of a
            // reflection error.
            if (IsProperty && !CanWrite)
                throw new LoggedException("cannot write to property " + Name + " on type " + target.GetType().Name);
            try
            {
                if (IsProperty)
                {
                    ((PropertyInfo)this.Target).SetValue(target, value, new object[0]);
                }
                else
                {
                    ((FieldInfo)this.Target).SetValue(target, value);
                }
            }
            catch (Exception ex)
            {
                // Retries once after TypeUtilities.ChangeType converts the value to the member's
                // declared type, which covers values of a different but convertible type.
                try
                {
                    if (IsProperty)
                    {
                        value = TypeUtilities.ChangeType(value, ((PropertyInfo)Target).PropertyType);
                        ((PropertyInfo)Target).SetValue(target, value, new object[0]);
                    }
                    else
                    {
                        value = TypeUtilities.ChangeType(value, ((FieldInfo)Target).FieldType);
                        ((FieldInfo)Target).SetValue(target, value);
                    }
                }
                catch
                {
                    // If the retry also fails, the LoggedException wraps the first exception, ex,
                    // not the one from the retry.
                    string addon = "";
                    try
                    {
                        if (target.GetType().Assembly != Target.DeclaringType.Assembly)
                            addon = string.Format("Assemblies are different {0}/{1} vs {2}/{3}", target.GetType().Assembly, target.GetType().Assembly.Location, Target.DeclaringType.Assembly, Target.DeclaringType.Assembly.Location);
                    }
                    catch { }

                    throw new LoggedException("Could not set value " + Name + " on object of type " +
                        target.GetType().FullName + ". " + addon + " ",
                        ex);
                }
            }

            return target;
        }
        
        /// <summary>
        /// An extension is not set on the entity its just available
        /// for write back purposes.
        /// This always returns false.
        /// </summary>
        public bool IsExtension
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shared empty result returned for members or attribute types with no attributes; every
        /// instance hands out this same array.
        /// </summary>
        static object[] BLANK = new object[0];

        #region IComparable Members
        /// <summary>
        /// Objects that are not DataMemberAccessor compare as equal (0) rather than throwing.
        /// </summary>
        int IComparable.CompareTo(Object other)
        {
            if (other is DataMemberAccessor) return this.CompareTo((DataMemberAccessor)other);
            else { return 0; }
        }

        /// <summary>
        /// A null other counts as equal; otherwise members order by Name using string.CompareTo,
        /// which is culture-sensitive.
        /// </summary>
        public int CompareTo(DataMemberAccessor other)
        {
            if (other == null)
                return 0;
            
            return this.Name.CompareTo(other.Name);
        }

        /// <summary>
        /// Set only in the constructor; non-null means the member's real type is a collection
        /// exposed as an array through DataType.
        /// </summary>
        Type listType = null;

        #endregion

        #region IDataMemberAccessor Members


        /// <summary>
        /// Returns the first cached or reflected attribute of type A, or null when there is none.
        /// </summary>
        public A GetCustomAttribute<A>(bool inherit) where A : Attribute
        {
            return this.GetCustomAttributes(typeof(A), inherit).FirstOrDefault() as A;
        }

        /// <summary>
        /// Keyed by attribute type, with the key typeof(Object) holding the full list from
        /// GetCustomAttributes(bool). Both dictionaries are created together. If they are still
        /// null after attributesChecked is set, the member has no attributes at all and every
        /// lookup returns BLANK.
        /// </summary>
        internal SyncDictionary<Type, object[]> AttributesByTypeName;
        internal SyncDictionary<Type, object[]> AttributesByTypeNameNonInherited;
        private bool attributesChecked = false;

        public object[] GetCustomAttributes(bool inherit)
        {
            var key = typeof(Object);

            var cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
            object[] attributes = null;

            if (cache == null && attributesChecked)
                return BLANK;

            if (cache != null)
            {
                if (cache.TryGetValue(key, out attributes))
                    return attributes;
            }

            attributes = Target.GetCustomAttributes(inherit);

            // On the first empty result, both the inherited and non-inherited lists are probed.
            // Both caches are created only if either list has entries, and the member is marked as
            // checked either way.
            if (ArrayUtilities.IsEmpty(attributes))
            {
                if (!attributesChecked)
                {
                    object[] inheritedAttributes = Target.GetCustomAttributes(true);
                    object[] nonInheritedAttributes = Target.GetCustomAttributes(false);

                    if (!ArrayUtilities.IsEmpty(inheritedAttributes) || !ArrayUtilities.IsEmpty(nonInheritedAttributes))
                    {
                        AttributesByTypeName = new SyncDictionary<Type, object[]>();
                        AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();
                        AttributesByTypeName[key] = inheritedAttributes ?? BLANK;
                        AttributesByTypeNameNonInherited[key] = nonInheritedAttributes ?? BLANK;
                    }

                    attributesChecked = true;
                }

                return BLANK;
            }

            // Creating both dictionaries together keeps them null or non-null as a pair, which the
            // attributesChecked short-circuit relies on.
            if (cache == null)
            {
                AttributesByTypeName = new SyncDictionary<Type, object[]>();
                AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();
                cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
            }
            
            cache[key] = attributes;

            return attributes;
        }

        /// <summary>
        /// Caches the result for each attribute type, including empty results once the caches
        /// exist.
        /// </summary>
        public object[] GetCustomAttributes(Type type, bool inherit)
        {
            SyncDictionary<Type, object[]> cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
            object[] attributes = null;

            if (cache == null && attributesChecked)
                return BLANK;

            if (cache != null && cache.TryGetValue(type, out attributes))
                return attributes;

            attributes = Target.GetCustomAttributes(type, inherit);
            if (ArrayUtilities.IsEmpty(attributes))
            {
                // On the first miss, the bool overload decides whether the member has any
                // attributes. For example, a member carrying only one unrelated attribute gets
                // both caches, and this type is stored as BLANK so repeat misses skip reflection.
                if (!attributesChecked)
                {
                    // Force the cache to create the dictionaries for each type (if they exist)
                    GetCustomAttributes(inherit);
                    cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
                    if (cache != null)
                    {
                        cache[type] = BLANK;
                    }
                }
                else
                {
                    cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
                    if (cache != null)
                    {
                        cache[type] = BLANK;
                    }
                }

                return BLANK;
            }

            if (cache == null)
            {
                AttributesByTypeName = new SyncDictionary<Type, object[]>();
                AttributesByTypeNameNonInherited = new SyncDictionary<Type, object[]>();
                cache = inherit ? AttributesByTypeName : AttributesByTypeNameNonInherited;
            }

            cache[type] = attributes;
            return attributes;
        }
        
        /// <exclude/>
        /// <summary>
        /// Additional know types to add if you are extending type definitions.   Old attribute.
        /// </summary>
        public PropertyGridKnownTypeAttribute[] KnownTypeAttributes
        {
            // Reads inherited PropertyGridKnownTypeAttribute instances directly on each call,
            // bypassing the attribute caches above.
            get
            {
                if (Target == null)
                    return null; 

                return Target.GetCustomAttributes(typeof(PropertyGridKnownTypeAttribute), true)
                                                                                             .OfType<PropertyGridKnownTypeAttribute>().ToArray();
            }
        }

        #endregion
    }
     
    }

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Apply this attribute to a class to ignore the parent class information, just like if you did Reflection on the exact type .
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DataMemberAccessorIgnoreParentAttribute : Attribute
    {

        /// <summary>
        /// Marker attribute with no data; it can be applied once per class and is not inherited by
        /// subclasses.
        /// </summary>
        public DataMemberAccessorIgnoreParentAttribute() {
        }
    }
}
