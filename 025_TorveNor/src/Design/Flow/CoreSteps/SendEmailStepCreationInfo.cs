/*
 * Carries From, To, Subject and Body strings as data contract members on top of the
 * StepCreationInfo fields; the sealed class adds no behavior.
 */
using TorveNor.Data;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.CoreSteps;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps
{
    [DataContract]
    public sealed class SendEmailStepCreationInfo : StepCreationInfo
    {
        [DataMember]
        public string From { get; set; }
        [DataMember]
        public string To { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string Body { get; set;  }
    }
}
