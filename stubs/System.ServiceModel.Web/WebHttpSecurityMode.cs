// Stand-in for the .NET Framework's System.ServiceModel.Web (not served for .NET): the security modes of a WebHttpBinding.
namespace System.ServiceModel
{
	public enum WebHttpSecurityMode
	{
		None = 0,
		Transport = 1,
		TransportCredentialOnly = 2,
	}
}
