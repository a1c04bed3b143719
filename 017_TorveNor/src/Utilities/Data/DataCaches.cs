/*
 * Declares process-wide static caches, mostly SyncDictionary maps keyed by Type or by name, along
 * with counters about loaded assemblies and cache versions. Nothing here fills, reads or clears
 * them; other code in the library shares them, so an entry written by one caller is seen by all.
 */
using TorveNor.Design;
using TorveNor.Design.Flow.Mapping;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

namespace TorveNor.Utilities.Data
{
    public static class DataCaches
    {
        #region-- Reflection Caches --
        /// <summary>
        /// Starts at -1, which no real assembly count can equal, while the other counters start at
        /// 0.
        /// </summary>
        internal static int AssemblyCount = -1;
        /// <summary>
        /// The only public counter; the rest are internal.
        /// </summary>
        public static int UnloadedAssemblyCount = 0;
        internal static int CacheBuiltAsOfVersion = 0;
        internal static int BaseTypeAssemblyCount = 0;
        internal static int CurrentCacheVersion = 0;

        /// <summary>
        /// For each type, a dictionary of DataMemberAccessor keyed by string.
        /// </summary>
        internal static SyncDictionary<Type, Dictionary<string, DataMemberAccessor>> DataMemberAccessorCache = new SyncDictionary<Type, Dictionary<string, DataMemberAccessor>>();

        // a cache for the assemblies that dont care about the cutoff value
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> AccessorCachePublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        /// <summary>
        /// These four maps and the four With-prefixed ones below split entries by public versus
        /// non-public and with versus without the cutoff; an entry stored in one map is not visible
        /// through the others.
        /// </summary>
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> AccessorCachePublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> AccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> AccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
      
        // a cache for those assemblies that opted-in for cutting-off at a specific version
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> WithAccessorCachePublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> WithAccessorCachePublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> WithAccessorCacheNonPublicWithCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();
        internal static SyncDictionary<Type, DataUtilities.CachedAccessors> WithAccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();


        #endregion

        #region -- other caching stuff --

        internal static SyncDictionary<string, DecisionsType> DecisionsTypeByName = new SyncDictionary<string, DecisionsType>();
        internal static SyncDictionary<string, Object> DataDefinitionObject = new SyncDictionary<string, Object>();

        internal static SyncDictionary<Type, Type[]> BaseTypes = new SyncDictionary<Type, Type[]>();
        internal static SyncDictionary<string, Type> TypesByName = new SyncDictionary<string, Type>();
        /// <summary>
        /// Starts as an empty array rather than null, unlike AssemblyList below, which stays null
        /// until assigned.
        /// </summary>
        internal static Assembly[] UnloadedAssemblies = new Assembly[] { };

        internal static SyncDictionary<Type, Type[]> TypesWithAttribute = new SyncDictionary<Type, Type[]>();

        internal static SyncDictionary<string, Object> AssemblyCache = new SyncDictionary<string, Object>();
        internal static Assembly[] AssemblyList;
        internal static SyncDictionary<string, Object> XmlSerializers = new SyncDictionary<string, Object>();

        /// <summary>
        /// Two-level cache: the outer map keyed by DataCacheKey holds a separate per-Type map of
        /// DataDescription arrays.
        /// </summary>
        internal static SyncDictionary<DataCacheKey, SyncDictionary<Type, DataDescription[]>> DataDescriptionsCache = new SyncDictionary<DataCacheKey, SyncDictionary<Type, DataDescription[]>>();

        internal static SyncDictionary<string, string> RenamedTypes = new SyncDictionary<string, string>();

        #endregion

        static internal SyncDictionary<string, DataDescription[]> DataTypeNameToDescription = new SyncDictionary<string, DataDescription[]>();
    }
}
