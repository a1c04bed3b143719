using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.SSO
{
    /// <summary>
    /// Service contract to defining Single Sign-On service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface ISSOService
    {
        /// <summary>
        /// Get SSO handler type name
        /// </summary>
        [OperationContract]
        string GetSSOHandlerTypeName();
        /// <summary>
        /// Is SSO enabled
        /// </summary>
        [OperationContract]
        bool IsSSOEnabled();
    }
}
