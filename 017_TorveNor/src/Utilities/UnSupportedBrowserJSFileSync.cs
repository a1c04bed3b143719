/*
 * Keeps a local copy of an unsupported-browser script in the web host's js folder up to date.
 * Initialize queues the job five minutes after startup. Each Run downloads the script, writes it
 * over the local copy when the response looks valid, and queues itself again one day later.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace TorveNor.Utilities
{
    public class UnSupportedBrowserJSFileSync : IThreadJob, IInitializable
    {
        #region IThreadJob Members

        public string Id
        {
            get
            {
                return "Unsupported Browser File Sync";
            }
        }
      
        public void Run()
        {
            string jsFileContent = string.Empty;
            // Every failure, including network and file write errors, is swallowed here or in the
            // inner catch, and the re-queue after the try still runs.
            try
            {
                string unSupportedBrowserJSURL = "https://releases.vendor.example/internalproductsupport/unsupportedBrowser_3.5.js";

                var request = (HttpWebRequest)WebRequest.Create(unSupportedBrowserJSURL);

                request.Method = "GET";

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var httpStatus = response.StatusCode;

                    using (var readStream = new StreamReader(response.GetResponseStream()))
                    {
                        jsFileContent = readStream.ReadToEnd();
                    }

                    // GetResponse throws a WebException for error statuses, so reaching this point
                    // usually means success. An empty body is still ignored.
                    if (httpStatus == HttpStatusCode.OK && !string.IsNullOrEmpty(jsFileContent))
                    {
                        try
                        {
                            // Content counts as valid only if it contains the marker text
                            // UnSupportedBrowserJSFileSync.cs. Anything else is logged and
                            // dropped.
                            if (jsFileContent.Contains("UnSupportedBrowserJSFileSync.cs"))
                            {
                                string webHostPath = WebHostLocator.GetWebHostLocalPath();

                                // The ../js/ segment is relative to the web host path, so the file
                                // lands in a js folder beside it.
                                string webHostDirectory = Path.Combine(webHostPath, "../js/");

                                string filePath = Path.Combine(webHostDirectory, "unsupportedBrowser_3.5.js");

                                // Deleting first makes AppendAllText write a fresh file instead of
                                // adding to the old content.
                                if (File.Exists(filePath))
                                {
                                    File.Delete(filePath);
                                }

                                File.AppendAllText(filePath, jsFileContent);
                            }
                            else
                            {
                                new Log(this.GetType()).LogDebug(this, string.Format("This is not a valid unSupportedBrowser.js file, Received URL:{0}", response.ResponseUri));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            //Keep check for the latest js file in Every one day
            ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this);
        }
        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            //Run after 5 Mins service start.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(5), this);
        }

        #endregion
    }
}
