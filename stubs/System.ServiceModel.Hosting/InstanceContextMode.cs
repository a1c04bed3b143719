// Stand-in for the .NET Framework's WCF service hosting (not served for .NET): the instancing modes a
// service's ServiceBehavior names (the served client has ConcurrencyMode but not this). The host here makes
// one instance per call unless it is given the service instance (Single).
namespace System.ServiceModel
{
	public enum InstanceContextMode
	{
		PerSession,
		PerCall,
		Single
	}
}
