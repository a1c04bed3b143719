/*
 * Streams a stored file as an attachment, found by the fileReferenceId query value through the
 * per-request FileReferenceService that ASP.NET Core injects into Invoke. It sets the ETag,
 * Content-Disposition, length and content-type headers and can resume from a start offset read
 * from the Range header. The body is handed to Helpers.DownloadFileInChunks with a chunk size of
 * 50000. The pipeline ends here, because the next delegate is never called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace RalroRel.Middlewares
{
    public class LargeFileHandlerMiddleware
    {
        private readonly RequestDelegate _next;

        public LargeFileHandlerMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, FileReferenceService fileReferenceService)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string fileRefrenceId = context.Request.Query["fileReferenceId"];
                // Without an id, a plain-text message is written with the default status and the
                // request ends; a null file result also ends the request, with an empty response.
                if (string.IsNullOrEmpty(fileRefrenceId))
                {
                    await context.Response.WriteAsync("FileRefrenceId is missing");
                    return;
                }
                AbstractUserContext abstractUserContext = new SystemUserContext();
                var file = fileReferenceService.GetFile(abstractUserContext, fileRefrenceId);
                if (file != null)
                {
                    string lastModifiedDate = file.FileDateTime.ToString("r");
                    // The ETag joins the URL-encoded file name with the RFC 1123 form of the file
                    // time, so it changes when either one changes.
                    string etag = WebUtility.UrlEncode(file.FileName) + lastModifiedDate;
                    int startingPosition = 0;
                    string rangeHeader = request.Headers["Range"].ToString();
                    if (!string.IsNullOrEmpty(rangeHeader))
                    {
                        // Only the start offset is read: "bytes=100-" splits into "bytes", "100"
                        // and an empty string, giving 100; a non-numeric value throws and is
                        // handled by the catch below.
                        startingPosition = Convert.ToInt32(rangeHeader.Split('=', '-')[1]);
                    }
                    response.Clear();


                    var bodyControlFeature = context.Features.Get<IHttpResponseBodyFeature>();
                    if (bodyControlFeature != null)
                    {
                        // With buffering off, each chunk goes to the client as it is written
                        // instead of being held in memory.
                        bodyControlFeature.DisableBuffering();
                    }

                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("Accept-Ranges", "bytes");
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("ETag", string.Format("\"{0}\"", etag));
                    var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                    contentDisposition.SetHttpFileName(file.FileName);
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("Content-Disposition", contentDisposition.ToString());
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("Content-Length", (file.Size - startingPosition).ToString());
                    ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("Connection", "Keep-Alive");
                    // A start of 0, including "bytes=0-", keeps status 200 with no Content-Range;
                    // with Size 1000 and start 100 the reply is 206, with Content-Length 900 and
                    // "bytes 100-999/1000".
                    if (startingPosition != 0)
                    {
                        response.StatusCode = StatusCodes.Status206PartialContent;
                        ((IDictionary<string, Microsoft.Extensions.Primitives.StringValues>)response.Headers).Add("Content-Range", string.Format("bytes {0}-{1}/{2}", startingPosition,
                            file.Size - 1,
                            file.Size));
                    }
                    string extension = Path.GetExtension(file.FileName);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        // The leading dot is dropped, so ".pdf" is looked up as "pdf"; an unknown
                        // extension leaves ContentType unset.
                        string resourceExtension = extension.Substring(1);
                        if (MimeTypesHolder.MimeTypes.ContainsKey(resourceExtension))
                        {
                            response.ContentType = MimeTypesHolder.MimeTypes[resourceExtension];
                        }
                    }
                    Helpers.Helpers.DownloadFileInChunks(context, file, file.Size - startingPosition, startingPosition, 50000);
                }

            }
            catch (Exception e)
            {

                // Once headers or body have been sent the status can no longer change, so in that
                // case the error is dropped without writing anything.
                if (!context.Response.HasStarted)
                {
                    context.Response.Clear();
                    context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                    await context.Response.WriteAsync(e.Message);
                }
            }

        }
    }
}
