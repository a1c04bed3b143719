/*
 * WCF service contract with one one-way operation, so callers get no reply or fault back.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
	[ServiceContract]
	public interface IHostInstanceCommunicationService
	{
		[OperationContract(IsOneWay = true)]
		void RestartControlInstance();
	}
}
