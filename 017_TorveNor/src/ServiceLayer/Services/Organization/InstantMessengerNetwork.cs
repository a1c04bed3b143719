/*
 * Lists instant-messenger networks as a data-contract enum, and each of its five members carries
 * EnumMember so it serializes.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum InstantMessengerNetwork
    {
        [EnumMember]
        MSN,
        [EnumMember]
        AOL,
        [EnumMember]
        GoogleTalk,
        [EnumMember]
        Yahoo,
        [EnumMember]
        Other,
    }
}
