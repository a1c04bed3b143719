using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// A data type carried over from the source project, with its base classes and properties.
    /// </summary>
    [DataContract]
    public class ConvertedDatatype
    {
        /// <summary>
        /// Name of the data type - required
        /// </summary>
        [DataMember]
        public string TypeId { get; set; }
        /// <summary>
        /// The name of the data type - required
        /// </summary>
        [DataMember]
        public string DataTypeName { get; set; }
        /// <summary>
        /// the light 'nice' of the data type
        /// </summary>
        [DataMember]
        public string DataTypeShortTypeName { get; set; }
        /// <summary>
        /// inheritance
        /// </summary>
        [DataMember]
        public string[] BaseClasses { get; set; }
        /// <summary>
        /// properties
        /// </summary>
        [DataMember]
        public DataDefinition[] Properties { get; set; }
    }
}
