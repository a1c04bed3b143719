/*
 * Holds process-wide lookup caches and counters as static fields of a static class, so every
 * caller in the program shares one copy of each. Nothing here fills, reads or clears them. Their
 * contents and the meaning of the counters are set by the code that uses them. Each field is
 * assigned once when the type initializes. The fields are not readonly, so a caller can also
 * replace a whole cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    public static class DataCaches
    {
        /// <summary>
        /// Two-level cache: the outer key is a type and the inner string key gives a
        /// DataMemberAccessor.
        /// </summary>
        internal static SyncDictionary<System.Type, Dictionary<string, DataMemberAccessor>> DataMemberAccessorCache =
            new SyncDictionary<Type, Dictionary<string, DataMemberAccessor>>();

        /// <summary>
        /// This and the seven CachedAccessors caches that follow all have the same shape but are
        /// separate maps, so an entry stored in one is never seen through another. There is one map
        /// for each pairing of public or non-public with or without cutoff, and a second set of
        /// four whose names start with With.
        /// </summary>
        internal static SyncDictionary<System.Type, DataUtilities.CachedAccessors> AccessorCachePublicWithCutoff =
            new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors> AccessorCachePublicWithOutCutoff =
            new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors> AccessorCacheNonPublicWithCutoff =
            new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors>
            AccessorCacheNonPublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors>
            WithAccessorCachePublicWithCutoff =
                new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors>
            WithAccessorCachePublicWithOutCutoff = new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors>
            WithAccessorCacheNonPublicWithCutoff =
                new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<System.Type, DataUtilities.CachedAccessors>
            WithAccessorCacheNonPublicWithOutCutoff =
                new SyncDictionary<Type, DataUtilities.CachedAccessors>();

        static internal SyncDictionary<string, DecisionsType> DecisionsTypeByName = new SyncDictionary<string, DecisionsType>();

        static internal SyncDictionary<string, Object> DataDefinitionObject = new SyncDictionary<string, Object>();

        static internal SyncDictionary<Type, Type[]> BaseTypes = new SyncDictionary<Type, Type[]>();


        /// <summary>
        /// Plain integers like this one are not wrapped in a SyncDictionary as the caches are.
        /// </summary>
        static internal int BaseTypeAssemblyCount = 0;

        static internal SyncDictionary<string, Type> TypesByName = new SyncDictionary<string, Type>();

        /// <summary>
        /// Starts at -1 rather than 0, so it differs from any real count, including zero, until
        /// something sets it. UnloadedAssemblyCount starts at 0 and is the one public field.
        /// </summary>
        internal static int AssemblyCount = -1;
        public static int UnloadedAssemblyCount = 0;

        /// <summary>
        /// Both version numbers start at 0, so they compare equal until one of them is changed.
        /// </summary>
        internal static int CacheBuiltAsOfVersion = 0;
        internal static int CurrentCacheVersion = 0;

        /// <summary>
        /// Null until assigned, unlike UnloadedAssemblies, which starts as an empty array so it can
        /// be enumerated without a null check.
        /// </summary>
        internal static Assembly[] AssemblyList;

        internal static Assembly[] UnloadedAssemblies = new Assembly[] { };

        static internal SyncDictionary<Type, Type[]> TypesWithAttribute = new SyncDictionary<Type, Type[]>();

        static internal SyncDictionary<string, Object> AssemblyCache = new SyncDictionary<string, Object>();

        static internal SyncDictionary<string, DataDescription[]> DataTypeNameToDescription = new SyncDictionary<string, DataDescription[]>();

        static internal SyncDictionary<string, Object> XmlSerializers = new SyncDictionary<string, object>();


        static internal SyncDictionary<string, string> RenamedTypes = new SyncDictionary<string, string>();


    }
}
