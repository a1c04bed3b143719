/*
 * A data-contract type derived from AbstractHintData that declares no fields or methods.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Designers
{
    [DataContract]
    public class ExplorerHintData : AbstractHintData
    {
    }
}
