/*
 * Serves a stored document over HTTP as a download or an inline view, with an optional copy kept
 * on local disk. Invoke reads the document and session ids, either from one encrypted RequestInfo
 * query value or from plain query values plus cookie or claim data. It then fetches file info and
 * contents from DocumentService, and retries through the public-document calls when the session is
 * rejected. Requests that carry RequestInfo can be answered from a temp-folder cache whose entries
 * are checked against the Size and ChangeTimeStamp query values. Every failure ends the response
 * with status 500 and a short message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;

namespace JalroTia.Middlewares
{
    public class GetDocumentMiddleware
    {
        /// <summary>
        /// Query-string keys read from the request; the cache entry's companion file is named by
        /// appending TIME_INFO_EXTENSION to the document id.
        /// </summary>
        private const string DOCUMENT_ID = "documentId";
        private const string SESSION_ID = "sessionId";
        private const string REQUEST_INFO_ID = "RequestInfo";
        private const string INSTANCE_ID = "InstanceName";
        private const string SIZE_ID = "Size";
        private const string CHANGE_TIME_STAMP_ID = "ChangeTimeStamp";
        private const string FILE_NAME_ID = "FileName";
        private const string TIME_INFO_EXTENSION = ".TimeInfo";
        private const string ACTION_TYPE = "Action";

        private static Log log = new Log("GetDocument");
        private readonly RequestDelegate _next;
        /// <summary>
        /// Static, so it counts calls across all requests and instances, and it drives the periodic
        /// sweep in Cleanup.
        /// </summary>
        private static int cleanupCount = 0;

        public GetDocumentMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context,
            DocumentService documentService)
        {
            // The order matters here: file info is fetched before the cache check, so a service
            // error is logged and ends the request even when a cached copy exists.
            string sessionId = string.Empty;
            string documentId = string.Empty;
            if (!GetDocumentAndSessionIdFromRequest(context, out documentId, out sessionId))
            {
                context.Response.StatusCode = 500;
                await context.Response.WriteAsync("Invalid Parameters Specified. Document Id and Session Id must be specified.");
                return;
            }

            log.Debug("documentId = {0}", documentId);
            SessionUserContext userContext = new SessionUserContext()
            {
                SessionValue = sessionId,
            };

            log.Debug("getting document file info. DocumentId = '{0}'", documentId);
            FileInfoData fileData;
            try
            {
                fileData = GetFileInfo(documentId, userContext, documentService);
            }
            catch (Exception ex)
            {
                await LogErrorAndEndResponse(ex, context, documentId);
                return;
            }
            string docCachePath = null;

            // The cache is used only when RequestInfo is present, because only that path sets
            // docCachePath. A cache hit has already written the response, so the method returns at
            // once, even if fileData is null.
            if (!string.IsNullOrWhiteSpace(context.Request.Query[REQUEST_INFO_ID]) && TryGetFromCache(userContext, context, documentService, documentId, out docCachePath))
            {
                return;
            }
            if (fileData == null)
            {
                context.Response.StatusCode = 500;
                await context.Response.WriteAsync("Document not found.");
                return;
            }

            log.Debug("Getting data for document filename = {0}", fileData.FileName);
            FileData data;
            try
            {
                data = GetDocumentData(documentId, userContext, documentService);
            }
            catch (Exception ex)
            {
                await LogErrorAndEndResponse(ex, context, documentId, fileData.FileName);
                return;
            }

            if (data == null || data.Contents == null)
            {
                context.Response.StatusCode = 500;
                await context.Response.WriteAsync("Document has no data.");
                return;
            }
            // docCachePath stays null when there was no RequestInfo or when IsWithinCacheFolder
            // rejected the id, and in that case nothing is written to disk.
            if (!string.IsNullOrEmpty(docCachePath))
            {
                CacheDocument(documentId, docCachePath, fileData, data);
            }

            SetupResponse(userContext, context, documentService, fileData.FileName, documentId);
            // The whole byte array goes to the chunked download helper with offset 0 and a chunk
            // size of 50000.
            RalroRel.Helpers.Helpers.DownloadFileInChunks(context, data.Contents, 0, 50000);
        }

        /// <summary>
        /// RequestInfo takes priority over everything else. Without it, an authenticated user needs
        /// only documentId, and the session comes from the cookie or else from the "SessionId"
        /// claim. An anonymous caller must pass both documentId and sessionId. On failure both out
        /// values are null.
        /// </summary>
        private bool GetDocumentAndSessionIdFromRequest(HttpContext context, out string documentId, out string sessionId)
        {
            string requestInfo = context.Request.Query[REQUEST_INFO_ID];
            if (!string.IsNullOrWhiteSpace(requestInfo))
            {
                return GetDocumentAndSessionIdFromRequestInfo(requestInfo, out documentId, out sessionId);
            }
            string docId = (string)context.Request.Query[DOCUMENT_ID];
            string sesId = (string)context.Request.Query[SESSION_ID];
            if (context.User.Identity.IsAuthenticated && !string.IsNullOrWhiteSpace(docId))
            {
                string fromCookie = context.Request.Cookies["DecisionsSessionId"];
                if (string.IsNullOrEmpty(fromCookie))
                {
                    fromCookie = context.User.Claims.FirstOrDefault(t => t.Type == "SessionId")?.Value;
                }

                if (!string.IsNullOrWhiteSpace(fromCookie))
                {
                    sessionId = fromCookie;
                    documentId = docId;
                    return true;
                }
                else
                {
                    // The status is set here as well as by Invoke, and Invoke then writes the
                    // error message.
                    context.Response.StatusCode = 500;
                    sessionId = documentId = null;
                    return false;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(docId) && !string.IsNullOrWhiteSpace(sesId))
                {
                    documentId = docId;
                    sessionId = sesId;
                    return true;
                }
                else
                {
                    sessionId = documentId = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Decodes the value from Base64 and decrypts it with DES into "session|document". Any
        /// decode or decrypt exception makes the method return false with null ids.
        /// </summary>
        private bool GetDocumentAndSessionIdFromRequestInfo(string b4Base64, out string documentId, out string sessionId)
        {
            var eh = new EncryptionHelper(EncryptionScheme.Probabilistic);
            try
            {
                byte[] bytes = Convert.FromBase64String(b4Base64);
                var decrypted = eh.DefaultDecryptString(bytes, SymetricalCryptographyTypes.DES).Split('|');
                sessionId = decrypted[0];
                // There maybe a pipe within the document path.
                if (decrypted.Length != 2)
                {
                    var list = new List<string>(decrypted);
                    list.RemoveAt(0);
                    documentId = string.Join("|", list.ToArray());
                }
                else
                {
                    documentId = decrypted[1];
                }
                return true;

            }
            catch
            {
                documentId = sessionId = null;
                return false;
            }
        }

        /// <summary>
        /// Returns true only after it has written the whole response from the cache. On false,
        /// docCachePath is either the cache folder, so that Invoke stores the fetched document, or
        /// null when the id resolves outside that folder.
        /// </summary>
        private bool TryGetFromCache(SessionUserContext userContext, HttpContext context, DocumentService documentService, string documentId, out string docCachePath)
        {
            docCachePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DecisionsDocCache");
            if (!System.IO.Directory.Exists(docCachePath))
            {
                System.IO.Directory.CreateDirectory(docCachePath);
            }
            // Called on every cache lookup, so the sweep there happens once per 101 lookups and
            // not on a timer.
            Cleanup(docCachePath);
            if (!IsWithinCacheFolder(docCachePath, documentId))
            {
                docCachePath = null;
                return false;
            }
            // The entry is valid when the stored text equals the Size query value, parsed as a
            // long and turned back into a string, plus "-" and the ChangeTimeStamp value. Size
            // "002048" becomes "2048", so "2048-" followed by the timestamp must match exactly.
            if (System.IO.File.Exists(System.IO.Path.Combine(docCachePath, documentId)))
            {
                string docInfo = System.IO.File.ReadAllText(System.IO.Path.Combine(docCachePath, documentId + TIME_INFO_EXTENSION));
                var ts = context.Request.Query[CHANGE_TIME_STAMP_ID];
                if (docInfo == long.Parse(context.Request.Query[SIZE_ID]).ToString() + "-" + ts)
                {
                    SetupResponse(userContext, context, documentService, context.Request.Query[FILE_NAME_ID], documentId);
                    byte[] data = System.IO.File.ReadAllBytes(System.IO.Path.Combine(docCachePath, documentId)) ?? new byte[0];
                    RalroRel.Helpers.Helpers.DownloadFileInChunks(context, data, 0, 50000);
                    return true;
                }
                // A stale entry is moved aside, so the following CacheDocument call in Invoke
                // writes a fresh copy under the same name.
                CleanUpCurrentDoc(documentId, docCachePath);
            }
            return false;
        }

        /// <summary>
        /// Resolves both the data path and the info path and requires each to start with the cache
        /// root plus a trailing separator. For example, an id of "..\\x" resolves to the parent
        /// folder and is rejected. Any exception from path resolution also returns false.
        /// </summary>
        private static bool IsWithinCacheFolder(string docCachePath, string documentId)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(docCachePath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string docPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(docCachePath, documentId));
                string infoPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(docCachePath, documentId + TIME_INFO_EXTENSION));
                return docPath.StartsWith(root, StringComparison.Ordinal) && infoPath.StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Cleanup(string docCachePath)
        {
            // The counter resets to 0 when it passes 100, and only then are files ending in
            // ".todelete" removed.
            cleanupCount++;
            if (cleanupCount > 100)
            {
                cleanupCount = 0;
                var files = System.IO.Directory.GetFiles(docCachePath);
                foreach (var file in files)
                {
                    if (file.EndsWith(".todelete"))
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the entry's two files with a ".todelete" suffix instead of deleting them,
        /// leaving the removal to Cleanup. An older ".todelete" file is deleted first because
        /// File.Move throws when the destination already exists.
        /// </summary>
        private static void CleanUpCurrentDoc(string documentId, string docCachePath)
        {
            var timeInfo = System.IO.Path.Combine(docCachePath, documentId + TIME_INFO_EXTENSION);
            var newToDeleteTimeInfo = $"{timeInfo}.todelete";
            if (System.IO.File.Exists(newToDeleteTimeInfo))
            {
                System.IO.File.Delete(newToDeleteTimeInfo);
            }
            System.IO.File.Move(timeInfo, newToDeleteTimeInfo);

            var path = System.IO.Path.Combine(docCachePath, documentId);
            var newToDelPath = $"{path}.todelete";
            if (System.IO.File.Exists(newToDelPath))
            {
                System.IO.File.Delete(newToDelPath);
            }
            System.IO.File.Move(path, newToDelPath);
        }


        /// <summary>
        /// Tries the session-bound lookup first. Only when the exception is recognised as an
        /// invalid or expired session does it fall back to the public lookup, and every other
        /// exception is rethrown for Invoke to log.
        /// </summary>
        private FileInfoData GetFileInfo(string documentId, SessionUserContext userContext, DocumentService documentService)
        {
            try
            {
                return documentService.GetDocumentFileInfo(userContext, documentId);
            }
            catch (Exception ex)
            {
                if (IsInvalidUserException(ex))
                {
                    return documentService.GetPublicDocumentFileInfo(documentId);
                }
                else throw;
            }
        }
        /// <summary>
        /// Uses the same session-then-public fallback as GetFileInfo, applied to the document
        /// contents.
        /// </summary>
        private FileData GetDocumentData(string documentId, SessionUserContext userContext, DocumentService documentService)
        {
            try
            {
                return documentService.GetDocumentData(userContext, documentId);
            }
            catch (Exception ex)
            {
                if (IsInvalidUserException(ex))
                {
                    return documentService.GetPublicDocumentData(documentId);
                }
                else throw;
            }

        }
        /// <summary>
        /// By default the file is sent as an octet-stream attachment under the given file name.
        /// With Action=View it looks up the document's type by extension and, when a type is found,
        /// switches to that MIME type and an "inline" disposition, which drops the file name.
        /// </summary>
        private void SetupResponse(SessionUserContext userContext, HttpContext context, DocumentService documentService, string fileName, string documentId)
        {
            string mimetype = "application/octet-stream";
            var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
            contentDisposition.SetHttpFileName(fileName);
            string disposition = contentDisposition.ToString();

            if ((string)context.Request.Query[ACTION_TYPE] == "View")
            {
                var doc = documentService.GetDocument(userContext, documentId);
                DocumentType docType = documentService.GetDocumentTypeByExtension(userContext, doc.DocumentType);
                if (docType != null)
                {
                    mimetype = DocumentType.GetMimeType(docType.Extension);
                    disposition = "inline";
                }
            }

            // The response is cleared before headers are set, so any earlier content is discarded
            // first.
            context.Response.Clear();
            context.Response.ContentType = mimetype;
            context.Response.Headers["Content-Type"] = mimetype;
            context.Response.Headers["content-disposition"] = disposition;
        }

        /// <summary>
        /// Writes the contents and then an info file holding the length, "-" and the last write
        /// time formatted as ddMMyyyyHHmmss, which is the text that TryGetFromCache compares.
        /// </summary>
        private static void CacheDocument(string documentId, string docCachePath, FileInfoData fileInfo, FileData data)
        {
            if (!System.IO.Directory.Exists(docCachePath))
            {
                System.IO.Directory.CreateDirectory(docCachePath);
            }
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(docCachePath, documentId), data.Contents);
            System.IO.File.WriteAllText(System.IO.Path.Combine(docCachePath, documentId + TIME_INFO_EXTENSION), fileInfo.Length.ToString() + "-" + fileInfo.LastWriteTime.ToString("ddMMyyyyHHmmss"));
        }

        /// <summary>
        /// Recognises the session failure only by searching the exception message,
        /// case-insensitively, for either of two fixed texts.
        /// </summary>
        private bool IsInvalidUserException(Exception exception)
        {
            if ((exception != null && exception.Message.IndexOf("TorveNor.ServiceLayer.InvalidUserSessionException", StringComparison.InvariantCultureIgnoreCase) >= 0) || (exception != null && exception.Message.IndexOf("MustChangePassword:You must change your password", StringComparison.InvariantCultureIgnoreCase) >= 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The file name is added to the log entry only when Invoke already knows it, which is only
        /// during the data fetch. The client receives only a generic message.
        /// </summary>
        private async Task LogErrorAndEndResponse(Exception ex, HttpContext context, string documentId, string fileName = null)
        {
            string forFileName = fileName != null ? "filename = '" + fileName + "'" : "";
            log.Error(ex, "error getting data for document '" + documentId + "' " + forFileName);
            context.Response.StatusCode = 500;
            await context.Response.WriteAsync("error getting document data. See error log in server for more info.");
        }
    }

}
