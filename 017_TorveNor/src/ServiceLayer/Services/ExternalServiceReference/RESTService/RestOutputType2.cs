/*
 * Output choices ordered differently from RestOutputType: RawValue is 0 here, and None comes last.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestOutputType2
    {
        [Description("Raw Value")]
        RawValue,
        [Description("Select Data Type")]
        SelectType,
        Binary,
        None
    }
}
