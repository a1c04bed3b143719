/*
 * Serves the generated JavaScript client for a named service. The script is looked up first under
 * the server's default instance name and then under the current instance name. When the standard
 * script folder does not exist, a backup folder is tried for each instance. A script that is found
 * is returned with public caching for seven days; otherwise the result is 404.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security.ServerConfiguration;

namespace ZalvoVia.Mvc.Host.Controllers
{
    /// <summary>
    /// Requires authentication for the controller as a whole; Script opts out with AllowAnonymous.
    /// </summary>
    [Authorize]
    public class ApiController : Controller
    {
        public const string JsMimeType = "text/javascript";
        public const string JsApiSerivceScriptRelativeFolder = @"~\Scripts\Lib\Decisions";
        private Lazy<string> _jsApiSerivceScriptFolder;
        public string JsApiSerivceScriptFolder {
            get
            {
                return _jsApiSerivceScriptFolder.Value;
            }
        }

        public ApiController()
        {
            // Server is not available while the controller is being constructed, so the folder is
            // mapped on first access. The true flag lets concurrent first reads share one result.
            _jsApiSerivceScriptFolder = new Lazy<string>(() => Server.MapPath(JsApiSerivceScriptRelativeFolder), true);
        }

        [AllowAnonymous]
        public ActionResult Script(string serviceName)
        {
            // The default instance wins when both instances have the script; the current instance
            // is only tried when the default has none.
            string scriptFilePath = GetScriptFile(serviceName, ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName);
            if (!System.IO.File.Exists(scriptFilePath))
            {
                scriptFilePath = GetScriptFile(serviceName, ServiceClientsAspNetHelper.GetCurrentInstanceName());
                if (!System.IO.File.Exists(scriptFilePath))
                    return new HttpNotFoundResult();
            }
            Response.Cache.SetCacheability(HttpCacheability.Public);
            // TimeSpan(7,0,0,0) is seven days.
            Response.Cache.SetMaxAge(new TimeSpan(7,0,0,0));
            return File(scriptFilePath, JsMimeType);
        }

        private string GetScriptFile(string serviceName, string instanceName)
        {
            // Keeps only the last path segment of the requested name, so "a/b" becomes "b", and
            // the lookup stays inside the instance folder.
            serviceName = Path.GetFileName(serviceName);
            var result = Path.Combine(JsApiSerivceScriptFolder, instanceName, string.Format("{0}.js", serviceName));
            // The backup path is used only when the whole standard folder is missing. If the
            // backup has no file, the standard path is returned, and Script's existence check then
            // yields 404.
            if (!Directory.Exists(JsApiSerivceScriptFolder))
            {
                // special case, if api files aren't part of distributed client, get them from backup directory instead
                String scriptBase = Server.MapPath("~/../scripts");
                scriptBase = Path.Combine(scriptBase, instanceName);
                if (Directory.Exists(scriptBase))
                {
                    String temp = Path.Combine(scriptBase, string.Format("{0}.js", serviceName));


                    if (System.IO.File.Exists(temp))
                    {
                        result = temp;
                    }
                }

            }
            return result;
        }
    }
}
