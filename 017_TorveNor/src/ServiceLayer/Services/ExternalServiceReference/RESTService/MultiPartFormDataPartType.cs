/*
 * A multipart form data part is either a file or a value.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum MultiPartFormDataPartType
    {
        File,
        Value
    }
}
