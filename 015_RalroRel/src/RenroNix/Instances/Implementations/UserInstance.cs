using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using System;
using TorveNor.ServiceLayer;
using RenroNix.Instances.Interfaces;

namespace RenroNix.Instances.Implementations
{
	/// <summary>
	/// Tenant instance; runs steps that list User and reports its status and restart
	/// requests to the control instance.
	/// </summary>
	internal class UserInstance: BaseInstance
	{
		readonly Log log = new Log("Server");

		public override InitializableHost Environment => InitializableHost.User;

		public override InstanceType InstanceType => InstanceType.HostedInstance;
	}
}
