/*
 * Restarts an instance of the given type and id on whichever node applies the event, after
 * recording a reboot reason.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.CodeBucket;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class RestartInstanceEvent : NotifyServerEvent
    {
        /// <summary>
        /// These private fields carry DataMember, so they are serialized to the peer along with the
        /// event.
        /// </summary>
        [DataMember]
        [WritableValue]
        private Utilities.InstanceType instanceType;
        [DataMember]
        [WritableValue]
        private string instanceId;

        public RestartInstanceEvent()
        {
        }

        public RestartInstanceEvent(Utilities.InstanceType instanceType, string instanceId)
        {
            this.instanceType = instanceType;
            this.instanceId = instanceId;
        }

        public override void Apply(string sourceIp)
        {
            // The boot record is written first, under the root user account's email, so the reason
            // exists before the restart begins.
            SystemBootRecord.WriteRebootReason(Utilities.UserContextHolder.GetRootUserContext().GetAccount().EmailAddress, "Clustering Restart");
            RestartInstanceJob.RestartInstanceOnCurrentServer(instanceType, instanceId);
        }

        public override string ToString()
        {
            return "Restart Instance " + this.instanceId;
        }

    }
}
