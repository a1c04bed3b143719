/*
 * Five body content kinds; Xml is 0, and RawJson and RawXml come last.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestContentType
    {
        Xml,
        Json,
        Raw,
        RawJson,
        RawXml
    }
}
