using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    /// <summary>
    /// A key and a text value, such as an extra header line "Key: Value" of a multipart part.
    /// </summary>
    [DataContract]
    [Writable]
    public class SimpleKeyValuePair
    {
        [WritableValue]
        private string key;

        [WritableValue]
        private string value;

        [DataMember]
        [PropertyClassification("Key", 0)]
        public string Key { get => this.key; set => this.key = value; }

        [DataMember]
        [PropertyClassification("Value", 1)]
        public string Value { get => this.value; set => this.value = value; }
    }
}
