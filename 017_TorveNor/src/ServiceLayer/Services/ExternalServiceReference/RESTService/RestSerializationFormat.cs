/*
 * Request serialization formats: JSON as 0, then XML, then form URL encoded as 2.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestSerializationFormat
    {
        [Description("JSON")]
        Json,
        [Description("XML")]
        Xml,
        [Description("Form URL Encoded")]
        FormUrlEncoded
    }
}
