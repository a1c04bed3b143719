/*
 * Data-contract platform event whose single serialized member is CatalogId; the static EventId
 * string is not serialized.
 */
using System;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
	[System.Runtime.Serialization.DataContractAttribute()]
	public class ServiceCatalogChangedEvent : IPlatformEvent
	{
        public static string EventId = "ServiceCatalogEvent";
        [System.Runtime.Serialization.DataMemberAttribute()]
        public String CatalogId { get; set; }
    }
}
