/*
 * Where queue messages are kept; only Stored has no Description label.
 */
using System;
using System.ComponentModel;




namespace TorveNor.Data.Messaging
{
	public enum StorageType
	{
		[Description("In Memory")]
		InMemory,
		Stored,
		[Description("Immediate Stored")]
		ImmediateStored,
		[Description("Local Storage")]
		Local
	}
}
