using System.Runtime.Serialization;

namespace TorveNor.ProjectConversion
{
    /// <summary>
    /// An enum carried over from the source project, as its name and the list of its value names.
    /// </summary>
    [DataContract]
    public class ConvertedEnum
    {
        /// <summary>
        /// Name of the enum - required
        /// </summary>
        [DataMember]
        public string TypeId { get; set; }
        /// <summary>
        /// The available values in the enum
        /// </summary>
        [DataMember]
        public string[] Values { get; set; }
    }
}
