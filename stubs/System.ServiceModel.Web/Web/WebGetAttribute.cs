// Stand-in for the .NET Framework's System.ServiceModel.Web (not served for .NET): marks a service
// operation as answered by HTTP GET at its UriTemplate.
namespace System.ServiceModel.Web
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class WebGetAttribute : Attribute
	{
		public string UriTemplate { get; set; }
	}
}
