// Stand-in for System.ServiceModel.NetNamedPipe (not served): the security modes of a NetNamedPipeBinding.
namespace System.ServiceModel
{
	public enum NetNamedPipeSecurityMode
	{
		None = 0,
		Transport = 1,
	}
}
