/*
 * Flow-step hint type with no own members beyond the inherited FlowStepId.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Flow
{
    [DataContract]
    public class FlowStepActionButtonHintData : AbstractFlowStepHintData
    {
    }
}
