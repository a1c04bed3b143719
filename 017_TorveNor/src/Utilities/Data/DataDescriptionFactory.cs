/*
 * Builds and caches the factories that describe a type's data members and read or write member
 * values on objects. The static CreateFactory overloads resolve a type from a DataDescription, a
 * Type or a live object, then pick a concrete factory. Types implementing IDataProviderObject get
 * a new DataDescriptionDynamicFactory on each call. Every other type gets a
 * DataDescriptionNativeFactory, cached in one of two shared static dictionaries depending on
 * whether it describes a list or a single value.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data;

public abstract class DataDescriptionFactory
{
    /// <summary>
    /// Cache of native factories for single values, keyed by the resolved type after any nullable
    /// wrapping.
    /// </summary>
    private static SyncDictionary<Type, DataDescriptionFactory> typeFactory = new SyncDictionary<Type, DataDescriptionFactory>();
    /// <summary>
    /// Cache of native factories for lists, keyed by the element type rather than the array type.
    /// </summary>
    private static SyncDictionary<Type, DataDescriptionFactory> arrayFactory = new SyncDictionary<Type, DataDescriptionFactory>();
    internal abstract bool HasSubDescriptions(DataDescriptionType descriptionType);
    internal abstract DataDescription[] GetDescriptions(DataDescriptionType descriptionType);
    internal abstract object GetValue(object source, string member, bool throwError = true);
    internal abstract object SetValue(object target, string member, object value);

    internal static DataDescriptionFactory CreateFactory(DataDescription data)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }

        Type type = TypeUtilities.FindTypeByFullName(data.FullTypeName, true);
        if (type == null)
        {
            throw new BusinessRuleException("'" + data.FullTypeName + "' type not found.");
        }
        // The path name is NestedVariableName when it is set, otherwise Name. Nullable wrapping is
        // never requested here.
        return CreateFactory(type, string.IsNullOrEmpty(data.NestedVariableName) ? data.Name : data.NestedVariableName, data.IsList, false, data.TagValue);
    }
        
    internal static DataDescriptionFactory CreateFactory(Type type, bool isArray = false, bool makeNullable = false)
    {
        return CreateFactory(type, null, isArray, makeNullable);
    }
    
    internal static DataDescriptionFactory CreateFactory(Type type, string pathName, bool isArray = false, bool makeNullable = false, string tag = null)
    {

        // This check runs before array unwrapping, and its result is never cached.
        if (typeof(IDataProviderObject).IsAssignableFrom(type))
        {
            return new DataDescriptionDynamicFactory(type, pathName, tag);
        }

        // Unwraps arrays so that, for example, string[] and a string described as a list share one
        // arrayFactory entry keyed by string.
        if (type.IsArray)
        {
            isArray = true;
            type = type.GetElementType();
        }

        if (makeNullable)
        {
            // Example: int with makeNullable true becomes int?, while string or int? stay
            // unchanged. The wrapped type is then the cache key.
            if (type.IsValueType && !type.IsNullable())
            {
                type = typeof(Nullable<>).MakeGenericType(type);
            }
        }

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
    /// Always throws a LoggedException that wraps ex, so it never returns a value.
    /// </summary>
    private static DecisionsType ResolveMissingNativeType(string typeName, Exception ex)
    {
        throw new LoggedException($"Type not found: '{typeName}'.", ex);
    }

    internal static DataDescriptionFactory CreateFactoryForObject(object target, bool makeNullable = false)
    {
        if (target == null)
        {
            return null;
        }

        if (target is DecisionsType)
        {
            throw new LoggedException("cannot use this create factory method with types");
        }

        if (target is Type)
        {
            throw new LoggedException("cannot use this create factory method with types");
        }

            
        if (target is IDataProviderObject)
        {
            return new DataDescriptionDynamicFactory(target.GetType(), target as IDataProviderObject);
        }

        // The factory is built for the converted value's runtime type, not the type originally
        // passed in.
        target = DataUtilities.ConvertToRealType(target);
        return CreateFactory(target.GetType(), target.GetType().IsArray, makeNullable);
    }
}
