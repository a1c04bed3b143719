/*
 * Abstract data-contract base for hints tied to one flow step, listing its serializable subtypes
 * as known types.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Flow
{
    [DataContract]
    [KnownType(typeof(FlowBackgroundHintData))]
    [KnownType(typeof(FlowStepActionButtonHintData))]
    [KnownType(typeof(FlowStepCenterHintData))]
    [KnownType(typeof(FlowStepPathsHintData))]
    [KnownType(typeof(FlowStepValidationHintData))]
    public abstract class AbstractFlowStepHintData : AbstractHintData
    {
        /// <summary>
        /// Serialized id of the flow step this hint points at.
        /// </summary>
        [DataMember]
        public string FlowStepId { get; set; }
    }
}
