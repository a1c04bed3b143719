/*
 * Authentication modes labelled for display; None is 0, and the Windows label warns that it
 * requires advanced setup.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public enum RestServiceAuthType
    {
        [Description("No Authentication")]
        None,
        [Description("Use Basic Authentication")]
        Basic,
        [Description("Use Windows Auth (Requires Advanced Setup)")]
        Windows,
        [Description("Use OAuth")]
        OAuth
    }
}
