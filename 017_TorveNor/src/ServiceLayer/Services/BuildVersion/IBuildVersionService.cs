using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.BuildVersion
{
    /// <summary>
    /// The service for getting the build version of the Framework.
    /// </summary>
    [ServiceContract]
    public interface IBuildVersionService : IAuthenticatedService
    {
        /// <summary>
        /// Returns the build version. Like the other operations here, it takes the caller's user
        /// context.
        /// </summary>
        [OperationContract()]
        BuildVersion GetBuildVersion(AbstractUserContext user);
    }    
}
