/*
 * Exposes flow steps that turn a server-side file or a FileData value into a FileReference. Both
 * steps push the bytes through the same upload sequence: StartUpload, then UploadChunk, then
 * FinishUpload. That sequence places a copy in the service's own storage under an id. Where the
 * data already has a known id or a stored copy, the existing reference is returned instead of
 * uploading again.
 */
using System.IO;
using System.Linq;

using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [AutoRegisterMethodsOnClass(true, "File Management")]
    public static class FileReferenceSteps
    {
        /// <summary>
        /// Loads a file from a specific path on the server and returns a file reference which can be used elsewhere inside flowchart
        /// </summary>
        public static FileReference LoadFromPath(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);

            if (!fileInfo.Exists)
                throw new LoggedException("could not find file " + filePath);

            // Length is cast to int, matching the int size the upload API takes.
            FileReference fileReference = FileReferenceService.Instance.StartUpload(UserContextHolder.GetCurrent(), fileInfo.Name, (int)fileInfo.Length, fileInfo.LastWriteTimeUtc);

            using (FileStream fs = fileInfo.OpenRead())
            {
                const int chunkSize = 256000; // read 256kb at a time
                var buffer = new byte[chunkSize];
                while (true)
                {
                    int bytesRead = fs.Read(buffer, 0, chunkSize);
                    if (bytesRead == 0)
                        break;
                    // Take(bytesRead) trims the buffer, so the last partial read does not append
                    // stale bytes from the previous chunk.
                    FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fileReference.Id, buffer.Take(bytesRead).ToArray());
                }
            }

            FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fileReference.Id);

            // The reference is fetched again after finishing, rather than reusing the one
            // StartUpload returned.
            return FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), fileReference.Id);
        }

        /// <summary>
        /// Creates a file reference from a file data object.
        /// </summary>
        public static FileReference LoadFromFileData(FileData file)
        {
            // A FileNotFoundException here is only logged, and the code falls through to the
            // upload paths below.
            if (file.Id != null) //if id is not null we can get the file
            {
                try
                {
                    return FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), file.Id);
                }
                catch (FileNotFoundException ex)
                {
                    LogConstants.FLOW_STEP.Warn(ex.Message);
                }
            }

            if (file is FileDataWithReferencePath fileDataWithReferencePath)
            {
                // The id is recovered from the stored path. If a file for it still exists, that
                // file is returned without uploading.
                var referenceId = FileReferenceService.GetFileIdFromPath(fileDataWithReferencePath.FilePath);
                if (FileReferenceService.GetFilePathFromIdOrName(referenceId, null, false, true) != null)
                {
                    return FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), referenceId);
                }

                // Prefixing "<referenceId>_" with a fixed name makes StartUpload split the same id
                // back out, so the re-uploaded file keeps its old reference id.
                FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), referenceId + "_" + file.FileName, file.Length, DateUtilities.Now().ToUniversalTime());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), referenceId, file.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), referenceId);
                return FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), referenceId);
            }

            // Without an id or a path, the data is uploaded under a new GUID, and the reference
            // StartUpload returned is handed back.
            FileReference result = FileReferenceService.Instance.StartUpload(UserContextHolder.GetCurrent(), file.FileName, file.Length, DateUtilities.Now().ToUniversalTime());

            FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), result.Id, file.Contents);

            FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), result.Id);

            return result;
        }
    }
}
