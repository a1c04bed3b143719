namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    public interface IServiceLoader
    {
        /// <summary>
        /// Loads (or Unloads existing instances and then loads) the services.  Services are singletons so only one will be ran
        /// </summary>
        /// <param name="serviceName">This is a description that is displayed</param>
        /// <param name="serviceTypeName">Requires full name of the service type</param>
        /// <param name="serviceInterfaceTypeName">Requires full name of the service interface type which is used to resolve search the dependency injection</param>
        void Load(string serviceName, string serviceTypeName, string serviceInterfaceTypeName);
        /// <summary>
        /// Takes the same interface type full name that Load uses to resolve the service.
        /// </summary>
        void UnLoad(string serviceInterfaceTypeName);
    }
}
