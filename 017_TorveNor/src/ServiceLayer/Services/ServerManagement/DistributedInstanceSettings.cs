/*
 * Data contract holding the four settings that InstanceSettingsDistributor copies from an
 * instance's data and sends to a remote instance.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	[DataContractAttribute]
	public class DistributedInstanceSettings
	{
		[DataMemberAttribute]
		public bool EnableStatisticalTracking { get; set; }

		[DataMemberAttribute]
		public bool EnableClustering { get; set; }
		
		[DataMemberAttribute]
		public string WorkQueueWorker { get; set; }	
		
		[DataMemberAttribute]
		public bool IgnoreAllCertificateErrors { get; set; }	
	}
}
