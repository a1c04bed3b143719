using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Instances.Interfaces;

namespace RenroNix.Instances.Implementations
{
	/// <summary>
	/// Control instance under multi-tenant hosting; runs only steps that list HostProcess.
	/// </summary>
	internal class ControlInstance: BaseInstance
	{
		public override InitializableHost Environment => InitializableHost.HostProcess;

		public override InstanceType InstanceType => InstanceType.ControlInstance;
	}
}
