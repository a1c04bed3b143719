using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The type of flow data being compared.
    /// </summary>
    [DataContract]
    public enum FlowCompareDataEntityType
    {
        /// <summary>
        /// The change was to a step - or there was a move to another version of a step (a step's ID could have been the same but the rest of the data was different).
        /// </summary>
        [EnumMember]
        Step,
        /// <summary>
        /// The change was to a link.
        /// </summary>
        [EnumMember]
        Link,
        /// <summary>
        /// The change was to an annotation.
        /// </summary>
        [EnumMember]
        Annotation
    }
}
