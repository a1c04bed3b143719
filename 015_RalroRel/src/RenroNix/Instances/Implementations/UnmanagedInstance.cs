/*
 * Single-tenant instance that boots the steps listing Unmanaged and, on a restart request, sets
 * HostInstance.RestartTriggered.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Instances.Interfaces;

namespace RenroNix.Instances.Implementations
{
	internal class UnmanagedInstance: BaseInstance
	{
		public override InstanceType InstanceType => InstanceType.Unmanaged;

		public override InitializableHost Environment => InitializableHost.Unmanaged;
	}
}
