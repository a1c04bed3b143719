/*
 * Serializable update carrying one flag: whether to show the inputs prompt.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class FlowDisplayDataUpdate
    {
        [DataMember]
        public bool ShowInputsPrompt { get; set; }
    }
}
