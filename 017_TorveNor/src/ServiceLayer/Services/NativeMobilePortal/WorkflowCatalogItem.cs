/*
 * Data contract for one catalog entry: a name, a target URL and an icon URL.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[DataContract]
	public class WorkflowCatalogItem
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string URL { get; set; }
		[DataMember]
		public string IconURL { get; set; }
	}
}
