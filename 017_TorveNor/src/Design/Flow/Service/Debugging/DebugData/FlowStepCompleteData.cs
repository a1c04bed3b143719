/*
 * Extends the step-started record with two serialized members, an end timestamp and an array of
 * outcome path strings, so a completed step carries its inherited start data together with both of
 * them.
 */
using System;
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
    public sealed class FlowStepCompleteData : FlowStepStartedData
    {
        [DataMember]
        public DateTime End { get; set; }


        [DataMember]
        public string[] OutcomePaths { get; set; }
    }
}
