/*
 * Two data models for choosing and describing a service method. SelectMethodOptionModel names the
 * service and method, their types and the output type, and carries credential inputs such as user
 * id, password, session value and auth id. ServiceMethodHelpModel inherits all of that and adds
 * the method information, named sessions, WSDL URL, theme file path and whether GET may be used.
 */
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;

namespace RalroRel.Models
{
    public class SelectMethodOptionModel
    {
        public string ServiceName { get; set; }
        public string MethodName { get; set; }
        public string ServiceType { get; set; }
        public Credential Credential { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string SessionValue { get; set; }
        public string RestServiceType { get; set; }
        public string AuthID { get; set; }
        public bool PostAuthInUrl { get; set; }
        public string OutputType { get; set; }
    }
    public class ServiceMethodHelpModel : SelectMethodOptionModel
    {
        public ServiceMethodInfo ServiceMethodInfo { get; set; }
        public NamedSession[] NamedSessions { get; set; }
        public string WsdlUrl { get; set; }
        public string ThemeFilePath { get; set; }
        public bool CanUseGet { get; set; }

    }
}
