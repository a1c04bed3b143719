/*
 * Chooses and caches the factory object that describes, reads and writes values of a given type,
 * picking a concrete factory by whether the description is a list, a generic List, has a
 * registered override, wraps a native CLR type, or is a defined type. The CreateFactory overloads
 * taking a DataDescription or DecisionsType, and CreateFactoryForObject on a cache miss, funnel
 * into CreateFactory(dd, forceDynamic, nativeType, isNullable), which does the actual dispatch.
 * The Type-based overload at the end builds native factories itself. Shared static dictionaries
 * cache results per CLR type (plain, array element, nullable) and per native type, while
 * factoryOverrides holds registered replacements keyed by type descriptor. Registering an override
 * through the DataDescription overload, or removing one, evicts the plain per-type cache entry so
 * that later lookups rebuild with the current overrides.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.Data
{
    public abstract class DataDescriptionFactory
    {
        /// <summary>
        /// Cache of non-array factories keyed by CLR type, read and written by
        /// CreateFactoryForObject and by the Type/pathName overload of CreateFactory.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> typeFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        /// <summary>
        /// Cache of array factories keyed by the element type, not the array type, so int[] is
        /// stored under int.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> arrayFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        /// <summary>
        /// Cache filled by CreateFactoryForObject when makeNullable is set; the key is the type
        /// after any Nullable&lt;&gt; wrapping.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> nullableFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        /// <summary>
        /// Overrides keyed by the type descriptor plus "[]" for arrays; CreateFactory(dd, ...)
        /// consults them before choosing any built-in factory for non-list types.
        /// </summary>
        private static SyncDictionary<string, DataDescriptionFactory> factoryOverrides = new SyncDictionary<string, DataDescriptionFactory>();

        #region Misc

        /// <summary>
        /// Contract each concrete factory fills in; the DataDescriptionType flags select which view
        /// (for example Read) the sub-descriptions are for.
        /// </summary>
        internal abstract bool HasSubDescriptions(DataDescriptionType descriptionType);
        internal abstract DataDescription[] GetDescriptions(DataDescriptionType descriptionType);
        internal abstract object GetValue(object source, string member, bool throwError = true);
        internal abstract object SetValue(object target, string member, object value);
        internal abstract object CreateInstance(params Object[] args);
        internal abstract object GetDefaultValue();

        /// <summary>
        /// Builds a placeholder defined type when a native type cannot be resolved: DefinitionId
        /// keeps the full name and Name keeps the text after the last dot, e.g. "A.B.Widget" gives
        /// Name "Widget", and null gives empty strings for both.
        /// </summary>
        private static DecisionsType ResolveMissingNativeType(string typeName, Exception ex)
        {
            var result = new DecisionsDefinedType
            {
                DefinitionId = typeName ?? string.Empty
            };
            result.Name = !string.IsNullOrWhiteSpace(typeName) && typeName.Contains(".")
                ? typeName.Substring(typeName.LastIndexOf('.') + 1)
                : typeName ?? string.Empty;
            return result;
        }

        protected DataDescriptionFactory() { }

        /// <summary>
        /// Shared instances per native type, used only by CreateFactoryFromNativeType, so every
        /// caller asking for the same native type gets the same factory object.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> factoryCache = new SyncDictionary<Type, DataDescriptionFactory>();

        #endregion

        #region Create Factory

        /// <summary>
        /// Passes CanBeNull as isNullable so a value-type native type can be wrapped as
        /// Nullable&lt;&gt; in the QuameVex branch.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(DataDescription data)
        {
            if (data == null) throw new ArgumentNullException("data");
            return CreateFactory(dd: data, forceDynamic: false, nativeType: null, isNullable: data.CanBeNull);
        }

		/// <summary>
		/// Registers a replacement factory for a described type, skipping registration when the
		/// factory that would already be produced is of the same class.
		/// </summary>
		public static void AddFactoryOverride(DataDescription data, DataDescriptionFactory factory)
		{
			if (data == null) throw new ArgumentNullException("data");
			if (factory == null) throw new ArgumentNullException("factory");
            // The comparison is by runtime class only, so a factory of the same class with
            // different settings is not stored.
            if (DataDescriptionFactory.CreateFactory(data.Type, data.IsList)?.GetType() == factory.GetType())
            {
                return;
            }
            factoryOverrides[GetTypeOverrideKey(data.Type, data.IsList)] = factory;
            // Only the plain per-type cache entry is evicted; entries in arrayFactory and
            // nullableFactory stay.
            if (typeFactory.ContainsKey(data.Type.GetNativeType()))
            {
                typeFactory.Remove(data.Type.GetNativeType());
            }
		}
        /// <summary>
        /// Builds the override key, e.g. descriptor "X" with isArray true gives "X[]"; a null type
        /// throws.
        /// </summary>
        private static string GetTypeOverrideKey(DecisionsType type, bool isArray)
		{
			if (type == null) throw new ArgumentNullException("type");
			string key = type.Descriptor;
			if (isArray) key += "[]";
            return key;
		}
        /// <summary>
        /// Removes a data description factory override of any type for the selected decions type provided.
        /// </summary>
        /// <param name="type">the decisions type to look for as the key for the factory override</param>
        /// <param name="isArray">Whether or not the DecisionsType represents an array</param>
        public static void RemoveFactoryOverride(DecisionsType type, bool isArray)
        {
            DataDescriptionFactory _tempFactory = null;
            // Removing a key that is absent has no effect; the cached per-type factory is dropped
            // so that later object lookups rebuild it without the override.
            factoryOverrides.TryRemove(GetTypeOverrideKey(type,isArray), out _tempFactory);
            if (typeFactory.ContainsKey(type.GetNativeType()))
            {
                typeFactory.Remove(type.GetNativeType());
            }
        }

        /// <summary>
        /// Create a factory for a particular Type
        /// </summary>
        /// <param name="type">The type the factory will be working with</param>
        /// <param name="isArray">Whether the factory works with the type or an array of that type. For example you can have a factory for string or one for string[].</param>
        /// <returns>The factory.</returns>
        internal static DataDescriptionFactory CreateFactory(DecisionsType type, bool isArray = false)
        {
            // Uses the fixed name "data" and canBeNull false, so the nullable wrapping in the
            // QuameVex branch is not applied on this path.
            return CreateFactory(new DataDescription(type: type, name: "data", isList: isArray, canBeNull: false, isReadOnly: false));
        }

        /// <summary>
        /// Create a factory for a particular C# Type
        /// </summary>
        /// <param name="type">The type the factory will be working with</param>
        /// <param name="isArray">Whether the factory works with the type or an array of that type. For example you can have a factory for string or one for string[].</param>
        /// <returns>The factory.</returns>
        internal static DataDescriptionFactory CreateFactory(Type type, bool isArray = false)
        {
            // Converts the CLR type into a description through the DataDescription constructor
            // that accepts a Type and then takes the description-based path.
            return CreateFactory(new DataDescription(type: type, name: "data", isList: isArray));
        }

        /// <summary>
        /// Create a factory for a particular .NET object
        /// </summary>
        /// <param name="target">The target object for the factory</param>
        /// <returns>The factory.</returns>
        internal static DataDescriptionFactory CreateFactoryForObject(object target, bool makeNullable = false)
        {
            if (target is null)
                return null;
            if (target is DecisionsType)
            {
                throw new Exception("cannot use this create factory method with types");
            }
            if (target is Type)
            {
                throw new Exception("cannot use this create factory method with types");
            }
            if (target is IDataProviderObject dataProviderObject)
            {
                return new DataDescriptionDynamicFactory(target.GetType(), dataProviderObject);
            }
            Type nType = target.GetType();
            bool isArray = false;
            // Arrays are unwrapped to their element type, e.g. a string[] target gives nType
            // string and isArray true.
            if (nType.IsArray)
            {
                isArray = true;
                nType = nType.GetElementType();
            }
            DataDescriptionFactory factory = null;
            // The array cache is checked first, so an array target with makeNullable set is looked
            // up in arrayFactory, not nullableFactory.
            if (isArray)
            {
                if (arrayFactory.TryGetValue(nType, out factory)) return factory;
            }
            else if (makeNullable)
            {
                if (nullableFactory.TryGetValue(nType, out factory)) return factory;
            } else
            {
                if (typeFactory.TryGetValue(nType, out factory)) return factory;
            }
            // setup the decisionstype
            DecisionsType decType = null;
            // A DynamicObject's data type comes from the instance itself rather than from its CLR
            // type.
            if (nType == typeof(DynamicObject))
            {
                // in the case of the dynamic objects, we can figure out the specific DD type by the object instance
                if (!isArray)
                {
                    decType = (target as DynamicObject).GetDataType(true);
                }
                else
                {

                    // The loop does not stop early, so the type of the last non-null DynamicObject
                    // element wins; an empty list or one with no DynamicObject elements falls back
                    // to Unknown.
                    IList list = target as IList;
                    if (list != null && list.Count > 0)
                    {
                        foreach (object o in list)
                        {
                            if (o == null || !(o is DynamicObject))
                                continue;
                            decType = (o as DynamicObject).GetDataType(true);
                        }
                    }

                    if (decType == null)
                    {
                        decType = DecisionsDefinedType.Unknown;
                    }
                }
            }
            else
            {
                // Wraps value types before the name lookup, e.g. int becomes int?, and the wrapped
                // type is also passed on as nativeType.
                if (makeNullable && nType.IsValueType)
                {
                    nType = typeof(Nullable<>).MakeGenericType(nType);
                }
                // my observation is that this is quite heskety so do it last
                decType = SelveNo.GetDecisionsTypeByName(nType);
            }
            // Nullability travels only through nType here, so canBeNull and isNullable are both
            // false.
            var desc = new DataDescription(type: decType, name: "data", isList: isArray, canBeNull: false, isReadOnly: false);
            // forceDynamic makes a defined type for a DynamicObject target go to the declared
            // factory rather than a native one.
            factory = DataDescriptionFactory.CreateFactory(dd: desc, forceDynamic: target is DynamicObject, nativeType: nType, isNullable:false);
            // cache the factory so we don't have to do this pattern thing a zillion times
            // dynamic doesn't really have this behavior so don't.
            if (!(target is DynamicObject) && nType != typeof(DynamicObject))
            {
                // The key is nType after wrapping, e.g. an int target with makeNullable is stored
                // under int?.
                if(makeNullable)
                {
                    nullableFactory[nType] = factory;
                } else if (isArray)
                {
                    arrayFactory[nType] = factory;
                }
                else
                {
                    typeFactory[nType] = factory;
                }
            }
            return factory;
        }

        /// <summary>
        /// Dispatch order: a list gives an array factory, a native List`1 name gives a generic list
        /// factory, then a registered override, then QuameVex types (dynamic provider or native),
        /// then defined types (enum, declared or native); any other DecisionsType throws.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(DataDescription dd, bool forceDynamic = false, Type nativeType = null, bool isNullable = false)
        {
            if (dd.Type == null) throw new ArgumentNullException("type");

            // Because lists return here, the override key built below never ends in "[]", so array
            // overrides are not consulted on this path.
            if (dd.IsList) return new DataDescriptionArrayFactory(dd.Type);
            else if (dd.Type.GetNativeTypeName().StartsWith("System.Collections.Generic.List`"))
            {
                return new DataDescriptionGenericListFactory(dd.Type);
            }
            else
            {
                string typeKey = GetTypeOverrideKey(dd.Type, dd.IsList);
                if (factoryOverrides.ContainsKey(typeKey))
                    return factoryOverrides[typeKey];

                if (dd.Type is QuameVex && typeof(IDataProviderObject).IsAssignableFrom(((QuameVex)dd.Type).ToNativeType()))
                {
                    // The dynamic factory's path name is the nested variable name when one is set,
                    // otherwise the description's own name.
                    return new DataDescriptionDynamicFactory(((QuameVex)dd.Type).ToNativeType(),string.IsNullOrEmpty(dd.NestedVariableName) ? dd.Name : dd.NestedVariableName, dd.TagValue);
                }
                else if (dd.Type is QuameVex)
                {
                    try
                    {
                        // A caller-supplied nativeType, such as the already-wrapped type from
                        // CreateFactoryForObject, skips resolution and nullable wrapping.
                        if (nativeType == null)
                        {
                            nativeType = ((QuameVex)dd.Type).ToNativeType();
                            if (nativeType != null && nativeType.IsValueType && isNullable)
                            {
                                nativeType = typeof(Nullable<>).MakeGenericType(nativeType);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the native type cannot be produced, the description is rebuilt
                        // around a placeholder defined type and dispatched again, so it lands in
                        // the DecisionsDefinedType branch.
                        var missingDecisionsType = ResolveMissingNativeType(((QuameVex)dd.Type).FullName, ex);
                        var defaultDescription = new DataDescription(missingDecisionsType, dd.Name, dd.IsList, dd.CanBeNull, dd.IsReadOnly);
                        return CreateFactory(defaultDescription, forceDynamic, null);
                    }

                    // Goes through the shared native-type cache, so the same native type always
                    // yields the same instance.
                    return CreateFactoryFromNativeType(nativeType);

                }
                else if (dd.Type is DecisionsDefinedType)
                {
                    // Enum types get an enum factory; forced or dynamic types get a declared
                    // factory; otherwise a blank type name or a name not found by TypeUtilities
                    // gives null; only a found type gives a new, uncached native factory.
                    return dd.Type is DecisionsEnumType
                        ? (DataDescriptionFactory)new DataDescriptionEnumFactory(dd.Type as DecisionsEnumType)
                        : forceDynamic || SelveNo.IsDynamicType((DecisionsDefinedType)dd.Type)
                            ? (DataDescriptionFactory)new DataDescriptionDeclaredFactory((DecisionsDefinedType)dd.Type)
                                : String.IsNullOrWhiteSpace(dd.Type.GetTypeName())
                                    ? null
                                    : (nativeType = TypeUtilities.FindTypeByFullName(dd.Type.GetTypeName(), true)) == null
                                        ? null
                                        : (DataDescriptionFactory)new DataDescriptionNativeFactory(nativeType);
                }
                else throw new InvalidOperationException("Unknown DecisionsType type.");
            }
        }

        /// <summary>
        /// Tests run in order (string, DateTime, TimeSpan, numeric, nullable, other), so DateTime?
        /// is not caught by the DateTime test and ends in the nullable branch, and a nullable
        /// numeric goes to the number factory whenever IsNumeric accepts it.
        /// </summary>
        private static DataDescriptionFactory CreateFactoryFromNativeType(Type nativeType)
        {

            DataDescriptionFactory result = null;

            if (factoryCache.TryGetValue(nativeType, out result))
                return result;

            if (nativeType == typeof(string))
            {
                result = new DataDescriptionStringFactory();
                factoryCache[nativeType] = result;
                return result;
            }
            else if (nativeType == typeof(DateTime))
            {
                result = new DataDescriptionDateTimeFactory();
                factoryCache[nativeType] = result;
                return result;
            }
            else if (nativeType == typeof(TimeSpan))
            {
                result = new DataDescriptionTimeSpanFactory();
                factoryCache[nativeType] = result;
                return result;
            }
            else if (TypeUtilities.IsNumeric(nativeType))
            {
                result = new DataDescriptionNumberFactory(nativeType);
                factoryCache[nativeType] = result;
                return result;
            }
            else if (nativeType.IsNullable())
            {
                result = new NullableDataDescriptionNativeFactory(nativeType);
                factoryCache[nativeType] = result;
                return result;
            }
            else
            {
                result = new DataDescriptionNativeFactory(nativeType);
                factoryCache[nativeType] = result;
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Forwards with no path name and no tag.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(Type type, bool isArray = false, bool makeNullable = false)
        {
            return CreateFactory(type, null, isArray, makeNullable);
        }

        /// <summary>
        /// Always builds a plain native factory (no string, number or date specialisation), except
        /// that IDataProviderObject types get a new, uncached dynamic factory.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(Type type, string pathName, bool isArray = false, bool makeNullable = false, string tag = null)
        {

            if (typeof(IDataProviderObject).IsAssignableFrom(type))
            {
                return new DataDescriptionDynamicFactory(type, pathName, tag);
            }

            if (type.IsArray)
            {
                isArray = true;
                type = type.GetElementType();
            }

            // The lookup uses the type before nullable wrapping, so a cached factory for int is
            // returned even when makeNullable is set.
            DataDescriptionFactory factory = null;
            if (isArray)
            {
                if (arrayFactory.TryGetValue(type, out factory))
                {
                    return factory;
                }
            }
            else
            {
                if (typeFactory.TryGetValue(type, out factory))
                {
                    return factory;
                }
            }

            if (makeNullable)
            {
                // Only non-nullable value types are wrapped, e.g. int becomes int? while int? and
                // reference types stay as they are.
                if (type.IsValueType && !type.IsNullable())
                {
                    type = typeof(Nullable<>).MakeGenericType(type);
                }
            }

            // isArray tells the native factory it handles arrays of the element type; the factory
            // is then cached under the possibly wrapped type.
            factory = new DataDescriptionNativeFactory(type, isArray);
            if (isArray)
            {
                arrayFactory[type] = factory;
            }
            else
            {
                typeFactory[type] = factory;
            }

            return factory;
        }

        /// <summary>
        /// Same guard and registration as the DataDescription overload, but this one does not evict
        /// the per-type cache entry.
        /// </summary>
        public static void AddFactoryOverride(DecisionsType type, bool isArray, DataDescriptionFactory factory)
        {
            if (type == null) throw new ArgumentNullException("type");
            if( factory == null) throw new ArgumentNullException("factory");

            // Not strictly needed... but not unreasonable to have a default behavior of adding the factory.
            if (CreateFactory(type, isArray)?.GetType() == factory.GetType()) return;

            // Add the type override.
            factoryOverrides[GetTypeOverrideKey(type, isArray)] = factory;

        }
    }
}
