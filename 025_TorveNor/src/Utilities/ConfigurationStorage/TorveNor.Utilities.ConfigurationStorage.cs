/*
 * Keeps the registered IWritableSerialzer instances and answers which one handles a given type,
 * caching each answer per type.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace TorveNor.Utilities.ConfigurationStorage
{

    public static class WritableSerializationRegistry
    {
        static IWritableSerialzer[] all = new IWritableSerialzer[0];
        public static IWritableSerialzer[] AllSerializers
        {
            get { return all; }
        }
        public static void AddSerializer(IWritableSerialzer s)
        {
            all = all.Concat(new IWritableSerialzer[] { s }).ToArray();
            // Adding a serializer drops the cache, because earlier answers, including cached
            // nulls, may now differ.
            cached = new ConcurrentDictionary<Type, IWritableSerialzer>();
        }

        static ConcurrentDictionary<Type, IWritableSerialzer> cached = new ConcurrentDictionary<Type, IWritableSerialzer>();

        public static IWritableSerialzer GetSerializer(Type type)
        {
            IWritableSerialzer serializer = null;
            if (cached.TryGetValue(type, out serializer))
            {
                return serializer;
            }
            // The first registered serializer whose HandlesType accepts the type wins; when none
            // does, the result is null, and that null is cached too.
            serializer = AllSerializers.FirstOrDefault(s =>  s.HandlesType(type));
            cached[type] = serializer;
            return serializer;
        }
    }
}
