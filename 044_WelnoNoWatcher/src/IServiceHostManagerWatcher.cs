/*
 * WCF contract through which remote callers stop, start and query the local "Service Host Manager"
 * Windows service.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace WelnoNoWatcher
{
	[ServiceContract]
	public interface IServiceHostManagerWatcher
	{
		// for generic ServiceHostManager webservice 
		[OperationContract]
		void StopService(AbstractUserContext context);

		[OperationContract]
		void StartService(AbstractUserContext context);

		[OperationContract]
		bool IsServiceRunning(AbstractUserContext context);
	}
}
