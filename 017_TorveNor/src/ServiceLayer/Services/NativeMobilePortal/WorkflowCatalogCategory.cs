/*
 * Data contract for a named group of catalog items that clients receive, with a flag marking the
 * default group.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[DataContract]
	public class WorkflowCatalogCategory
	{
		[DataMember]
		public bool IsDefault { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public WorkflowCatalogItem[] CatalogItems { get; set; }
	}
}
