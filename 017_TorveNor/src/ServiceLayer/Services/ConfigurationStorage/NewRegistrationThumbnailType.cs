/*
 * Serializable enum with two members, URL and RegistrationId, each marked EnumMember for data
 * contract use.
 */
using System.Runtime.Serialization;
using System.Security.Policy;
using System.IO.Compression;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public enum NewRegistrationThumbnailType
    {
        [EnumMember]
        URL,
        [EnumMember]
        RegistrationId
    }
}
