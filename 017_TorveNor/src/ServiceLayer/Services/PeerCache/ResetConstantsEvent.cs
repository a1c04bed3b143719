/*
 * A server event with no fields. On a peer, Apply calls FlowConstant.ResetConstants with false,
 * and ToString gives its log label.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.SystemConstants;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class ResetConstantsEvent : NotifyServerEvent
    {
        public override void Apply( string sourceIp )
        {
            FlowConstant.ResetConstants(false);
        }
        public override string ToString()
        {
            return "Reset Constants";
        }
    }
}
