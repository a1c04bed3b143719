/*
 * Carries a server name as a serializable data object, with a property classification that places
 * it under "Ping Server Information" as "Server Name".
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Events
{
    #region PingServerData

    [DataContract]
    public class PingServerData
    {
        /// <summary>
        /// No DataMember attribute appears on this field or on its property.
        /// </summary>
        string serverName;
        [PropertyClassification(new[]{"Ping Server Information"}, "Server Name", 0)]
        public string ServerName { get => serverName; set => serverName = value; }
    }

    #endregion
}
