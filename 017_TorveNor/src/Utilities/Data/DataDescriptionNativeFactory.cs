/*
 * Describes, reads and writes the members of ordinary CLR types by name for the mapping layer.
 * GetDescriptions builds the member list from object properties and filters it by read or write
 * use. Registered data extensions may then reshape the list, which is sorted by name and cached
 * per type under a key built from the array, read-only and designer flags. GetValue and SetValue
 * resolve a member through extensions and member accessors and unwrap Nullable values. They also
 * convert between arrays and generic collections, enums, and IConvertible values.
 * HasWritableSubElements decides whether a property that cannot be set is still worth offering for
 * writing.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data;

/// <summary>
/// This class represents the native C# types (not DecisionsType)
/// Please dont change the visibility of this class
/// </summary>
public class DataDescriptionNativeFactory : DataDescriptionTypeBasedFactory, IDesignersFilteredFactory
{
    /// <summary>
    /// True when this factory describes arrays of type. In that case the element type's own
    /// properties are not listed, and only extensions can supply members.
    /// </summary>
    private readonly bool _isArray;

    /// <summary>
    /// Remembers HasWritableSubElements results per type; every read and write locks on the
    /// dictionary itself.
    /// </summary>
    static private Dictionary<Type, bool> writableMembersCache = new Dictionary<Type, bool>();

    public DataDescriptionNativeFactory(Type type, bool isArray)
        : base(type)
    {
        _isArray = isArray;
    }
    
    internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
    {
        // Builds, or takes from cache, the designer view of the descriptions and reports whether
        // it has any entry; a null list counts as empty.
        return (GetDescriptions(descriptionType) ?? new DataDescription[0]).Length != 0;
    }

    private DataCacheKey GetDataCacheKey(DataDescriptionType descriptionType, bool forDesigner)
    {
        // Each flag selects a separate cache bucket; an array factory asked for Read from the
        // designer uses Default|IsArray|IsReadonly|IsForDesigner. IsReadonly is set only when
        // descriptionType equals Read exactly.
        DataCacheKey key = DataCacheKey.Default;
        if (_isArray)
        {
            key |= DataCacheKey.IsArray;
        }
        if (descriptionType == DataDescriptionType.Read)
        {
            key |= DataCacheKey.IsReadonly;
        }
        if (forDesigner)
        {
            key |= DataCacheKey.IsForDesigner;
        }

        return key;
    }

    public DataDescription[] GetDescriptions(DataDescriptionType descriptionType, bool forDesigner)
    {
        DataCacheKey key = GetDataCacheKey(descriptionType, forDesigner);
        SyncDictionary<Type, DataDescription[]> typeCache = DataCaches.DataDescriptionsCache[key];

        // Any cached entry, including a null one, skips the build; a cached null is returned as an
        // empty array.
        if (typeCache.ContainsKey(type))
        {
            return typeCache[type] ?? new DataDescription[0];
        }

        // Add only properties that can be assigned, that can be read when read 
        // or both if read and write.
        List<ObjectPropertyInfo> info = new List<ObjectPropertyInfo>();
        // Array factories never list the element type's own properties.
        ObjectPropertyInfo[] dataInfo = _isArray ? new ObjectPropertyInfo[0] : ObjectFacadeFactory.GetObjectProperties(type, true, true);
        if (dataInfo == null)
        {
            dataInfo = new ObjectPropertyInfo[0];
        }
        foreach (var prop in dataInfo)
        {
            // Only members whose Type is a QuameVex with a native type are kept; all others are
            // skipped silently.
            if (prop.Type is QuameVex)
            {
                Type nativeType = ((QuameVex)prop.Type).ToNativeType();
                if (nativeType == null)
                {
                    continue;
                }
                if ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read && !prop.CanRead)
                {
                    continue;
                }
                // A property that cannot be set is still offered for Write when something beneath
                // it can be written, so a mapping can reach into its members.
                if ((descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write
                    && !prop.CanWrite && !HasWritableSubElements(nativeType))
                {
                    continue;
                }
                 
                if(!prop.IsHiddenForMapping)
                    info.Add(prop);
            }
        }

        List<DataDescription> descriptions = new List<DataDescription>();
        {
            

            // When extensions are registered, the extension list decides which members appear and
            // in what order. The filtered property accessors are handed in so the extensions can
            // keep them, drop them or add to them.
            if (DataExtensionRegistration.HasExtensions(type, _isArray))
            {
                var extensions = DataExtensionRegistration.GetDataExtensionsForType(
                        type,
                        _isArray, forDesigner,
                        info.Select(li => li.Accessor).ToArray(), descriptionType == DataDescriptionType.Write);

                for (int i = 0; i < extensions.Length; i++)
                {
                    IDataMemberAccessor filteredItem = extensions[i];
                    // An extension that returns one of the original accessors, matched by
                    // reference, keeps that property's full metadata.
                    var original = info.FirstOrDefault(li => li.Accessor == filteredItem);

                    if (original != null)
                    {
                        var liOriginal = original;
                        Type originalNativeType = ((QuameVex)liOriginal.Type).ToNativeType();

                        // Passes whether the native type is a reference type and whether the
                        // property is not writable, then copies the display metadata.
                        DataDescription newDataDescription =
                            new DataDescription(
                                liOriginal.Type,
                                liOriginal.Name,
                                liOriginal.IsList,
                                !originalNativeType.IsValueType,
                                !liOriginal.CanWrite)

                            {
                                EditorAttribute = liOriginal.EditorAttribute,
                                DisplayName = liOriginal.DisplayName,
                                SortIndex = liOriginal.SortIndex,
                                Categories = liOriginal.CategoryPath, 
                                CanBeNull = liOriginal.CanBeNull
                            };

                        descriptions.Add(newDataDescription);
                    }
                    else
                    {
                        // A member supplied only by an extension gets a minimal description: its
                        // inner data type, its name, and whether its data type is an array.
                        var newDataDescription =
                            new DataDescription(
                                filteredItem.DataType.GetInnerType(),
                                filteredItem.Name,
                                filteredItem.DataType.IsArray
                                );

                        descriptions.Add(newDataDescription);
                    }
                }
            }
            else
            {
                foreach (var liOriginal in info)
                {
                    Type originalNativeType = ((QuameVex)liOriginal.Type).ToNativeType();

                    DataDescription newDataDescription =
                        new DataDescription(
                            liOriginal.Type,
                            liOriginal.Name,
                            liOriginal.IsList,
                            !originalNativeType.IsValueType,
                            !liOriginal.CanWrite)

                        {
                            EditorAttribute = liOriginal.EditorAttribute,
                            DisplayName = liOriginal.DisplayName,
                            SortIndex = liOriginal.SortIndex,
                            Categories = liOriginal.CategoryPath,
                            CanBeNull = liOriginal.CanBeNull
                        };

                    descriptions.Add(newDataDescription);
                }
            }

            var fd = descriptions.ToArray();

            // Sorted by Name; a pair where either name is null compares equal, so those entries
            // are not ordered against each other.
            Array.Sort(fd, (d1, d2) =>
            {
                return (d1.Name != null && d2.Name != null) ? d1.Name.CompareTo(d2.Name) : 0;
            });

            // The cached array is the same instance that is returned, so every caller shares it.
            typeCache[type] = fd ?? new DataDescription[0];
            DataCaches.DataDescriptionsCache[key] = typeCache;

            return fd;
        } 
    }

    internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
    {
        // The base-class contract always gets the designer view.
        return GetDescriptions(descriptionType, true);
    }

    // If this is a writeable type then we can 'go' there, but only if all subvalues
    // are writeable as well.
    private static bool HasWritableSubElements(Type dataType)
    {
        if (dataType == null) return false;
        
        lock (writableMembersCache)
        {
            if (writableMembersCache.ContainsKey(dataType))
            {
                return writableMembersCache[dataType];
            }
        }

        // Breadth-first walk over member types; visitedTypes stops cycles such as a type that
        // refers to itself. Value types are visited but never expanded, so a struct root gives
        // false. Example: root A has a read-only member of class B, and B has a settable X. The
        // walk queues B, then finds X writable and returns true.
        List<Type> visitedTypes = new List<Type>();
        Queue<Type> toVisit = new Queue<Type>();

        toVisit.Enqueue(dataType);
        bool result = false;

        while (toVisit.Count > 0)
        {
            Type t = toVisit.Dequeue();
            if (visitedTypes.Contains(t))
            {
                continue;
            }
            visitedTypes.Add(t);

            if (!t.IsValueType)
            {
                foreach (DataMemberAccessor mi in DataUtilities.GetDataMemberAccessorsForClass(t))
                {
                    if (mi.CanWrite)
                    {
                        result = true;
                        break;
                    }
                    toVisit.Enqueue(mi.DataType);
                }
                if (result)
                {
                    break;
                }
            }
        }

        // Both outcomes are cached, false as well as true.
        lock (writableMembersCache)
        {
            writableMembersCache[dataType] = result;
        }
        return result;
    }

    internal override object GetValue(object source, string member, bool throwError = true)
    {
        if (source != null)
        {
            // A request for Value on a Nullable source is answered directly, before extensions or
            // accessors are consulted.
            if (source.GetType().IsNullable() && member == "Value")
            {
                return DataUtilities.GetValue(source, "Value", false);
            }
        }

        // For reading, extensions take precedence: an extension with a matching name supplies the
        // value even when the type has a real member of that name.
        if (DataExtensionRegistration.HasExtensions(type, _isArray))
        {
            var extensions = DataExtensionRegistration.GetDataExtensionsForType(
                    type, _isArray, false, new IDataMemberAccessor[0]);

            var foundExtension = extensions.FirstOrDefault(i => i.Name == member);

            if (foundExtension != null)
            {
                return foundExtension.GetValue(source);
            }
        }

        var mi = DataUtilities.GetDataMemberAccessor(type, member);

        // When the described type has no such member but is itself a Nullable, the lookup is
        // retried on the inner type with the unwrapped value. For example, reading Day with a
        // DateTime? factory looks for Day on DateTime.
        if (mi == null && source != null && source.GetType().IsNullable() )
        {
            if (DataUtilities.GetDataMemberAccessor(type, "Value") != null)
            {
                source = DataUtilities.GetValue(source, "Value", false);

                mi = DataUtilities.GetDataMemberAccessor(type.GetInnerType(), member);
            }
        }

        // With throwError false, a missing or unreadable member yields null instead of an
        // InvalidOperationException.
        if (mi == null)
        {
            if (throwError)
            {
                throw new InvalidOperationException("Member '" + member + "' not found.");
            }
            return null;
        }

        if (!mi.CanRead)
        {
            if (throwError)
            {
                throw new InvalidOperationException(String.Format("Member '{0}' cannot be read.", member));
            }
            return null;
        }

        var value = mi.GetValue(source);
        if (value == null)
        {
            // Don't cache NULL (can't tell type for NULL anyway)
            return null;
        }
        
        // Whether the value must be converted from a generic collection to an array is decided
        // once and stored on the accessor, so later reads through it skip the check. A real array
        // type never needs the conversion; a type that ShouldTreatAsArray accepts does.
        if (!mi.NeedsArrayConversion.HasValue)
        {
            Type elementType = null;

            if (mi.DataType.IsArray)
            {
                mi.NeedsArrayConversion = false;
            }
            else if (TypeUtilities.ShouldTreatAsArray(mi.DataType, out elementType))
            {
                mi.NeedsArrayConversion = true;
            }
            else
            {
                mi.NeedsArrayConversion = false;
            }

        }

        if (mi.NeedsArrayConversion.Value)
        {
            value = TypeUtilities.ConvertGenericToArray(value);
        }

        return value;
    }
    
    internal override object SetValue(object target, string member, object value)
    {
        // Unlike GetValue, real members come first here; extensions are searched only when the
        // type has no member by that name.
        IDataMemberAccessor mi = DataUtilities.GetDataMemberAccessor(type, member);

        if (mi == null && DataExtensionRegistration.HasExtensions(type, _isArray))
        {
            var extensions = DataExtensionRegistration.GetDataExtensionsForType(
                    type, _isArray, false, new IDataMemberAccessor[0]);

            mi = extensions.FirstOrDefault(i => i.Name == member);
        }

        if (mi == null)
        {
            throw new InvalidOperationException(String.Format("Member '{0}' not found on type {1}.", member, type?.FullName));
        }
        if (!mi.CanWrite)
        {
            throw new InvalidOperationException(String.Format("Member '{0}' cannot be written.", member));
        }
        Type valueType = mi.DataType;

        // Conversions target the inner type of a Nullable, so the string "5" set on an int?
        // property is converted to the int 5.
        if (valueType.IsNullable())
        {
            valueType = valueType.GetInnerType();
        }
                
        // An incoming array is turned into the property's collection type when that type is
        // treated as an array but is not one itself.
        if (value != null && value.GetType().IsArray && !valueType.IsArray && TypeUtilities.ShouldTreatAsArray(valueType))
        {
            value = TypeUtilities.ConvertArrayToGenericType((Array)value, valueType);
        }
        // An enum accepts either a name, parsed with Enum.Parse, or an underlying number,
        // converted with Enum.ToObject; for example, 2 becomes the member whose value is 2.
        if (value != null && valueType.IsEnum && value.GetType() != valueType)
        {
            value = value is string ? Enum.Parse(valueType, (string)value) : Enum.ToObject(valueType, value);
        }
        else if (value != null && value is IConvertible && typeof(IConvertible).IsAssignableFrom(valueType) && value.GetType() != valueType)
        {
            // Other convertible values go through Convert.ChangeType with no format provider, so
            // the current culture applies; for example, the long 7 set on an int property becomes
            // the int 7.
            value = Convert.ChangeType(value, valueType, null);
        }
        return mi.SetValue(target, value);
    }

    /// <summary>
    /// This constructor describes a single value, not an array.
    /// </summary>
    public DataDescriptionNativeFactory(Type type)
        : base(type)
    { }

    /// <summary>
    /// Keyed by the type's full name plus the description type, so the same type asked for Read
    /// and for Write is cached as two entries.
    /// </summary>
    internal static SyncDictionary<string, DataDescription[]> cachedTypes = new SyncDictionary<string, DataDescription[]>();

    /// <summary>
    /// Empties cachedTypes only; the description caches and writableMembersCache are left as they
    /// are.
    /// </summary>
    internal static void ClearCache()
    {
        cachedTypes.Clear();    
    }
}
