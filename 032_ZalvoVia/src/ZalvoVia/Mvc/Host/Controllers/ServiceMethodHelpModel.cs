/*
 * View models for the service-help pages: SelectMethodOptionModel holds the options the user
 * posts, and ServiceMethodHelpModel adds what the controller looks up for display.
 */
using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public class ServiceMethodHelpModel : SelectMethodOptionModel
    {
        public ServiceMethodInfo ServiceMethodInfo { get; set; }
        /// <summary>
        /// Pairs of each named session's Id and EntityName.
        /// </summary>
        public System.Collections.Generic.KeyValuePair<string, string>[] NamedSessions { get; set; }
        public string WsdlUrl { get; set; }
        public string ThemeFilePath { get; set; }
    }

    public class SelectMethodOptionModel
    {
        public string ServiceName { get; set; }
        public string MethodName { get; set; }
        public string ServiceType { get; set; }
        public Models.Credential Credential { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string SessionValue { get; set; }
        public string RestServiceType { get; set; }
        /// <summary>
        /// The controller sets this to the URL-encoded authentication id, but only when Credential
        /// is AuthId.
        /// </summary>
        public string AuthID { get; set; }
        public bool PostAuthInUrl { get; set; }
        /// <summary>
        /// ShowServiceMethodOptions replaces an empty value with "JSON".
        /// </summary>
        public string OutputType { get; set; }

    }
}
