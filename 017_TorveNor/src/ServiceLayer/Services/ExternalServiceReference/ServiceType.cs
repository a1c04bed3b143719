/*
 * Enumerates two service kinds, web service (0) and WCF service (1).
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public enum ServiceType
    {
        WebService = 0,
        WcfService = 1
    }
}
