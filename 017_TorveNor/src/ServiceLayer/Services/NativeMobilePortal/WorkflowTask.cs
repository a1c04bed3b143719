/*
 * Data contract for one assigned task, holding the ID, name and URL taken from an assignment.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[DataContract]
	public class WorkflowTask
	{
		[DataMember]
		public String TaskID { get; set; }
		[DataMember]
		public String TaskName { get; set; }
		[DataMember]
		public String TaskURL { get; set; }
	}
}
