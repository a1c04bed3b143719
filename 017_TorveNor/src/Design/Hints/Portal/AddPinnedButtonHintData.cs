/*
 * Data-contract hint type adding no members beyond AbstractHintData.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Portal
{
    [DataContract]
    public class AddPinnedButtonHintData : AbstractHintData
    {
    }
}
