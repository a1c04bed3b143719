/*
 * Creation data for an invoke-method step, whose Params pairs Handle turns into input mappings.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.StepImplementations
{
    [DataContract]
    public sealed class InvokeMethodStepCreationInfo : StepCreationInfo
    {
        [DataMember]
        public DataPair[] Params { get; set; }
    }
}
