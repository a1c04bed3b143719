using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    /// <summary>
    /// Helps manage the IWritable interface
    /// </summary>
    public class WritableHelper
    {
        /// <summary>
        /// This goes through a byte array, finds the json storage ids that match the id pattern and replaces them with new ids.
        /// This is used for copying and pasting decisions and in both directions.
        /// </summary>
        /// <param name="bytes">The data before the the ids have been replaced.</param>
        /// <param name="idMap">An idMap of old ids to new ids.</param>
        /// <returns>The data with the ids replaced.</returns>
        public static byte[] ReplaceReferences(byte[] bytes, Dictionary<string, string> idMap)
        {
            // Data that is not json storage is returned unchanged, so the id swap only applies to
            // that format.
            if (TorveNor.Utilities.Data.JsonStorage.IsJsonStorage(bytes))
            {
                DataGraph dg = new DataGraph(bytes, null, false);
                var js = dg.jsonStorage;

                foreach (var jsonStorageObject in js.Objects)
                {
                    if (jsonStorageObject.Value != null && jsonStorageObject.Value.V != null)
                    {
                        // The values are copied to an array first because entries of V are
                        // reassigned inside the loop, which would break enumeration of the live
                        // collection.
                        foreach (var kvp in jsonStorageObject.Value.V.ToArray())
                        {
                            if (kvp.Value != null && kvp.Value is string)
                            {
                                // Every key is tried in turn, so when several old ids are prefixes
                                // of one value a later key can rewrite a value an earlier key
                                // already changed. The order of the dictionary then decides the
                                // result.
                                foreach (var key in idMap.Keys)
                                {
                                    // Matching is by prefix, not equality, so a value such as an
                                    // id followed by a suffix keeps its suffix and only the
                                    // leading id is swapped.
                                    if (kvp.Value.ToString().StartsWith(key))
                                    {
                                        jsonStorageObject.Value.V[kvp.Key] = StringUtils.ReplaceStart(kvp.Value.ToString(), key, idMap[key]);
                                    }
                                }
                            }
                        }
                    }
                }

                // The output is rebuilt from the edited storage, so the returned array is new and
                // the input array is never altered.
                return js.GetOutputValue(dg);
            }

            return bytes;
        }

        /// <summary>
        /// This uses the database reflection to find the IWritable properties and then loads these properties into the object.
        /// </summary>
        /// <param name="o">The object to fill with data.</param>
        /// <param name="rs">The items to read.</param>
        /// <returns>True if the items were read.</returns>
        public static bool ReadObject(object o, ReadStream rs)
        {
            // Only members found through the writable accessor lookup are loaded. Members missing
            // from the stream keep their current values.
            TorveNor.Utilities.Data.DataMemberAccessor[] members = TorveNor.Utilities.Data.DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(), true, false);
            bool read = false;
            foreach (TorveNor.Utilities.Data.DataMemberAccessor member in members)
            {
                if (rs.ContainsValue(member.Name))
                {
                    object retrieved = rs.GetValue(member.Name, member.DataType);

                    // The result reports whether any member got a non-null value. A stream that
                    // holds only nulls still sets those members to null, yet returns false.
                    if (retrieved != null)
                        read = true;

                    member.SetValue(o, retrieved);
                }
            }
            return read;
        }

        /// <summary>
        /// This uses reflection to find all of the properties on the object and writes them out using this helper.
        /// </summary>
        /// <param name="o">The object to write out.</param>
        /// <param name="ws">The write stream to use for writing the data.</param>
        public static void WriteObject(object o, WriteStream ws)
        {
            TorveNor.Utilities.Data.DataMemberAccessor[] members = TorveNor.Utilities.Data.DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(), true, false);
            foreach (TorveNor.Utilities.Data.DataMemberAccessor member in members)
            {
                ws.Add(member.Name, member.GetValue(o));
            }
        }

        /// <summary>
        /// This is for reading data contracts that are wrapped in ws.Add.
        /// </summary>
        /// <param name="o">The object to read.</param>
        /// <param name="rs">The readstream to use for loading the data from.</param>
        public static void ReadDataContractObject(object o, ReadStream rs)
        {
            TorveNor.Utilities.Data.DataMemberAccessor[] members = TorveNor.Utilities.Data.DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false);
            foreach (TorveNor.Utilities.Data.DataMemberAccessor member in members)
            {
                if (rs.ContainsValue(member.Name))
                {
                    // Only members carrying DataMemberAttribute are set, even though the accessor
                    // lookup may return others.
                    if (!TorveNor.Utilities.ArrayUtilities.IsEmpty(member.GetCustomAttributes(typeof(DataMemberAttribute), true)))
                    {
                        member.SetValue(o, rs.GetValue(member.Name, member.DataType));
                    }
                }
            }
        }

        /// <summary>
        /// Writes out the data contract members with reflection.
        /// </summary>
        /// <param name="o">The object to write out.</param>
        /// <param name="ws">The writestream to use for the writing.</param>
        public static void WriteDataContractObject(object o, WriteStream ws)
        {
            TorveNor.Utilities.Data.DataMemberAccessor[] members = TorveNor.Utilities.Data.DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false);
            foreach (TorveNor.Utilities.Data.DataMemberAccessor member in members)
            {
                if (!TorveNor.Utilities.ArrayUtilities.IsEmpty(member.GetCustomAttributes(typeof(DataMemberAttribute), true)))
                {
                    ws.Add(member.Name, member.GetValue(o));
                }
            }
        }

        /// <summary>
        /// Whether a type is writable or not.
        /// </summary>
        /// <param name="t">The type to test.</param>
        /// <returns>True if it is writable, false if not.</returns>
        public static bool IsWritable(Type t)
        {
            // A cached positive answer is checked first, so a type found writable is never checked
            // again for NotWritable.
            lock (isWritableSetSyncRoot)
            {
                if (isWritableSet.Contains(t))
                    return true;
            }

            lock (isNotWritableSetSyncRoot)
            {
                if (isNotWritableSet.Contains(t))
                    return false;
                // A NotWritable type is added to the negative cache and reported not writable,
                // even if it also implements IWritable or has a writable attribute.
                if (!TorveNor.Utilities.ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(NotWritableAttribute), true)))
                {
                    isNotWritableSet.Add(t);
                    return false;
                }
            }

            // Order of precedence: the IWritable interface, then the Writable attribute, then
            // DataContract, then a trial serialization.
            if (typeof(IWritable).IsAssignableFrom(t))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                    return true;
                }
            }
            else if (!TorveNor.Utilities.ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(WritableAttribute), true)))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                    return true;
                }
            }
            else if (!TorveNor.Utilities.ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(DataContractAttribute), true)))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                    return true;
                }
            }
            else
            {
                // Fallback for unmarked public non-array types. The type counts as writable if a
                // default instance can be built and written by DataContractSerializer. Any
                // exception, such as a missing parameterless constructor, makes it not writable.
                if (t.IsPublic && !t.IsArray)
                {
                    bool marked = false;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        try
                        {
                            object o = Activator.CreateInstance(t);
                            DataContractSerializer dcs = new DataContractSerializer(t);
                            dcs.WriteObject(ms, o);
                        }
                        catch
                        {
                            marked = true;
                        }
                        finally
                        {
                            ms.Close();
                        }
                        if (!marked)
                        {
                            lock (isWritableSetSyncRoot)
                            {
                                isWritableSet.Add(t);
                            }
                            return true;
                        }
                    }
                }

                lock (isNotWritableSetSyncRoot)
                {
                    isNotWritableSet.Add(t);
                }
                return false;
            }
        }

        /// <summary>
        /// Deserializes the data sent in.
        /// </summary>
        /// <param name="data">The data to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static object Read(byte[] data)
        {
            return ObjectGraphSerializer.Deserialize(data);
        }

        /// <summary>
        /// Deserializes an object of the provided type.
        /// </summary>
        /// <typeparam name="T">The type of the object to be deserialized.</typeparam>
        /// <param name="data">The data to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static T Read<T>(byte[] data)
        {
            return ObjectGraphSerializer.Deserialize<T>(data);
        }

        /// <summary>
        /// This takes an object and turns it into an object graph.
        /// </summary>
        /// <param name="o">The object to serialize.</param>
        /// <returns>The byte array result.</returns>
        public static byte[] Write(object o)
        {
            return ObjectGraphSerializer.Serialize(o);
        }

        /// <summary>
        /// Clones a given data object.
        /// </summary>
        /// <typeparam name="T">The type to clone.</typeparam>
        /// <param name="input">The object to clone.</param>
        /// <returns>A cloned object of the input.</returns>
        public static T Clone<T>(T input)
        {
            // The clone is a full serialize and deserialize round trip, so it only works for types
            // the object graph serializer can store.
            return Read<T>(Write(input));
        }

        /// <summary>
        /// Caches shared by all threads, each guarded by its own lock. Types are added and never
        /// removed.
        /// </summary>
        private static HashSet<Type> isWritableSet = new HashSet<Type>();
        private static object isWritableSetSyncRoot = new object();
        private static HashSet<Type> isNotWritableSet = new HashSet<Type>();
        private static object isNotWritableSetSyncRoot = new object();
    }
}
