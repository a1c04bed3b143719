/*
 * Builds and caches the factory objects that describe, read, write and create values of a given
 * data type, choosing the factory from a live object or from a DecisionsType. The object-based
 * CreateFactory finds the element type, looks in one of three per-shape caches, resolves a
 * DecisionsType and then calls the type-based CreateFactory. The type-based CreateFactory checks
 * registered overrides, then picks a native, enum, declared or array factory. Native factories
 * come from CreateFactoryFromNativeType, which keeps one shared instance per Type. All caches and
 * overrides are static, so every caller in the process shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace TorveNor.Utilities.Data
{
    internal abstract class DataDescriptionFactory
    {
        /// <summary>
        /// Cache for non-array, non-nullable targets, keyed by the runtime Type; it is filled by
        /// the object-based CreateFactory.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> typeFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        /// <summary>
        /// Cache for array targets, keyed by the array's element type rather than the array type.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> arrayFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        /// <summary>
        /// Cache for targets requested with makeNullable; the key is the Nullable&lt;T&gt; type
        /// when T is a value type.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> nullableFactory = new SyncDictionary<Type, DataDescriptionFactory>();
        private static SyncDictionary<string, DataDescriptionFactory> factoryOverrides = new SyncDictionary<string, DataDescriptionFactory>();
        /// <summary>
        /// One factory per native Type, shared by every caller once CreateFactoryFromNativeType has
        /// built it.
        /// </summary>
        private static SyncDictionary<Type, DataDescriptionFactory> factoryCache = new SyncDictionary<Type, DataDescriptionFactory>();

        /// <summary>
        /// For some reason, the system common WCS types cannot be resolved in Silverlight for name-to-type invocations. As such... force the typing if any errors occur.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static DecisionsType ResolveMissingNativeType(string typeName, Exception ex)
        {
            // Builds a defined type whose DefinitionId is the full name, or an empty string when
            // the name is null.
            return new DecisionsDefinedType() { DefinitionId = typeName ?? string.Empty, Name = (!string.IsNullOrWhiteSpace(typeName) && typeName.Contains('.') ? typeName.Substring(typeName.LastIndexOf('.')) : typeName) ?? string.Empty };
        }

        internal abstract bool HasSubDescriptions(DataDescriptionType descriptionType);
        internal abstract DataDescription[] GetDescriptions(DataDescriptionType descriptionType);
        internal abstract object GetValue(object source, string member, bool throwError = true);
        internal abstract object SetValue(object target, string member, object value);
        internal abstract object CreateInstance(params object[] args);
        internal abstract object GetDefaultValue();

        protected DataDescriptionFactory()
        {
        }

        /// <summary>
        /// Uses the description's list flag as the array flag and its CanBeNull flag as the
        /// nullable flag; forceDynamic is off and no native type is passed.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(DataDescription data)
        {
            if (data == null) throw new ArgumentNullException("data");

            return CreateFactory(data.Type, data.IsList, false, null, data.CanBeNull);
        }

        public static void AddFactoryOverride(DataDescription data, DataDescriptionFactory factory)
        {
            if (data == null) throw new ArgumentNullException("data");
            AddFactoryOverride(data.Type, data.IsList, factory);
        }

        /// <summary>
        /// Overrides are keyed by the type's Descriptor, with "[]" appended for arrays, and replace
        /// whatever factory CreateFactory would otherwise return for that key.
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

        /// <summary>
        /// For example, a Descriptor "X" gives the key "X" for single values and "X[]" for arrays.
        /// </summary>
        private static string GetTypeOverrideKey(DecisionsType type, bool isArray)
        {
            if (type == null) throw new ArgumentNullException("type");

            var key = type.Descriptor;
            if (isArray) key += "[]";
            return key;
        }

        /// <summary>
        /// Returns null for a null target. Repeated calls for the same type and shape return the
        /// cached instance, except for dynamic objects.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(object target, bool makeNullable = false)
        {
            if (target == null) return null;
            var type = target.GetType();
            var isArray = false;
            if (type.IsArray)
            {
                isArray = true;
                // For an int[] target, the type used from here on is int, so every lookup,
                // resolution and cache step works on the element type.
                type = type.GetElementType();
            }

            DataDescriptionFactory factory = null;

            if (isArray)
            {
                if (arrayFactory.TryGetValue(type, out factory)) return factory;
            }
            else if (makeNullable)
            {
                if (nullableFactory.TryGetValue(type, out factory)) return factory;
            }
            else
            {
                if (typeFactory.TryGetValue(type, out factory)) return factory;
            }

            // The resolved DecisionsType for the element type; it must be non-null before the
            // type-based CreateFactory is called, which throws on null.
            DecisionsType definedType = null;
            if (type == typeof(DynamicObject))
            {
                if (!isArray)
                {
                    // The object is dynamic, we need to know the type from the object itself
                    definedType = ((DynamicObject)target).GetDataType(true);
                }
                else
                {
                    // The same idea as the above, but since it's an array we look at all the elements in the list to find the data type
                    var list = target as IList;
                    if (list != null && list.Count > 0)
                    {
                        // Every element is scanned, so when several elements are dynamic the type
                        // of the last one is used.
                        foreach (var element in list)
                        {
                            if (element == null || !(element is DynamicObject)) continue;
                            definedType = (element as DynamicObject).GetDataType(true);
                        }
                    }

                    // Unable to determine type of the object in the list
                    if (definedType == null)
                    {
                        // Without a dynamic element (for example an empty list) the factory is
                        // built for the Unknown type.
                        definedType = DecisionsDefinedType.Unknown;
                    }
                }
            }
            else
            {
                // Since we've determined whether it's an array and whether or not it's nullable, we can check the factory dictionaries to get the factory
                if (makeNullable && type.IsValueType)
                {
                    // For example, int with makeNullable becomes int?, so the native factory
                    // created below handles null values.
                    type = typeof(Nullable<>).MakeGenericType(type);
                }
                definedType = SelveNo.GetDecisionsTypeByName(type);
            }

            // Dynamic targets force a declared factory; passing the CLR type skips re-resolving
            // the native type inside the type-based CreateFactory.
            factory = CreateFactory(definedType, isArray, target is DynamicObject, type);

            // We don't want to cache the factories for dynamic types, as they are all unique
            if (!(target is DynamicObject) && type != typeof(DynamicObject))
            {
                if (makeNullable)
                {
                    nullableFactory[type] = factory;
                }
                else if (isArray)
                {
                    arrayFactory[type] = factory;
                }
                else
                {
                    typeFactory[type] = factory;
                }
            }

            return factory;
        }

        /// <summary>
        /// Array requests always get a new array factory and never reach the override table or any
        /// cache.
        /// </summary>
        internal static DataDescriptionFactory CreateFactory(DecisionsType type, bool isArray, bool forceDynamic = false, Type nativeType = null, bool isNullable = false)
        {
            if (type == null) throw new ArgumentNullException("type");

            // Array Factory
            if (isArray) return new DataDescriptionArrayFactory(type);

            // Non-array factories.
            var typeKey = GetTypeOverrideKey(type, isArray);
            // A registered override takes precedence over all built-in factories for that type
            // key.
            if( factoryOverrides.ContainsKey(typeKey)) return factoryOverrides[typeKey];

            // Native Factories
            if (type is QuameVex)
            {
                try
                {
                    // A native type passed by the caller is used as given; the Nullable<> wrapping
                    // below only happens when the type is resolved here.
                    if (nativeType == null)
                    {
                        nativeType = ((QuameVex)type).ToNativeType();
                        if (nativeType != null && nativeType.IsValueType && isNullable)
                        {
                            //make it generic so its nullable
                            nativeType = typeof(Nullable<>).MakeGenericType(nativeType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Try to resolve to FullName vs GetTypeName.
                    var resolvedType = ResolveMissingNativeType(((QuameVex)type).FullName, ex);
                    // Retries as a defined type built from the full name, so the result comes from
                    // the defined-type branch, which may return null when no type by that name is
                    // found.
                    return CreateFactory(
                        resolvedType,
                        isArray,
                        forceDynamic,
                        null
                    );
                }

                return CreateFactoryFromNativeType(nativeType);
            }
            // Defined Factories
            else if (type is DecisionsDefinedType)
            {
                // Enum types are checked first, so they get an enum factory even when forceDynamic
                // is set.
                if (type is DecisionsEnumType) return new DataDescriptionEnumFactory((type as DecisionsEnumType));
                if (forceDynamic || SelveNo.IsDynamicType((DecisionsDefinedType)type))
                    return new DataDescriptionDeclaredFactory((DecisionsDefinedType)type);
                else
                {
                    // A defined type with no type name, or whose name matches no loaded type,
                    // yields null instead of a factory.
                    if (string.IsNullOrWhiteSpace(type.GetTypeName())) return null;
                    nativeType = TypeUtilities.FindTypeByFullName(type.GetTypeName());
                    if (nativeType == null) return null;
                    return new DataDescriptionNativeFactory(nativeType);
                }
            }
            else throw new InvalidOperationException("Unknown DecisionsType type.");
        }

        /// <summary>
        /// The type checks run in a fixed order, and the first match wins and is cached, so later
        /// calls return that same instance.
        /// </summary>
        private static DataDescriptionFactory CreateFactoryFromNativeType(Type nativeType)
        {
            DataDescriptionFactory factory = null;
            if (factoryCache.TryGetValue(nativeType, out factory))
                return factory; // fast exit

            // Specialized factories.
            if (nativeType == typeof(string))
            {
                factory = new DataDescriptionStringFactory();
                factoryCache[nativeType] = factory;
                return factory;
            }
            else if (nativeType == typeof(DateTime))
            {
                factory = new DataDescriptionDateTimeFactory();
                factoryCache[nativeType] = factory;
                return factory;
            }
            else if (nativeType == typeof(TimeSpan))
            {
                factory = new DataDescriptionTimeSpanFactory();
                factoryCache[nativeType] = factory;
                return factory;
            }
            else if (TypeUtilities.IsNumeric(nativeType))
            {
                factory = new DataDescriptionNumberFactory(nativeType);
                factoryCache[nativeType] = factory;
                return factory;
            }
            else if (nativeType.IsNullable())
            {
                factory = new NullableDataDescriptionNativeFactory(nativeType);
                factoryCache[nativeType] = factory;
                return factory;
            }

            // Any type not matched above falls back to the general native factory.
            factory = new DataDescriptionNativeFactory(nativeType);
            factoryCache[nativeType] = factory;
            return factory;
        }
    }
}
