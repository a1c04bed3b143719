/*
 * Defines an authenticated WCF contract for looking up service metadata. It returns information,
 * registrations and method details by service name, data types used by a type name, and the
 * integration structure of a type in a chosen REST content type.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Statistics;



using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace TorveNor.ServiceLayer.Services.ServiceInformation
{
    [ServiceContract]
	public interface IServiceInformationService : IAuthenticatedService
	{
        [OperationContract]
        ServiceInformation GetServiceInformation(AbstractUserContext userContext, string serviceName);

        [OperationContract]
        ServiceUsedDataType[] GetServiceUsedDataTypes(AbstractUserContext userContext, string typeName);

        [OperationContract]
        ServiceRegistration GetServiceRegistration(AbstractUserContext userContext, string serviceName);

        /// <summary>
        /// Unlike GetServiceRegistration, this takes no name and returns every registration as an
        /// array.
        /// </summary>
        [OperationContract]
        ServiceRegistration[] GetAllServiceRegistration(AbstractUserContext userContext);

        [OperationContract]
        WelnoNoInfo GetServiceInfo(AbstractUserContext userContext, string serviceName);

        [OperationContract]
        ServiceMethodInfo GetMethodInfo(AbstractUserContext userContext, string serviceName, string methodName);

        /// <summary>
        /// Returns plain type-name strings, and count is the only size bound the caller supplies.
        /// </summary>
        [OperationContract]
        string[] SearchTypes(AbstractUserContext userContext, string typeName, int count);

        [OperationContract]
        TypeIntegrationStructure GetTypeIntegrationData(AbstractUserContext userContext, string typeName, RestContentType outputType);
    }
}
