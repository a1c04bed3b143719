/*
 * Two response formats with display labels: JSON as 0 and XML as 1.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestDeserializationFormat
    {
        [Description("JSON")]
        Json,
        [Description("XML")]
        Xml
    }
}
