/*
 * Stores uploaded file streams under the site's ~/upload folder and decodes files sent inline as
 * base64 text. Upload names each stored file from the file name and the action id. GetUploadedFile
 * returns only a file passed in its base64 argument. Until a sweep completes without error, each
 * GetUploadedFile call with a non-empty action id first deletes upload files at least one day old.
 */
using TorveNor.Data.DataTypes;
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace ZalvoVia.Mvc.Host.Utilities
{
    static class ActionUploadFileHelper
    {
        /// <summary>
        /// Static, so one completed sweep covers the whole process; it stays false when a sweep
        /// fails, and the next call tries again.
        /// </summary>
        static bool isUploadCleaned = false;
        private static string uploadPath;

        internal static FileData GetUploadedFile(string actionUniqueId, string base64EncodedFile = null)
        {
            if (string.IsNullOrEmpty(actionUniqueId))
                return null;

            if (!isUploadCleaned)
                SweepUploadFolder();

            FileData fileData = null;
            if (!string.IsNullOrEmpty(base64EncodedFile))
            {
                fileData = new FileData();
                // Expected form is "name,base64": part 0 is the file name and part 1 the contents.
                // A name containing a comma shifts the parts, and input without any comma throws
                // on parts[1].
                string[] parts = base64EncodedFile.Split(new char[] { ',' });
                fileData.FileName = parts[0];
                fileData.Contents = Convert.FromBase64String(parts[1]);
            }

            return fileData;
        }

        internal static void Upload(string actionUniqueId, string fileName, Stream stream)
        {
            // Copy file
            using (var fileStream = File.Create(ConstructFilePath(actionUniqueId, fileName)))
            {
                stream.CopyTo(fileStream);
            }

            // The caller's stream is closed here after copying, so the caller must not use it
            // afterwards.
            stream.Close();
        }

        private static string ConstructFilePath(string actionUniqueId, string fileName)
        {
            // replace all invalid file name chars
            actionUniqueId = Path.GetInvalidFileNameChars().Aggregate(actionUniqueId, (current, c) => current.Replace(c.ToString(), ""));
            if (fileName != null)
                fileName = Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), ""));
            // Example: file "a.txt" with id "x/y" becomes "a.txt_xy" on Windows, where "/" is an
            // invalid name character; a null file name gives "_xy".
            return Path.Combine(UploadFolderPath, string.Format("{0}_{1}", fileName, actionUniqueId));
        }

        private static string UploadFolderPath
        {
            get
            {
                // Both branches map ~/upload again and create the folder if it is missing, so
                // every read needs a current HttpContext and recreates a deleted folder.
                if (string.IsNullOrEmpty(uploadPath))
                {
                    uploadPath = HttpContext.Current.Server.MapPath("~/upload");
                    if (!Directory.Exists(uploadPath))
                    {
                        Directory.CreateDirectory(uploadPath);
                    }
                }
               else
                {
                    uploadPath = HttpContext.Current.Server.MapPath("~/upload");
                    if (!Directory.Exists(uploadPath))
                    {
                        Directory.CreateDirectory(uploadPath);
                    }
                }
               return uploadPath;
            }
            set
            {
                uploadPath = HttpContext.Current.Server.MapPath("~/upload");
                if (!Directory.Exists(uploadPath))
                {
                    Directory.CreateDirectory(uploadPath);
                }
            }
        }

        private static void SweepUploadFolder()
        {
            try
            {
                // clean up the upload folder of uploaded files that have reached a pre-specified timeout
                foreach (var file in Directory.GetFiles(UploadFolderPath))
                {
                    var fi = new FileInfo(file);
                    var dateSpan = DateTime.UtcNow - fi.LastWriteTimeUtc;
                    // TimeSpan.Days counts whole days, so a file last written 30 hours ago is
                    // deleted while one written 23 hours ago stays.
                    if (dateSpan.Days >= 1)
                    {
                        // one day timeout on upload
                        fi.Delete();
                    }
                }

                // Reached only when every file was checked without an exception; any error skips
                // this line and is swallowed by the catch.
                isUploadCleaned = true;
            }
            catch
            {
                // some error in sweep or delete or whatever, we don't care.
            }
        }
    }
}
