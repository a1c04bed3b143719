/*
 * Provides reflection and data-path helpers built on DataMemberAccessor and DataDescription:
 * finding and caching a type's members, copying and sanitizing their values, and reading or
 * writing nested values by dotted paths such as "A.B.C". Path operations split a path at its first
 * dot with SplitPropertyPath, resolve the head through a DataDescriptionFactory or a dictionary
 * lookup, and recurse on the tail. ConvertToRealType runs first so that dynamic objects and
 * references become concrete values. Accessor lookups share the DataCaches dictionaries, which
 * ClearCaches rebuilds once UpdateCurrentCacheVersion has moved the version past the one the
 * caches were built at. The remaining helpers search description trees breadth-first, create
 * default instances for described types, compare object graphs and estimate object sizes with
 * optional per-type sampling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Utilities.Data;

/// <summary>
/// Static helpers whose only per-thread state is index and currentString; the path-split caches and
/// the DataCaches collections are shared by all threads.
/// </summary>
public static class DataUtilities
{
    /// <summary>
    /// Shared logger; in this class only the TryGetValue overloads write to it, logging swallowed
    /// exceptions as warnings.
    /// </summary>
    private static Log log = new Log("Utilities");

    private static int maxGuid = int.MaxValue - 100; // less than the actual max value so that there's room to increment this before it actually reaches it.

    /// <summary>
    /// Per-thread counter that GetUniqueString appends to currentString; because it is
    /// thread-static, each thread counts independently from zero.
    /// </summary>
    [ThreadStatic]
    private static int index;

    /// <summary>
    /// Per-thread GUID prefix; it is null on a thread's first call, and GetUniqueString creates it
    /// then.
    /// </summary>
    [ThreadStatic]
    private static string currentString;

    /// <summary>
    /// Cache of SplitPropertyPath results for calls that do not force a second part, keyed by the
    /// raw path; nothing in this class removes entries.
    /// </summary>
    private static SyncDictionary<string, string[]> nonForcedPath = new SyncDictionary<string, string[]>();
    /// <summary>
    /// Separate cache for calls that force a two-element result; the two caches stay apart because
    /// one path splits differently in each mode, e.g. "Name" gives ["Name"] in nonForcedPath but
    /// ["Name", ""] here.
    /// </summary>
    private static SyncDictionary<string, string[]> forcedPath = new SyncDictionary<string, string[]>();

    public const ushort TYPE_MISMATCH_VALIDATION_CODE = 42;

    #region General Object Loading

    /// <summary>
    /// Converts object into real type, just for now used for dynamic objects
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    internal static object ConvertToRealType(object target)
    {
        // Only one level of reference is unwrapped: the referenced value is returned as it is,
        // even if it is itself a DynamicObject.
        if (target is AbstractDataReference)
        {
            target = ((AbstractDataReference)target).GetValue();
        }
        else if (target is DynamicObject || target is DynamicObject[])
        {
            // A single DynamicObject and a DynamicObject[] take different routes: the single
            // object is converted directly, while the array first needs one concrete element type
            // for a typed array.
            bool isArry = (target is DynamicObject[]);

            DecisionsType type = null;
            Type realType = null;

            if (!isArry)
            {
                DynamicObject dynObj = (DynamicObject)target;

                // Turn it into the real type, it will overwirte the dynamic type
                target = SelveNo.ChangeType(dynObj, dynObj.Type, true);
            }
            else
            {
                IList aList = target as IList;

                if (aList != null && aList.Count > 0)
                {
                    // The element type comes from the last non-null DynamicObject in the list; an
                    // empty array, or one holding only nulls, leaves type null and throws below.
                    foreach (object obj in aList)
                    {
                        if (obj != null && obj is DynamicObject)
                        {
                            type = ((DynamicObject)obj).GetDataType();
                        }
                    }
                }

                if (type == null)
                {
                    throw new LoggedException("Could not find type for dynamic type");
                }

                // Check again after all the dynamic objects are accounted for to see if this is a false positive
                realType = TypeUtilities.FindTypeByFullName(type.GetTypeName());
                // The described type must resolve to a loaded CLR type by full name; without one
                // there is no element type for the typed array, so the conversion throws instead
                // of returning the dynamic objects.
                if (realType == null)
                {
                    throw new LoggedException("Could not find concrete type for dynamic type");
                }
                else
                {
                    // found a concrete type, convert dynamic objects to that concrete type before saving
                    ArrayList newList = new ArrayList();
                    foreach (object obj in aList)
                    {
                        // If we don't match Data type, convert the Data type
                        DynamicObject dynObj = (DynamicObject)obj;

                        object converted = SelveNo.ChangeType(dynObj, dynObj.Type, true);
                        newList.Add(converted);
                    }
                    // ArrayList.ToArray(Type) copies into a new array of realType and throws
                    // InvalidCastException if any converted element cannot be assigned to it.
                    target = newList.ToArray(realType);
                }
            }
        }
        return target;
    }
    #endregion

    #region Object Manipulation
    /// <summary>
    /// An accessor counts as writable when it carries WritableValueAttribute or ORMFieldAttribute,
    /// inherited attributes included; either one is enough.
    /// </summary>
    public static bool IsWritableAccessor(DataMemberAccessor accessor)
    {
        return !ArrayUtilities.IsEmpty(accessor.GetCustomAttributes(typeof(WritableValueAttribute), true)) || !ArrayUtilities.IsEmpty(accessor.GetCustomAttributes(typeof(ORMFieldAttribute), true));
    }

    /// <summary>
    /// Orders accessors for the cached arrays: null entries first, then fields before properties,
    /// then by name with string.CompareTo; e.g. a field "b" sorts ahead of a property "a".
    /// </summary>
    class DataMemberAccessorComparer : IComparer<DataMemberAccessor>
    {
        public int Compare(DataMemberAccessor x, DataMemberAccessor y)
        {
            if (x == null && y == null)
                return 0;
            else if (x == null && y != null)
                return -1;
            else if (x != null && y == null)
                return 1;
            else if (x.IsProperty != y.IsProperty)
            {
                if (!x.IsProperty)
                    return -1;
                else
                    return 1;
            }
            return x.Name.CompareTo(y.Name);
        }
    }

    /// <summary>
    /// Cache entry that pairs an accessor array with the assembly of the type it was built for;
    /// both values are set once, in the constructor.
    /// </summary>
    internal class CachedAccessors
    {
        public DataMemberAccessor[] Accessors { get; private set; }
        public System.Reflection.Assembly DataTypeAssembly { get; private set; }
        public CachedAccessors(DataMemberAccessor[] accessors, System.Reflection.Assembly assembly)
        {
            this.Accessors = accessors;
            this.DataTypeAssembly = assembly;
        }
    }

    /// <summary>
    /// Copies all non-readonly properties from fromObj to toObj
    /// </summary>
    /// <param name="fromObj">Object that you want to copy values from</param>
    /// <param name="toObject">Object that you want to copy values to</param>
    public static void CopyProperties(object fromObj, object toObject, bool onlyFields = true, bool onlyORM = true, Dictionary<string, string> replaceValues = null, string[] skipValues = null)
    {
        // Walks every accessor of the source's runtime type, public and non-public, and writes
        // each value to the writable accessor of the same name on the target. With the defaults
        // (onlyFields and onlyORM true), a member is copied only if the target member is a field
        // and the source member has ORMFieldAttribute or ORMPrimaryKeyFieldAttribute. Names in
        // skipValues must match exactly. Members with no target of the same name, or a read-only
        // one, are skipped without error.
        foreach (DataMemberAccessor acc in DataUtilities.GetDataMemberAccessorsForClass(fromObj.GetType(), true, false))
        {
            if (skipValues == null || !skipValues.Contains(acc.Name)) // skip values that you don't want to copy
            {
                DataMemberAccessor toAcc = DataUtilities.GetDataMemberAccessor(toObject.GetType(), acc.Name);
                if (toAcc != null && toAcc.CanWrite)
                {
                    if (!onlyFields || (onlyFields && toAcc.Target is System.Reflection.FieldInfo))
                    {
                        // The ORM markers are read from the source accessor, not the target, so a
                        // target field without the attribute still receives the value.
                        bool hasOrmPKAttribute = (acc.GetCustomAttributes(typeof(ORMPrimaryKeyFieldAttribute), true) != null) && ((acc.GetCustomAttributes(typeof(ORMPrimaryKeyFieldAttribute), true)).Length > 0);
                        bool hasOrmAttribute = (acc.GetCustomAttributes(typeof(ORMFieldAttribute), true) != null) && ((acc.GetCustomAttributes(typeof(ORMFieldAttribute), true)).Length > 0);
                        if (!onlyORM || hasOrmPKAttribute || hasOrmAttribute)
                        {
                            object memberValue = acc.GetValue(fromObj);
                            if (replaceValues != null)
                            {
                                if (memberValue != null && memberValue is string)
                                {
                                    string strObj = memberValue as string;
                                    // Each key is tested against the original string and each
                                    // match recomputes from that original, so when several
                                    // prefixes match, only the last matching key in enumeration
                                    // order takes effect.
                                    foreach (KeyValuePair<string, string> kvp in replaceValues)
                                    {
                                        if (strObj.StartsWith(kvp.Key))
                                        {
                                            memberValue = StringUtils.ReplaceStart(strObj, kvp.Key, kvp.Value);
                                        }
                                    }
                                }
                            }
                            // Null and non-string values are written unchanged; the target
                            // accessor's SetValue performs the write.
                            toAcc.SetValue(toObject, memberValue);
                        }
                    }
                }
            }
        }
        // Extension data is not shared: a new instance of the same runtime type is created through
        // its parameterless constructor, filled by a recursive copy that skips extensionID, and
        // attached to the target, which is cast to AbstractEntity.
        if (fromObj is AbstractEntity && (fromObj as AbstractEntity).ExtensionData != null)
        {
            AbstractEntityExtensionData extensionData = Activator.CreateInstance((fromObj as AbstractEntity).ExtensionData.GetType()) as AbstractEntityExtensionData;

            CopyProperties((fromObj as AbstractEntity).ExtensionData,
                extensionData, true, true, replaceValues, new string[] {"extensionID"});

            (toObject as AbstractEntity).ExtensionData = extensionData;
        }
        // ReadComplete runs only after every member and the extension data have been copied, so
        // the target sees its final state; the recursive call also triggers it on the extension
        // data if that type implements IReadComplete.
        if(toObject is IReadComplete){ // if this object need to perform some action anfter it has been read during the sync.
            ((IReadComplete)toObject).ReadComplete();
        }
    }

    /// <summary>
    /// Walks an object graph depth-first and passes every string it reaches through
    /// StringUtils.SanitizeHtml; string input returns the sanitized string, and any other input
    /// returns the same object with its members changed in place.
    /// </summary>
    public static object SanitizeAllStrings(object value, HashSet<object> sanitizedObjects = null)
    {
        if (value == null) return value;
        string stringValue = value as string;
        if (stringValue != null)
        {
            return StringUtils.SanitizeHtml(stringValue);
        }
        // The visited set is created by the top-level call and passed down, so objects already in
        // it are returned untouched and reference cycles end; e.g. a child that points back to its
        // parent stops when the parent is met again.
        if (sanitizedObjects == null) sanitizedObjects = new HashSet<object>();
        if (sanitizedObjects.Contains(value)) return value;

        sanitizedObjects.Add(value);

        // Arrays are updated in place, element by element, so sanitized strings replace the
        // elements inside the caller's own array.
        Array arrayValue = value as Array;
        if (arrayValue != null)
        {
            // optimize speed on array sanitization
            for (int i = 0; i < arrayValue.Length; i++)
            {
                var element = arrayValue.GetValue(i);
                object result = SanitizeAllStrings(element, sanitizedObjects);
                if (!ReferenceEquals(arrayValue, result))
                {
                    arrayValue.SetValue(result, i);
                }
            }
            return value;
        }

        // Other objects use the cached public accessors of their runtime type; only members that
        // can be both read and written are visited, and null members are left alone.
        var accessors = DataUtilities.GetDataMemberAccessorsForClass(value.GetType());
        foreach (var accessor in accessors)
        {
            if (accessor.CanWrite && accessor.CanRead)
            {
                object orginal = accessor.GetValue(value);
                if (orginal != null)
                {
                    object result = SanitizeAllStrings(orginal, sanitizedObjects);
                    // The value is written back only when the returned reference differs, which
                    // leaves alone members whose nested object came back as itself.
                    if (orginal != result)
                    {
                        accessor.SetValue(value, result);
                    }
                }
            }
        }
        return value;
    }
    #endregion

    /// <summary>
    /// Combines a per-thread random GUID prefix with a rising counter, e.g. "&lt;guid&gt;-1" and
    /// then "&lt;guid&gt;-2" on successive calls from one thread, so values differ between threads
    /// and across prefix changes.
    /// </summary>
    public static string GetUniqueString()
    {
        int i = 0;
        if (currentString == null)
        {
            currentString = Guid.NewGuid() + "-";
        }

        // Once the counter passes maxGuid, a new GUID prefix is taken and counting restarts from
        // 1, so index never reaches int.MaxValue and cannot overflow; the new prefix keeps later
        // strings apart from earlier ones.
        if (index > maxGuid)
        {
            currentString = Guid.NewGuid() + "-";
            index = 0;
        }

        index++;
        i = index;

        return currentString + i;
    }

    /// <summary>
    /// Cuts the list into consecutive chunks of chunkSize items and keeps their order; a short
    /// remainder forms the last chunk, e.g. five items with chunkSize 2 give [a,b], [c,d], [e].
    /// </summary>
    public static List<T>[] SplitListIntoChunks<T>(List<T> origionalList, int chunkSize)
    {
        List<List<T>> chunkedLists = new List<List<T>>();

        List<T> chunk = new List<T>();

        foreach (T item in origionalList)
        {
            chunk.Add(item);
            if (chunk.Count >= chunkSize)
            {
                chunkedLists.Add(chunk);
                chunk = new List<T>();
            }
        }

        if (!chunkedLists.Contains(chunk))
        {
            chunkedLists.Add(chunk);
        }

        return chunkedLists.ToArray();
    }

    /// <summary>
    /// Checks the type, its generic definition and, recursively, each generic argument for an
    /// assembly that IsUnloadedAssembly reports; e.g. Dictionary&lt;string, Foo&gt; is caught when
    /// only Foo's assembly is unloaded.
    /// </summary>
    private static bool ReferencesUnloadedAssembly(Type type)
    {
        if (type.Assembly.IsUnloadedAssembly())
            return true;

        if (type.IsGenericType)
        {
            if (type.GetGenericTypeDefinition().Assembly.IsUnloadedAssembly())
                return true;

            return type.GetGenericArguments().Any(t => ReferencesUnloadedAssembly(t));
        }
        return false;
    }

    /// <summary>
    /// Returns each Name that occurs more than once, listed once and compared case-sensitively, in
    /// order of first occurrence; e.g. names A, b, A, B, b give ["A", "b"]. Null or one-element
    /// input returns an empty array without grouping.
    /// </summary>
    public static string[] GetDuplicateValues(DataPair[] data)
    {
        if(data == null)
            return Array.Empty<string>();
        if(data.Length == 0)
            return Array.Empty<string>();
        if(data.Length == 1)
            return Array.Empty<string>();
        // Two entries with different names cannot hold a duplicate, so they skip the LINQ
        // grouping.
        if (data.Length == 2 && data[0].Name != data[1].Name)
            return Array.Empty<string>();
        return data.GroupBy(x=> x.Name)
                .Where(g=> g.Count() > 1)
                .Select(y=> y.Key)
                .ToArray();
    }

    /// <summary>
    /// Moves the version forward, so the next call of the four-argument
    /// GetDataMemberAccessorsForClass sees a mismatch and rebuilds every cache through ClearCaches.
    /// </summary>
    public static void UpdateCurrentCacheVersion()
    {
        DataCaches.CurrentCacheVersion++;
    }

    #region Data Member Accessors
    /// <summary>
    /// The shorthand overloads fill in cache = true, publicOnly = true and respectCutOffAttribute =
    /// false before reaching the four-argument version.
    /// </summary>
    public static DataMemberAccessor[] GetDataMemberAccessorsForClass(this Type dataType)
    {
        return GetDataMemberAccessorsForClass(dataType, true, true);
    }

    public static DataMemberAccessor[] GetDataMemberAccessorsForClass(this Type dataType, bool cache)
    {
        return GetDataMemberAccessorsForClass(dataType, cache, true);
    }

    public static DataMemberAccessor[] GetDataMemberAccessorsForClass(Type dataType, bool cache, bool publicOnly)
    {
        return GetDataMemberAccessorsForClass(dataType, cache, publicOnly, false);
    }

    /// <summary>
    /// Uses the same defaults for the writable-only variant.
    /// </summary>
    public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass(Type dataType)
    {
        return GetWritableDataMemberAccessorsForClass(dataType, true, true);
    }

    public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass(Type dataType, bool cache)
    {
        return GetWritableDataMemberAccessorsForClass(dataType, cache, true);
    }

    public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass(Type dataType, bool cache, bool publicOnly)
    {
        return GetWritableDataMemberAccessorsForClass(dataType, cache, publicOnly, false);
    }

    /// <summary>
    /// Returns only accessors marked with WritableValueAttribute; unlike IsWritableAccessor,
    /// ORMFieldAttribute alone does not count here. Results are kept in the With... caches, one for
    /// each combination of publicOnly and cutoff, which are separate from the caches of unfiltered
    /// lists so the two never overwrite each other for the same type.
    /// </summary>
    public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass(Type dataType, bool cache, bool publicOnly, bool respectCutOffAttribute)
    {
        SyncDictionary<Type, CachedAccessors> accessorCache = null;
        if (cache)
        {
            if (publicOnly && respectCutOffAttribute)
            {
                accessorCache = DataCaches.WithAccessorCachePublicWithCutoff;
            }
            else if (!publicOnly && respectCutOffAttribute)
            {
                accessorCache = DataCaches.WithAccessorCacheNonPublicWithCutoff;
            }
            else if (publicOnly && !respectCutOffAttribute)
            {
                accessorCache = DataCaches.WithAccessorCachePublicWithOutCutoff;
            }
            else if (!publicOnly && !respectCutOffAttribute)
            {
                accessorCache = DataCaches.WithAccessorCacheNonPublicWithOutCutoff;
            }
        }

        if (accessorCache != null)
        {
            if (accessorCache.TryGetValue(dataType, out CachedAccessors cachedAccessors))
            {
                return cachedAccessors.Accessors;
            }
        }

        // The unfiltered list is fetched with the same flags, so it comes from or fills the
        // matching unfiltered cache, and the cache-version check runs inside this call.
        DataMemberAccessor[] dataMemberAccessorsForClass = GetDataMemberAccessorsForClass(dataType, cache, publicOnly, respectCutOffAttribute);

        List<DataMemberAccessor> writables = new List<DataMemberAccessor>();

        foreach (var accessor in dataMemberAccessorsForClass)
        {
            if (!accessor.GetCustomAttributes(typeof(WritableValueAttribute), true).IsEmpty())
            {
                writables.Add(accessor);
            }
        }

        if (accessorCache != null)
        {
            accessorCache[dataType] = new CachedAccessors(writables.ToArray(), dataType.Assembly);
        }
        return writables.ToArray();
    }

    /// <summary>
    /// Looks a member up by exact, case-sensitive name in a per-type dictionary in
    /// DataMemberAccessorCache, built from public and non-public accessors with the cutoff ignored;
    /// when a name repeats, the later accessor overwrites the earlier one in the dictionary.
    /// </summary>
    public static DataMemberAccessor GetDataMemberAccessor(this Type dataType, string name)
    {
        Dictionary<string, DataMemberAccessor> accessorsByName = null;
        DataMemberAccessor accessor = null;
        if (DataCaches.DataMemberAccessorCache.TryGetValue(dataType, out accessorsByName) && accessorsByName.TryGetValue(name, out accessor))
            return accessor;

        var accessors = GetDataMemberAccessorsForClass(dataType, true, false, false);
        accessorsByName = new Dictionary<string, DataMemberAccessor>();

        Array.ForEach(accessors, (DataMemberAccessor acc) =>
        {
            accessorsByName[acc.Name] = acc;
        });

        // The dictionary is stored before the name is checked, so even a lookup that misses leaves
        // the type's dictionary cached for later calls.
        DataCaches.DataMemberAccessorCache[dataType] = accessorsByName;

        if (accessorsByName.TryGetValue(name, out accessor))
            return accessor;

        // A name missing from the dictionary falls through to the scanning overload, which throws
        // for types tied to an unloaded assembly and otherwise returns null when no accessor has
        // that name.
        return GetDataMemberAccessor(dataType, name, true, false);
    }

    /// <summary>
    /// Collects the instance properties and fields of the type and its base types and wraps each in
    /// a DataMemberAccessor. publicOnly controls whether non-public members are included.
    /// respectCutOffAttribute stops the walk at the first type that carries
    /// DataMemberAccessorIgnoreParentAttribute, after that type's own members have been taken.
    /// </summary>
    public static DataMemberAccessor[] GetDataMemberAccessorsForClass(Type dataType, bool cache, bool publicOnly, bool respectCutOffAttribute)
    {
        // The version check runs before any cache is read, so a stale version empties all
        // DataCaches and a bumped version takes effect on the next lookup.
        if (DataCaches.CurrentCacheVersion != DataCaches.CacheBuiltAsOfVersion)
        {
            ClearCaches();
        }
        SyncDictionary<Type, CachedAccessors> accessorCache = null;
        if (cache)
        {
            if (publicOnly && respectCutOffAttribute)
            {
                accessorCache = DataCaches.AccessorCachePublicWithCutoff;
            }
            else if (!publicOnly && respectCutOffAttribute)
            {
                accessorCache = DataCaches.AccessorCacheNonPublicWithCutoff;
            }
            else if (publicOnly && !respectCutOffAttribute)
            {
                accessorCache = DataCaches.AccessorCachePublicWithOutCutoff;
            }
            else if (!publicOnly && !respectCutOffAttribute)
            {
                accessorCache = DataCaches.AccessorCacheNonPublicWithOutCutoff;
            }
        }
        if (accessorCache != null)
        {
            if (accessorCache.TryGetValue(dataType, out CachedAccessors cachedAccessors))
            {
                return cachedAccessors.Accessors;
            }
        }
        List<MemberInfo> members = new List<MemberInfo>();
        // DeclaredOnly makes each level of the hierarchy contribute only its own members, so the
        // base-type loop sees each member once, at the level that declares it.
        BindingFlags bindingAttr = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
        if (!publicOnly)
        {
            bindingAttr |= BindingFlags.NonPublic;
        }
        // The walk goes from the most derived type upward and keeps the first member seen for each
        // name. A derived member therefore hides a base member of the same name, and within one
        // level a property hides a field of the same name, because properties are added first.
        for (Type type = dataType; type != null; type = type.BaseType)
        {
            List<MemberInfo> typeMembers = new List<MemberInfo>();
            typeMembers.AddRange(type.GetProperties(bindingAttr));

            // HACK!! in order to detect auto properties so we can apply things like Requried to them
            // We need to get descend into the normal fields, ignore the back fields of autoprops, but keep anything else you might find.
            typeMembers.AddRange(type.GetFields(bindingAttr));

            foreach (MemberInfo tmpMember in typeMembers)
            {
                if (members.FirstOrDefault(m => m.Name == tmpMember.Name) == null)                    // if member already exists, then derived class overwrote
                {
                    members.Add(tmpMember);
                }
            }
            if (respectCutOffAttribute)
            {
                // Because inherit is false, only an attribute declared directly on this type stops
                // the walk, not one inherited from a base class.
                object[] customAttributes = type.GetCustomAttributes(typeof(DataMemberAccessorIgnoreParentAttribute), false);
                if (customAttributes != null && customAttributes.Length > 0 && customAttributes[0] is DataMemberAccessorIgnoreParentAttribute)
                {
                    break;
                }
            }
        }

        // remove back fields for auto properties :)
        for (int i = 0; i < members.Count; i++)
        {
            MemberInfo info = members[i];

            // Auto-property backing fields generated by the compiler are named like
            // <Name>k__BackingField. The index is stepped back after RemoveAt so the element
            // shifted into position i is not skipped.
            if (info is FieldInfo && info.Name.StartsWith("<") && info.Name.EndsWith("BackingField"))
            {
                members.RemoveAt(i--);
            }
        }

        List<DataMemberAccessor> accessors = new List<DataMemberAccessor>();
        foreach (MemberInfo member in members)
        {
            accessors.Add(new DataMemberAccessor(member, publicOnly));
        }
        if (accessorCache != null)
        {
            // Only the cached copy is sorted with DataMemberAccessorComparer; the array returned
            // from this call keeps discovery order, derived type first, so a cache miss returns a
            // different order than a later hit.
            DataMemberAccessor[] sortedAccessors = accessors.ToArray();
            Array.Sort(sortedAccessors, new DataMemberAccessorComparer());
            accessorCache[dataType] = new CachedAccessors(sortedAccessors, dataType.Assembly);
        }
        return accessors.ToArray();
    }

    /// <summary>
    /// Does a linear ordinal search of the accessor list for one name, with cutoff attributes
    /// ignored, and returns null if no member matches. Types in or built on an unloaded assembly
    /// are refused with an exception before any reflection is done.
    /// </summary>
    public static DataMemberAccessor GetDataMemberAccessor(Type dataType, string name, bool cache, bool publicOnly)
    {
        if (ReferencesUnloadedAssembly(dataType))
            throw new LoggedException($"datatype '{dataType}' passed in belongs or references an unloaded assembly");

        foreach (DataMemberAccessor accessor in GetDataMemberAccessorsForClass(dataType, cache, publicOnly))
        {
            if (String.Compare(accessor.Name, name, StringComparison.Ordinal) == 0)
            {
                return accessor;
            }
        }
        return null;
    }
    #endregion

    #region Data Description
    /// <summary>
    /// Normalizes array syntax in the path with CleanUpDataPath before walking the description
    /// tree, e.g. "Orders[0].Total" becomes "Orders.First.Total".
    /// </summary>
    public static DataDescription GetDataDescription(this DataDescription[] data, string path, DataDescriptionType descriptionType, bool forDesigner = true)
    {
        path = CleanUpDataPath(path);

        return InternalGetDataDescription(data, path, descriptionType, forDesigner);
    }

    /// <summary>
    /// Returns a cleaned up version of a data reference path.  Removes things like square brackets that let you reference the first element
    /// of an array etc.
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string CleanUpDataPath(string path)
    {
        // Only paths that contain a bracket are rewritten. "[]" is removed first, so
        // "Orders[].Total" becomes "Orders.Total"; [first], [0] and [1] all map to ".First" and
        // [last] to ".Last"; any other bracket characters are then dropped, e.g. "Orders[2]"
        // becomes "Orders2".
        if (!string.IsNullOrWhiteSpace(path) && path.Contains("["))
        {
            path = path.Replace("[]", "");

            if (path.Contains("["))
            {
                path = path.Replace("[first]", ".First");
                path = path.Replace("[1]", ".First");
                path = path.Replace("[0]", ".First");
                path = path.Replace("[last]", ".Last");
                path = path.Replace("[", "");
                path = path.Replace("]", "");
            }
        }

        return path;
    }

    /// <summary>
    /// Resolves one path segment at a time: the text before the first dot is matched against data,
    /// and the rest is resolved recursively against the sub-descriptions of that match. An empty
    /// data array yields null, while null data or an empty path throws.
    /// </summary>
    private static DataDescription InternalGetDataDescription(DataDescription[] data, string path, DataDescriptionType descriptionType, bool forDesigner)
    {
        if (data == null)
        {
            throw new ArgumentNullException("data");
        }
        if (data.Length == 0)
        {
            return null;
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException("path");
        }

        string[] pathParts = null;
        int index = path.IndexOf('.');
        if (index == -1)
        {
            pathParts = new string[1]
            {
                path
            };
        }
        else
        {
            try
            {
                pathParts = new string[2]
                {
                    path.Substring(0, index),
                    path.Substring(index + 1)
                };
            }
            catch
            {
                pathParts = new string[1]
                {
                    path
                };
            }
        }

        var firstPathItem = pathParts[0];
        // Matching tries an exact name first, then a case-insensitive name, then treats a numeric
        // segment as an array index.
        DataDescription dataDescription = data.FirstOrDefault(dd => dd.Name == firstPathItem);

        if (dataDescription == null)
        {
            // maybe a case insesitivity artifact
            dataDescription = data.FirstOrDefault(dd => (dd.Name ?? "").Equals(firstPathItem, StringComparison.InvariantCultureIgnoreCase));
        }

        // A numeric segment borrows the array's "First" or "Add at end" entry, so "Items.3.Name"
        // resolves "3" through that entry and still continues down to "Name".
        if (dataDescription == null && int.TryParse(firstPathItem, out int index1))
        {
            // it's possible that they are trying to refence an index in an array
            dataDescription = data.FirstOrDefault(dd => dd.Name == "First" || dd.Name == "Add at end");
            if (dataDescription != null)
            {
                dataDescription = dataDescription.CloneData(firstPathItem, firstPathItem);  // we want the Index in "First" to be [index] we asked for instead of [0]
                dataDescription.IsSealed = false;   // we're overriding the default data description "First" with the index reference which is sealed.
            }
        }

        if (dataDescription == null || pathParts.Length == 1)
        {
            return dataDescription;
        }
        if (pathParts.Length > 1)
        {
            // The recursion uses the three-argument GetDataDescriptions, so the forDesigner
            // filtering of sealed or childless descriptions applies at every level.
            return InternalGetDataDescription(GetDataDescriptions(dataDescription, descriptionType, forDesigner), pathParts[1], descriptionType, forDesigner);
        }
        return null;
    }

    /// <summary>
    /// Read-only shorthand; like the overload it calls, it throws when the path is not found.
    /// </summary>
    public static DataDescription[] GetDataDescriptions(DataDescription[] data, string path)
    {
        return GetDataDescriptions(data, path, DataDescriptionType.Read);
    }

    public static DataDescription[] GetDataDescriptions(this DataDescription[] data, string path, DataDescriptionType descriptionType, bool throwErrorIfNotFound = true)
    {
        // With three arguments, C# picks the GetDataDescription overload that needs no optional
        // parameter, so this path is not passed through CleanUpDataPath; the call below likewise
        // binds to the two-argument GetDataDescriptions.
        DataDescription dataDescription = GetDataDescription(data, path, descriptionType);
        if (dataDescription == null)
        {
            if (throwErrorIfNotFound)
            {
                throw new InvalidOperationException("Data path not found: " + path + ".");
            }
            return new DataDescription[0];
        }
        return GetDataDescriptions(dataDescription, descriptionType);
    }

    /// <summary>
    /// Returns the child descriptions of one description, sorted by SortIndex and then DisplayName.
    /// In designer mode, a sealed description asked for Write, or one without writable or readable
    /// children for the requested flags, gives an empty array without building a factory. Factories
    /// that implement IDesignersFilteredFactory also receive forDesigner, and a null result counts
    /// as empty.
    /// </summary>
    public static DataDescription[] GetDataDescriptions(this DataDescription description, DataDescriptionType descriptionType, bool forDesigner = true, int limit = -1)
    {
        if (description == null)
        {
            throw new ArgumentNullException("description");
        }
        if (forDesigner && (((descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write && description.IsSealed) || ((descriptionType & DataDescriptionType.Write) == DataDescriptionType.Write && !description.HasWritableSubElements) || ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read && !description.HasReadableSubElements)))
        {
            return new DataDescription[0];
        }
        DataDescriptionFactory dataDescriptionFactory = DataDescriptionFactory.CreateFactory(description);
        if (dataDescriptionFactory == null)
        {
            throw new ArgumentException("Could not create type factory.", "dataType");
        }
        DataDescription[] descriptions = null;
        if (dataDescriptionFactory is IDesignersFilteredFactory designersFilteredFactory)
        {
            descriptions = designersFilteredFactory.GetDescriptions(descriptionType, forDesigner);
        }
        else
        {
            descriptions = dataDescriptionFactory.GetDescriptions(descriptionType);
        }

        if (descriptions == null)
        {
            descriptions = Array.Empty<DataDescription>();
        }

        // The limit is applied before sorting, so it keeps the first entries in factory order, not
        // the first after sorting; e.g. a limit of 50 on 80 children sorts only the factory's
        // first 50.
        if (limit > -1)
        {
            descriptions = descriptions.Take(limit).ToArray();
        }
        descriptions = descriptions.OrderBy(d => d.SortIndex).ThenBy(d => d.DisplayName).ToArray();
        return descriptions;
    }

    /// <summary>
    /// Gets a list of sub-elements exposed by the given level of data
    /// </summary>
    /// <param name="description"></param>
    /// <param name="descriptionType"></param>
    /// <returns></returns>
    public static DataDescription[] GetDataDescriptionsForType(DataDescription description, DataDescriptionType descriptionType)
    {
        // Unlike GetDataDescriptions, no sealed or sub-element checks and no sorting are applied;
        // the factory's array, possibly null, is returned as it is.
        DataDescriptionFactory dataDescriptionFactory = DataDescriptionFactory.CreateFactory(description);
        if (dataDescriptionFactory == null)
        {
            throw new ArgumentException("Could not create type factory.", "dataType");
        }
        return dataDescriptionFactory.GetDescriptions(descriptionType);
    }

    public static DataDescription[] GetDataDescriptionsForType(DecisionsType dataType, DataDescriptionType descriptionType)
    {
        // Wraps the bare type in a description named "data" so that a factory can be created from
        // it.
        return GetDataDescriptionsForType(new DataDescription(dataType, "data"), descriptionType);
    }

    /// <summary>
    /// Throws on null; a sealed description never reports children; otherwise the factory decides,
    /// and a description for which no factory can be made has none.
    /// </summary>
    public static bool HasSubElements(DataDescription data, DataDescriptionType descriptionType)
    {
        if (data == null)
        {
            throw new ArgumentNullException("type");
        }

        if (data.IsSealed)
            return false;


        DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory(data);
        return factory != null ? factory.HasSubDescriptions(descriptionType) : false;
    }
    #endregion

    #region Value Setting and Getting
    /// <summary>
    /// Reads a nested value by dotted path, one segment per level of recursion: the first segment
    /// is read through the factory for the current object, and the remainder is read from that
    /// result. An empty path returns the current object, which is how the recursion ends, and a
    /// null at any level returns null. E.g. "Customer.Address.City" reads Customer, then Address
    /// from it, then City.
    /// </summary>
    public static object GetValue(object source, string path, bool isNullable = false, bool throwError = true)
    {
        if (string.IsNullOrEmpty(path))
        {
            return source;
        }
        if (source == null)
        {
            return null;
        }

        // Dynamic objects and references are made concrete first, so the factory is created for
        // the real type.
        source = ConvertToRealType(source);

        // Return a path split in two offering just the first section of the path and the remainder all in the second section
        string[] paths = SplitPropertyPath(path, true);

        var factory = DataDescriptionFactory.CreateFactoryForObject(source, isNullable);
        if (factory == null)
        {
            throw new ArgumentException("Could not create type factory.", "source");
        }
        object value = factory.GetValue(source, paths[0], throwError);   // Obtain just the first section of the path value
        // paths[1] always exists because the split was forced; for the last segment it is empty,
        // so the recursive call below returns value unchanged.
        if (value == null)
        {
            return null;
        }

        // Whether the next level is nullable is taken from the member's declared type when the
        // factory is type-based, because a boxed value's runtime type cannot show it; otherwise
        // false is passed.
        bool valueIsNullable = false;
        if (factory is DataDescriptionTypeBasedFactory factoryTypes)
        {
            Type subTypeIfKnown = factoryTypes.GetMemberType(paths[0]);
            if (subTypeIfKnown != null)
            {
                valueIsNullable = subTypeIfKnown.IsNullable();
            }
        }
        return GetValue(value, paths[1], valueIsNullable, throwError); // Use the second part of the path to iterate deeper into the object
    }

    /// <summary>
    /// Defaults to resolving references all the way down.
    /// </summary>
    public static object GetValue(IDictionary<string, object> data, string path, bool throwError = true)
    {
        return GetValue(data, path, throwError, false);
    }

    /// <summary>
    /// Reads a dotted path whose first segment is a key of data; the rest is read from that value
    /// with the object GetValue. Unlike the object overload, an empty dictionary or empty path
    /// throws ArgumentNullException. returnReferences matters only for a single-segment path, where
    /// a stored AbstractDataReference can be returned unresolved.
    /// </summary>
    public static object GetValue(IDictionary<string, object> data, string path, bool throwError, bool returnReferences)
    {
        if (data == null || data.Count == 0)
        {
            throw new ArgumentNullException("data");
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException("path");
        }

        string[] paths = SplitPropertyPath(path, false);
        var tuple = GetValueByName(data, paths[0], isLastPathItem: paths.Length == 1, returnReferences);
        var value = tuple.Item1;
        var name = tuple.Item2;
        paths[0] = name; // possible casing correction is reused.

        // if we have another path to search, search it.
        if (paths.Length != 1)
        {
            // Use the second part of the path to iterate deeper into the object
            // we do not need to return raw references here, as we only need to worry about the final path part.
            return GetValue(value, paths[1], isNullable: value != null && value.GetType().IsNullable(), throwError);
        }
        return value;
    }

    /// <summary>
    /// gets a value from the passed in IDictionary by finding key using a case insensitive exact key match. 
    /// </summary>
    /// <param name="data"></param>
    /// <param name="inputName"></param>
    /// <param name="isLastPathItem"></param>
    /// <param name="returnReferences"></param>
    /// <returns></returns>
    internal static (object,string) GetValueByName(
        IDictionary<string, object> data, 
        string inputName, 
        bool isLastPathItem, 
        bool returnReferences)
    {
        // find a non case sensitve version of the path item we're refering to.

        object value = null;
        // The exact key is tried first. Only when it yields null are the keys scanned ignoring
        // case, and the first equal key wins, e.g. input "name" finds key "Name". The key actually
        // used is returned with the value so callers can reuse the stored spelling.
        var name = inputName;

        if (returnReferences && data is IReferenceAwareDictionary readd)
        {
            value = readd.GetDataWithoutResolvingReference(inputName);
        }
        else
        {
            data.TryGetValue(inputName, out value);
        }

        // missing from underlying storage.
        if (value == null)
        {
            // maybe we're missing casing
            if (!data.ContainsKey(inputName))
            {
                // This is reached only when the exact key is absent; a key that exists but holds
                // null skips the scan and simply reads null again below.
                var found = false;
                foreach(var existingName in data.Keys)
                {
                    if (existingName.Equals(inputName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        
                        name = existingName; 
                        found = true;
                        break;
                    }
                }
                // it's really missing.
                if (!found)
                    return (null, name);
            }
            // we have the "exact" casing, grab the value if we just identified the name
            if (returnReferences && data is IReferenceAwareDictionary radd)
            {
                value = radd.GetDataWithoutResolvingReference(name);
            }
            else
            {
                data.TryGetValue(name, out value);
            }
        }

        // References are resolved unless this is the final segment and the caller asked for raw
        // references; intermediate segments always need the resolved value to walk into.
        if (value is AbstractDataReference && !(isLastPathItem && returnReferences))
        {
            value = ((AbstractDataReference)value).GetValue();
        }

        return (value,name);
    }

    /// <summary>
    /// Checks a dictionary for a keyname that matches the one passed in. using getvalue to walk the dictionary
    /// so array elements and such should work.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="dataKey"></param>
    /// <returns></returns>
    public static bool TryGetValue(IDictionary<string, object> data, string dataKey, out object value)
    {
        // Never throws: a null or empty dictionary returns false without calling GetValue, which
        // would throw for it, and any exception from the walk is logged as a warning and reported
        // as false. A key that exists but holds null also gives false.
        try
        {
            value = null;
            if (data != null && data.Count > 0)
            {
                value = GetValue(data, dataKey, throwError: false);
            }
            return value != null;
        }
        catch (Exception e)
        {
            log.Warn(e, "Could not get value from list");
            value = null;
            return false;
        }
    }

    /// <summary>
    /// Checks a dictionary for a keyname that matches the one passed in. using getvalue to walk the dictionary
    /// so array elements and such should work.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="dataKey"></param>
    /// <returns></returns>
    public static T TryGetValue<T>(IDictionary<string, object> data, string dataKey)
    {
        // default(T) covers three cases alike: not found, a stored null, and a value of another
        // type, so callers cannot tell them apart from a real default such as 0.
        if (!TryGetValue(data, dataKey, out object value))
        {
            return default(T);
        }

        if (!(value is T tValue))
        {
            return default(T);
        }
        return tValue;
    }

    /// <summary>
    /// Gets a value from a list of `DataPairs` using GetValue extentionfor and arrays or dictionary or whatnot
    /// </summary>
    /// <param name="data"></param>
    /// <param name="dataKey"></param>
    /// <returns></returns>
    public static bool TryGetValue(DataPair[] data, string dataKey, out object value)
    {
        // The pairs are copied into a dictionary by Name, with later pairs overwriting earlier
        // ones of the same name, and then walked with the dictionary GetValue; as with the
        // dictionary overload, null results and failures give false.
        try
        {
            value = null;
            if (!data.IsEmpty())
            {
                Dictionary<string, object> newData = new Dictionary<string, object>();
                foreach (DataPair dp in data ?? Array.Empty<DataPair>())
                {
                    newData[dp.Name] = dp.OutputValue;
                }
                value = GetValue(newData, dataKey, throwError: false);
            }
            return value != null;
        }
        catch (Exception e)
        {
            log.Warn(e, "Could get get value from data pair list");
            value = null;
            return false;
        }
    }

    /// <summary>
    /// Writes a value at a dotted path and returns the target, which may have been replaced. For a
    /// path with several segments, it reads the current member, sets the rest of the path on it
    /// recursively, and writes the result back into the member only when it no longer equals the
    /// old value. The write-back lets a nested change reach members held by value or replaced
    /// during conversion, such as a struct member.
    /// </summary>
    public static object SetValue(object target, string path, object value)
    {
        if (target == null)
        {
            throw new ArgumentNullException("target");
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException("path");
        }

        // The caller's reference is replaced by the converted one, and that converted object
        // receives the write and is returned.
        target = ConvertToRealType(target);

        // Return a path split in two offering just the first section of the path and the remainder all in the second section
        string[] paths = SplitPropertyPath(path, false);
        var factory = DataDescriptionFactory.CreateFactoryForObject(target, false);
        if (factory == null)
        {
            throw new LoggedException("Could not create type factory for target "+target?.ToString());
        }

        try
        {
            if (paths.Length == 1)    // Final path item, do the assignment in the upper level
            {
                return factory.SetValue(target, paths[0], value);
            }
            else
            {
                object currentValue = factory.GetValue(target, paths[0], throwError: true);
                object newValue = SetValue(currentValue, paths[1], value);
                // A null intermediate member makes the recursive call throw ArgumentNullException,
                // which the catch below wraps like any other failure.
                if (!currentValue.Equals(newValue))
                {
                    return factory.SetValue(target, paths[0], newValue);
                }
                else
                {
                    return target;
                }
            }
        }
        catch(Exception e)
        {
            // Any failure, including one from the factory, is rethrown as BusinessRuleException
            // naming the value, its type, the path and the target type, with the original
            // exception kept as the inner exception.
            throw new BusinessRuleException(
                string.Format("Error Assigning value '{0}' ({1}) to {2} ({3})", 
                value,value?.GetType().Name, 
                path, target.GetType().Name), e);
        }

    }

    /// <summary>
    /// Variant of SetValue that also requires a non-null elementType and only unwraps an
    /// AbstractDataReference instead of running the full ConvertToRealType. Before navigating into
    /// a member, it checks that the factory lists the member among its Read descriptions and that
    /// the member is not sealed, and it throws InvalidOperationException otherwise.
    /// </summary>
    public static object SetValue(DecisionsType elementType, bool isArray, object target, string path, object value)
    {
        if (elementType == null)
        {
            throw new ArgumentNullException("elementType");
        }
        if (target == null)
        {
            throw new ArgumentNullException("target");
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException("path");
        }

        if (target is AbstractDataReference)
        {
            target = ((AbstractDataReference)target).GetValue();
        }

        // Return a path split in two offering just the first section of the path and the remainder all in the second section
        string[] pathParts = SplitPropertyPath(path, false);
        var factory = DataDescriptionFactory.CreateFactoryForObject(target, false);
        if (factory == null)
        {
            throw new ArgumentException("Could not create type factory.", "elementType");
        }
        if (pathParts.Length == 1)    // Final path item, ado the assignment in the upper level
        {
            return factory.SetValue(target, pathParts[0], value);
        }
        else
        {
            DataDescription member = factory.GetDescriptions(DataDescriptionType.Read).FirstOrDefault(dd => dd != null && dd.Name == pathParts[0]);
            if (member == null || member.IsSealed)
            {
                throw new InvalidOperationException(string.Format("Could not navigate property path. Member '{0}' not found or sealed.", pathParts[0]));
            }

            object currentValue = factory.GetValue(target, pathParts[0], throwError: true);
            // Deeper levels go through the plain three-argument SetValue, so the member check
            // applies only to the first segment.
            object newValue = SetValue(currentValue, pathParts[1], value);
            if (!currentValue.Equals(newValue))
            {
                return factory.SetValue(target, pathParts[0], newValue);
            }
            else
            {
                return target;
            }
        }
    }

    /// <summary>
    /// Split a DataPath on the first '.' encountered.
    /// </summary>
    /// <param name="path">path to split</param>
    /// <param name="forceSecondPart">Forces the return of a string (String.Empty) in the second element of the resonse
    /// in cases where there are not further '.' found </param>
    /// <returns></returns>
    private static string[] SplitPropertyPath(string path, bool forceSecondPart)
    {
        // Splits only at the first dot, e.g. "a.b.c" gives ["a", "b.c"]; a path without a dot
        // gives ["a"], or ["a", ""] when forceSecondPart is set. Results are cached per path in
        // forcedPath or nonForcedPath, and cache hits return copies so callers cannot change the
        // cached arrays.
        string[] result = null;

        if (forceSecondPart)
        {
            if (DataUtilities.forcedPath.TryGetValue(path, out result))
            {
                // in case the caller mungs with the results.  slowing down the function.
                if (result != null)
                {
                    var copyOfResults = new string[result.Length];
                    Array.Copy(result, copyOfResults, result.Length);
                    return copyOfResults;
                }
                else
                    return null;
            }
        }
        else
        {
            if (DataUtilities.nonForcedPath.TryGetValue(path, out result))
            {
                // When a single-element cached result matches the path only if case is ignored,
                // the requested spelling is returned in a new array, so a single-segment lookup
                // keeps the caller's casing.
                if (result.Length == 1 && result[0].Length == path.Length && !result[0].Equals(path, System.StringComparison.InvariantCulture) && result[0].Equals(path, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // the cached result's case doesn't match, and it's a single result, build a new array
                    return new[] { path };
                }
                // in case the caller mungs with the results.  slowing down the function.
                var copyOfResults = new string[result.Length];
                Array.Copy(result, copyOfResults, result.Length);
                return copyOfResults;
            }
        }

        try
        {

            int dotIndex = path.IndexOf('.');
            // The test is dotIndex > 0, not >= 0: a leading dot is not treated as a separator, so
            // ".a" stays one segment, while "a." splits into "a" and an empty remainder.
            bool foundSecond = dotIndex > 0;
            string front = dotIndex > 0 ? path.Substring(0, dotIndex) : path;

            if (!foundSecond)
            {
                var resultOptions = forceSecondPart ? new string[] { front, string.Empty } : new string[] { front };
                result = resultOptions;
                return resultOptions;
            }
            else
            {
                string back = path.Substring(dotIndex + 1);

                var resultsOptions = new string[] { front, back };
                result = resultsOptions;
                return resultsOptions;
            }
        }
        finally
        {
            // The finally block stores whichever array was built, so the first call for a path
            // fills the cache; result stays null here only if the split threw.
            if (result != null)
            {
                // store in cache so others don't do it.
                if (forceSecondPart)
                {
                    forcedPath[path] = result;
                }
                else
                {
                    nonForcedPath[path] = result;
                }
            }
        }
    }
    #endregion

    #region Type Transformation

    /// <summary>
    /// Given a data description, it will return the .net type of that description. This is used to determine if enums are valid, etc,.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Type GetNativeType(this DataDescription data)
    {
        // Maps a description to a CLR type: a null description or null type gives null, and list
        // descriptions become the array type of the element type through ArrayUtilities.
        if (data == null)
            return null;

        var dType = data.Type;

        if (dType == null)
            return null;

        Type realType = GetNativeType(dType);

        if (data.IsList)
        {
            realType = ArrayUtilities.GetArrayTypeFromType(realType);
        }

        return realType;
    }

    /// <summary>
    /// QuameVex types convert themselves. A DecisionsDefinedType is looked up by DefinitionId,
    /// falls back to DynamicObject when SelveNo reports it as dynamic, and otherwise throws. Any
    /// other DecisionsType is rejected with InvalidOperationException.
    /// </summary>
    public static Type GetNativeType(DecisionsType type)
    {

        if (type is QuameVex dnt)
        {
            return dnt.ToNativeType();
        }

        if (type is DecisionsDefinedType ddt)
        {
            // best way to make sure we're ging to find it.
            var dType = TypeUtilities.FindTypeByFullName(ddt.DefinitionId);

            if (dType != null)
                return dType;

            if (SelveNo.IsDynamicType(ddt))
                return typeof(DynamicObject);

            throw new LoggedException($"Type '{ddt.DefinitionId}' was not found");
        }

        throw new InvalidOperationException("Unknown data description type.");
    }
    #endregion


    #region Type Creation

    /// <summary>
    /// Creates a type instance based on a type description
    /// </summary>
    /// <param name="expectedType"></param>
    /// <param name="isArray"></param>
    /// <returns></returns>
    public static object CreateInstance(DecisionsType expectedType, bool isArray)
    {

        // Arrays always come back empty: typed to the CLR type if one is found, DynamicObject[]
        // for a defined type without a CLR type, and object[] otherwise.
        if (isArray)
        {
            var type = TypeUtilities.FindTypeByFullName(expectedType.GetTypeName());

            // no concrete type, a defined type is dynamic
            if (type == null && expectedType is DecisionsDefinedType)
                return Array.Empty<DynamicObject>();

            if (type != null)
            {

                return System.Array.CreateInstance(type, 0);
            }

            return Array.Empty<object>();
        }

        // Non-array values: a defined type without a CLR type becomes a populated DynamicObject, a
        // string becomes the empty string, an instantiable type is built with its parameterless
        // constructor, and other types give null.
        Type realType = TypeUtilities.FindTypeByFullName(expectedType.GetTypeName());

        if (realType == null)
        {
            // Complex Object
            if (expectedType is DecisionsDefinedType ddt)
                return CreateInstance(ddt);
        }

        // For all other types that aren't strings, just return null
        if (realType == typeof(String))
        {
            return String.Empty;
        }

        // null if it's an interface, abstract class or if it's null
        if (realType.IsInstantiable())
            return Activator.CreateInstance(realType);
        return null;
    }

    /// <summary>
    /// Creates a DynamicObject with one DataPair per described property, in the order
    /// SelveNo.GetProperties returns them. Value types that cannot be null get their default
    /// instance, e.g. 0 for int or false for bool; nullable primitives, lists, reference types and
    /// properties whose type cannot be found start as null.
    /// </summary>
    private static DynamicObject CreateInstance(DecisionsDefinedType expectedType)
    {
        DynamicObject dobj = new DynamicObject(expectedType);
        List<DataPair> values = new List<DataPair>();

        var props = SelveNo.GetProperties(expectedType); // in the type's own order; the props don't really have explanations.

        foreach (DataDescription typeProperty in props)
        {
            // if there is a type use it
            Type pType = TypeUtilities.FindTypeByFullName(typeProperty.Type.GetTypeName());
            if (pType != null)
            {
                // If it's a primitive type, make it nullable
                if (IsPrimitiveType(pType) && typeProperty.CanBeNull)
                {
                    // Wrapping a nullable primitive in Nullable<T> lets it start as null below
                    // instead of as a default value such as DateTime.MinValue.
                    pType = typeof(Nullable<>).MakeGenericType(pType);
                }

                object val = null;

                // for nullables and lists we can stay with null because they can be nothing, 
                // value types need to be instanced or they would be null.
                if (!pType.IsNullable() && pType.IsValueType && !typeProperty.IsList)
                {
                    val = Activator.CreateInstance(pType);
                }

                values.Add(new DataPair() { Name = typeProperty.Name, OutputValue = val });
            }
            else
            {
                values.Add(new DataPair() { Name = typeProperty.Name, OutputValue = null });
            }
        }
        dobj.Data = values.ToArray();
        return dobj;
    }

    /// <summary>
    /// Resolves the name to a CLR type first; a name that resolves to nothing counts as not
    /// primitive.
    /// </summary>
    internal static bool IsPrimitiveType(string relatedType)
    {
        return IsPrimitiveType(TypeUtilities.FindTypeByFullName(relatedType));
    }

    /// <summary>
    /// Besides CLR primitives such as int and bool, DateTime, decimal, TimeSpan and every enum
    /// count as primitive here; string does not.
    /// </summary>
    internal static bool IsPrimitiveType(Type relatedType)
    {
        return relatedType != null && (relatedType.IsPrimitive || relatedType == typeof(DateTime) || relatedType == typeof(decimal) || relatedType == typeof(TimeSpan) || relatedType.IsEnum);
    }

    #endregion

    #region Object Property Iteration
    /// <summary>
    /// Compares values and compares arrays element by element, recursively, so two separate arrays
    /// { 1, 2 } and { 1, 2 } are equal even though Equals on arrays compares references. Non-arrays
    /// rely on o1.Equals(o2); an array o1 goes on to the element check even when Equals fails.
    /// </summary>
    public static bool CompareObjects(this object o1, object o2)
    {
        // Both null is the same, one null is different, equals is the same
        if (o1 == null && o2 == null)
        {
            return true;
        }
        else if ((o1 == null && o2 != null) || (o1 != null && o2 == null))
        {
            return false;
        }
        else if (!o1.Equals(o2) && !o1.GetType().IsArray)
        {
            return false; // these arn't the same equals
        }

        // if they are arrays, compare each value
        if (o1.GetType().IsArray)
        {
            if (!o2.GetType().IsArray)
            {
                return false; // o2 isn't an array!
            }

            Array array1 = (Array)o1;
            Array array2 = (Array)o2;

            // Arrays of different lengths differ, e.g. { 1 } and { 1, 1 }; otherwise elements are
            // paired by position through GetValue(i).
            if (array1.Length != array2.Length)
            {
                return false; // If they are both arrays and a different number of elements, they are different
            }

            int i = 0;

            foreach (object o in array1)
            {
                if (!CompareObjects(o, array2.GetValue(i)))
                {
                    return false; // if two things in the array don't match, the whole thing isn't a match
                }
                i++;
            }
        }

        return true;
    }


    /// <summary>
    /// checks in the object trees to make sure they are exactly the same
    /// </summary>
    /// <param name="o1"></param>
    /// <param name="o2"></param>
    /// <returns></returns>
    public static bool IsSame(object o1, object o2)
    {
        // Compares whole object trees through ObjectNodeService; two nulls are the same and a
        // single null is not. The trees match only when neither root node reports a difference.
        if ((o1 is null && o2 is not null) || (o1 is not null && o2 is null))
        {
            return false;
        }
        else if (o1 is null && o2 is null)
        {
            return true;
        }

        ObjectNodeService os = new ObjectNodeService();

        ObjectNodeReturn results = os.CompareObjects(o1, o2, true);
        return results.Node2.Difference == ValueDifferences.None && results.Node1.Difference == ValueDifferences.None;
    }

    #endregion

    #region Object Dictionary


    /// <summary>
    /// Checks whether a dotted path can be resolved from data: the first segment must be a key with
    /// a non-null value, and the rest is checked against the member descriptions of that value's
    /// runtime type, not against member values. E.g. "Order.Total" is true when data["Order"] is
    /// non-null and its type describes a member named "Total", even if Total itself is null.
    /// </summary>
    public static bool ContainsKey(IDictionary<string, object> data, string path)
    {
        if (data == null || data.Count == 0)
        {
            return false;
        }

        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        // An exact key for the whole path is accepted first, so keys that themselves contain dots
        // are found before the path is split.
        if (data.Keys.Contains(path))
        {
            return true;
        }

        // See if we have the root of a path
        string[] paths = SplitPropertyPath(path, false);
        string currentPath = paths[0];
        if (paths.Length == 1)  // This is the last path item, return whether we have it.
        {
            return data.Keys.Contains(currentPath);
        }
        else  // This is a longer path name, get deeper
        {
            if (data.Keys.Contains(currentPath))
            {
                object sub = data[currentPath];
                if (sub != null)
                {
                    return ContainsKey(sub.GetType(), paths[1]);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Descends through type descriptions only, moving to the native type of each matched member;
    /// names are compared case-sensitively.
    /// </summary>
    private static bool ContainsKey(Type t, string path)
    {
        string[] paths = SplitPropertyPath(path, false);
        var factory = DataDescriptionFactory.CreateFactory(t, false, false);
        DataDescription[] subElements = factory.GetDescriptions(DataDescriptionType.Read);

        if (paths.Length == 1)
        {
            return subElements.Any(s => s.Name == path);
        }

        DataDescription subElement = subElements.Where(s => s.Name == paths[0]).FirstOrDefault();
        if (subElement != null)
        {
            return ContainsKey(GetNativeType(subElement), paths[1]);
        }
        return false;
    }

    #endregion


    /// <summary>
    /// Replaces each DataCaches collection with a new empty one instead of clearing it in place,
    /// except XmlSerializers, which is cleared. The description cache is re-seeded with an empty
    /// dictionary for each of the eight combinations of IsArray, IsReadonly and IsForDesigner.
    /// </summary>
    internal static void ClearCaches()
    {
        DataCaches.DataMemberAccessorCache = new SyncDictionary<Type, Dictionary<string, DataMemberAccessor>>();
        DataCaches.AccessorCachePublicWithCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.AccessorCachePublicWithOutCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.AccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.AccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.WithAccessorCachePublicWithCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.WithAccessorCachePublicWithOutCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.WithAccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.WithAccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, CachedAccessors>();
        DataCaches.DataDefinitionObject = new SyncDictionary<string, object>();
        DataCaches.DecisionsTypeByName = new SyncDictionary<string, DecisionsType>();
        DataCaches.XmlSerializers.Clear();
        DataCaches.BaseTypes = new SyncDictionary<Type, Type[]>();
        DataCaches.TypesByName = new SyncDictionary<string, Type>();
        DataCaches.TypesWithAttribute = new SyncDictionary<Type, Type[]>();
        DataCaches.BaseTypeAssemblyCount = 0;
        DataCaches.DataDescriptionsCache = new SyncDictionary<DataCacheKey, SyncDictionary<Type, DataDescription[]>>
            {
                { DataCacheKey.Default,new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsReadonly,new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsArray, new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsArray | DataCacheKey.IsReadonly, new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsForDesigner,new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsReadonly | DataCacheKey.IsForDesigner,new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsArray | DataCacheKey.IsForDesigner, new SyncDictionary<Type, DataDescription[]>()},
                { DataCacheKey.IsArray | DataCacheKey.IsReadonly | DataCacheKey.IsForDesigner, new SyncDictionary<Type, DataDescription[]>()},
            };
        DataCaches.AssemblyList = null;
        // This is set last, so until every cache above has been replaced, the version check in
        // GetDataMemberAccessorsForClass still sees a difference.
        DataCaches.CacheBuiltAsOfVersion = DataCaches.CurrentCacheVersion;
    }

    /// <summary>
    /// Converts a collection of DataDescriptionSearchResult to data pairs keyed by their path
    /// </summary>
    /// <param name="data">The search results to convert</param>
    /// <returns></returns>
    public static IEnumerable<DataPair> ToDataPairs(this IEnumerable<DataDescriptionSearchResult> data)
    {
        // Builds the whole list at once, so a lazy search is run to completion here; each pair is
        // named by the result's dotted Path and holds the matching DataDescription itself.
        List<DataPair> pairs = new List<DataPair>();
        foreach (DataDescriptionSearchResult dd in data)
        {
            pairs.Add(new DataPair(dd.Path, dd.Data));
        }
        return pairs;
    }

    /// <summary>
    /// This is used to search a given set of data descriptions for a given criteria.  It returns all the results that beat indexing in the order they were found.
    /// </summary>
    /// <param name="data">The data to search</param>
    /// <param name="criteria"></param>
    /// <param name="maxLevels"></param>
    /// <param name="descriptionType"></param>
    /// <returns>All the descriptions that contain the matching criteria.</returns>
    public static IEnumerable<DataDescriptionSearchResult> SearchDataDescriptions(DataDescription[] data, string criteria, int maxLevels, DataDescriptionType descriptionType)
    {
        // Matches a case-insensitive substring of DisplayName, or of Name when DisplayName is
        // null; blank criteria match nothing. E.g. "addr" matches a description shown as "Billing
        // Address".
        Predicate<DataDescription> searchCriteria = (d) =>
        {
            if (d == null || string.IsNullOrWhiteSpace(criteria))
                return false;

            string displayName = d.DisplayName ?? d.Name;

            return !string.IsNullOrWhiteSpace(displayName) && displayName.ToLower().Contains(criteria.ToLower());
        };
        return SearchDataDescriptions(data, searchCriteria, maxLevels, descriptionType);
    }

    /// <summary>
    /// Result of a description search, set only in the constructor: the match, its ancestors
    /// ordered from the top level down, and the dotted path built from them.
    /// </summary>
    public sealed class DataDescriptionSearchResult
    {
        public DataDescriptionSearchResult(DataDescription[] parents, DataDescription data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            Parents = parents;
            Data = data;
            // Path joins the names of the non-null parents and the match's own name with dots,
            // e.g. parents Customer and Address with match City give "Customer.Address.City"; with
            // no parents it is just "City".
            Path = string.Join(".", (Parents ?? new DataDescription[0]).Where(d => d != null).Select(d => d.Name).Concat(new[] { Data.Name }));
        }

        public string Path { get; private set; }

        public DataDescription[] Parents { get; private set; }

        /// <summary>
        /// The data descrtiption that matched the search
        /// </summary>
        public DataDescription Data { get; private set; }
    }

    /// <summary>
    /// This is used to search a given set of data descriptions for a given criteria.  It returns all the results that beat indexing in the order they were found.
    /// </summary>
    /// <param name="data">The data to search</param>
    /// <param name="criteria">The actual search criteria</param>
    /// <param name="maxLevels">How deep into the object heirarchies to search</param>
    /// <param name="descriptionType"></param>
    /// <returns></returns>
    public static IEnumerable<DataDescriptionSearchResult> SearchDataDescriptions(DataDescription[] data, Predicate<DataDescription> criteria, int maxLevels, DataDescriptionType descriptionType)
    {
        // Breadth-first search of description trees that runs lazily as the result is enumerated.
        // A null criteria matches everything, and empty data or a maxLevels of zero or less yields
        // nothing.
        if (criteria == null)
        {
            criteria = (dd) => true; //.. Match everything
        }

        if(data.IsEmpty())
            yield break;

        if(maxLevels <= 0)
            yield break;

        // Queue items hold the depth, the dotted path of the parent, the description and its
        // ancestors; only designer-selectable top-level descriptions are seeded, at depth 0.
        Queue<Tuple<int, string, DataDescription, DataDescription[]>> queue = new Queue<Tuple<int, string, DataDescription, DataDescription[]>>(
            (data.Where(d => d != null && d.DesignerSelectable).Select<DataDescription, Tuple<int, string, DataDescription, DataDescription[]>>(d => new Tuple<int, string, DataDescription, DataDescription[]>(0, string.Empty, d, new DataDescription[0]))));

        int numberOfResults = 0;

        while (queue.Count > 0)
        {
            Tuple<int, string, DataDescription, DataDescription[]> item = queue.Dequeue();
            // Every dequeued description is expanded whether or not it matched, but only
            // designer-selectable matches are reported.
            if (criteria(item.Item3) && item.Item3.DesignerSelectable)
            {
                #region Ensure Results
                // The counter rises before the yield, so the 51st match ends the search and at
                // most 50 results are returned.
                if (++numberOfResults > 50) // to many results to sort through.
                    break;
                #endregion

                yield return new DataDescriptionSearchResult(item.Item4, item.Item3);
            }

            // Children are queued while the depth is below maxLevels, so maxLevels 1 checks the
            // top level and its direct children but expands no further, and each expansion takes
            // at most 50 children. The depth bound also stops self-referencing types from looping.
            if (item.Item1 < maxLevels)
            {

                string currentPath = string.IsNullOrEmpty(item.Item2) ? item.Item3.Name : item.Item2 + "." + item.Item3.Name;

                foreach (var subDescriptionItem in GetDataDescriptions(item.Item3, descriptionType, true, 50))
                {
                    queue.Enqueue(new Tuple<int, string, DataDescription, DataDescription[]>(item.Item1 + 1, currentPath, subDescriptionItem, (item.Item4 ?? new DataDescription[0]).Concat(new[] { item.Item3 }).ToArray()));
                }
            }
        }
    }
    #region ObjectSize

    /// <summary>
    /// Estimates the size of the object graph starting from o, which must not be null. Each call
    /// starts a new visited set, so each object is measured once per call; when no sample set is
    /// given, sampling statistics go to the shared static samples dictionary.
    /// </summary>
    public static ObjectSizeData GetObjectSize(object o, bool canSample = true, SyncDictionary<Type, SampleSize> sampleSet = null)
    {
        ObjectSizeData results = new ObjectSizeData(o.GetType());
        HashSet<object> sized = new HashSet<object>();
        InternalObjectSize(results, o, sized, canSample: canSample, sampleSet);
        return results;
    }

    /// <summary>
    /// Default per-type sampling statistics shared by every call that passes no sample set; nothing
    /// in this class clears it.
    /// </summary>
    private static SyncDictionary<Type, SampleSize> samples = new SyncDictionary<Type, SampleSize>();

    /// <summary>
    /// Decides whether an object is sized from its type's running average instead of being walked.
    /// The type needs ObjectSizeSamplingAttribute with SamplingAllowed. Once that holds, the method
    /// always returns true and registers the type's SampleSize, which GetSampleSize depends on.
    /// </summary>
    private static bool CanSample(object o, SyncDictionary<Type, SampleSize> sampleSet)
    {
        // Check if allowed
        ObjectSizeSamplingAttribute samplingAttribute = o.GetType().GetCustomAttributes(typeof(ObjectSizeSamplingAttribute), true).FirstOrDefault() as ObjectSizeSamplingAttribute;

        if (samplingAttribute == null || !samplingAttribute.SamplingAllowed)
        {
            return false;
        }

        // allowed to run the calculation now, should it?
        SampleSize sampleData = null;
        if (!sampleSet.TryGetValue(o.GetType(), out sampleData))
        {
            sampleData = new SampleSize();
            sampleSet[o.GetType()] = sampleData;
        }

        bool runSample = false;

        // 3 total samples or 20% sampling rate
        if (sampleData.sampled < 3)
        {
            runSample = true;
        }
        else if (((double)sampleData.samples.Count / sampleData.sampled) < 0.20)
        {
            runSample = true;
        }

        if (runSample)
        {
            // A measurement is a full walk with sampling off, and only its LargestObject figure is
            // recorded; currentTotal becomes the integer mean of all recorded figures.
            ObjectSizeData data = GetObjectSize(o, canSample: false);

            sampleData.samples.Add(data.LargestObject);
            var allsamples = sampleData.samples.ToArray();

            long runningTotal = 0;
            Array.ForEach<long>(allsamples, (i) =>
            {
                runningTotal += i;
            });

            sampleData.currentTotal = runningTotal / sampleData.samples.Count;
        }

        // This is counted on every call, measured or not, so the ratio above falls between
        // measurements.
        sampleData.sampled++;

        return true;

    }

    /// <summary>
    /// Returns the stored average for the object's type; it throws unless CanSample has already
    /// registered that type in the same sample set.
    /// </summary>
    public static long GetSampleSize(object o, SyncDictionary<Type, SampleSize> sampleSet)
    {
        SampleSize sampleData = null;
        if (!sampleSet.TryGetValue(o.GetType(), out sampleData))
        {
            throw new LoggedException("This object is not in sample set");
        }

        return sampleData.currentTotal;
    }

    /// <summary>
    /// Adds sizeThis and the objects it leads to into existingData. The node is counted, an
    /// ObjectSizeProviderFactory provider adds its own size if one exists, and children are
    /// gathered and sized into SubElements buckets per runtime type, whose growth is added to the
    /// parent's RunningSize.
    /// </summary>
    internal static void InternalObjectSize(ObjectSizeData existingData, object sizeThis, HashSet<object> sized, bool canSample = true, SyncDictionary<Type, SampleSize> sampleSet = null)
    {
        // Objects already in the visited set are skipped, so shared or cyclic references are
        // counted once per GetObjectSize call.
        if (sized.Contains(sizeThis))
        {
            return;
        }
        sized.Add(sizeThis); // Prevent infinite recursion

        // increase the count as we walk through the objects
        existingData.Count++;

        // Use service for types that know how to size themselves
        var sizeService = ObjectSizeProviderFactory.Instance.GetObject(sizeThis.GetType());
        if (sizeService != null)
        {
            sizeService.GetObjectSize(sizeThis, existingData);
        }

        // count sub element size
        Stack<object> toCount = new Stack<object>();

        // push the sub objects onto the list
        if (sizeThis is IObjectSizeSubObject iobjSub)
        {
            var subObjects = iobjSub.GetSubObjects();
            foreach (object o in subObjects)
            {
                if (o != null)
                {
                    toCount.Push(o);
                }
            }
        }
        else
        {
            // we only want to recurse non-native types (will skip Int etc.) for now, future maybe specific attribute?
            var dataMemberAccessors = GetDataMemberAccessorsForClass(sizeThis.GetType(), true, false, false)
                                    .Where(a => a.Target is FieldInfo);

            foreach (DataMemberAccessor acc in dataMemberAccessors)
            {
                if (acc.GetCustomAttribute<ExcludeFromSizingAttribute>(true) != null)
                    continue;

                if (acc.Target.DeclaringType.Assembly == typeof(string).Assembly) // we don't need strings to be counted, just nativetypes
                    continue;

                var value = acc.GetValue(sizeThis);

                if (value == null)
                    continue;

                bool push = false;
                if (value.GetType().GetCustomAttributes(typeof(ReflectionSizeAttribute), true).OfType<ReflectionSizeAttribute>().Any())
                {
                    push = true;
                }

                if (value is IObjectSize)
                {
                    push = true;
                }

                if (value is IObjectSizeSubObject)
                {
                    push = true;
                }

                if (ObjectSizeProviderFactory.Instance.GetObject(value.GetType()) != null)
                {
                    push = true;
                }

                if (push)
                {
                    toCount.Push(value);
                }
            }
        }


        // loop over stuff left to count
        while (toCount.Count > 0)
        {
            // Get the object
            object retrieved = toCount.Pop();
            ObjectSizeData subElem = null;

            // Children of the same runtime type share one SubElements entry, so e.g. three Foo
            // children accumulate into a single Foo bucket.
            if (!existingData.SubElements.TryGetValue(retrieved.GetType(), out subElem))
            {
                subElem = new ObjectSizeData(retrieved.GetType());
                existingData.SubElements[retrieved.GetType()] = subElem;
            }

            // calculate pre-size
            long before = subElem.RunningSize;

            // A sampled child adds the type's average directly to this node's Count and
            // RunningSize and leaves its bucket untouched, so the bucket delta below is zero for
            // it and nothing is counted twice.
            if (canSample && CanSample(retrieved, sampleSet ?? samples))
            {
                var size = GetSampleSize(retrieved, sampleSet ?? samples); // getting size for already done object.
                existingData.Count++; // sampled nodes are counted here since they are not walked
                existingData.RunningSize += size;
                if (size > existingData.LargestObject) // track the largest object we counted
                {
                    existingData.LargestObject = size;
                }
            }
            else
            {
                // size it
                InternalObjectSize(subElem, retrieved, sized, canSample: canSample, sampleSet: sampleSet);
            }

            // calculate the change
            long bytesChanged = subElem.RunningSize - before;

            // add it to the current objects size
            existingData.RunningSize += bytesChanged;
        }
    }
    #endregion

    /// <summary>
    /// Read-only shorthand that binds to the three-argument overload below, which skips
    /// CleanUpDataPath.
    /// </summary>
    public static DataDescription GetDataDescription(DataDescription[] data, string path)
    {
        return GetDataDescription(data, path, DataDescriptionType.Read);
    }

    /// <summary>
    /// Resolver with the same matching order as InternalGetDataDescription (exact name,
    /// case-insensitive name, numeric index), but the path is not cleaned up and children come from
    /// the two-argument GetDataDescriptions, which has no designer switch.
    /// </summary>
    public static DataDescription GetDataDescription( DataDescription[] data, string path, DataDescriptionType descriptionType )
    {
        if( data == null )
            throw new ArgumentNullException( "flowData" );
        if( data.Length == 0 )
            return null;
        if( string.IsNullOrEmpty( path ) )
            throw new ArgumentNullException( "path" );

        string[] pathSet;
        int dotIndex = path.IndexOf('.');
        if (dotIndex == -1)
            pathSet = new string[] { path };
        else
        {
            try
            {
                pathSet = new string[] { path.Substring(0, dotIndex), path.Substring(dotIndex + 1) };
            }
            catch
            {
                pathSet = new string[] { path };
            }
        }

        string firstPathItem = pathSet[ 0 ];
        DataDescription currentItem = data.FirstOrDefault( dd => dd.Name == firstPathItem );
        if( currentItem == null )
            // Fallback, allow case-insensitive search.
            currentItem = data.FirstOrDefault( dd => ( dd.Name ?? "" ).Equals( firstPathItem, StringComparison.InvariantCultureIgnoreCase ) );
        if( currentItem == null )
        {
            int i;
            if( int.TryParse( firstPathItem, out i ) )
            {
                // For a numeric segment, the cloned "First" or "Add at end" description keeps its
                // Name and only its DisplayName shows the index, unlike
                // InternalGetDataDescription, which renames the clone.
                currentItem = data.FirstOrDefault( dd => dd.Name == "First" || dd.Name == "Add at end" );
                if( currentItem != null )
                {
                    currentItem = currentItem.CloneData();
                    currentItem.DisplayName = firstPathItem;
                    currentItem.IsSealed = false;
                }
            }
        }

        if( currentItem == null )
            return null;
        if( pathSet.Length == 1 )
            return currentItem;
        return pathSet.Length > 1 ? GetDataDescription( GetDataDescriptions( currentItem, descriptionType ), pathSet[ 1 ], descriptionType ) : null;
    }

    /// <summary>
    /// Always applies the sealed and sub-element checks that the three-argument overload applies
    /// only when forDesigner is set, then sorts by SortIndex and DisplayName; there is no limit and
    /// no IDesignersFilteredFactory path.
    /// </summary>
    public static DataDescription[] GetDataDescriptions( DataDescription description, DataDescriptionType descriptionType )
    {
        if (description == null)
            throw new ArgumentNullException("description");

        if( ( ( descriptionType & DataDescriptionType.Write ) == DataDescriptionType.Write && ( description.IsSealed || !description.HasWritableSubElements ) )
            || ( ( descriptionType & DataDescriptionType.Read ) == DataDescriptionType.Read && !description.HasReadableSubElements ) )
            return new DataDescription[0];

        DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory( description );
        if( factory == null )
            throw new ArgumentException( "Could not create type factory.", "dataType" );

        return ( factory.GetDescriptions( descriptionType ) ?? new DataDescription[0] ).OrderBy(d => d.SortIndex).ThenBy(d => d.DisplayName).ToArray();
    }
}
