/*
 * WCF contract with one operation that resolves the RepositoryAccount of the active session from a
 * RepositoryClientSSOUserContext rather than an AbstractUserContext.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client
{
    [ServiceContract]
    public interface IRepositoryClientSSOService
    {
        [OperationContract]
        RepositoryAccount GetActiveSessionAccount(RepositoryClientSSOUserContext userContext);
    }
}
