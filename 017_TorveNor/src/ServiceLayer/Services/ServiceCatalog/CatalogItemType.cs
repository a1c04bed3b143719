/*
 * Enumerates a catalog entry as an item or a folder.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog {
	[DataContract]
	public enum CatalogItemType {
		Item, 
		Folder
	}
}
