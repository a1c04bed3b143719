/*
 * Lists the two hosting types as a data contract with fixed values 0 and 1 and display
 * descriptions.
 */
using System.ComponentModel;
using System.Runtime.Serialization;


namespace  TorveNor.ServiceLayer.Services.ServerManagement.Instances
{
	[DataContract]
	public enum ConfigurationHostingType
	{
		[EnumMember]
		[Description("Northwind (Shared) Multi Tenancy")]
		SharedServer = 0,
		[Description("Amazon Web Services")]
		[EnumMember]
		AmazonEC2 = 1
	}
}
