using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// Activation service used to host servics on demand
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IActivationService
    {
        /// <summary>
        /// Check to see if service is hosted.
        /// </summary>
        /// <param name="serviceName">service name</param>
        [OperationContract]
        HostStatus HostService(string serviceName);

        /// <summary>
        /// Return list of locally hosted services.
        /// </summary>
        [OperationContract]
        string[] GetHostedServices();

        /// <summary>
        /// Return list of all services.
        /// </summary>
        [OperationContract]
        string[] GetAllServices();

        /// <summary>
        /// See if this activation service has flipped to "started" yet.
        /// </summary>
        [OperationContract]
        bool IsStarted();

        /// <summary>
        /// Start this service manually in the case that this one has onstartup set to false.
        /// </summary>
        [OperationContract]
        void Start();
    }

    /// <summary>
    /// Status of host
    /// </summary>
    public enum HostStatus
    {
        /// <summary>
        /// Starting
        /// </summary>
        Starting,
        /// <summary>
        /// Started
        /// </summary>
        Started,
        /// <summary>
        /// Instance is starting
        /// </summary>
        StartingInstance,
        /// <summary>
        /// Invalid service
        /// </summary>
        InvalidService
    }
}
