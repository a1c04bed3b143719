/*
 * Wraps another XmlObjectSerializer and passes each overridden write, read and start-check call
 * straight to it, adding no behavior of its own.
 */
using System.Xml;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using Newtonsoft.Json;


namespace TorveNor.Utilities.Data
{
    public class DecompressSerializationReader : XmlObjectSerializer
    {
        private XmlObjectSerializer realOne;

        /// <summary>
        /// No null check is made here, so a null serializer fails only when the first forwarded
        /// call runs.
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
