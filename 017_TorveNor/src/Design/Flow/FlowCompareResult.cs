using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The result of comparing two pieces of flow data
    /// </summary>
    [DataContract]
    public enum FlowCompareResult
    {
        /// <summary>
        /// The two pieces of data are the same.
        /// </summary>
        [EnumMember]
        Unchanged,
        /// <summary>
        /// The data was moved to a new location in the left flow.
        /// </summary>
        [EnumMember]
        MovedLeft,
        /// <summary>
        /// The data was moved to a new location in the right flow.
        /// </summary>
        [EnumMember]
        MovedRight,
        /// <summary>
        /// The data was modified in the left flow.  For steps that means the specific version ID of a step was changed only.
        /// </summary>
        [EnumMember]
        ModifiedLeft,
        /// <summary>
        /// The data was modified in the right flow.  For steps that means the specific version ID of a step was changed only.
        /// </summary>
        [EnumMember]
        ModifiedRight,
        /// <summary>
        /// The data was modified in both flows differently.  For steps that means the specific version ID of a step was changed only.
        /// </summary>
        [EnumMember]
        Changed,
        /// <summary>
        /// The data was removed from the left flow.
        /// </summary>
        [EnumMember]
        Removed,
        /// <summary>
        /// The data is new in the right flow.
        /// </summary>
        [EnumMember]
        New,
        /// <summary>
        /// The step was only moved a little or resized; it is shown once, at its right position.
        /// </summary>
        [EnumMember]
        MovedLabel,
        /// <summary>
        /// The step was modified in place; it is shown once, at its right position.
        /// </summary>
        [EnumMember]
        ModifiedLabel
    }
}
