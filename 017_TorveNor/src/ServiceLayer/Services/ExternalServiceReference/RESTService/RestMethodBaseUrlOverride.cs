/*
 * Three sources for a base URL, going by the labels: the flow, a static value or an OAuth token;
 * FromFlow is 0 and the default.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestMethodBaseUrlOverride
    {
        [Description("Get Base URL from Flow")]
        FromFlow,
        [Description("Specify Static Base URL")]
        Static,
        [Description("Get Base URL from OAuth Token")]
        FromToken
    }
}
