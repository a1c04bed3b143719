/*
 * HTTP methods labelled with their verbs; Get is 0 and Patch is 4, while Custom is fixed at 99 for
 * a method specified separately.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestInputMethod2
    {
        [Description("GET")]
        Get,
        [Description("POST")]
        Post,
        [Description("PUT")]
        Put,
        [Description("DELETE")]
        Delete,
        [Description("PATCH")]
        Patch,
        [Description("Specify a different method")]
        Custom = 99
    }
}
