/*
 * Serves per-instance JavaScript files over HTTP by mapping a service name to a .js file under the
 * instance's scripts folder. Script reads the default instance name from settings and
 * GetScriptFile builds the candidate path. IsInsideFolder rejects any name that resolves outside
 * the instance folder. When the primary scripts directory is absent, GetScriptFile looks in a
 * "scripts" folder under the web root instead.
 */
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using TorveNor.ServiceLayer;

namespace RalroRel.Controllers
{
    [Authorize]
    public class ApiController : Controller
    {
        public const string JsMimeType = "text/javascript";

        /// <summary>
        /// Relative folder appended to the web root to form the primary scripts location.
        /// </summary>
        public const string JsApiSerivceScriptRelativeFolder = "\\Scripts\\Lib\\Decisions";
        private readonly IWebHostEnvironment hostingEnvironment;
        public string JsApiSerivceScriptFolder => _jsApiSerivceScriptFolder.Value;

        /// <summary>
        /// Built on first use from the web root; the true flag makes the Lazy initialization
        /// thread-safe.
        /// </summary>
        private System.Lazy<string> _jsApiSerivceScriptFolder;

        public ApiController(IWebHostEnvironment env)
        {
            hostingEnvironment = env;

            _jsApiSerivceScriptFolder = new System.Lazy<string>(
                () => env.WebRootPath + JsApiSerivceScriptRelativeFolder, true);
        }

        /// <summary>
        /// Overrides the class-level Authorize, so the scripts can be loaded without signing in.
        /// </summary>
        [AllowAnonymous]
        public ActionResult Script(string serviceName)
        {
            var instanceName = Settings.GetSettings().DefaultInstanceName;
            var filePath = GetScriptFile(serviceName, instanceName);

            // File.Exists returns false for a null path, so a name rejected by IsInsideFolder also
            // takes this branch.
            if (!System.IO.File.Exists(filePath))
            {
                filePath = GetScriptFile(serviceName, instanceName);
                if (!System.IO.File.Exists(filePath))
                {
                    return null;
                }
            }
            // PhysicalFile sends the file from disk with the JavaScript content type.
            return PhysicalFile(filePath, JsMimeType);
        }

        private string GetScriptFile(string serviceName, string instanceName)
        {
            // Path.Combine discards its first argument when the second is rooted; trimming leading
            // slashes and backslashes stops a folder that starts with one from being treated as
            // rooted on that account alone.
            var scriptsPath = Path.Combine(BaseDirectoryConstant.ContentRootDirectory, JsApiSerivceScriptFolder.TrimStart('/', '\\'));
            var instanceScriptsPath = Path.Combine(scriptsPath, instanceName);
            var filePath = Path.Combine(instanceScriptsPath, serviceName + ".js");
            // A service name such as "../other" resolves outside the instance folder, so the path
            // is cleared to null.
            if (!IsInsideFolder(instanceScriptsPath, filePath))
            {
                filePath = null;
            }

            // The fallback replaces filePath only when the candidate both stays inside its folder
            // and exists; otherwise the earlier value, possibly null, is returned.
            if (!Directory.Exists(scriptsPath))
            {
                var path = hostingEnvironment.WebRootPath + "/scripts";
                path = Path.Combine(path, instanceName);
                if (Directory.Exists(path))
                {
                    var file = Path.Combine(path, $"{serviceName}.js");
                    if (IsInsideFolder(path, file) && System.IO.File.Exists(file))
                    {
                        filePath = file;
                    }
                }
            }
            return filePath;
        }

        private static bool IsInsideFolder(string folder, string file)
        {
            // The trailing separator stops "/a/b" from matching "/a/bc/x.js", which a plain prefix
            // test would accept; the comparison is ordinal and so case-sensitive.
            var folderPath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(folderPath, System.StringComparison.Ordinal);
        }
    }
}
