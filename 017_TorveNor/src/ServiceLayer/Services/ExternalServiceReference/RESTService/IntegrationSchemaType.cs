/*
 * Five schema kinds: XSD, JSON, raw XML, raw JSON and raw.
 */
namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum IntegrationSchemaType
    {
        Xsd,
        Json,
        RawXml,
        RawJson,
        Raw
    }
}
