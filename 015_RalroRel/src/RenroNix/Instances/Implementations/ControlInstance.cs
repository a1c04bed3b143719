using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Instances.Interfaces;

namespace RenroNix.Instances.Implementations
{
	/// <summary>
	/// Control instance under multi-tenant hosting; runs only steps that list Control.
	/// </summary>
	internal class ControlInstance: BaseInstance
	{
		public override InitializableHost Environment => InitializableHost.Control;

		public override InstanceType InstanceType => InstanceType.Control;
	}
}
