/*
 * A WSDL is taken either from a URL or from a file.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public enum WsdlSourceType
    {
        Url,
        File
    }
}
