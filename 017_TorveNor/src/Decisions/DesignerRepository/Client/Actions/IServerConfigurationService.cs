using System.ServiceModel;
using TorveNor.ServiceLayer;

namespace Decisions.DesignerRepository.Client.Actions
{
    [ServiceContract()]
    internal interface IServerConfigurationService
    {
        /// <summary>
        /// Returns a key string built from an email address and instance name.
        /// </summary>
        [OperationContract]
        string CreateSecuredUserContextKey(string emailAddress, string instanceName);

        /// <summary>
        /// The names of the instances running for the user with this email address.
        /// </summary>
        [OperationContract]
        string[] GetRunningUserInstances(string userEmail);
    }
}
