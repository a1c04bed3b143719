/*
 * Client platform event reporting that a service catalog changed, carrying its id; EventId is the
 * static key naming this event kind.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    [DataContract]
    public class ServiceCatalogChangedEvent: IPlatformEvent
    {
        [DataMember]
        public string CatalogId { get; set; }
        
        public ServiceCatalogChangedEvent()
        {
            
        }
        public static string EventId = "ServiceCatalogEvent";
    }
}
