// Stand-in for System.ServiceModel.NetNamedPipe (not served): the security settings of a NetNamedPipeBinding.
namespace System.ServiceModel
{
	public sealed class NetNamedPipeSecurity
	{
		public NetNamedPipeSecurity()
		{
			Mode = NetNamedPipeSecurityMode.Transport;
		}

		public NetNamedPipeSecurityMode Mode { get; set; }
	}
}
