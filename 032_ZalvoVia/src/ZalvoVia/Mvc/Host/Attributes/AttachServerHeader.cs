/*
 * Action filter that, after each action, adds X-PlatformServerID and X-ClusteringMode response
 * headers taken from the server configuration, which is read without license validation or
 * notifications.
 */
using TorveNor.ServiceLayer.Utilities;
using System.Web;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Attributes
{
    public class AttachServerHeader : ActionFilterAttribute
	{
	
		public override void OnActionExecuted(ActionExecutedContext filterContext)
		{
            // The configuration is read again for each header; when it is null, no headers are
            // added.
            if ( ZalvoVia.Security.ServerConfiguration.ServerConfigurationClient.GetServerConfiguration(validateLicense: false, sendNotifications:false) != null)
            {
                filterContext.HttpContext.Response.Headers["X-PlatformServerID"] = ZalvoVia.Security.ServerConfiguration.ServerConfigurationClient.GetServerConfiguration(validateLicense: false, sendNotifications: false).PlatformServerId;
                // The bool is written as "True" or "False".
                filterContext.HttpContext.Response.Headers["X-ClusteringMode"] = ZalvoVia.Security.ServerConfiguration.ServerConfigurationClient.GetServerConfiguration(validateLicense: false, sendNotifications: false).IsClusteringModeOn.ToString();
            }
		}
    }
}
