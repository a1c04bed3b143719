/*
 * Data contract for one page shown to native mobile portal clients, holding its ID, display name
 * and URL.
 */
using System;
using System.Runtime.Serialization;
using System.Web;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[DataContract]
	public class NativePortalPage
	{
		[DataMember]
		public String PageId { get; set; }
		[DataMember]
		public String PageName { get; set; }
		[DataMember]
		public String PageURL { get; set; }
	}
}
