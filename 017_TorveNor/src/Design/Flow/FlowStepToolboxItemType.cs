using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Describes the types of things that one can put into flow.
    /// </summary>
    [DataContract]
    public enum FlowStepToolboxItemType
    {
        /// <summary>
        /// A step.
        /// </summary>
        [EnumMember]
        Step,
        /// <summary>
        /// A form step.
        /// </summary>
        [EnumMember]
        Form,
        /// <summary>
        /// A flow, or sub flow step.
        /// </summary>
        [EnumMember]
        Flow,
        /// <summary>
        /// A rule step.
        /// </summary>
        [EnumMember]
        Rule,
        /// <summary>
        /// A report step.
        /// </summary>
        [EnumMember]
        Report
    }
}
