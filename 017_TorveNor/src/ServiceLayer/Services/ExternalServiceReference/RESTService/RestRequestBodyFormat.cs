/*
 * Four request body sources with display labels; the FromStatic label says that variables are
 * written in braces inside the static text.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestRequestBodyFormat
    {
        [Description("Get String from Flow")]
        FromFlowString,
        [Description("Get Binary Data from Flow")]
        Binary,
        [Description("Serialize from Data Type")]
        FromDataType,
        [Description("Specify Below (Use {} for variables)")]
        FromStatic
    }
}
