/*
 * Data contract enums for hosted service endpoints: the binding kind, from TCP and named pipe to
 * basic, WS and web HTTP, and the basic HTTP security mode.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Roles;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [DataContract]
    public enum BindingType
    {
        [EnumMember]
        NetTCP,
        [EnumMember]
        NetNamedPipe,
        [EnumMember]
        BasicHTTPS,
        [EnumMember]
        BasicHTTP,
        [EnumMember]
        WSHTTPS,
        [EnumMember]
        WSHTTP,
        [EnumMember]
        WebHTTP
    }

    [DataContract]
    public enum BasicHttpSecurityType
    {
        /// <summary>
        /// None is 0, so an unset BasicHttpSecurityType equals None.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        Transport,
        [EnumMember]
        Message,
        [EnumMember]
        TransportWithMessageCredential,
        [EnumMember]
        TransportCredentialOnly
    }
}
