/*
 * Carries the From, To, Subject and Body strings used to create a send-email step. The
 * DataContract and DataMember attributes let DataContractSerializer serialize all four properties.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps
{
    [DataContract]
    public sealed class SendEmailStepCreationInfo : StepCreationInfo
    {
        [DataMember]
        public string From
        {
            get;
            set;
        }

        [DataMember]
        public string To
        {
            get;
            set;
        }

        [DataMember]
        public string Subject
        {
            get;
            set;
        }

        [DataMember]
        public string Body
        {
            get;
            set;
        }
    }
}
