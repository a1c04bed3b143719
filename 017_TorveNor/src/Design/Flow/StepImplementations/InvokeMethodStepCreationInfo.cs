/*
 * Data contract for creating a step that adds a serialized array of DataPair parameters to the
 * step creation data it inherits.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;


namespace TorveNor.Design.Flow.StepImplementations
{
    [DataContract]
    public sealed class InvokeMethodStepCreationInfo : StepCreationInfo
    {
        [DataMember]
        public DataPair[] Params { get; set; }
    }
}
