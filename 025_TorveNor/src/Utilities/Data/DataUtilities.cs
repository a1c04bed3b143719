/*
 * Provides static reflection and path helpers for the data layer. It discovers and caches member
 * accessors per type, walks dotted paths through data descriptions, objects and string-keyed
 * dictionaries to read or write values, compares objects, and estimates object sizes. The accessor
 * lookups share the caches in DataCaches, which are thrown away lazily: UpdateCurrentCacheVersion
 * bumps a version number, and the next GetDataMemberAccessorsForClass call runs ClearCaches. Each
 * path operation splits the path at its first dot through SplitPropertyPath, resolves the head
 * with a DataDescriptionFactory, and recurses on the rest. Sizing walks an object graph with a
 * visited set and can swap full measurement of some types for a running average of samples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.Flow;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Utilities.Data
{

    ///<summary>
    /// Static class for miscellanious data tools
    ///</summary>
    ///<remarks>
    ///<para>
    /// The DataUtilities class contains a number of static members that are used
    /// for generic data manipulation.
    ///</para>
    ///</remarks>
    public static class DataUtilities
    {
        #region Fields

        /// <summary>
        /// Shared logger; the TryGetValue overloads use it to record exceptions before they report
        /// failure.
        /// </summary>
        private static Log log = new Log( "Utilities" );

        private const string PROPERTY_COUNT = "Count";
        private const string PROPERTY_LENGTH = "Length";
        private const string ARRAY_ELEMENT_FIRST = "first";
        private const string ARRAY_ELEMENT_LAST = "last";

        /// <summary>
        /// Per-thread counter for GetUniqueString. Because it is thread-static, each thread counts
        /// on its own and no locking is needed.
        /// </summary>
        [ThreadStatic]
        private static int index = 0;
        /// <summary>
        /// When the counter passes this threshold, GetUniqueString starts a new prefix and resets
        /// the counter, so the increment never reaches int.MaxValue.
        /// </summary>
        private static int maxGuid = int.MaxValue - 100;
        /// <summary>
        /// Per-thread prefix for GetUniqueString: a new GUID string plus a dash. It is null on
        /// every thread until that thread first calls the method.
        /// </summary>
        [ThreadStatic]
        private static string currentString = null;
        public const ushort TYPE_MISMATCH_VALIDATION_CODE = 42;

        #endregion

        #region Generic Helpers

        /// <summary>
        /// True when the accessor has at least one WritableValueAttribute, searching inherited
        /// attributes too. The writable accessor overloads below apply the same test.
        /// </summary>
        public static bool IsWritableAccessor( DataMemberAccessor accessor )
        {
            return !ArrayUtilities.IsEmpty( accessor.GetCustomAttributes( typeof( WritableValueAttribute ), true ) );
        }


        /// <summary>
        /// Returns the thread's GUID prefix followed by an increasing number, for example
        /// "&lt;guid&gt;-1", then "&lt;guid&gt;-2". Values are unique within a thread because the
        /// prefix changes whenever the counter resets.
        /// </summary>
        public static string GetUniqueString()
        {
            int writer = 0;
            // A thread that has never called this method starts with a null prefix, so it gets its
            // own GUID here.
            if ( currentString == null )
                currentString = Guid.NewGuid().ToString() + "-";

            // Rollover: a new GUID prefix stops the counter, which restarts at 1, from repeating a
            // value already issued under the old prefix.
            if ( index > maxGuid )
            {
                currentString = Guid.NewGuid().ToString() + "-";
                index = 0;
            }

            // The counter is incremented before it is used, so the first value under any prefix
            // ends in "-1".
            index++;
            writer = index;

            return currentString + writer.ToString();
        }

        /// <summary>
        /// Splits the list into consecutive chunks of chunkSize items, keeping their order. For 5
        /// items and size 2 the result is [a,b],[c,d],[e]. For 4 items it is [a,b],[c,d],[], and an
        /// empty input gives one empty chunk.
        /// </summary>
        public static List<T>[] SplitListIntoChunks<T>( List<T> origionalList, int chunkSize )
        {
            List<List<T>> retList = new List<List<T>>();
            List<T> currentList = new List<T>();
            foreach( T s in origionalList )
            {
                currentList.Add( s );
                if( currentList.Count >= chunkSize )
                {
                    retList.Add( currentList );
                    currentList = new List<T>();
                }
            }
            // currentList is always a list created after the last chunk was stored, so this check
            // always passes and the trailing list is appended even when it is empty.
            if( !retList.Contains( currentList ) )
                retList.Add( currentList );

            return retList.ToArray();
        }

        #endregion

        #region DataMemberAccessors area

        /// <summary>
        /// Reports whether the type, its generic definition, or any generic argument, searched
        /// recursively, lives in an assembly that TypeUtilities marks as unloaded.
        /// </summary>
        private static bool ReferencesUnloadedAssembly( Type type )
        {
            if ( TypeUtilities.IsUnloadedAssembly( type.Assembly ) )
                return true;

            // Nested generics such as List<Dictionary<string, X>> are checked all the way down
            // through the recursive Any over the generic arguments.
            if ( type.IsGenericType )
            {
                return (TypeUtilities.IsUnloadedAssembly(type.GetGenericTypeDefinition().Assembly) ||
                       type.GetGenericArguments().Any( t => ReferencesUnloadedAssembly( t ) ));
            }
            return false;
        }

        /// <summary>
        /// Returns each Name that occurs more than once, listed once, in order of first occurrence.
        /// A null array, an empty array or a one-element array gives an empty result.
        /// </summary>
        public static string[] GetDuplicateValues(DataPair[] data)
        {
            if (data == null)
                return new string[0];

            if (data.Length == 0)
                return new string[0];

            if (data.Length == 1)
                return new string[0];

            // Shortcut for two elements with different names. Two elements with the same name fall
            // through to the grouping, which returns that name.
            if (data.Length == 2)
            {
                if (data[0].Name != data[1].Name)
                {
                    return new string[0];
                }
            }

            return data.GroupBy(x => x.Name).Where(g => g.Count() > 1).Select(y => y.Key).ToArray();


        }

        /// <summary>
        /// Only bumps the version number. The caches are actually dropped on the next
        /// GetDataMemberAccessorsForClass call, when the mismatch with CacheBuiltAsOfVersion is
        /// seen.
        /// </summary>
        public static void UpdateCurrentCacheVersion()
        {
            DataCaches.CurrentCacheVersion += 1;
        }

        /// <summary>
        /// Defaults to caching and public members only. Through the chain of overloads,
        /// respectCutOffAttribute ends up false.
        /// </summary>
        public static DataMemberAccessor[] GetDataMemberAccessorsForClass( Type dataType )
        {
            return GetDataMemberAccessorsForClass( dataType, true, true );
        }

        public static DataMemberAccessor[] GetDataMemberAccessorsForClass( Type dataType, bool cache )
        {
            return GetDataMemberAccessorsForClass( dataType, cache, true );
        }

        public static DataMemberAccessor[] GetDataMemberAccessorsForClass( Type dataType, bool cache, bool publicOnly )
        {
            return GetDataMemberAccessorsForClass( dataType, cache, publicOnly, false );
        }

        /// <summary>
        /// Gets all the writable DataMemberAccessors for the specified data type.
        /// </summary>
        public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass( Type dataType )
        {
            return GetWritableDataMemberAccessorsForClass( dataType, true, true );
        }

        public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass( Type dataType, bool cache )
        {
            return GetWritableDataMemberAccessorsForClass( dataType, cache, true );
        }

        public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass( Type dataType, bool cache, bool publicOnly )
        {
            return GetWritableDataMemberAccessorsForClass( dataType, cache, publicOnly, false );
        }

        /// <summary>
        /// Returns the subset of GetDataMemberAccessorsForClass that carries
        /// WritableValueAttribute. Results are cached in a separate set of four dictionaries, one
        /// for each combination of publicOnly and respectCutOffAttribute.
        /// </summary>
        public static DataMemberAccessor[] GetWritableDataMemberAccessorsForClass( Type dataType, bool cache, bool publicOnly, bool respectCutOffAttribute )
        {
            SyncDictionary<Type, DataUtilities.CachedAccessors> cacheDictionary = null;
            // The four branches cover every combination of the two flags. With cache false,
            // cacheDictionary stays null, and both the lookup and the store below are skipped.
            if ( cache )
            {
                if ( publicOnly & respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.WithAccessorCachePublicWithCutoff;

                }
                else if ( !publicOnly & respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.WithAccessorCacheNonPublicWithCutoff;

                }
                else if ( !publicOnly && !respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.WithAccessorCacheNonPublicWithOutCutoff;
                }
                else if ( publicOnly && !respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.WithAccessorCachePublicWithOutCutoff;
                }
            }

            if(cacheDictionary != null) {
                DataUtilities.CachedAccessors cachedData = null;
                if ( cacheDictionary.TryGetValue( dataType, out cachedData ) )
                    return cachedData.Accessors;
            }

            // The full accessor list is fetched with the same flags, so the filtered set always
            // comes from the same member discovery as the unfiltered one.
            DataMemberAccessor[] allDataMembers = GetDataMemberAccessorsForClass( dataType, cache, publicOnly, respectCutOffAttribute );

            List<DataMemberAccessor> retList = new List<DataMemberAccessor>();

            // Keeps the order of the list returned by the inner call. That is reflection order
            // when the inner call built the list fresh, and sorted order when it came from the
            // cache.
            foreach (DataMemberAccessor accessor in allDataMembers )
            {
                if ( ! ArrayUtilities.IsEmpty( accessor.GetCustomAttributes( typeof( WritableValueAttribute ), true ) ) )
                {
                    retList.Add( accessor );
                }
            }
            // The stored array is a separate ToArray copy from the one returned, so later changes
            // by the caller to the returned array do not reach the cache.
            if(cacheDictionary != null) {
                // cache the results...
                cacheDictionary[dataType] = new CachedAccessors(retList.ToArray(), dataType.Assembly);
            }
            return retList.ToArray();
        }


        /// <summary>
        /// Fast lookup by exact name. Each type gets a name-to-accessor dictionary, built from all
        /// instance members, public and non-public, without the cutoff, and stored in
        /// DataMemberAccessorCache.
        /// </summary>
        public static DataMemberAccessor GetDataMemberAccessor(Type dataType, string name)
        {

            Dictionary<string, DataMemberAccessor> accessors = null;
            DataMemberAccessor mva = null;

            // A type already in the cache answers from the dictionary when the name is there;
            // otherwise the dictionary is rebuilt below.
            if ( DataCaches.DataMemberAccessorCache.TryGetValue( dataType, out accessors ) )
            {
                if ( accessors.TryGetValue( name, out mva ) )
                {
                    return mva;
                }
            }

            var allAccessors = GetDataMemberAccessorsForClass(dataType, true, false, false);
            accessors = new Dictionary<string, DataMemberAccessor>();
            // Names are already unique, because member discovery keeps only the most derived
            // member of each name, so no entry is overwritten here.
            Array.ForEach( allAccessors, acc => accessors[ acc.Name ] = acc );

            DataCaches.DataMemberAccessorCache[dataType] = accessors;

            if ( accessors.TryGetValue( name, out mva ) )
            {
                return mva;

            }

            // When the name is still missing, this falls back to the ordinal linear search. That
            // search also throws if the type references an unloaded assembly, and returns null if
            // nothing matches.
            return GetDataMemberAccessor( dataType, name, true, false );

        }

        /// <summary>
        /// Gathers instance properties and fields of dataType and its base types, first checking
        /// that the caches match the current version. It must run ClearCaches before choosing a
        /// cache dictionary, because ClearCaches replaces the dictionary instances.
        /// </summary>
        public static DataMemberAccessor[] GetDataMemberAccessorsForClass( Type dataType, bool cache, bool publicOnly, bool respectCutOffAttribute )
        {
            // Destroy all caches if they were not built at the current version

            if( DataCaches.CurrentCacheVersion != DataCaches.CacheBuiltAsOfVersion )
                ClearCaches();

            SyncDictionary<Type, DataUtilities.CachedAccessors> cacheDictionary = null;
            // One cache per flag combination, because each combination yields a different member
            // set for the same type.
            if ( cache )
            {
                if ( publicOnly & respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.AccessorCachePublicWithCutoff;

                }
                else if ( !publicOnly & respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.AccessorCacheNonPublicWithCutoff;

                }
                else if ( !publicOnly && !respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.AccessorCacheNonPublicWithOutCutoff;

                }
                else if ( publicOnly && !respectCutOffAttribute )
                {
                    cacheDictionary = DataCaches.AccessorCachePublicWithOutCutoff;

                }
            }

            //handle nulls
            if ( cacheDictionary != null )
            {
                DataUtilities.CachedAccessors cachedData = null;
                if ( cacheDictionary.TryGetValue( dataType, out cachedData ) )
                    return cachedData.Accessors;
            }


            // memberInfos collects members from the most derived type upward, so a member declared
            // lower in the hierarchy shadows a base member with the same name.
            List<MemberInfo> memberInfos = new List<MemberInfo>();
            // DeclaredOnly makes each type in the loop contribute only its own members. The loop
            // then climbs BaseType until it reaches null, past System.Object.
            BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;
            if (!publicOnly)
            {
                flags |= BindingFlags.NonPublic;
            }

            // Example: for class B : A with a property Id on both, B.Id is added first and A.Id is
            // skipped by the name check.
            for ( Type currType = dataType; currType != null; currType = currType.BaseType )
            {
                List<MemberInfo> tmpList = new List<MemberInfo>();
                tmpList.AddRange( currType.GetProperties( flags ) );
                tmpList.AddRange( currType.GetFields( flags ) );
                foreach ( MemberInfo tmpMember in tmpList )
                {
                    // Properties and fields share one name space, so a base field is dropped when
                    // a derived property already has its name.
                    MemberInfo result = memberInfos.FirstOrDefault<MemberInfo>(m => m.Name == tmpMember.Name);
                    if (result == null) memberInfos.Add( tmpMember );
                }

                // This attribute can be added to a class to stop it from sucking in its parent properties.
                if ( respectCutOffAttribute )
                {
                    // The members of the marked type itself are already added, so the break only
                    // stops its ancestors from contributing.
                    object[] attributes = currType.GetCustomAttributes( typeof( DataMemberAccessorIgnoreParentAttribute ), false );
                    if ( attributes != null && attributes.Length > 0 && attributes[ 0 ] is DataMemberAccessorIgnoreParentAttribute )
                    {
                        break;
                    }
                }
            }
            // Removes auto-property backing fields, whose names start with '<' and end with
            // "BackingField", so that each auto-property shows up once, as its property. The i--
            // keeps the index correct after RemoveAt.
            for (int i = 0; i < memberInfos.Count; i++)
            {
                MemberInfo mi = memberInfos[i];
                if (mi is FieldInfo && mi.Name.StartsWith("<") && mi.Name.EndsWith("BackingField"))
                    memberInfos.RemoveAt(i--);
            }
            // publicOnly is passed into every accessor as well as being used to pick the binding
            // flags.
            List<DataMemberAccessor> retVal = new List<DataMemberAccessor>();
            foreach (MemberInfo info in memberInfos)
            {
                retVal.Add( new DataMemberAccessor( info, publicOnly ) );
            }

            // add to the cache
            if ( cacheDictionary != null )
            {
                // Only the cached copy is sorted, fields first and then by name. The array
                // returned on this call is built from the unsorted list, so it is in reflection
                // order, while later cache hits return the sorted order.
                DataMemberAccessor[] accessorArray = retVal.ToArray();
                Array.Sort(accessorArray, new DataMemberAccessorComparer());
                cacheDictionary[ dataType ] = new CachedAccessors( accessorArray, dataType.Assembly );

            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Orders accessors: nulls first, fields before properties, then by culture-sensitive
        /// CompareTo on Name.
        /// </summary>
        private class DataMemberAccessorComparer : IComparer<DataMemberAccessor>
        {

            public int Compare( DataMemberAccessor x, DataMemberAccessor y )
            {
                if ( x == null && y == null ) return 0;
                if ( x == null && y != null ) return -1;
                if ( x != null && y == null ) return 1;

                // Both accessors are non-null here. A non-property, meaning a field, sorts ahead
                // of a property.
                if ( x.IsProperty != y.IsProperty )
                {
                    if ( !x.IsProperty )
                        return -1;
                    return 1;
                }

                return x.Name.CompareTo( y.Name );
            }

        }

        /// <summary>
        /// Cache entry: the accessor array together with the assembly of the type it was built for.
        /// </summary>
        internal class CachedAccessors
        {
            public DataMemberAccessor[] Accessors { get; private set; }
            public Assembly DataTypeAssembly { get; private set; }
            public CachedAccessors( DataMemberAccessor[] accessors, Assembly assembly )
            {
                this.Accessors = accessors;
                this.DataTypeAssembly = assembly;
            }
        }

        /// <summary>
        /// Finds a data member accessor with a given name in a list of accessors.
        /// </summary>
        /// <returns>null if no accessor with that name is found</returns>
        public static DataMemberAccessor GetDataMemberAccessor( Type dataType, string name, bool cache, bool publicOnly )
        {
            // Fails fast for types tied to an unloaded assembly, before any reflection or caching
            // happens.
            if ( ReferencesUnloadedAssembly( dataType ) )
                throw new Exception( string.Format( "datatype '{0}' passed in belongs or references an unloaded assembly", dataType ) );

            // Uses the three-argument overload, so respectCutOffAttribute is false whatever flags
            // the caller passed.
            DataMemberAccessor[] props = GetDataMemberAccessorsForClass( dataType, cache, publicOnly );
            foreach( DataMemberAccessor accessor in props )
            {
                // The match is exact and ordinal: "id" does not match "Id".
                if( StringComparer.Ordinal.Compare( accessor.Name, name ) == 0 )
                    return accessor;
            }
            return null;

        }

        #endregion

        #region Data description

        /// <summary>
        /// Resolves a dotted path against a set of descriptions, one segment at a time, and returns
        /// the matching description or null. An empty array returns null before the path is
        /// checked.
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
            // Splits only at the first dot, so "Order.Lines.Price" becomes "Order" and
            // "Lines.Price". The rest is resolved by recursion against the children of "Order".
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
            // Exact name match first. If none is found, a case-insensitive invariant match is
            // tried, with null names treated as empty.
            DataDescription currentItem = data.FirstOrDefault( dd => dd.Name == firstPathItem );
            if( currentItem == null )
                // Fallback, allow case-insensitive search.
                currentItem = data.FirstOrDefault( dd => ( dd.Name ?? "" ).Equals( firstPathItem, StringComparison.InvariantCultureIgnoreCase ) );
            if( currentItem == null )
            {
                int i;
                // Numeric segments address list elements. Example: for "Items.3.Name", the "3"
                // step finds no description named "3" and uses the list's element template
                // instead.
                if( int.TryParse( firstPathItem, out i ) )
                {
                    // The element template is the child named "First" or "Add at end", whichever
                    // comes first in the array.
                    currentItem = data.FirstOrDefault( dd => dd.Name == "First" || dd.Name == "Add at end" );
                    if( currentItem != null )
                    {
                        // Works on a clone, so the shared template is not renamed or unsealed. The
                        // clone shows the index as its DisplayName and is unsealed so it can be
                        // navigated into.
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
            // pathSet always has two entries here, so this recurses with the children of the
            // matched item and the rest of the path.
            return pathSet.Length > 1 ? GetDataDescription( GetDataDescriptions( currentItem, descriptionType ), pathSet[ 1 ], descriptionType ) : null;
        }

        /// <summary>
        /// Resolves the path and returns the children of the description found. A missing path
        /// throws InvalidOperationException, or gives an empty array when throwErrorIfNotFound is
        /// false.
        /// </summary>
        public static DataDescription[] GetDataDescriptions( DataDescription[] data, string path, DataDescriptionType descriptionType, bool throwErrorIfNotFound = true )
        {
            DataDescription description = GetDataDescription( data, path, descriptionType );
            if( description == null )
            {
                if( throwErrorIfNotFound )
                    throw new InvalidOperationException("Data path not found.");
                else
                    return new DataDescription[0];

            }
            return GetDataDescriptions( description, descriptionType );
        }

        /// <summary>
        /// Returns the child descriptions of one item, sorted by SortIndex and then DisplayName, or
        /// an empty array when the requested access type has no children to offer.
        /// </summary>
        public static DataDescription[] GetDataDescriptions( DataDescription description, DataDescriptionType descriptionType )
        {
            if (description == null)
                throw new ArgumentNullException("description");

            // When both Read and Write flags are set, failing either test is enough to return
            // empty. Sealed items never offer children for Write.
            if( ( ( descriptionType & DataDescriptionType.Write ) == DataDescriptionType.Write && ( description.IsSealed || !description.HasWritableSubElements ) )
                || ( ( descriptionType & DataDescriptionType.Read ) == DataDescriptionType.Read && !description.HasReadableSubElements ) )
                return new DataDescription[0];

            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory( description );
            if( factory == null )
                throw new ArgumentException( "Could not create type factory.", "dataType" );

            // A null result from the factory is treated as an empty array, so callers always get a
            // non-null array.
            return ( factory.GetDescriptions( descriptionType ) ?? new DataDescription[0] ).OrderBy(d => d.SortIndex).ThenBy(d => d.DisplayName).ToArray();
        }

        /// <summary>
        /// Gets the list of data descriptions for this type
        /// </summary>
        public static DataDescription[] GetDataDescriptionsForType( DataDescription description, DataDescriptionType descriptionType )
        {
            // Unlike GetDataDescriptions, this does not check sealing or sub-element flags and
            // does not sort. It returns whatever the factory gives, which may be null.
            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory( description );
            if( factory == null )
                throw new ArgumentException( "Could not create type factory.", "dataType" );

            return factory.GetDescriptions( descriptionType );
        }

        /// <summary>
        /// Wraps the type in a temporary description named "data" so the description-based overload
        /// can build the factory.
        /// </summary>
        public static DataDescription[] GetDataDescriptionsForType( DecisionsType dataType, DataDescriptionType descriptionType )
        {
            return GetDataDescriptionsForType( new DataDescription( dataType, "data" ), descriptionType );
        }

        /// <summary>
        /// Check whether this data element has any sub elements in the context of this exact type.
        /// </summary>
        public static bool HasSubElements( DataDescription data, DataDescriptionType descriptionType )
        {
            if( data == null )
                throw new ArgumentNullException( "type" );
            // A sealed element never reports sub-elements, whatever its type could provide.
            if( data.IsSealed )
                return false;

            // False when no factory can be built for the element, rather than throwing as the
            // description methods do.
            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory( data );
            return factory != null && factory.HasSubDescriptions( descriptionType );
        }

        #endregion

        #region Get value

        /// <summary>
        /// Gets a value at a given path.
        /// </summary>
        public static object GetValue( object source, string path, bool isNullable = false, bool throwError = true )
        {
            // A reference is resolved to its current value before the path is walked. Only the
            // top-level source is unwrapped here; deeper references are left to the factory.
            if ( source is AbstractDataReference )
            {
                source = ( (AbstractDataReference)source ).GetValue();
            }
            // An empty path ends the recursion: the last step passes an empty remainder and gets
            // its own value back.
            if( string.IsNullOrEmpty( path ) )
                return source;
            if( source == null )
                return null;

            // Forcing a second part means the result always has two entries. Example:
            // "Customer.Address.City" becomes ["Customer","Address.City"], and the last step
            // "City" becomes ["City",""].
            string[] pathParts = SplitPropertyPath( path, true );

            // isNullable, passed down from the previous step, lets the factory treat the source as
            // a nullable type.
            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactoryForObject( source, isNullable );
            if( factory == null )
                throw new ArgumentException( "Could not create type factory.", "source" );

            object value = factory.GetValue( source, pathParts[ 0 ], throwError );
            if( value == null )
                return null;

            // Works out whether the member just read is declared nullable, so the next level gets
            // the right factory. Only type-based factories expose member types; others leave this
            // false.
            bool memberIsNullable = false;
            DataDescriptionTypeBasedFactory tbf = factory as DataDescriptionTypeBasedFactory;
            if (tbf != null)
            {
                Type memberType = tbf.GetMemberType(pathParts[0], false);
                if (memberType != null)
                    memberIsNullable = memberType.IsNullable();
            }

            // A null intermediate value already returned null above, so a null anywhere in the
            // path gives null instead of an exception.
            return GetValue( value, pathParts[ 1 ], memberIsNullable, throwError );
        }

        /// <summary>
        /// Reads without returning unresolved references: every AbstractDataReference on the path
        /// is dereferenced.
        /// </summary>
        public static object GetValue( IDictionary<string, object> data, string path, bool throwError = true )
        {
            return GetValue(data, path, throwError, false);
        }

        /// <summary>
        /// Looks up the first path segment as a dictionary key and hands the rest to the object
        /// overload. Null or empty dictionaries and empty paths throw ArgumentNullException.
        /// </summary>
        public static object GetValue( IDictionary<string, object> data, string path, bool throwError, bool returnReferences )
        {
            if( data == null || data.Count == 0 )
                throw new ArgumentNullException( "data" );
            if( string.IsNullOrEmpty( path ) )
                throw new ArgumentNullException( "path" );

            // The split is not forced, so a one-segment path gives a one-element array. That
            // length is used below to tell a final key from an intermediate one.
            string[] pathParts = SplitPropertyPath( path, false );
            object value = null;

            // When references are wanted and the dictionary can give them, the raw stored entry is
            // read without resolving it.
            if( returnReferences && data is IReferenceAwareDictionary )
            {
                value = ( data as IReferenceAwareDictionary ).GetDataWithoutResolvingReference( pathParts[ 0 ] );
            } else {
                data.TryGetValue( pathParts[ 0 ], out value );
            }

            // try case insensitive search.
            if ( value == null ) {
                // The case-insensitive scan runs only when the exact key is absent. A key that
                // exists with a null value skips the scan and reads null again.
                if ( !data.ContainsKey( pathParts[ 0 ] ) ) {
                    bool found = false;
                    foreach ( string key in data.Keys ) {
                        if ( key.Equals( pathParts[ 0 ], StringComparison.InvariantCultureIgnoreCase ) ) {
                            // The split result is shared through the SplitPropertyPath cache, so
                            // it is cloned before the matched key is written into it. Otherwise
                            // every later caller of the same path would see the change.
                            pathParts = (string[])pathParts.Clone();
                            pathParts[ 0 ] = key;
                            found = true;
                            break;
                        }
                    }

                    // Returns null rather than throwing when no key matches, even ignoring case,
                    // whatever throwError is.
                    if ( !found )
                        return null;
                }

                // Repeats the read with the key spelled as the dictionary stores it, so the same
                // reference rules apply.
                if( returnReferences && data is IReferenceAwareDictionary )
                {
                    value = ( data as IReferenceAwareDictionary ).GetDataWithoutResolvingReference( pathParts[ 0 ] );
                } else {
                    data.TryGetValue( pathParts[ 0 ], out value );
                }
            }

            if ( value is AbstractDataReference )
            {
                // A reference is kept as it is only when it is the final segment and references
                // were asked for. Any intermediate reference must be resolved so the path can
                // continue into its value.
                if ( pathParts.Length == 1 & returnReferences )
                {
                    // we don't have to pass back the value here... we don't dereference the reference.
                }
                else
                {
                    value = ( (AbstractDataReference)value ).GetValue();
                }
            }

            // The remainder is resolved against the runtime value, and that value's type decides
            // whether it is treated as nullable.
            return pathParts.Length == 1 ? value : GetValue( value, pathParts[ 1 ], value != null && value.GetType().IsNullable(), throwError );
        }

        /// <summary>
        /// Never throws. Exceptions are logged and reported as false, and a key that holds null
        /// also returns false, so a null value cannot be told apart from a missing key.
        /// </summary>
        public static bool TryGetValue( IDictionary<string, object> data, string dataKey, out object value )
        {
            try
            {
                value = null;
                if ( data != null && data.Count > 0 ) // data can be null
                    value = GetValue( data, dataKey, false );
                // Case-insensitive key matching still applies, because the lookup goes through
                // GetValue with throwError false.
                return value != null;
            }
            catch ( Exception ex )
            {
                log.Error( ex );
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Returns default(T) when the lookup fails or when the value is not a T. For value types
        /// this means 0 or false cannot be told apart from a missing key.
        /// </summary>
        public static T TryGetValue<T>( IDictionary<string, object> data, string dataKey )
        {
            object value;
            if( !TryGetValue( data, dataKey, out value ) )
                return default( T );
            if( !( value is T ) )
                return default( T );
            return (T)value;
        }

        // kind of duplicate of the one above, its slow as hell since it always converts to dictionary!
        public static bool TryGetValue( DataPair[] data, string dataKey, out object value )
        {
            // Converts the pairs to a dictionary so the dictionary overload's path and case rules
            // apply to them.
            try
            {
                value = null;
                if( data != null && data.Length > 0 ) // data can be null
                {
                    Dictionary<string, object> converted = new Dictionary<string, object>();
                    foreach( DataPair pair in data ?? new DataPair[ 0 ] )
                    {
                        // Uses each pair's OutputValue. When names repeat, the last pair with that
                        // name wins.
                        converted[ pair.Name ] = pair.OutputValue;
                    }
                    value = GetValue( converted, dataKey, false );
                }
                return value != null;
            }
            catch ( Exception ex )
            {
                log.Error( ex );
                value = null;
                return false;
            }
        }

        #endregion

        #region Set value

        /// <summary>
        /// Writes value at a dotted path inside target and returns the object that now holds it.
        /// This may be a new instance, so callers should keep the return value instead of relying
        /// on target being changed in place.
        /// </summary>
        public static object SetValue( object target, string path, object value )
        {
            if( target == null )
                throw new ArgumentNullException("target");
            if( string.IsNullOrEmpty( path ) )
                throw new ArgumentNullException( "path" );

            // Writes go into the value behind a reference, not into the reference object itself.
            if ( target is AbstractDataReference )
                target = ( (AbstractDataReference)target ).GetValue();

            // Handle sub-path assignment (Property1.Property2 = value)
            string[] pathParts = SplitPropertyPath( path, false );

            // Created without nullable handling, because target is known to be non-null here.
            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactoryForObject( target, false );
            if( factory == null )
                throw new Exception("Could not create type factory for target " + (target != null ? target.ToString() : null));
            try
            {
                // Single segment: the factory assigns directly, and its result is returned as it
                // is.
                if( pathParts.Length == 1 )
                    return factory.SetValue( target, pathParts[ 0 ], value );

                // Checks that the head segment is a readable member that is not sealed before it
                // is descended into. An integer segment on an array factory is allowed through to
                // address an element.
                DataDescription member = factory.GetDescriptions( DataDescriptionType.Read ).FirstOrDefault( dd => dd != null && dd.Name == pathParts[ 0 ] );
                if( member == null || member.IsSealed ) // writable properties shouldn't be sealed...
                {
                    // array elements are navigated below.
                    if( factory is DataDescriptionArrayFactory && int.TryParse( pathParts[ 0 ], out int index ) ) {
                    } else
                        throw new InvalidOperationException( string.Format( "Could not navigate property path. Member '{0}' not found or sealed.", pathParts[ 0 ] ) );
                }

                // Reads the current child, sets the rest of the path on it through recursion, and
                // writes the child back only if the recursion returned a different object.
                object subValue = factory.GetValue( target, pathParts[ 0 ], true );
                object updatedValue = SetValue( subValue, pathParts[ 1 ], value );

                // The write-back carries a changed child up the path when SetValue returned a new
                // instance rather than changing the existing one.
                if( !Equals( subValue, updatedValue ) )
                    return factory.SetValue( target, pathParts[ 0 ], updatedValue );
                else
                    return target;
            }
            catch ( Exception ex )
            {
                // Every failure, including those from deeper levels, is wrapped with the value,
                // its type name, the path and the target type name. Each level of a nested path
                // adds its own wrapper around the inner one.
                throw new BusinessRuleException( $"Error Assigning value '{value}' ({value?.GetType().Name}) to {path} ({target.GetType().Name})", ex );
            }
        }

        /// <summary>
        /// Same navigation as the three-argument overload, but it requires elementType to be
        /// non-null and does not wrap failures in BusinessRuleException. It also has no integer
        /// exemption for array elements, and deeper levels go through the three-argument overload.
        /// </summary>
        public static object SetValue( DecisionsType elementType, bool isArray, object target, string path, object value )
        {
            if( elementType == null )
                throw new ArgumentNullException( "elementType" );
            if( target == null )
                throw new ArgumentNullException("target");
            if( string.IsNullOrEmpty( path ) )
                throw new ArgumentNullException( "path" );

            if ( target is AbstractDataReference )
                target = ( (AbstractDataReference)target ).GetValue();

            // Handle sub-path assignment (Property1.Property2 = value)
            string[] pathParts = SplitPropertyPath( path, false );

            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactoryForObject( target, false );
            if( factory == null )
                throw new ArgumentException("Could not create type factory.", "elementType");

            // Single segment: assigned directly through the factory.
            if( pathParts.Length == 1 )
                return factory.SetValue( target, pathParts[ 0 ], value );

            DataDescription member = factory.GetDescriptions( DataDescriptionType.Read ).FirstOrDefault( dd => dd != null && dd.Name == pathParts[ 0 ] );
            if( member == null || member.IsSealed ) // writable properties shouldn't be sealed...
                throw new InvalidOperationException( string.Format( "Could not navigate property path. Member '{0}' not found or sealed.", pathParts[ 0 ] ) );

            // Reads the child, recurses on the rest of the path, and writes back only when a
            // different object came back, as in the other overload.
            object subValue = factory.GetValue( target, pathParts[ 0 ], true );
            object updatedValue = SetValue( subValue, pathParts[ 1 ], value );

            if( !Equals( subValue, updatedValue ) )
                return factory.SetValue( target, pathParts[ 0 ], updatedValue );
            else
                return target;
        }

        #endregion

        #region Property Path Splitting
        /// <summary>
        /// Split results cached by path, one cache per mode. ClearCaches does not reset them, and
        /// the arrays handed out are shared, so callers must not change them.
        /// </summary>
        static SyncDictionary<string, string[]> nonForcedPath = new SyncDictionary<string, string[]>();
        static SyncDictionary<string, string[]> forcedPath = new SyncDictionary<string, string[]>();

        /// <summary>
        /// Splits a path at its first dot into head and remainder, for example "a.b.c" into
        /// ["a","b.c"]. forceSecondPart adds an empty remainder when there is no dot, so the result
        /// always has two entries.
        /// </summary>
        private static string[] SplitPropertyPath( string path, bool forceSecondPart )
        {
            string[] pathParts = null;
            // The forced and non-forced results for the same path differ in length, so they are
            // cached separately.
            if (forceSecondPart)
            {
                if (forcedPath.TryGetValue(path, out pathParts ))
                    return pathParts;
            }
            else
            {
                if (nonForcedPath.TryGetValue(path, out pathParts))
                {
                    // A cached single-segment entry that differs from the requested path only in
                    // letter case is not reused. A new array with the caller's exact text is
                    // returned, so the lookup keeps the requested spelling.
                    if (pathParts.Length == 1 && pathParts[0].Length == path.Length && !pathParts[0].Equals(path, StringComparison.InvariantCulture) && pathParts[0].Equals(path, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return new string[] { path };
                    }
                    return pathParts;
                }

            }
            try
            {
                int index = path.IndexOf( '.' );
                // Only a dot after the first character counts. A path like ".a" is treated as
                // having no dot, and the whole string is the head.
                bool hasFoundIndex = index > 0;
                string front = hasFoundIndex ? path.Substring( 0, index ) : path;
                if ( !hasFoundIndex )
                {
                    // Example: "Name" gives ["Name",""] when forced and ["Name"] when not forced.
                    string[] retVal = forceSecondPart ? new string[] { front, string.Empty } : new string[] { front };
                    pathParts = retVal;
                    return retVal;
                }

                string back = path.Substring( index + 1 );

                string[] newRetVal = new string[] { front, back };
                pathParts = newRetVal;
                return newRetVal;
            }
            finally
            {
                // Storing the result in the finally block caches it on every return path without
                // duplicating the store; nothing is stored if the split throws.
                if (pathParts != null)
                {
                    if (forceSecondPart )
                    {
                        forcedPath[path] = pathParts;
                    }
                    else
                    {
                        nonForcedPath[path] = pathParts;
                    }
                }
            }
        }
        #endregion

        #region Utility

        /// <summary>
        /// Gets the actual .NET system type implementing the flow data type.
        /// </summary>
        public static Type GetNativeType( DataDescription data )
        {
            if( data == null )
                return null;
            DecisionsType dataType = data.Type;
            if( dataType == null )
                return null;

            Type type = GetNativeType( dataType );
            // List descriptions map to the array type of the element's native type.
            if( data.IsList )
                type = ArrayUtilities.GetArrayTypeFromType( type );
            return type;
        }
        /// <summary>
        /// Gets the actual .NET system type implementing the flow data type.
        /// </summary>
        public static Type GetNativeType( DecisionsType type )
        {
            // Types that can convert themselves supply their own native type.
            if( type is QuameVex )
                return ( (QuameVex)type ).ToNativeType();

            if( type is DecisionsDefinedType )
            {
                // Defined types are looked up by their DefinitionId as a full type name.
                Type t = TypeUtilities.FindTypeByFullName( ( (DecisionsDefinedType)type ).DefinitionId , true);
                if( t != null )
                    return t;

                // When no type by that name exists, dynamic types fall back to DynamicObject; any
                // other defined type throws.
                if (SelveNo.IsDynamicType((DecisionsDefinedType)type))
                {
                    return typeof(DynamicObject);
                }
                throw new Exception( $"Type '{((DecisionsDefinedType) type).DefinitionId}' was not found" );
            }

            // Only the two type kinds above are handled; any other DecisionsType throws.
            throw new InvalidOperationException( "Unknown data description type." );
        }

        /// <summary>
        /// Builds an empty instance, or an array when isArray is true, through the factory for the
        /// expected type.
        /// </summary>
        public static object CreateInstance( DecisionsType expectedType, bool isArray )
        {
            DataDescriptionFactory factory = DataDescriptionFactory.CreateFactory( expectedType, isArray );
            if( factory == null )
                throw new ArgumentException( "Could not create type factory.", "expectedType" );

            return factory.CreateInstance();
        }

        /// <summary>
        /// Provides a special object comparison since objects whatever type they may be need to determine their sameness in a different manner. 
        /// The default object comparison casting them as object and having their memory location as the comparison point is not sufficient.
        /// 
        /// 
        /// This is a valid point of entry, but you should be aware that this is not highly performant and should not be used in loops.
        /// </summary>
        public static bool CompareObjects( object o1, object o2 ) //should be mapping compare objects, as mapped objects can be stuff like Dictionary<string,object>
        {

            // Two nulls are equal, and exactly one null is unequal, so both values are non-null
            // below.
            if ( o1 == null && o2 == null )
            {
                return true;
            }
            if ( ( o1 == null && o2 != null ) || ( o1 != null && o2 == null ) )
            {
                return false;
            }

            // Non-array objects whose own Equals is false are never equal here. Arrays are
            // compared element by element in order and recursively.
            bool retVal = o1.Equals( o2 );
            if ( retVal == false && !o1.GetType().IsArray )
                return false;

            // Arrays are compared even when Equals is true. A same-reference array therefore also
            // passes through the element loop, which always succeeds for it.
            if ( o1.GetType().IsArray )
            {
                if ( !( o2.GetType().IsArray ) )
                    return false;

                Array ao1 = (Array)o1;
                Array ao2 = (Array)o2;
                if ( ao1.Length != ao2.Length )
                    return false;

                int index = 0;
                // Elements are paired by position, so [1,2] and [2,1] are unequal. Nested arrays
                // recurse through the same rules.
                foreach ( object o in ao1 )
                {
                    if ( CompareObjects( o, ao2.GetValue( index ) ) == false )
                        return false;

                    index += 1;
                }

            }

            return true;
        }

        /// <summary>
        /// Deep equality through ObjectNodeService, which compares the two object graphs as nodes.
        /// Nulls are handled first in the same way as CompareObjects.
        /// </summary>
        public static bool IsSame( object o1, object o2 )
        {
            if (o1 == null && o2 == null)
                return true;

            if( (o1 == null && o2 != null) || (o1 != null && o2 == null) )
                return false;

            ObjectNodeService ons = new ObjectNodeService();
            ObjectNodeReturn mapper = ons.CompareObjects(o1, o2, true );

            // Both nodes must report no differences, using the two difference enums each node
            // exposes, for the objects to count as the same.
            return mapper.Node2.Difference == DifferencesFound.None && mapper.Node1.Difference == ValueDifferences.None;
        }

        /// <summary>
        /// Reports whether a key, or a dotted path beginning with a key, exists. Missing or empty
        /// data and empty paths give false instead of throwing.
        /// </summary>
        public static bool ContainsKey( IDictionary<string, object> data, string path )
        {
            if ( data == null || data.Count == 0 )
                return false;

            if ( string.IsNullOrEmpty( path ) )
                return false;

            // An exact match on the whole path comes first, so a key that itself contains dots,
            // like "a.b", is found without being split.
            if ( data.Keys.Contains( path ) )
                return true;

            string[] pathParts = SplitPropertyPath( path, false );
            string firstPath = pathParts[ 0 ];
            if ( pathParts.Length == 1 )
            {
                return data.Keys.Contains( firstPath );
            }
            else
            {
                // Example: "Order.Customer.Name" needs a key "Order". The rest is then checked
                // against the members of the runtime type of data["Order"].
                if ( data.Keys.Contains( firstPath ) )
                {
                    object val = data[ firstPath ];
                    if ( val != null )
                    {
                        // A key whose value is null cannot be navigated further, so the path
                        // counts as absent.
                        Type t = val.GetType();
                        return ContainsKey( t, pathParts[ 1 ] );
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks a path against the public instance members of a type, recursing through each
        /// member's declared DataType. Deeper levels therefore use declared types, not runtime
        /// values.
        /// </summary>
        private static bool ContainsKey( Type t, string path )
        {
            string[] paths = SplitPropertyPath( path, false );
            // The one-argument overload uses the public-only cached member list, without the
            // cutoff attribute.
            DataMemberAccessor[] accessors = GetDataMemberAccessorsForClass( t );
            if ( paths.Length == 1 )
            {
                return accessors.Where( s => s.Name == path ).Any();
            }
            else
            {
                DataMemberAccessor accessor = accessors.Where( s => s.Name == paths[ 0 ] ).FirstOrDefault();
                if ( accessor != null )
                {
                    // Continues with the member's declared type for the rest of the path.
                    return ContainsKey( accessor.DataType, paths[ 1 ] );
                }
                else
                {
                    return false;
                }
            }

        }
        #endregion

        #region Internals

        /// <summary>
        /// Replaces every shared cache with a new empty instance instead of clearing it in place.
        /// Code already holding an old dictionary keeps working on that instance without being
        /// affected.
        /// </summary>
        internal static void ClearCaches()
        {
            DataCaches.DataMemberAccessorCache = new SyncDictionary<Type, Dictionary<string, DataMemberAccessor>>();

            DataCaches.AccessorCachePublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.AccessorCachePublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.AccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.AccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();

            DataCaches.WithAccessorCachePublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.WithAccessorCachePublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.WithAccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
            DataCaches.WithAccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();

            DataCaches.DataDefinitionObject = new SyncDictionary<string, object>();

            DataCaches.DecisionsTypeByName = new SyncDictionary<string, DecisionsType>();
            // The XML serializer cache is cleared in place rather than replaced.
            DataCaches.XmlSerializers.Clear();

            DataCaches.BaseTypes = new SyncDictionary<Type, Type[]>();
            DataCaches.TypesByName = new SyncDictionary<string, Type>();
            DataCaches.TypesWithAttribute = new SyncDictionary<Type, Type[]>();
            DataCaches.BaseTypeAssemblyCount = 0;

            DataCaches.DataTypeNameToDescription = new SyncDictionary<string, DataDescription[]>();

            DataCaches.AssemblyList = null;

            // Recording the version last marks the caches as current. Until the next
            // UpdateCurrentCacheVersion, GetDataMemberAccessorsForClass will not clear them again.
            DataCaches.CacheBuiltAsOfVersion = DataCaches.CurrentCacheVersion;

        }

        /// <summary>
        /// One search hit: the matched description, the chain of ancestors above it, and the dotted
        /// path made from their names.
        /// </summary>
        public sealed class DataDescriptionSearchResult
        {
            public DataDescriptionSearchResult( DataDescription[] parents, DataDescription data )
            {
                if( data == null )
                    throw new ArgumentNullException( "data" );

                Parents = parents;
                Data = data;
                // Null parents are skipped. Example: parents Order and Customer with data Name
                // give the path "Order.Customer.Name".
                Path = string.Join( ".", ( Parents ?? new DataDescription[ 0 ] ).Where( d => d != null ).Select( d => d.Name ).Concat( new string[] { Data.Name } ) );
            }

            public string Path { get; private set; }
            public DataDescription[] Parents { get; private set; }
            public DataDescription Data { get; private set; }
        }

        /// <summary>
        /// Searches DataDescriptions for items matching the provided criteria.
        /// </summary>
        public static IEnumerable<DataDescriptionSearchResult> SearchDataDescriptions( DataDescription[] data, string criteria, int maxLevels, DataDescriptionType descriptionType )
        {
            // Case-insensitive substring match on DisplayName, or on Name when DisplayName is
            // null. A blank search string matches nothing.
            return SearchDataDescriptions( data, d => !string.IsNullOrWhiteSpace( criteria )
                && d != null
                                                    && !string.IsNullOrWhiteSpace( d.DisplayName ?? d.Name )
                                                    && ( d.DisplayName ?? d.Name ).ToLower().Contains( criteria.ToLower() ), maxLevels, descriptionType );
        }

        /// <summary>
        /// Searches DataDescriptions for items matching the provided criteria.
        /// </summary>
        public static IEnumerable<DataDescriptionSearchResult> SearchDataDescriptions( DataDescription[] data, Predicate<DataDescription> criteria, int maxLevels, DataDescriptionType descriptionType )
        {
            // Runs lazily as an iterator, so nothing happens until the result is enumerated. A
            // null predicate matches every description.
            if( criteria == null )
                criteria = dd => true;

            if( ArrayUtilities.IsEmpty( data ) )
                yield break;

            if( maxLevels <= 0 )
                yield break;

            // Breadth-first search. Each queue entry holds its depth, path prefix, description and
            // ancestor chain, and only non-null, designer-selectable roots start at depth 0.
            Queue<Tuple<int, string, DataDescription, DataDescription[]>> queue = new Queue<Tuple<int, string, DataDescription, DataDescription[]>>( ( data ?? new DataDescription[ 0 ] ).Where( d => d != null && d.DesignerSelectable ).Select( d => new Tuple<int, string, DataDescription, DataDescription[]>( 0, string.Empty, d, new DataDescription[ 0 ] ) ) );
            while( queue.Count > 0 )
            {
                Tuple<int, string, DataDescription, DataDescription[]> item = queue.Dequeue();

                // A match is only yielded when the item is designer-selectable, but a
                // non-selectable child is still expanded, so its descendants can match.
                if( criteria( item.Item3 ) )
                {
                    if( item.Item3.DesignerSelectable )
                        yield return new DataDescriptionSearchResult( item.Item4, item.Item3 );
                }

                // Items at depth maxLevels or deeper are tested but not expanded. With maxLevels
                // 1, the roots and their direct children are searched.
                if( item.Item1 >= maxLevels )
                    continue;

                string path = string.IsNullOrEmpty( item.Item2 ) ? item.Item3.Name : item.Item2 + "." + item.Item3.Name;
                // Children come from GetDataDescriptions for the given access type, so sealed
                // items and items without readable or writable children add nothing.
                foreach( DataDescription desc in GetDataDescriptions( item.Item3, descriptionType ) )
                {
                    queue.Enqueue( new Tuple<int, string, DataDescription, DataDescription[]>( item.Item1 + 1, path, desc, ( item.Item4 ?? new DataDescription[ 0 ] ).Concat( new DataDescription[] { item.Item3 } ).ToArray() ) );
                }
            }
        }

        #endregion

        #region Object Sizing

        /// <summary>
        /// Default sampling state shared across calls, used when no sampleSet is passed in.
        /// </summary>
        static SyncDictionary<Type, SampleSize> samples = new SyncDictionary<Type, SampleSize>();
        /// <summary>
        /// Measures o and the parts of its graph that opt into sizing. The result is grouped by
        /// type in SubElements. o must not be null, because its type is read first.
        /// </summary>
        public static ObjectSizeData GetObjectSize( object o, bool canSample = true, SyncDictionary<Type, SampleSize> sampleSet = null )
        {
            ObjectSizeData data = new ObjectSizeData( o.GetType() );
            // The visited set is shared across the whole recursion, so an object reached twice is
            // counted once. It uses default equality, so objects that are equal by Equals also
            // count as one.
            HashSet<object> objectsToSize = new HashSet<object>();
            InternalObjectSize( data, o, objectsToSize, canSample, sampleSet );
            return data;
        }

        /// <summary>
        /// Decides whether an object's size may come from the per-type average instead of a full
        /// walk. Only types whose ObjectSizeSamplingAttribute has SamplingAllowed qualify.
        /// </summary>
        private static bool CanSample( object o, SyncDictionary<Type, SampleSize> sampleSet )
        {
            ObjectSizeSamplingAttribute attr = o.GetType().GetCustomAttributes( typeof( ObjectSizeSamplingAttribute ), true ).FirstOrDefault() as ObjectSizeSamplingAttribute;
            if ( attr == null || !attr.SamplingAllowed )
                return false;

            // The sampling state for a type is created on first sight. GetSampleSize depends on
            // this entry existing.
            SampleSize samples = null;
            if (!sampleSet.TryGetValue(o.GetType(), out samples))
            {
                samples = new SampleSize();
                sampleSet[o.GetType()] = samples;
            }

            bool needsSampling = false;
            if (samples.sampled < 3) //grab only the first three of a type for sampling.
                needsSampling = true;
            else if (samples.samples.Count / samples.sampled < 0.2)
                needsSampling = true;

            // Get three samples initially, then include only 20% of the rest.
            if (needsSampling)
            {
                // A sample is a full, unsampled measurement of the object. Its LargestObject value
                // is what gets recorded.
                ObjectSizeData subData = DataUtilities.GetObjectSize(o, false, null);
                samples.samples.Add(subData.LargestObject);
                long[] sizes = samples.samples.ToArray();
                long runningTotal = 0;
                Array.ForEach(sizes, i => runningTotal += i);
                // currentTotal is the integer mean of all samples so far. For example, samples
                // 100, 200 and 300 give 200.
                samples.currentTotal = runningTotal / samples.samples.Count;
            }
            // Counts every object seen for the type, whether or not it was sampled this time.
            samples.sampled++;

            // Returns true whenever the type allows sampling, even without a new sample, so the
            // caller uses the current average.
            return true;
        }

        /// <summary>
        /// Average size recorded for the object's type. It throws if the type has no entry, so it
        /// must only run after CanSample has returned true.
        /// </summary>
        public static long GetSampleSize( object o, SyncDictionary<Type, SampleSize> sampleSet )
        {
            SampleSize ss = null;
            if (!sampleSet.TryGetValue(o.GetType(), out ss))
            {
                throw new Exception("This object is not in sample set");
            }
            return ss.currentTotal;
        }

        /// <summary>
        /// Sizes one object into existingData, then handles its child objects one by one. Each
        /// child is either given the sampled average or measured by a recursive call into its own
        /// per-type entry.
        /// </summary>
        internal static void InternalObjectSize( ObjectSizeData existingData, object sizeThis, HashSet<object> sized, bool canSample = true, SyncDictionary<Type, SampleSize> sampleSet = null )
        {

            // The visited check stops cycles and double counting across the graph.
            if ( sized.Contains( sizeThis ) )
            {
                return;
            }
            else
            {
                sized.Add( sizeThis );
            }

            // The count includes the object itself, whether or not a provider or its children add
            // any size.
            existingData.Count++;

            // A registered provider for the exact runtime type adds this object's own size into
            // existingData.
            var customProvider = ObjectSizeProviderFactory.Instance.GetObject(sizeThis.GetType());

            if(customProvider != null) {
                customProvider.GetObjectSize( sizeThis, existingData );
            }

            Stack<object> stack = new Stack<object>();

            // Objects that list their own sub-objects replace the reflection walk. Null entries
            // are skipped.
            var sizeifyObject = sizeThis as IObjectSizeSubObject;
            if ( sizeifyObject != null )
            {
                foreach( var o in sizeifyObject.GetSubObjects() )
                {
                    if (o == null)
                        continue;
                    stack.Push( o );
                }
            }
            else
            {
                // Otherwise only fields are followed, including non-public ones. Fields marked
                // ExcludeFromSizingAttribute are skipped.
                foreach ( DataMemberAccessor accessor in GetDataMemberAccessorsForClass( sizeThis.GetType(), true, false, false ).Where( a => a.Target is FieldInfo ) )
                {
                    if ( accessor.GetCustomAttribute<ExcludeFromSizingAttribute>( true ) != null )
                        continue;
                    // Fields declared in the assembly that defines System.String are not followed.
                    if ( accessor.Target.DeclaringType.Assembly == typeof( string ).Assembly )
                        continue;

                    if ( ( accessor.Target as FieldInfo ).IsStatic )
                        System.Diagnostics.Debugger.Launch();

                    object setThis = accessor.GetValue( sizeThis );
                    if ( setThis == null )
                        continue;

                    // Only values that can be sized are pushed: types carrying
                    // ReflectionSizeAttribute, implementing IObjectSize or IObjectSizeSubObject,
                    // or having a registered provider.
                    bool needPlaceOnQueue = false;
                    if ( setThis.GetType().GetCustomAttributes( typeof( ReflectionSizeAttribute ), true ).OfType<ReflectionSizeAttribute>().Any()  )
                        needPlaceOnQueue = true;
                    if ( setThis is IObjectSize )
                        needPlaceOnQueue = true;
                    if ( setThis is IObjectSizeSubObject )
                        needPlaceOnQueue = true;
                    if ( ObjectSizeProviderFactory.Instance.GetObject( setThis.GetType() ) != null )
                        needPlaceOnQueue = true;

                    if ( needPlaceOnQueue )
                    {
                        stack.Push( setThis );
                    }

                }
            }

            // Each child gets a SubElements entry keyed by its runtime type, which all children of
            // the same type share.
            while ( stack.Count != 0 )
            {
                object sz = stack.Pop();
                ObjectSizeData subData = null;
                if ( !existingData.SubElements.TryGetValue( sz.GetType(), out subData ) )
                {
                    subData = new ObjectSizeData( sz.GetType() );
                    existingData.SubElements[ sz.GetType() ] = subData;
                }
                // The entry's size is recorded first, so only the growth caused by this child is
                // added to the parent below.
                long subDataSize = subData.RunningSize;

                // A sampled child adds the type average straight to the parent, raises the
                // parent's count and may raise its LargestObject, while its SubElements entry does
                // not grow.
                if ( canSample && CanSample( sz, sampleSet ?? samples ) )
                {
                    var sampleSize = GetSampleSize(sz, sampleSet ?? samples);
                    existingData.Count++;
                    existingData.RunningSize += sampleSize;
                    if (sampleSize > existingData.LargestObject)
                        existingData.LargestObject = sampleSize;
                    
                }
                else
                {
                    // An unsampled child is measured into its type entry, and the same sampling
                    // flag and sample set are passed down.
                    InternalObjectSize( subData, sz, sized, canSample, sampleSet ); //recursive call but still countable.
                }

                // Adds the growth of the type entry, which is zero for sampled children, to the
                // parent's running total.
                existingData.RunningSize += subData.RunningSize - subDataSize;

            }

        }
        #endregion
    }
}
