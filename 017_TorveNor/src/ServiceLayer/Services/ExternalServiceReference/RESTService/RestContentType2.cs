/*
 * Content types with display labels; Unspecified is 0 and the default, and Custom is pinned at 99,
 * so adding members before it does not shift its value.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestContentType2
    {
        Unspecified,
        [Description("JSON")]
        Json,
        [Description("XML")]
        Xml,
        [Description("Form URL Encoded")]
        FormUrlEncoded,
        [Description("Multipart Form Data")]
        MultipartFormData,
        [Description("Specify a different content type")]
        Custom = 99
    }
}
