/*
 * Data-contract hint type adding no members beyond AbstractHintData.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Flow
{
    [DataContract]
    public class FlowBackgroundHintData : AbstractHintData
    {
    }
}
