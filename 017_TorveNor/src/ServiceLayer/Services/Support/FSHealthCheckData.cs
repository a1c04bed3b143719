using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// The health of each folder the server works in, as checked by the health page.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FSHealthCheckData
    {
        [DataMember]
        public FSUnitHealth[] FSHealth { get; set; } = new FSUnitHealth[0];
    }
}
