/*
 * Describes the readable or writable properties of an arbitrary .NET type and reads and writes
 * them through DataUtilities member accessors. GetDescriptions builds a name-sorted list from
 * ObjectFacadeFactory property info for QuameVex-typed properties, filtered by the requested Read
 * and Write flags, and caches it in a static dictionary; HasSubDescriptions goes through the same
 * path. A read-only property is still listed for a Write request when its type has writable
 * members somewhere below it, found by a breadth-first walk whose answers are cached per type.
 * GetValue unwraps nullables and turns list-like values into arrays, while SetValue does the
 * reverse and coerces enum and IConvertible values.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{

    /// <summary>
    /// Provides descriptions for native .NET classes.
    /// </summary>
    internal class DataDescriptionNativeFactory : DataDescriptionTypeBasedFactory
    {
        /// <summary>
        /// Shared by all instances and keyed by the type's FullName followed by the DescriptionType
        /// text. ClearCache empties only this dictionary, not writableMembersCache.
        /// </summary>
        internal static SyncDictionary<string, DataDescription[]> cachedTypes = new SyncDictionary<string, DataDescription[]>();

        public DataDescriptionNativeFactory(Type type)
            : base(type)
        { }

        #region Overrides of DataDescriptionTypeBasedFactory

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // Goes through GetDescriptions, so the first call also fills the cache for that key.
            return (GetDescriptions(descriptionType) ?? new DataDescription[0]).Length > 0;
        }

        internal static void ClearCache()
        {
            cachedTypes.Clear();    
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            var cacheKey = type.FullName + descriptionType.ToString();
            // A stored null is handed back as an empty array, so callers never receive null from a
            // cache hit.
            if (cachedTypes.ContainsKey(cacheKey))
                return cachedTypes[cacheKey] ?? new DataDescription[0];

            // value types have values written in-place so subdescriptions should not be available as writable
            if (type.IsValueType && (descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write)
                return new DataDescription[0];

            // This early return for value types is not cached, so it is recomputed on each call.
            var result = new List<DataDescription>();
 
            var embeddedObjectProperties = ObjectFacadeFactory.GetObjectProperties(type, true, true);
            foreach (var objectPropertyInfo in embeddedObjectProperties ?? new ObjectPropertyInfo[0])
            {
                // Properties whose Type is not a QuameVex are skipped, because their native type
                // is needed for the checks below.
                if (!(objectPropertyInfo.Type is QuameVex))
                    continue;
                var propertyNativeType = ((QuameVex) objectPropertyInfo.Type).ToNativeType();
                
                // A request with the Read flag drops properties that cannot be read. When both
                // flags are set, both filters below apply.
                if ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read && !objectPropertyInfo.CanRead)
                    continue;

                // A read-only property is kept for a Write request when something reachable
                // through it can be written. For example, a getter-only Address property whose
                // type has a settable Street property is still listed.
                if ((descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write && !objectPropertyInfo.CanWrite)
                {
                    if (!HasWritableSubElements (propertyNativeType))
                        continue;
                }

                // The positional flags are the list flag, whether the native type is a reference
                // type, and whether the property itself is read-only.
                var result1 = new DataDescription(objectPropertyInfo.Type, objectPropertyInfo.Name, objectPropertyInfo.IsList, !propertyNativeType.IsValueType, !objectPropertyInfo.CanWrite)
                    {
                        EditorAttribute = objectPropertyInfo.EditorAttribute,
                        DisplayName = objectPropertyInfo.DisplayName,
                        IsHiddenForMapping = objectPropertyInfo.IsHiddenForMapping,
                        IsHiddenForMerge = objectPropertyInfo.IsHiddenForMerge,
                        SortIndex = objectPropertyInfo.SortIndex,
                        Categories = objectPropertyInfo.CategoryPath
                    };

                result.Add(result1);
            }

            var sortedArray = result.ToArray();

            // Uses string.CompareTo, which compares with the current culture; a null name compares
            // equal to any other name.
            Array.Sort(sortedArray, (d1, d2) =>
                {
                    if (d1.Name == null || d2.Name == null)
                        return 0;
                    return d1.Name.CompareTo(d2.Name);
                });

            // Stored even when empty, so types with no matching properties are also answered from
            // the cache later.
            cachedTypes[cacheKey] = sortedArray ?? new DataDescription[0];
            return sortedArray;
        }

        /// <summary>
        /// Returns false when the accessor or its DataType is missing; otherwise defers to the Type
        /// overload.
        /// </summary>
        private static bool HasWritableSubElements(DataMemberAccessor accessor)
        {
            if (accessor == null || accessor.DataType == null)
                return false;
            return HasWritableSubElements (accessor.DataType);
        }

        /// <summary>
        /// Shared by all instances; reads and writes lock on the dictionary itself.
        /// </summary>
        private static Dictionary<Type, bool> writableMembersCache = new Dictionary<Type, bool>();

        /// <summary>
        /// Walks member types breadth-first and stops at the first writable accessor. Value types
        /// are marked visited but not explored, so a value-type starting type yields false. For
        /// example, type A with a read-only property of class B, where B has a settable member,
        /// yields true for A.
        /// </summary>
        private static bool HasWritableSubElements(Type dataType)
        {
            if (dataType == null)
                return false;

            // The lock covers only the lookup here and the store below, not the walk. Two threads
            // may therefore compute the same type concurrently, and the later store overwrites the
            // earlier one.
            lock (writableMembersCache)
            {
                if (writableMembersCache.ContainsKey(dataType))
                    return writableMembersCache[dataType];
            }

            // visitedTypes stops self-referencing types, such as a Node type with a read-only Node
            // property, from looping forever.
            List<Type> visitedTypes = new List<Type>();
            Queue<Type> typeQueue = new Queue<Type>();
            typeQueue.Enqueue (dataType);

            bool found = false;
            while (typeQueue.Count > 0)
            {
                var currentType = typeQueue.Dequeue();
                if (visitedTypes.Contains(currentType))
                    continue;

                visitedTypes.Add (currentType);

                if (currentType.IsValueType)
                    continue;

                foreach (var accessor in DataUtilities.GetDataMemberAccessorsForClass(currentType))
                {
                    if (accessor.CanWrite)
                    {
                        found = true;
                        break;
                    }

                    // Only members that are not writable are followed deeper, since a writable one
                    // already ends the search.
                    typeQueue.Enqueue (accessor.DataType);
                }

                if (found)
                    break;
            }

            lock (writableMembersCache)
                writableMembersCache[dataType] = found;

            return found;
        }

        /// <summary>
        /// If the member is missing on the type and the source is a nullable with a "Value"
        /// accessor, the source is unwrapped and the member is looked up on the inner type instead.
        /// </summary>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            var accessor = DataUtilities.GetDataMemberAccessor(type, member);

            if (accessor == null && source != null && source.GetType().IsNullable() && DataUtilities.GetDataMemberAccessor(type, "Value") != null)
            {
                source = DataUtilities.GetValue(source, "Value", throwError: false);
                accessor = DataUtilities.GetDataMemberAccessor(type.GetInnerType(), member);
            }

            if (accessor == null)
            {
                // Asking a nullable source for "Value" with no accessor still returns its value
                // rather than failing.
                if(source != null && source.GetType().IsNullable() && member == "Value")
                {
                    return DataUtilities.GetValue(source, "Value", throwError: false);
                }
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
            if (!accessor.CanRead)
            {
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' cannot be read.", member));
                return null;
            }

            // Null values return before any array conversion is attempted.
            var value = accessor.GetValue(source);
            if (value == null)
                return null;

            // The conversion decision is made once per accessor and stored on it. Array-typed
            // members are never converted, while types that ShouldTreatAsArray accepts are
            // converted through ConvertGenericToArray on every read.
            if (!accessor.NeedsArrayConversion.HasValue)
            {
                Type innerType = null;
                if(accessor.DataType.IsArray)
                    accessor.NeedsArrayConversion = false;
                else if(TypeUtilities.ShouldTreatAsArray(accessor.DataType, out innerType))
                    accessor.NeedsArrayConversion = true;
                else
                    accessor.NeedsArrayConversion = false;
            }
            if(accessor.NeedsArrayConversion.Value)
                value = TypeUtilities.ConvertGenericToArray(value);

            return value;
        }

        /// <summary>
        /// Throws for a missing or non-writable member no matter what the caller expects.
        /// </summary>
        internal override object SetValue(object target, string member, object value)
        {
            var accessor = DataUtilities.GetDataMemberAccessor(type, member);

            if (accessor == null)
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            if (!accessor.CanWrite)
                throw new InvalidOperationException(string.Format("Member '{0}' cannot be written.", member));

            var targetType = accessor.DataType;
            // Nullable member types are unwrapped so that the conversions below aim at the inner
            // type; an int? property is therefore fed an int.
            if(targetType.IsNullable())
                targetType = targetType.GetInnerType();

            // An incoming array is converted into the member's list-like generic type when
            // ShouldTreatAsArray accepts it.
            if (value != null && value.GetType().IsArray && 
                !targetType.IsArray && TypeUtilities.ShouldTreatAsArray(targetType))
            {
                value = TypeUtilities.ConvertArrayToGenericType((Array) value, targetType);
            }

            // Strings are parsed by member name with Enum.Parse, which is case-sensitive, and
            // numbers go through Enum.ToObject. Other IConvertible values go through
            // Convert.ChangeType with a null provider, which uses the current culture, so "3"
            // becomes 3 for an int member.
            if (value != null && targetType.IsEnum && value.GetType() != targetType)
                value = value is string ? Enum.Parse(targetType, (string)value) : Enum.ToObject(targetType, value);
            else if (value != null && value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType) && value.GetType() != targetType)
                value = Convert.ChangeType(value, targetType, null);

            accessor.SetValue(target, value);
            // Returns the target object it was given, whereas the string factory returns the new
            // value in place of the target.
            return target;
        }

        #endregion
    }
}
