using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This will decide if a New FlowEntity is an Annotation or a Step.
    /// It is set in the toolbox based on what is highlighted in the tree.
    /// </summary>
    [DataContract]
    public enum NewFlowEntityType
    {
        /// <summary>
        /// Chosen when the highlighted toolbox node creates a step rather than an annotation.
        /// </summary>
        [EnumMember]
        Step,
        [EnumMember]
        Annotation
    }
}
