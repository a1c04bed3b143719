/*
 * Platform event holding an array of DataPair events as its only DataContract member.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [DataContract]
    public class SetEvents : IPlatformEvent
    {
        [DataMember]
        public DataPair[] Events { get; set; }
    }
}
