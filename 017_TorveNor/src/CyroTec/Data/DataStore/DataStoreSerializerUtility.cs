/*
 * Chooses the serializer for T from its type: byte[] first, then types implementing IWritable or
 * carrying WritableAttribute, then DataContract types; any other type throws. The order decides
 * ties, so a type that is both writable and a data contract gets the writable serializer.
 */
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Serilog;

namespace CyroTec.Data.DataStore;

public static class DataStoreSerializerUtility
{
    public static IDataStoreSeralizer<T> GetSerializer<T>()
    {
        if (typeof (T) == typeof (byte[]))
            return (IDataStoreSeralizer<T>) new ByteArrayDataStoreSerializer<T>();
        if (typeof (IWritable).IsAssignableFrom( typeof (T) ) || typeof (T).GetCustomAttribute<WritableAttribute>() != null)
            return (IDataStoreSeralizer<T>) new WritableDataStoreSeralizer<T>();
        if (typeof (T).GetCustomAttribute<DataContractAttribute>() != null)
            return (IDataStoreSeralizer<T>) new DataContractDataStoreSeralizer<T>();
        throw new LoggedException("Data store must be used with a type that is able to be serialized. " + typeof (T).FullName + " is invalid.");
    }
}
