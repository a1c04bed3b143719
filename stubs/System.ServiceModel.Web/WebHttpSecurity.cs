// Stand-in for the .NET Framework's System.ServiceModel.Web (not served for .NET): the security settings of a WebHttpBinding.
namespace System.ServiceModel
{
	public sealed class WebHttpSecurity
	{
		public WebHttpSecurity()
		{
			Mode = WebHttpSecurityMode.None;
		}

		public WebHttpSecurityMode Mode { get; set; }
	}
}
