/*
 * Extends the step-started record with two serialized strings, the exception message and the stack
 * text, so a failed step carries its inherited start data together with the error details.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [DataContract]
    public sealed class FlowStepExceptionData : FlowStepStartedData
    {
        [DataMember]
        public string ExceptionMessage { get; set; }


        [DataMember]
        public string ExceptionStack { get; set; }
    }
}
