using System.Runtime.Serialization;
using System.Security.Policy;
using TorveNor.ServiceLayer.Data;
using System.IO.Compression;
using TorveNor.Utilities.Data.Caching;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Says whether a new registration's thumbnail is given by URL or by registration id.
    /// </summary>
    [DataContract]
    public enum NewRegistrationThumbnailType
    {
        [EnumMember]
        URL,
        [EnumMember]
        RegistrationId
    }
}
