/*
 * Wraps another XmlObjectSerializer and forwards each write, read and start-object check to it
 * unchanged, so it serializes and deserializes exactly as the wrapped instance does.
 */
using System.Xml;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Data
{
    public class DecompressSerializationReader : XmlObjectSerializer
    {
        XmlObjectSerializer realOne;
        /// <summary>
        /// The wrapped serializer is stored as given, and every override uses it on each call.
        /// </summary>
        public DecompressSerializationReader(XmlObjectSerializer realOne)
        {
            this.realOne = realOne;
        }
        public override void WriteStartObject(XmlDictionaryWriter writer, object graph)
        {
            realOne.WriteStartObject(writer, graph);
        }
        public override void WriteObjectContent(XmlDictionaryWriter writer, object graph)
        {
            realOne.WriteObjectContent(writer, graph);
        }
        public override void WriteEndObject(XmlDictionaryWriter writer)
        {
            realOne.WriteEndObject(writer);
        }
        public override object ReadObject(XmlDictionaryReader reader, bool verifyObjectName)
        {
            return realOne.ReadObject(reader, verifyObjectName);
        }
        public override bool IsStartObject(XmlDictionaryReader reader)
        {
            return realOne.IsStartObject(reader);
        }
    }
}
