/*
 * Reflection-based helpers for the writable storage format. ReadObject, WriteObject and their
 * data-contract variants copy members by name between an object and a ReadStream or WriteStream,
 * using DataMemberAccessor arrays from DataUtilities. IsWritable decides whether a type can be
 * stored and caches each verdict in two static sets that all callers share, each guarded by its
 * own lock; IsArrayWritable checks arrays element by element through it. Write, Read and Clone
 * wrap ObjectGraphSerializer, with cloning done as a serialize-then-deserialize round trip, and
 * ReplaceReferences rewrites id prefixes inside JSON-storage bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using System.Data.SqlTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Net.Mail;
using System.Net.Mime;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    /// <summary>
    /// Holds no instance state; the only shared state is the pair of static type caches used by
    /// IsWritable.
    /// </summary>
    public class WritableHelper
    {
        /// <summary>
        /// Returns origId with the first matching key of idMap replaced by its mapped value, or
        /// null when no key matches. Keys are tried in dictionary enumeration order, and the loop
        /// stops at the first replacement. In the default prefix mode with map {"ABC":"XYZ"},
        /// "ABC-1" becomes "XYZ-1", while an origId equal to a key, such as "ABC", is skipped
        /// unless allowToReplaceWholeId is set. With allowToReplaceAnyPartOfId every occurrence is
        /// replaced, so "1-ABC" becomes "1-XYZ". origId must not be null.
        /// </summary>
        internal static string TryToReplaceId(string origId, Dictionary<string, string> idMap, bool allowToReplaceWholeId = false, bool allowToReplaceAnyPartOfId = false)
        {
            string newId = null;
            foreach (string findStr in idMap.Keys)
            {
                if (allowToReplaceAnyPartOfId)
                {
                    if (origId.Contains(findStr))
                    {
                        if (allowToReplaceWholeId || !origId.Equals(findStr))
                        {
                            newId = origId.Replace(findStr, idMap[findStr]);
                            break;
                        }
                    }
                }
                else
                {
                    if (origId.StartsWith(findStr))
                    {
                        if (allowToReplaceWholeId || !origId.Equals(findStr))
                        {

                            newId = StringUtils.ReplaceStart(origId, findStr, idMap[findStr]);
                            break;
                        }
                    }
                }
            }
            return newId;
        }

        /// <summary>
        /// This is a generalized method to get data into an object. This is now mainly used as an internal 
        /// type but with two goals in mind (so it can easily be shared with some other source type). This provides
        /// sort of a "dictionary equivalent" which right now only supports, reading and existence checks but don't
        /// yet let it be enumerated or directly access. This API is still changing though.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="rs"></param>
        /// <returns>WAS Set Value Called</returns>
        public static bool ReadObject(Object o, ReadStream rs)
        {
            DataMemberAccessor[] ensureAccessors = DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(), true, false);

            bool wasSetValueCalled = false;

            foreach (DataMemberAccessor da in ensureAccessors)
            {
                // A member whose name is absent from the stream keeps its current value. A present
                // name is always assigned, even when the value read is null, so a null in the
                // stream clears the member.
                if (rs.ContainsValue(da.Name))
                {
                    object daVal = rs.GetValue(da.Name, da.DataType);
                    // The result only reports whether some present member received a non-null
                    // value; a stream whose values are all null returns false even though members
                    // were assigned.
                    if (daVal != null)
                    {
                        wasSetValueCalled = true;
                    }
                    da.SetValue(o, daVal);
                }
                    
            }

            return wasSetValueCalled;
        }

        /// <summary>
        /// This is a generalied method to write/serialize a simple object. This can also serliaze alot of the simple types to the stream as well. 
        /// </summary>
        /// <param name="o"></param>
        /// <param name="ws"></param>
        public static void WriteObject(Object o, WriteStream ws)
        {
            DataMemberAccessor[] ensureAccessors = DataUtilities.GetWritableDataMemberAccessorsForClass(o.GetType(), true, false);
            foreach (DataMemberAccessor da in ensureAccessors)
            {
                // Every writable accessor is written under its member name, with no check for null
                // values.
                ws.Add(da.Name, da.GetValue(o));
            }
        }

        /// <summary>
        /// Unlike ReadObject, this takes all data member accessors and keeps only those carrying
        /// DataMemberAttribute, inherited ones included. A missing name leaves the member
        /// untouched, and a null read value is assigned as it is.
        /// </summary>
        public static void ReadDataContractObject(Object o, ReadStream rs)
        {
            DataMemberAccessor[] ensureAccessors = DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false);

            foreach (DataMemberAccessor da in ensureAccessors)
            {
                if (rs.ContainsValue(da.Name) &&
                    !ArrayUtilities.IsEmpty(da.GetCustomAttributes(typeof(DataMemberAttribute), true)))
                    da.SetValue(o, rs.GetValue(da.Name, da.DataType));
            }
        }

        /// <summary>
        /// Mirrors ReadDataContractObject: only members with DataMemberAttribute are written, so
        /// both sides agree on the same member set.
        /// </summary>
        public static void WriteDataContractObject(object o, WriteStream ws)
        {
            DataMemberAccessor[] ensureAccessors = DataUtilities.GetDataMemberAccessorsForClass(o.GetType(), true, false);

            foreach (DataMemberAccessor da in ensureAccessors)
            {
                if (!ArrayUtilities.IsEmpty(da.GetCustomAttributes(typeof(DataMemberAttribute), true)))
                    ws.Add(da.Name, da.GetValue(o));
            }
        }

        /// <summary>
        /// Positive and negative verdicts are cached per Type in separate sets, each with its own
        /// lock object; no code here ever removes an entry.
        /// </summary>
        static HashSet<Type> isWritableSet = new HashSet<Type>();
        static object isWritableSetSyncRoot = new object();
        static HashSet<Type> isNotWritableSet = new HashSet<Type>();
        static object isNotWritableSetSyncRoot = new object();

        /// <summary>
        /// Null elements are skipped. A non-array element passes when its runtime type is writable,
        /// and a nested array passes when its own elements do. For a nested array that fails, its
        /// array type is tested with IsWritable as a last resort. Example: object[] {1, "x", null}
        /// checks int and string, both simple types, and returns true.
        /// </summary>
        public static bool IsArrayWritable(Array a)
        {
            if (ArrayUtilities.IsEmpty(a))
            {
                // We have to allow empty arrays - we can't really know
                // their type anyway.
                return true;
            }
            foreach (object obj in a)
            {
                if (null != obj)
                {
                    if (!obj.GetType().IsArray || !IsArrayWritable((Array) obj))
                    {
                        if (!IsWritable(obj.GetType()))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Determines if the object implements writable inteface by type
        /// </summary>
        public static bool IsWritable(Type t)
        {
            // Checks run in a fixed order, and the first decisive one is cached: cache hits, then
            // NotWritableAttribute, then IWritable, WritableAttribute, DataContractAttribute,
            // simple types, arrays of writable elements, and finally a serialization probe.
            lock (isWritableSetSyncRoot)
            {
                if (isWritableSet.Contains(t))
                {
                    return true;
                }
            }

            lock (isNotWritableSetSyncRoot)
            {
                if (isNotWritableSet.Contains(t))
                {
                    return false;
                }

                // Because this check comes first, NotWritableAttribute overrides every positive
                // rule below, IWritable included. The negative lock is held while the attribute is
                // read.
                if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(NotWritableAttribute), true)))
                {
                    isNotWritableSet.Add(t);
                    return false;
                }
            }

            if (typeof(IWritable).IsAssignableFrom(t))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                }
                return true;
            }
            else if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(WritableAttribute), true)))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                }
                return true;
            }
            else if (!ArrayUtilities.IsEmpty(t.GetCustomAttributes(typeof(DataContractAttribute), true)))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                }
                return true;
            }
            else if (t.IsSimpleType())
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                }
                return true;
            }

            else if (t.IsArray && IsWritable(t.GetElementType()))
            {
                lock (isWritableSetSyncRoot)
                {
                    isWritableSet.Add(t);
                }

                return true;
            }
            else
            {
                // Fallback probe: a public non-array type counts as writable if Activator can
                // create an instance with a parameterless constructor and DataContractSerializer
                // can write it. Any exception marks the type not writable. Nested types report
                // IsPublic as false, so they skip the probe, as do arrays whose element type
                // failed the check above.
                if (t.IsPublic && !t.IsArray)
                {
                    bool exc = false;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        try
                        {
                            object o = Activator.CreateInstance(t);
                            DataContractSerializer bf = new DataContractSerializer(t);
                            bf.WriteObject(ms, o);
                        }
                        catch
                        {
                            exc = true;
                        }
                        finally
                        {
                            ms.Close();
                        }

                        if (!exc)
                        {
                            lock (isWritableSetSyncRoot)
                            {
                                isWritableSet.Add(t);
                            }
                            return true;
                        }
                    }
                }

                // Caching the negative result means the probe is not repeated for this type.
                lock (isNotWritableSetSyncRoot)
                {
                    isNotWritableSet.Add(t);
                }

                return false;
            }
        }

        /// <summary>
        /// The overloads without a policy deserialize with ReferenceUpdatePolicy.Inherit.
        /// </summary>
        public static object Read(byte[] data)
        {
            return Read(data, DataGraph.ReferenceUpdatePolicy.Inherit);
        }
        public static T Read<T>(byte[] data)
        {
            return Read<T>(data, DataGraph.ReferenceUpdatePolicy.Inherit);
        }
        public static object Read(byte[] data, DataGraph.ReferenceUpdatePolicy forceReferenceUpdate)
        {
            return ObjectGraphSerializer.Deserialize(data, forceReferenceUpdate);
        }
        public static T Read<T>(byte[] data, DataGraph.ReferenceUpdatePolicy forceReferenceUpdate)
        {
            return ObjectGraphSerializer.Deserialize<T>(data, forceReferenceUpdate);
        }

        /// <summary>
        /// Produces the byte format that the Read overloads and ReplaceReferences accept.
        /// </summary>
        public static byte[] Write(object o)
        {
            return ObjectGraphSerializer.Serialize(o);
        }

        /// <summary>
        /// A call with a single argument binds to the one-parameter Clone&lt;T&gt; below, because
        /// C# prefers an overload that needs no omitted optional parameter, so this overload runs
        /// only when the flag is passed. A null input returns default(T). With the flag set, arrays
        /// are cloned element by element and ORM entities return their edit copy. Every other case
        /// is a round trip with NoUpdate.
        /// </summary>
        public static T Clone<T>(T input, bool getEditCopyForOrmEntities = false)
        {
            if (null == input)
            {
                return default(T);
            }

            if (getEditCopyForOrmEntities)
            {
                if (input.GetType().IsArray)
                {
                    // Elements go through the one-argument Clone, so ORM entities inside an array
                    // are copied by round trip rather than by GetEditCopy.
                    var clonedArray = CloneArray(input);
                    return (T)clonedArray;
                }

                var ormEntity = input as IORMEntity;
                if (ormEntity != null)
                {
                    var editCopy = ormEntity.GetEditCopy();
                    return (T)(object)editCopy;
                }
            }

            // NoUpdate is used here, whereas the one-argument Clone reads with Inherit.
            byte[] bytes = Write(input);
            T stuff = Read<T>(bytes, DataGraph.ReferenceUpdatePolicy.NoUpdate);
            return stuff;
        }

        /// <summary>
        /// Clones each array element separately
        /// </summary>
        public static object CloneArray<T>(T array)
        {
            // The result uses the runtime element type of the input, so a string[] comes back as a
            // string[] even though the clones are collected as objects; Array.Copy casts each
            // element back into that type.
            Type arrayElementType = array.GetType().GetElementType();
            List<Object> clones = new List<Object>();
            foreach (var item in (object) array as Array)
            {
                var clone = Clone(item);
                clones.Add(clone);
            }
            Array arrayClone = Array.CreateInstance(arrayElementType, clones.Count);
            Array.Copy(clones.ToArray(), arrayClone, clones.Count);
            return arrayClone;
        }

        /// <summary>
        /// Clones a given data object.
        /// </summary>
        /// <typeparam name="T">The type to clone.</typeparam>
        /// <param name="input">The object to clone.</param>
        /// <returns>A cloned object of the input.</returns>
        public static T Clone<T>(T input)
        {
            // Round trip through Write and Read<T>(byte[]), which applies the Inherit policy.
            return Read<T>(Write(input));
        }

        /// <summary>
        /// This goes through a byte array, finds the json storage ids that match the id pattern and replaces them with new ids.
        /// This is used for copying and pasting decisions and in both directions.
        /// </summary>
        /// <param name="bytes">The data before the the ids have been replaced.</param>
        /// <param name="idMap">An idMap of old ids to new ids.</param>
        /// <returns>The data with the ids replaced.</returns>
        public static byte[] ReplaceReferences(byte[] bytes, Dictionary<string, string> idMap)
        {
            // Uses no registration and prefix-only matching.
            return ReplaceReferences(bytes, idMap, null, false);
        }

        /// <summary>
        /// Same as ReplaceReferences(bytes, idMap) for the data of the given registration; with
        /// allowToReplaceAnyPartOfId an old id is replaced wherever it occurs in a value, not only
        /// at its start.
        /// </summary>
        public static byte[] ReplaceReferences(byte[] bytes, Dictionary<string, string> idMap, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration registration, bool allowToReplaceAnyPartOfId)
        {
            // Bytes that are not JSON storage are returned unchanged.
            if (TorveNor.Utilities.Data.JsonStorage.IsJsonStorage(bytes))
            {
                DataGraph dg = new DataGraph(bytes, null, false, DataGraph.ReferenceUpdatePolicy.Inherit);
                var js = dg.jsonStorage;

                foreach (var jsonStorageObject in js.Objects)
                {
                    if (jsonStorageObject.Value != null && jsonStorageObject.Value.V != null)
                    {
                        // ToArray snapshots the entries so V can be assigned while the loop runs.
                        foreach (var kvp in jsonStorageObject.Value.V.ToArray())
                        {
                            if (kvp.Value != null && kvp.Value is string)
                            {
                                // Every key is tried, and each match writes a result built from
                                // the original value, so when several keys match, the last one in
                                // enumeration order wins. For example, with "A"→"X" and then
                                // "AB"→"Y", "AB1" first becomes "XB1" and is then overwritten with
                                // "Y1". Unlike TryToReplaceId, a value equal to a key is replaced
                                // too.
                                foreach (var key in idMap.Keys)
                                {
                                    if (kvp.Value.ToString().StartsWith(key))
                                    {
                                        jsonStorageObject.Value.V[kvp.Key] = StringUtils.ReplaceStart(kvp.Value.ToString(), key, idMap[key]);
                                    }
                                    else if (allowToReplaceAnyPartOfId && kvp.Value.ToString().Contains(key))
                                    {
                                        jsonStorageObject.Value.V[kvp.Key] = kvp.Value.ToString().Replace(key, idMap[key]);
                                    }
                                }
                            }
                        }
                    }
                }

                // Encodes the modified storage again through the same DataGraph.
                return js.GetOutputValue(dg);
            }

            return bytes;
        }
    }
}
