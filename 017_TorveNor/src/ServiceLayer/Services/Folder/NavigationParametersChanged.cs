/*
 * Data-contract platform event carrying navigation parameter pairs and an IsAdded flag.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class NavigationParametersChanged : IPlatformEvent
    {
        [DataMember]
        public DataPair[] Parameters { get; set; }
        [DataMember]
        public bool IsAdded { get; set; }
    }
}
