/*
 * Wraps another XmlObjectSerializer so that writes and reads go through InterceptorWriter and
 * InterceptorReader, which can translate dates. When the incoming WCF message carries an "APIKey"
 * header, the graph is instead serialized on its own to text XML and written as an envelope of
 * type name, array flag, compression flag and data. Otherwise the content goes to the wrapped
 * serializer. findNamespaces walks the object graph by reflection to collect extra data contract
 * namespaces, gives them short prefixes and caches the result per root type in a static
 * dictionary. ReadObject stores a deserialized user context in a thread-static field that
 * InterceptorWriter later reads to convert dates.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace ZenreLia.Utilities
{
    /// <summary>
    /// The start, content and end of each object are written by separate overrides. Only
    /// WriteStartObject(XmlWriter) and the APIKey path add namespace declarations.
    /// </summary>
    public class InterceptorSerializer : XmlObjectSerializer
    {
        /// <summary>
        /// Name of the single entry inside the zip archive when a reply is compressed.
        /// </summary>
        private const string REPLY_COMPRESSED_FILE_NAME = "reply.dat";
        /// <summary>
        /// Serializer that does the real work on every path except the APIKey envelope.
        /// </summary>
        private XmlObjectSerializer realOne;

        /// <summary>
        /// Passed to InterceptorWriter as its date translation flag.
        /// </summary>
        private readonly bool translateOutbound;
        /// <summary>
        /// Passed to InterceptorReader as its translation flag.
        /// </summary>
        private readonly bool translateInbound;
        /// <summary>
        /// Read from settings on the first write, then shared by all instances. Nothing in this
        /// class resets it.
        /// </summary>
        private static bool? compressStuff;

        public InterceptorSerializer(XmlObjectSerializer realOne, bool translateOutbound, bool translateInbound)
        {
            this.realOne = realOne;
            this.translateOutbound = translateOutbound;
            this.translateInbound = translateInbound;
        }

        /// <summary>
        /// Cache of prefix-to-namespace maps, keyed by the root graph's runtime type. The map
        /// stored is the one built from the first instance of that type, so later graphs of the
        /// same type reuse it without walking their own values.
        /// </summary>
        private static ConcurrentDictionary<Type, Dictionary<string, string>> typesForObject = new ConcurrentDictionary<Type, Dictionary<string, string>>();

        /// <summary>
        /// Does a breadth-first walk in which the queue holds either object instances, whose
        /// DataMember property values are inspected, or Type objects, which only add their
        /// namespace. Each namespace other than the first one met gets a two-letter key in order
        /// aa, ab, ..., az, ba. For example, a root in namespace N1 with members in N2 and N3 gives
        /// {aa: N2, ab: N3}.
        /// </summary>
        public Dictionary<string, string> findNamespaces(object graph)
        {
            try
            {
                Dictionary<string, string> namespaces = null;
                if (typesForObject.TryGetValue(graph.GetType(), out namespaces))
                {
                    return namespaces;
                }
                else
                {
                    if (namespaces == null)
                        namespaces = new Dictionary<string, string>();
                    // Records types already queued, so shared or recursive types are not added to
                    // the queue again.
                    List<Type> typesTouched = new List<Type>();
                    Queue<object> objectsQueue = new Queue<object>();
                    objectsQueue.Enqueue(graph);
                    // Indices into allLetters for the next key. secondletter runs from 0 to 25,
                    // then resets while firstletter advances.
                    int firstletter = 0;
                    int secondletter = 0;
                    // Holds the namespace of the first data contract met, which is the root's. It
                    // is left out of the map.
                    string firstNamespace = null;
                    while (objectsQueue.Count != 0)
                    {
                        object obj = objectsQueue.Dequeue();
                        Type objType = obj is Type ? (Type)obj : obj.GetType();
                        DataContractAttribute dataContract = objType.GetCustomAttribute<DataContractAttribute>();
                        // Types without a DataContract attribute add nothing, and their members
                        // are not followed.
                        if (dataContract == null)
                            continue;
                        // Uses the same default namespace DataContractSerializer applies when the
                        // attribute gives none: the fixed schema prefix plus the CLR namespace.
                        var thisNamespace = dataContract.Namespace ?? "http://schemas.datacontract.org/2004/07/" + objType.Namespace;

                        if (firstNamespace == null)
                            firstNamespace = thisNamespace;

                        // Duplicates are skipped by value, so each namespace gets exactly one key.
                        if (!namespaces.ContainsValue(thisNamespace) && thisNamespace != firstNamespace)
                        {
                            namespaces[GetNextLetter(firstletter, secondletter)] = thisNamespace;
                            // After key "az" is written, secondletter is 25, so the next key is
                            // "ba". Past "zz" the index runs off allLetters, and the catch below
                            // returns an empty map.
                            if (secondletter > 24)
                            {
                                firstletter++;
                                secondletter = 0;
                            }
                            else
                            {
                                secondletter++;
                            }
                        }

                        // A queued Type has no instance to read properties from, so only its
                        // namespace counts.
                        if (obj is Type)
                        {
                            continue;
                        }

                        PropertyInfo[] objProperties = objType.GetProperties();
                        if (objProperties != null)
                        {
                            foreach (PropertyInfo prop in objProperties)
                            {
                                DataMemberAttribute dataMemberAttribute = prop.GetCustomAttribute<DataMemberAttribute>();
                                if (dataMemberAttribute == null)
                                    continue;
                                // Null members are skipped, so a type reachable only through a
                                // null member adds no namespace.
                                object propVal = prop.GetValue(obj);
                                if (propVal != null)
                                {
                                    if (propVal is Array)
                                    {
                                        // Arrays whose element type is a value, primitive or
                                        // sealed type queue only that element type, because no
                                        // element can be of a derived type.
                                        if (((Array)propVal).GetType().GetInnerType().IsValueType || ((Array)propVal).GetType().GetInnerType().IsPrimitive || ((Array)propVal).GetType().GetInnerType().IsSealed)
                                        {
                                            if (!typesTouched.Contains(((Array)propVal).GetType().GetInnerType()))
                                            {
                                                objectsQueue.Enqueue(((Array)propVal).GetType().GetInnerType());
                                                typesTouched.Add(((Array)propVal).GetType().GetInnerType());
                                            }
                                        }
                                        else
                                        {
                                            if (propVal is byte[])
                                            {
                                            }
                                            else if (IsDecisionsType(((Array)propVal).GetType().GetInnerType()))
                                            {
                                                // For element types from FileData's assembly, or
                                                // derived from one, the element type is queued along
                                                // with every type TypeUtilities.FindAllPublicTypes
                                                // returns for it, without looking at the elements.
                                                if (!typesTouched.Contains(((Array)propVal).GetType().GetInnerType()))
                                                {
                                                    objectsQueue.Enqueue(((Array)propVal).GetType().GetInnerType());
                                                    typesTouched.Add(((Array)propVal).GetType().GetInnerType());
                                                }
                                                foreach (var type in TypeUtilities.FindAllPublicTypes(((Array)propVal).GetType().GetInnerType()))
                                                {
                                                    if (!typesTouched.Contains(type))
                                                    {
                                                        objectsQueue.Enqueue(type);
                                                        typesTouched.Add(type);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Other arrays are walked element by element,
                                                // queuing each element's runtime type plus the
                                                // property's declared element type and its known
                                                // types.
                                                foreach (object val in propVal as Array)
                                                {
                                                    if (!typesTouched.Contains(val.GetType()))
                                                    {
                                                        objectsQueue.Enqueue(val.GetType());
                                                        typesTouched.Add(val.GetType());
                                                    }
                                                    if (!typesTouched.Contains(prop.PropertyType.GetInnerType()))
                                                    {
                                                        objectsQueue.Enqueue(prop.PropertyType.GetInnerType());
                                                    }
                                                    Type[] knownTypes = TypeUtilities.GetKnownTypes(prop.PropertyType);
                                                    foreach (Type type in knownTypes)
                                                    {
                                                        var knownTypesType = type;
                                                        if (!typesTouched.Contains(knownTypesType))
                                                        {
                                                            objectsQueue.Enqueue(knownTypesType);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-array values are queued as instances so their own
                                        // DataMember properties get walked. The declared type and
                                        // its known types are queued as types to cover subclasses
                                        // this particular value does not show.
                                        if (!typesTouched.Contains(propVal.GetType()))
                                        {
                                            objectsQueue.Enqueue(propVal);
                                            typesTouched.Add(propVal.GetType());
                                        }
                                        if (!typesTouched.Contains(prop.PropertyType.GetInnerType()))
                                        {
                                            objectsQueue.Enqueue(prop.PropertyType.GetInnerType());
                                        }
                                        Type[] knownTypes = TypeUtilities.GetKnownTypes(prop.PropertyType);
                                        foreach (Type type in knownTypes)
                                        {
                                            var knownTypesType = type;
                                            if (!typesTouched.Contains(knownTypesType))
                                            {
                                                objectsQueue.Enqueue(knownTypesType);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only a walk that finishes is cached. A walk that throws returns an empty map
                    // and is tried again on the next call.
                    typesForObject[graph.GetType()] = namespaces;
                    return namespaces;
                }
            }
            catch (Exception)
            {
                // Any exception during reflection yields no extra namespaces instead of failing
                // the write.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Determines if a type descends from a type in the Decisions assembly, meaning it should be serialized with the same rules
        /// as a type that actually came from within the Decisions assembly.
        /// </summary>
        private bool IsDecisionsType(Type t)
        {
            // Compares by assembly, so any type from FileData's assembly counts, not only
            // FileData's own hierarchy. A null argument or a chain ending at object without a
            // match returns false.
            while (t != null)
            {
                if (t.Assembly == typeof(FileData).Assembly)
                    return true;
                t = t.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Source of the letters used in the two-letter namespace keys.
        /// </summary>
        private static string[] allLetters = new string[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
        /// <summary>
        /// For example, (0,0) gives "aa" and (1,2) gives "bc".
        /// </summary>
        private string GetNextLetter(int firstLetter, int secondLetter)
        {
            return allLetters[firstLetter] + allLetters[secondLetter];
        }

        public override void WriteStartObject(XmlWriter writer, object graph)
        {
            // The base start tag must come first so the xmlns attributes below attach to the root
            // element. Each key gets a "d" prefix, so key "aa" is declared as xmlns:daa.
            base.WriteStartObject(writer, graph);
            if (graph != null)
            {
                foreach (KeyValuePair<string, string> pair in findNamespaces(graph))
                {
                    writer.WriteAttributeString("xmlns", "d" + pair.Key, null, pair.Value);
                }
            }
        }

        /// <summary>
        /// This dictionary-writer overload goes straight to the wrapped serializer and adds no
        /// namespace declarations.
        /// </summary>
        public override void WriteStartObject(XmlDictionaryWriter writer, object graph)
        {
            realOne.WriteStartObject(writer, graph);
        }

        /// <summary>
        /// Per-thread user context from the last ReadObject on this thread. InterceptorWriter uses
        /// it to convert outbound dates.
        /// </summary>
        [ThreadStatic]
        internal static AbstractUserContext DeserializeUserContext = null;

        public override void WriteObjectContent(XmlDictionaryWriter writer, object graph)
        {
            AbstractUserContext systemUserContext = null;
            // When no user context is current, a system context is registered for this call and
            // removed in the finally block. An existing context is left alone.
            if (UserContextHolder.GetCurrent() == null)
            {
                systemUserContext = new SystemUserContext();
                UserContextHolder.Register(systemUserContext);
            }
            try
            {
                // Read once from settings, so later changes to the setting are not seen.
                if (!compressStuff.HasValue)
                {
                    compressStuff = Settings.GetSettings().EnableCommunicationCompression;
                }
                // Wraps the caller's writer so every value written below passes through date
                // translation.
                InterceptorWriter interceptWriter = new InterceptorWriter(writer, translateOutbound);
                // The envelope path needs a non-null graph inside an operation whose incoming
                // headers include "APIKey" in the empty namespace.
                if (graph != null && OperationContext.Current != null && OperationContext.Current.IncomingMessageHeaders.FindHeader("APIKey", String.Empty) != -1)
                {
                    // Serializes the graph on its own into an in-memory text XML document, with
                    // the same namespace declarations WriteStartObject(XmlWriter) adds, so the
                    // whole object can be sent as one value.
                    DataContractSerializer serializer = new DataContractSerializer(graph.GetType());
                    MemoryStream outputStream = new MemoryStream();
                    XmlDictionaryWriter tempWriter = XmlDictionaryWriter.CreateTextWriter(outputStream);
                    InterceptorWriter binaryWriter = new InterceptorWriter(tempWriter, translateOutbound);
                    serializer.WriteStartObject(binaryWriter, graph);
                    foreach (KeyValuePair<string, string> pair in findNamespaces(graph))
                    {
                        binaryWriter.WriteAttributeString("xmlns", "d" + pair.Key, null, pair.Value);
                    }
                    serializer.WriteObjectContent(binaryWriter, graph);
                    serializer.WriteEndObject(binaryWriter);
                    // Flushed before ToArray so buffered output reaches the stream.
                    tempWriter.Flush();
                    // Envelope elements are written in the order ObjectTypeName, IsArray,
                    // IsCompressed, Data. For an array graph the type name is the element type's,
                    // and IsArray is true.
                    interceptWriter.WriteStartElement("ObjectTypeName");
                    interceptWriter.WriteValue(SelveNo.GetSilverlightAssemblyQualifiedName(graph.GetType().GetInnerType()));
                    interceptWriter.WriteEndElement();
                    interceptWriter.WriteStartElement("IsArray");
                    interceptWriter.WriteValue(graph.GetType().IsArray);
                    interceptWriter.WriteEndElement();
                    interceptWriter.WriteStartElement("IsCompressed");
                    byte[] theData = outputStream.ToArray();
                    // Compression needs the setting turned on and a payload strictly larger than
                    // MinBytesToCompress. With a limit of 1000, a 1000-byte payload is sent
                    // uncompressed.
                    var requireCompression = compressStuff.Value && theData.Length > Settings.GetSettings().MinBytesToCompress;
                    if (requireCompression)
                    {
                        // The payload becomes the single entry reply.dat in an archive named
                        // reply.zip, and the archive's bytes replace the payload.
                        theData = ZipUtilities.ZipFiles("reply.zip", new FileData[] { new FileData(REPLY_COMPRESSED_FILE_NAME, theData) }).Contents;
                        interceptWriter.WriteValue(true);
                    }
                    else
                    {
                        interceptWriter.WriteValue(false);
                    }
                    interceptWriter.WriteEndElement();
                    if (requireCompression)
                    {
                        interceptWriter.WriteStartElement("Data");
                        // Compressed data is binary, so it is written as BinHex text.
                        interceptWriter.WriteBinHex(theData, 0, theData.Length);
                        interceptWriter.WriteEndElement();
                    }
                    else
                    {
                        interceptWriter.WriteStartElement("Data");
                        // Uncompressed data is written as the UTF-8 text of the inner XML, which
                        // the writer escapes as element content.
                        interceptWriter.WriteString(Encoding.UTF8.GetString(outputStream.ToArray()));
                        interceptWriter.WriteEndElement();
                    }
                }
                else
                {
                    // Without the header, the wrapped serializer writes the content through the
                    // translating writer.
                    realOne.WriteObjectContent(interceptWriter, graph);
                }
            }
            finally
            {
                // Only the context registered by this call is removed.
                if (systemUserContext != null)
                    UserContextHolder.UnRegister(systemUserContext);
            }
        }

        public override void WriteEndObject(XmlDictionaryWriter writer)
        {
            realOne.WriteEndObject(writer);
        }

        public override object ReadObject(XmlDictionaryReader reader, bool verifyObjectName)
        {
            // Wraps the reader so inbound values pass through InterceptorReader according to
            // translateInbound.
            XmlDictionaryReader interceptReader = new InterceptorReader(reader, translateInbound);
            var result = realOne.ReadObject(interceptReader, verifyObjectName);
            // A deserialized user context replaces any earlier one stored for this thread. Other
            // results leave the field unchanged.
            if (result is AbstractUserContext)
            {
                DeserializeUserContext = (AbstractUserContext)result;
            }
            return result;
        }

        public override bool IsStartObject(XmlDictionaryReader reader)
        {
            return realOne.IsStartObject(reader);
        }
    }
}
