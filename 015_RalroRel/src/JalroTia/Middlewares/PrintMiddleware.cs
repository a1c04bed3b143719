/*
 * Serves a prepared report file from the Report folder under the base directory, chosen by a
 * folder id and a file extension given in the query. Invoke rejects folder ids containing '/' or
 * '.', checks that the resolved path stays under the report root, and takes the first file with
 * the requested extension. It then either forces a download, returns HTML that prints itself on
 * load, or sends a PDF or XLSX file as an attachment.
 */
using TorveNor.ServiceLayer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace JalroTia.Middlewares
{
    public class PrintMiddleware
    {
        private RequestDelegate _next;
        public PrintMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, IWebHostEnvironment env)
        {

            string reportType = (string)context.Request.Query["type"];
            string reportFolderID = (string)context.Request.Query["reportFolderID"];
            string printMode = (string)context.Request.Query["mode"];


            if (!string.IsNullOrEmpty(reportFolderID))
            {
                // Query values arrive already decoded, so decoding once more also rejects ids that
                // contain an encoded slash or dot such as %2F.
                if (WebUtility.UrlDecode(reportFolderID).Contains("/") || WebUtility.UrlDecode(reportFolderID).Contains("."))
                {
                    throw new Exception("Invalid Character Detected in Folder ID");
                }
            }


            string reportRoot = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Report");
            string printPath = Path.Combine(reportRoot, reportFolderID);
            // A second check on the fully resolved path, independent of which characters the id
            // contains.
            if (!IsWithinFolder(reportRoot, printPath))
            {
                throw new Exception("Invalid Character Detected in Folder ID");
            }
            // If the folder does not exist, printPath stays the combined path and the File.Exists
            // test below decides. If it exists but holds no matching file, printPath becomes null
            // and the reply is 'Print not found'.
            if (Directory.Exists(printPath))
            {
                // Only the first match is served; when several files share the extension, which
                // comes first depends on the file system.
                var reportFilePath = Directory.EnumerateFiles(printPath, String.Format("*.{0}", reportType)).FirstOrDefault();
                if (reportFilePath != null && IsWithinFolder(reportRoot, reportFilePath))
                {
                    printPath = reportFilePath;
                }
                else
                {
                    printPath = null;
                }
            }



            if (!string.IsNullOrEmpty(printPath) && System.IO.File.Exists(printPath))
            {
                string fileName = System.IO.Path.GetFileName(printPath);
                byte[] data = System.IO.File.ReadAllBytes(printPath);

                // Download mode is checked before the type, so in that mode any report type is
                // sent as application/octet-stream.
                if (!string.IsNullOrEmpty(printMode) && printMode.Equals("download", StringComparison.OrdinalIgnoreCase))
                {
                    await SetupDownloadResponse(context, fileName, "application/octet-stream", data);
                    return;
                }

                if (reportType == "html")
                {
                    // Only an exact '<body>' tag gets the onload print handler; a body tag with
                    // attributes or different casing is sent unchanged.
                    string html = System.IO.File.ReadAllText(printPath).Replace("<body>", "<body onload='window.print();'>");
                    await context.Response.WriteAsync(html);
                    return;
                }

                // These branches do not return, but the type can match only one of them. Any other
                // type without download mode writes nothing.
                if (reportType == "pdf")
                {
                    await SetupDownloadResponse(context, fileName, "application/pdf", data);
                }

                if (reportType == "xlsx")
                {
                    await SetupDownloadResponse(context, fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", data);
                }
            }
            else
            {
                await context.Response.WriteAsync("Print not found");
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, so '..' segments are resolved, and the comparison
        /// ignores case. The root is trimmed of trailing separators and one separator is added back
        /// to the prefix. So with root C:\app\Report, the path C:\app\Report\a.pdf passes but
        /// C:\app\ReportOld\a.pdf does not.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path);
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private async Task SetupDownloadResponse(HttpContext context, string fileName, string contentType, byte[] data)
        {
            // An empty file sends nothing. The file name is encoded for the content-disposition
            // header.
            if (data != null && data.Length != 0)
            {
                var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                contentDisposition.SetHttpFileName(fileName);
                // Clear removes any headers or buffered output set earlier, so the file response
                // starts with only the download headers.
                context.Response.Clear();
                context.Response.ContentType = contentType;
                context.Response.Headers["Content-Type"] = contentType;
                context.Response.Headers["content-disposition"] = contentDisposition.ToString();
                await context.Response.Body.WriteAsync(data, 0, data.Length);
            }
        }
    }
}
