/*
 * Moves file contents between callers and the file reference service. An uploaded file name is
 * mapped to a file id by taking its first underscore-separated piece, and that id fetches either a
 * FileReference or a FileData carrying a local file path. ConvertToClient fills an empty FileData
 * from that path on disk. Uploads are a StartUpload call, then 1,000,000-byte chunks, then
 * FinishUpload after the last chunk; downloads read 50,000-byte slices and join them into one
 * FileData. Every service call here passes the current user context.
 */
using TorveNor.ServiceLayer.Services.FileReference;
using System;
using System.IO;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Web;
using TorveNor.ServiceLayer.Utilities;


namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class FileDataHelper
    {
        /// <summary>
        /// Copies the stream from its current position to its end in 16 KB reads; a read returning
        /// 0 marks the end.
        /// </summary>
        internal static byte[] StreamToBytes(Stream s)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream m = new MemoryStream())
            {
                int read;
                while ((read = s.Read(buffer, 0, buffer.Length)) > 0)
                {
                    m.Write(buffer, 0, read);
                }

                return m.ToArray();
            }
        }

        /// <summary>
        /// Returns the first non-empty piece between underscores: "a1b2_report.pdf" gives "a1b2",
        /// and "_a1b2_x" also gives "a1b2". A name with no underscore is returned whole; an empty
        /// name has no pieces, so indexing [0] throws.
        /// </summary>
        public static string GetIdFromUploadedFileName(string fileName)
        {
            var id = fileName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries)[0];
            return id;
        }


        /// <summary>
        ///  Creates a fileData with a reference path for downloading a file 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal FileDataWithReferencePath GetFileDataWithReferencePath(string fileName)
        {
            var id = GetIdFromUploadedFileName(fileName);

            FileDataWithReferencePath fileData = ServiceHolder.FileReferenceService.GetFileDataWithPath(UserContextHolder.GetCurrent(),id);
            return fileData;
        }

        /// <summary>
        /// gets a file data by name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal FileData GetFileData(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Exception("FileName must be specified");
            }

            // The empty check must come first, since IndexOfAny needs a non-null string; names
            // with characters the file system forbids in file names, such as a path separator, are
            // rejected before any lookup.
            var fileNameNotValid = fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
            if (fileNameNotValid)
            {
                throw new Exception("Invalid File Name");
            }

            var fileData = GetFileDataWithReferencePath(fileName);
            return fileData;
        }

        /// <summary>
        /// gets a file reference by name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal FileReference GetFileReference(string fileName)
        {
            // Resolves the id the same way as GetFileDataWithReferencePath but fetches the
            // FileReference record instead of file data.
            var id = GetIdFromUploadedFileName(fileName);
            var fileReference = ServiceHolder.FileReferenceService.GetFile(UserContextHolder.GetCurrent(), id);
            return fileReference;
        }

        /// <summary>
        /// Injects contents into a FileData object if it is FileDataWithReferencePath reading from the file
        /// </summary>
        /// <param name="fd"></param>
        public static void ConvertToClient(this FileData fd)
        {
            // Only a FileDataWithReferencePath whose Contents are empty by IsEmpty is filled; any
            // other FileData is left as it is. If the path is empty or the file does not exist,
            // ReadFile returns null and Contents becomes null.
            if (fd is FileDataWithReferencePath && fd.Contents.IsEmpty())
            {
                var fwp = fd as FileDataWithReferencePath;
                fd.Contents = ReadFile(fwp.FilePath);
            }
        }

        public static byte[] ReadFile(string filePath)
        {
            byte[] buffer = null;

            if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // The file length is cast to int because ReadBytes takes an int count.
                    long len = new FileInfo(filePath).Length;
                    buffer = br.ReadBytes((int)len);
                }
            }

            return buffer;
        }

        internal static FileReference UploadContentInChunk(FileData fileData)
        {
            IFileReferenceService fileReferenceService = ServiceHolder.FileReferenceService;
            var fileReference = fileReferenceService.StartUpload(UserContextHolder.GetCurrent(), fileData.FileName, fileData.Length, DateUtilities.Now());

            // The remaining count starts from the size the service reports in StartUpload, not
            // from the local content length.
            int chunkSize = 1000000;
            int offset = 0;
            int remainingBytes = fileReference.Size;
            bool lastChunk = false;

            var fileContent = fileData.Contents;

            // chunkNumber is the byte offset of the current chunk. For 2,500,000 bytes, offsets 0
            // and 1,000,000 copy full chunks. At 2,000,000 the remaining 500,000 is at most
            // chunkSize, so chunkSize shrinks to 500,000 and that chunk is marked last, and
            // FinishUpload follows its upload. A size of 0 sends no chunk and no FinishUpload.
            for (int chunkNumber = offset; chunkNumber < fileReference.Size; chunkNumber += chunkSize)
            {
                if (remainingBytes <= chunkSize)
                {
                    chunkSize = remainingBytes;
                    lastChunk = true;
                }

                byte[] chunk = new byte[Math.Min(chunkSize, remainingBytes)];

                // fileData.Contents must hold at least the reported size in bytes, or
                // ConstrainedCopy throws.
                Array.ConstrainedCopy(fileContent, chunkNumber, chunk, 0, chunkSize);
                fileReferenceService.UploadChunk(UserContextHolder.GetCurrent(), fileReference.Id, chunk);

                if (lastChunk)
                {
                    fileReferenceService.FinishUpload(UserContextHolder.GetCurrent(), fileReference.Id);
                }

                remainingBytes -= chunkSize;
            }
            return fileReference;

        }

        internal static FileData DownloadContentInChunk(string fileReferenceId)
        {
            IFileReferenceService fileReferenceService = ServiceHolder.FileReferenceService;
            var fileReference = fileReferenceService.GetFile(UserContextHolder.GetCurrent(), fileReferenceId);

            return GetFileDataFromFileReference(fileReference);

        }

        public static FileData GetFileDataFromFileReference(FileReference fileReference)
        {
            FileData fileData = null;
            // Slices are at most 50,000 bytes, and a smaller file is read in one slice of its own
            // size. For 120,000 bytes the reads are (0, 50,000), (50,000, 50,000) and (100,000,
            // 20,000).
            int chunkSize = 50000;
            int offset = 0;
            int remainingBytes = fileReference.Size;

            if (chunkSize > fileReference.Size)
            {
                chunkSize = fileReference.Size;
            }
            List<byte> allBytes = new List<byte>();
            for (int chunkNumber = offset; chunkNumber < fileReference.Size; chunkNumber += chunkSize)
            {
                if (remainingBytes < chunkSize)
                {
                    chunkSize = remainingBytes;
                }

                fileData = ServiceHolder.FileReferenceService.GetData(UserContextHolder.GetCurrent(), fileReference,
                                                 chunkNumber, chunkSize);
                if (fileData != null)
                {
                    allBytes.AddRange(fileData.Contents);
                }
                remainingBytes -= chunkSize;


            }
            // The returned object is the last slice's FileData, with its Contents replaced by all
            // collected bytes. For a size of 0 no slice is read and null is returned.
            if (fileData != null)
            {
                fileData.Contents = allBytes.ToArray();
                return fileData;
            }
            else
                return null;

        }

    }
}
