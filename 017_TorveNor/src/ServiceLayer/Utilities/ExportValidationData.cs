/*
 * String key/value pair marked both for data-contract serialization and as Writable, with each
 * property a WritableValue.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    [Writable]
    public class ExportValidationData
    {
        [DataMember]
        [WritableValue]
        public string Key { get; set; }
        [DataMember]
        [WritableValue]
        public string Value { get; set; }
    }
}
