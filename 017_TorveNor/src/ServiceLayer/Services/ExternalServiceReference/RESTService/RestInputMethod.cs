/*
 * Three HTTP methods: Get as 0, then Post and Put.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestInputMethod
    {
        Get,
        Post,
        Put
    }
}
