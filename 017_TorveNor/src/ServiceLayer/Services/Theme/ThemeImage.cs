/*
 * Theme image record whose Name and Id are config-writable values. Its private Document is stored
 * by hand through IWritable as serialized bytes under the key "document".
 */
using TorveNor.Data.ORMapper;
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [DataContract]
    [Writable]
    public class ThemeImage : IWritable
    {
        [DataMember]
        [WritableValue]
        public string Name { get; set; }
        [DataMember]
        [WritableValue]
        public string Id { get; set; }

        [DataMember]
        private TorveNor.ServiceLayer.Services.Document.Document Document { get; set; }

        public void Read(ReadStream stream)
        {
            // When the key is absent, Document is left unchanged. The as-cast yields null if the
            // bytes hold some other type.
            if (stream.ContainsValue("document"))
                Document = ObjectGraphSerializer.Deserialize(stream.GetValue<Byte[]>("document")) as ServiceLayer.Services.Document.Document;
        }

        public void Save(WriteStream stream)
        {
            // A null Document writes no key, so a later Read leaves Document as it was.
            if (Document != null)
                stream.Add("document", ObjectGraphSerializer.Serialize(Document));
        }
    }
}
