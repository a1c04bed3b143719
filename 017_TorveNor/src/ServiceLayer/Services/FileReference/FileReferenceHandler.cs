/*
 * Runs the disk side of file uploads and lookups. StartUpload or StartPersistentUpload creates an
 * empty file, named from an id and the file name with a ".tmp" suffix. UploadChunk then appends
 * bytes to it, found again by id. FinishUpload strips the last extension to mark it complete.
 * GetFileState reads that suffix back as Uploading or Exists. GetData reads a byte range, and
 * DeleteFile removes the file, its ".info" sidecar and the matching FileReferenceEntity row.
 * Stored names follow "<id>_<name>", which SearchDirectoryByName splits back apart at the first
 * underscore.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using System.Diagnostics;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    public class FileReferenceHandler : IFileReferenceHandler
    {
        private static readonly Log Log = new Log("FileReferenceHandler");

        public FileReference StartUpload(string fileName, int size, DateTime fileDateTime, bool isFixedFileName)
        {
            LogConstants.FILE_MAINTENANCE.Debug("Starting upload for " + fileName);
            VerifyFileExtension(fileName);
            string id;

            // A fixed name must be a bare file name. Anything with a directory part, such as
            // "sub/report.pdf", is rejected.
            if (isFixedFileName && !string.Equals(Path.GetFileName(fileName), fileName, StringComparison.Ordinal))
                throw new BusinessRuleException("'" + fileName + "' is not a valid file name");

            if (isFixedFileName && fileName.Contains('_'))
            {
                LogConstants.FILE_MAINTENANCE.Debug("Using Fixed File Name with ID");
                // The text before the first underscore becomes the id and the rest becomes the
                // name. For example, "abc_report.pdf" gives id "abc" and name "report.pdf".
                id = fileName.Substring(0, fileName.IndexOf('_'));
                fileName = fileName.Substring(fileName.IndexOf("_") + 1); //This is to remove the id_portion when we fetch the filename-so that it matches the actual filename
            }
            // if we want to take the name the user uploaded
            else if (isFixedFileName)
            {
                LogConstants.FILE_MAINTENANCE.Debug("Using Fixed File Name");
                // With no underscore, the whole name serves as the id.
                id = fileName;
            }
            else
            {
                // create an id
                id = Guid.NewGuid().ToString();
                LogConstants.FILE_MAINTENANCE.Debug("Generated new GUID: " + id + " for File ID");
            }
            FileReference fileReference = new FileReference()
            {
                FileDateTime = fileDateTime,
                FileName = fileName,
                Id = id,
                Size = size
            };

            string finalFileName;
            // Path.GetFileName strips any directory part from the user's name. For example, a GUID
            // g and "C:\\x\\a.txt" give "g_a.txt.tmp".
            if (!isFixedFileName)
                finalFileName = GetUniqueFileName(id, fileName, false) ?? "";
            else
                finalFileName = id + "_" + fileName + ".tmp";

            LogConstants.FILE_MAINTENANCE.Debug("Using " + finalFileName + " as Final File Name");
            // An empty file is created now, so later chunks can be appended to it. The ".tmp"
            // suffix marks the upload as unfinished until FinishUpload.
            FileReferenceService.Instance.WriteTempFile(UserContextHolder.GetCurrent(), finalFileName, fileDateTime, new byte[] { }, false);

            return fileReference;
        }
        /// <summary>
        /// The id is always a new GUID, and the empty file is written through WritePersistentFile
        /// rather than as a temp file. FinishUpload(id, true) completes it without writing an info
        /// file.
        /// </summary>
        public FileReference StartPersistentUpload(string fileName, int size, DateTime fileDateTime)
        {
            LogConstants.FILE_MAINTENANCE.Debug("Starting upload for " + fileName);
            VerifyFileExtension(fileName);

            // create an id
            string id = Guid.NewGuid().ToString();
            LogConstants.FILE_MAINTENANCE.Debug("Generated new GUID: " + id + " for File ID");

            FileReference fileReference = new FileReference()
            {
                FileDateTime = fileDateTime,
                FileName = fileName,
                Id = id,
                Size = size
            };

            string finalFileName = GetUniqueFileName(id, fileName, false) ?? "";


            LogConstants.FILE_MAINTENANCE.Debug("Using " + finalFileName + " as Final File Name");

            FileReferenceService.Instance.WritePersistentFile(UserContextHolder.GetCurrent(), finalFileName, new byte[] { });


            return fileReference;
        }

        public void UploadChunk(string id, byte[] chunk)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            // search for the directory
            var fileDataWithPath = FileReferenceService.Instance.GetFileDataWithPath(UserContextHolder.GetCurrent(), id);

            string fileName = fileDataWithPath.FileName;
            var tempExtension = "tmp";
            // For a temp file the ".tmp" suffix is removed, so the real extension is checked. For
            // example, "g_report.pdf.tmp" becomes "g_report.pdf", and "pdf" is checked.
            if (fileDataWithPath.FileType.Equals(tempExtension, StringComparison.OrdinalIgnoreCase))
            {
                var sepIndex = fileName.LastIndexOf("." + tempExtension, StringComparison.Ordinal);
                fileName = fileName.Remove(sepIndex, tempExtension.Length + 1);
            }

            VerifyFileExtension(fileName);

            var foundFile = SearchDirectoryById(id);
            if (!string.IsNullOrEmpty(foundFile))
            {
                int timesTriedToWrite = 0;
                var written = false;
                // An IOException is retried, up to 10 failed attempts in a row, with no delay
                // between them. After the tenth failure an exception is thrown and the chunk is
                // not written. Any other exception aborts at once.
                do
                {
                    try
                    {
                        // append the data
                        using (Stream fileStream = new FileStream(foundFile, FileMode.Append, FileAccess.Write, FileShare.Read))
                        {
                            using (BinaryWriter fs = new BinaryWriter(fileStream))
                            {
                                fs.Write(chunk);
                                written = true;
                            }
                        }
                    }
                    catch (IOException ioe)
                    {
                        // Probably an anti virus issue.
                        Log.Warn(ioe, "Error uploading chunk due to file exception, possibly open handle from ANTI VIRUS.");
                        timesTriedToWrite++;
                        if (timesTriedToWrite >= 10)
                            throw new LoggedException("Error uploading chunk", ioe);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("Error uploading chunk", e);
                    }
                    
                } while (!written);
            }
            else
            {
                throw new FileNotFoundException("File with id " + id + " not found");
            }
        }

        /// <summary>
        /// Dots are removed on both sides and the comparison ignores case. For example, a setting
        /// of ".EXE" blocks "setup.exe". A null or empty setting allows every extension, and a name
        /// without an extension is compared as "".
        /// </summary>
        private void VerifyFileExtension(string fileName)
        {
            var unAllowedExtensions = PortalSettingsService.GetInternalPortalSettings().ExtensionsNotAllowed;
            var fileExtension = Path.GetExtension(fileName)?.Replace(".", "");
            if (unAllowedExtensions != null && unAllowedExtensions.Length > 0)
            {
                unAllowedExtensions = unAllowedExtensions.Select(e => e.Replace(".", "")).ToArray();
                var match = Array.FindIndex(unAllowedExtensions, t => t.Equals(fileExtension, 
                    StringComparison.InvariantCultureIgnoreCase));
                if (match >= 0)
                    throw new BusinessRuleException("'" + fileExtension + "' is not a valid extension");
            }
        }

        public void FinishUpload(string id)
        {
            FinishUpload(id, false);
        }

        public void FinishUpload(string id, bool isPersistent)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            string oldFilePath = SearchDirectoryById(id);
            if (!string.IsNullOrEmpty(oldFilePath))
            {
                // Only the last extension is dropped. For example, "g_report.pdf.tmp" becomes
                // "g_report.pdf".
                string newFilePath = Path.Combine(Path.GetDirectoryName(oldFilePath), Path.GetFileNameWithoutExtension(oldFilePath));

                try
                {
                    // moving the old file name to the new filename ie remove the .tmp
                    File.Move(oldFilePath, newFilePath);

                    if (!isPersistent)
                    {
                        // Non-persistent uploads get an info file holding the current time and a
                        // time one day later.
                        FileReferenceService.WriteFileInfo(newFilePath, null, null, DateUtilities.FastNow(), DateUtilities.FastNow().AddDays(1), null, true);
                    }
                }
                catch (Exception e)
                {
                    throw new LoggedException("Error finishing upload", e);
                }
            }
            else
            {
                throw new FileNotFoundException("File with id " + id + " not found");
            }
        }

        public FileData GetData(FileReference fileReference, int offset, int chunkSize)
        {
            // check parameters
            if (fileReference == null)
                throw new ArgumentNullException("fileReference");

            LogConstants.FILE_MAINTENANCE.Debug("Attempting to get data for file id: " + fileReference.Id);

            // search for the directory
            string filePath = FileReferenceService.GetFilePathFromIdOrName(fileReference.Id, fileReference.FileDateTime, false, true);
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = SearchDirectoryById(fileReference.Id);
            }
            
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))

            {
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                try
                {
                    // Reads up to chunkSize bytes. If the file holds fewer bytes past offset, the
                    // buffer is shortened to the bytes actually read.
                    byte[] data = new byte[chunkSize];
                    // Example: a 10-byte file read with offset 4 and chunkSize 100 returns 6
                    // bytes. An offset at or past the end returns an empty array.
                    fs.Position = offset;

                    int total = 0;
                    int read;
                    while (total < chunkSize && (read = fs.Read(data, total, chunkSize - total)) > 0)
                        total += read;
                    if (total < chunkSize)
                        Array.Resize(ref data, total);
                    
                    return new FileData(fileReference.FileName, data) { Id = fileReference.Id };
                }
                catch (Exception e)
                {
                    throw new LoggedException("Error Getting file data", e);
                }
                finally
                {
                    fs.Close();
                }
            }
            else
            {
                throw new FileNotFoundException("File " + fileReference.FileName + " not found");
            }
        }

        public FileState GetFileState(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            // search for the file
            string filePath = SearchDirectoryById(id);

            // determine the file state
            if(!string.IsNullOrEmpty(filePath))
            {
                // The ".tmp" check is case-sensitive and ordinal, as returned by
                // Path.GetExtension.
                if(Path.GetExtension(filePath) == ".tmp")
                    return FileState.Uploading;
                return FileState.Exists;
            }
            else
            {
                return FileState.Missing;
            }
        }

        public void DeleteFile(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            LogConstants.FILE_MAINTENANCE.Debug("Attempting to delete file id: " + id);

            // search for the file
            string foundFile = SearchDirectoryById(id);

            if (!string.IsNullOrEmpty(foundFile))
            {
                try
                {
                    TryToDeleteFile(foundFile);
                    // The sidecar ".info" file is removed along with the file itself.
                    // TryToDeleteFile skips it when it does not exist.
                    TryToDeleteFile(foundFile + ".info");
                }
                catch (Exception e)
                {
                    throw new LoggedException("Error Getting file data", e);
                }
            }
            else
            {
                // A missing file is only logged, so the entity row below is still deleted.
                Log.Warn(new FileNotFoundException("File with id " + id + " not found"), "Error Getting file data");
            }

            // Delete the related file reference entity
            var ormFileReference = new ORM<FileReferenceEntity>();
            // At most one row, the first whose reference_id equals the id, is removed.
            var ormFileReferenceEntity = ormFileReference.Fetch(new WhereCondition[] { new FieldWhereCondition("reference_id", QueryMatchType.Equals, id) }, false, false).FirstOrDefault();
            if (ormFileReferenceEntity != null)
                ormFileReference.Delete(ormFileReferenceEntity);
        }

        private void TryToDeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                // Each IOException waits before the next try: 100 ms after each of the first five
                // failures and 500 ms after each of the next five, up to 3 s in all. Since i stays
                // below 10 here, Sleep never rethrows in this loop.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (IOException ioe)
                    {
                        Sleep(i, ioe);
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// For i of 0 to 4 it waits 100 ms, for 5 to 9 it waits 500 ms, and from 10 on it rethrows
        /// ex.
        /// </summary>
        public static void Sleep(int i, Exception ex)
        {
            if (i < 5) // less than five
            { 
                System.Threading.Thread.Sleep(100);
            }
            else if (i < 10) // six to ten
            {
                System.Threading.Thread.Sleep(500);
            }
            else
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the "&lt;id&gt;_&lt;name&gt;" form that SearchDirectoryByName splits. For
        /// example, "g" and "a.txt" give "g_a.txt.tmp", or "g_a.txt" with the original extension.
        /// </summary>
        internal static string GetUniqueFileName(string id, string fileName, bool withOriginalExtension)
        {
            if (!withOriginalExtension)
                return id + "_" + Path.GetFileName(fileName) + ".tmp";
            else
                return id + "_" + Path.GetFileName(fileName);
        }

        internal static string SearchDirectoryById(string id)
        {
            return FileReferenceService.GetFilePathFromIdOrName(id, null, true, true);  
        }

        /// <summary>
        /// Returns null when no file matches. Otherwise the id and name are read back from the
        /// stored file name by splitting at the first underscore. For example, "g_a.txt" gives id
        /// "g" and name "a.txt".
        /// </summary>
        public static FileReference SearchDirectoryByName(string fileName)
        {
            string foundFile = FileReferenceService.GetFilePathFromIdOrName(fileName, null, false, true);
            if (foundFile != null)
            {
                FileInfo fileInfo = new FileInfo(foundFile);

                FileReference resultFileReference = new FileReference()
                {
                    FileName = fileInfo.Name.Substring(fileInfo.Name.IndexOf('_') + 1),
                    FileDateTime = fileInfo.LastWriteTimeUtc,
                    Id = fileInfo.Name.Substring(0, fileInfo.Name.IndexOf('_')),
                    Size = Convert.ToInt32(fileInfo.Length)
                };

                return resultFileReference;
            }

            return null;
        }
    }
}
