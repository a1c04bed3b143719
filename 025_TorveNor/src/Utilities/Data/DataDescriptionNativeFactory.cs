using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Reflection;
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class handles the deconstruction process to return the data descriptions for a type
    /// </summary>
    internal class DataDescriptionNativeFactory : DataDescriptionTypeBasedFactory
    {
        /// <summary>
        /// Holds the HasWritableSubElements answer per type for all instances. Once a type is
        /// stored it is never computed again.
        /// </summary>
        private static Dictionary<Type, bool> writableMembersCache = new Dictionary<Type, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDescriptionNativeFactory"/> class.
        /// </summary>
        /// <param name="type">The Type of the objects that this instance can describe.</param>
        public DataDescriptionNativeFactory(Type type)
            : base(type) { }

        /// <summary>
        /// Checks if the specified type has any sub-descriptions after deconstruction.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>True if the type has sub-descriptions, false otherwise.</returns>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // A null result from GetDescriptions counts as having no sub-descriptions.
            return (this.GetDescriptions(descriptionType) ?? new DataDescription[] { }).Length != 0;
        }

        /// <summary>
        /// Gets the data descriptions of the specified type.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>An array of data descriptions.</returns>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // The key joins the full type name and the flag text, so Read and Read|Write are
            // cached separately, e.g. "My.Type" + "Read".
            string typeKey = type.FullName + descriptionType.ToString();
            // A cached entry returns before the value-type and write checks below are applied.
            if (DataCaches.DataTypeNameToDescription.ContainsKey(typeKey))
                return DataCaches.DataTypeNameToDescription[typeKey] ?? new DataDescription[] { };

            // Value types report no members when write access is asked for. This empty result is
            // not cached.
            if (type.IsValueType && (descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write)
                return new DataDescription[] { };

            List<DataDescription> descriptions = new List<DataDescription>();

            // Methods are included along with properties, so parameterless members can also be
            // listed.
            ObjectPropertyInfo[] props = ObjectFacadeFactory.GetObjectProperties(type, includeMethods: true, includeProperties: true);

            foreach (ObjectPropertyInfo prop in props ?? new ObjectPropertyInfo[] { })
            {
                // Only members whose type is a native CLR-backed type are described; all others
                // are skipped.
                if (!(prop.Type is QuameVex)) continue;

                Type nativeType = ((QuameVex)prop.Type).ToNativeType();
                if (nativeType == null) continue;

                if ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read)
                {
                    if (!prop.CanRead)
                        continue;
                }
                // A read-only member still qualifies for write access when its type has a writable
                // member at some depth, so the mapping can write through it.
                if ((descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write)
                {
                    if (!prop.CanWrite)
                    {
                        if (!HasWritableSubElements(nativeType))
                            continue;
                    }
                }

                if (prop.IsHiddenForMapping)
                    continue;

                // Reference types are flagged as references, and a member without a setter is
                // flagged read-only even when it was kept for write access.
                DataDescription d = new DataDescription(prop.Type, prop.Name, prop.IsList, !nativeType.IsValueType, !prop.CanWrite)
                {
                    EditorAttribute = prop.EditorAttribute,
                    DisplayName = prop.DisplayName,
                    SortIndex = prop.SortIndex,
                    Categories = prop.CategoryPath
                };
                descriptions.Add(d);
            }

            var array = descriptions.ToArray();
            // Uses culture-sensitive string comparison. A null name compares equal to every other
            // name.
            Array.Sort(array, (d1, d2) =>
            {
                if (d1.Name == null || d2.Name == null)
                    return 0;
                return d1.Name.CompareTo(d2.Name);
            });
            // The same array instance is cached and returned, so later calls share it.
            DataCaches.DataTypeNameToDescription[typeKey] = array ?? new DataDescription[] { };
            return array;
        }

        /// <summary>
        /// Determines if the specified accessor has any writable sub-elements.
        /// </summary>
        /// <param name="accessor">The accessor containing the type to be inspected.</param>
        /// <returns>True if any sub-elements are writable, false otherwise.</returns>
        private static bool HasWritableSubElements(DataMemberAccessor accessor)
        {
            if (accessor == null || accessor.DataType == null)
                return false;

            return HasWritableSubElements(accessor.DataType);
        }

        /// <summary>
        /// Determines if the specified type has any writable sub-elements.
        /// </summary>
        /// <param name="dataType">The type to be inspected.</param>
        /// <returns>True if any sub-elements are writable, false otherwise.</returns>
        private static bool HasWritableSubElements(Type dataType)
        {
            if (dataType == null)
                return false;

            lock (writableMembersCache)
            {
                if (writableMembersCache.ContainsKey(dataType))
                    return writableMembersCache[dataType];
            }

            // Breadth-first search. The visited list stops loops on types that refer back to
            // themselves.
            List<Type> visitedTypes = new List<Type>();
            Queue<Type> queue = new Queue<Type>();
            queue.Enqueue(dataType);
            bool found = false;
            while (queue.Count > 0)
            {
                Type t = queue.Dequeue();
                if (visitedTypes.Contains(t))
                    continue;
                visitedTypes.Add(t);

                // Value-type members are not explored.
                if (t.IsValueType)
                    continue;

                foreach (var member in DataUtilities.GetDataMemberAccessorsForClass(t))
                {
                    // The first writable member found at any depth ends the whole search.
                    if (member.CanWrite)
                    {
                        found = true;
                        break;
                    }
                    else
                    {
                        // Read-only members are explored through their own data type.
                        queue.Enqueue(member.DataType);
                    }
                }
                if (found)
                    break;
            }
            // Only the starting type is cached, not the types visited along the way.
            lock (writableMembersCache)
                writableMembersCache[dataType] = found;
            return found;
        }

        /// <summary>
        /// Gets the value of the specified member of the given object.
        /// </summary>
        /// <param name="source">The source object whose member is read.</param>
        /// <param name="member">The name of the member to read.</param>
        /// <param name="throwError">A flag to throw exceptions or not.</param>
        /// <returns>The value of the specified member of the given object.</returns>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            DataMemberAccessor memberAccessor = DataUtilities.GetDataMemberAccessor(type, member);
            // When the member is not found and the source is a nullable with a Value accessor, the
            // source is unwrapped before the lookup is retried.
            if (memberAccessor == null && source != null && source.GetType().IsNullable() && DataUtilities.GetDataMemberAccessor(type, "Value") != null)
            {
                source = DataUtilities.GetValue(source, "Value", throwError: false, useReflectionOnly: true);
                memberAccessor = DataUtilities.GetDataMemberAccessor(type.GetInnerType(), member);
            }
            if (memberAccessor == null)
            {
                // Reading "Value" from a nullable with no accessor returns the inner value
                // directly.
                if (source != null && source.GetType().IsNullable() && member == "Value")
                {
                    return DataUtilities.GetValue(source, "Value", throwError: false, useReflectionOnly: true);
                }
                else
                {
                    if (throwError)
                        throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                    return null;
                }
            }
            if (!memberAccessor.CanRead)
            {
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' cannot be read.", member));
                return null;
            }
            // A null value is returned before any array conversion check.
            object result = memberAccessor.GetValue(source);
            if (result == null)
                return null;
            // The conversion decision is worked out once per accessor and stored on it. Later
            // reads skip the type inspection.
            if (memberAccessor.NeedsArrayConversion == null)
            {
                Type colectionType;
                if (memberAccessor.DataType.IsArray)
                {
                    //regular arrays don't need conversion, they work.
                    memberAccessor.NeedsArrayConversion = false;
                }
                else if (TypeUtilities.ShouldTreatAsArray(memberAccessor.DataType, out colectionType))
                {
                    memberAccessor.NeedsArrayConversion = true;
                }
                else
                {
                    memberAccessor.NeedsArrayConversion = false;
                }
            }
            if (memberAccessor.NeedsArrayConversion.Value)
            {
                // Collection-like member values are handed back as arrays.
                return TypeUtilities.ConvertGenericToArray(result);
            }

            return result;
        }

        /// <summary>
        /// Sets the specified value to the specified member of the given object.
        /// </summary>
        /// <param name="target">The destination object where the member is written.</param>
        /// <param name="member">The name of the member to write.</param>
        /// <param name="value">The value to write.</param>
        /// <returns>The updated object with the specified value.</returns>
        internal override object SetValue(object target, string member, object value)
        {
            DataMemberAccessor memberAccessor = DataUtilities.GetDataMemberAccessor(type, member);
            if (memberAccessor == null)
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            if (!memberAccessor.CanWrite)
                throw new InvalidOperationException(string.Format("Member '{0}' cannot be written.", member));

            Type targetType = memberAccessor.DataType;
            // A nullable member type is replaced by its inner type, so the conversions below
            // target a concrete type.
            if (targetType.IsNullable())
                targetType = targetType.GetInnerType();
            // Arrays coming from a mapping are rebuilt as the member's collection type. Real array
            // members take them unchanged.
            if (value != null
                && value.GetType().IsArray
                && !targetType.IsArray
                && TypeUtilities.ShouldTreatAsArray(targetType))
            {
                value = TypeUtilities.ConvertArrayToGenericType((Array)value, targetType);
            }
            // Convert.ChangeType can throw FormatException, InvalidCastException or
            // OverflowException. For example, 300 cannot convert to byte.
            if (value != null && targetType.IsEnum && value.GetType() != targetType)
                value = value is string ? Enum.Parse(targetType, (string)value) : Enum.ToObject(targetType, value);
            else if (value != null
                && value is IConvertible
                && typeof(IConvertible).IsAssignableFrom(targetType)
                && value.GetType() != targetType)
                value = Convert.ChangeType(value, targetType);

            // Callers should use the returned target rather than assume the write changed their
            // own copy.
            memberAccessor.SetValue(target, value);
            return target;
        }
    }
}
