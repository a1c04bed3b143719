namespace TorveNor.ServiceLayer.Services
{
    /// <summary>
    /// The XML namespaces the platform's service contracts and their data contracts are published
    /// under, shared by the services and their clients.
    /// </summary>
    public static class ServiceLayerServicesCommon
    {
        public const string DecisionsNamespace = "http://schemas.decisions.com/2010/services";

        public const string DecisionsContractNamespace = "http://schemas.decisions.com/2010/contracts";
    }
}
