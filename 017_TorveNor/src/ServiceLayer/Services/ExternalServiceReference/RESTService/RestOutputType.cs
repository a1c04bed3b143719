/*
 * Four output kinds; None is 0 and therefore the default.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestOutputType
    {
        None,
        JSON,
        XML,
        Binary
    }
}
