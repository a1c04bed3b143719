/*
 * Turns a stored file reference into an image string. DownloadContentInChunk looks the reference
 * up. GetFileDataFromFileReference then reads its bytes in pieces of at most 50000 and joins them.
 * GetImageViewerSilverPartImageSRC saves the joined file as a document in the given folder and
 * returns it as a base64 data URI. ImageFolderGetImg separately returns one stored image by id.
 * The user context is read once, in the constructor, and passed to every service call.
 */
using RalroRel.Helpers;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    [Area("HtmlPage")]
    [Authorize]
    public class FileDataController : Controller
    {
        readonly DocumentService documentService;
        readonly FileReferenceService fileReferenceService;
        AbstractUserContext userContext;

        public FileDataController(ContextHolder contextHolder, DocumentService documentService, FileReferenceService fileReferenceService)
        {
            this.documentService = documentService;
            this.fileReferenceService = fileReferenceService;
            userContext = contextHolder.GetCurrentUserContext();
        }

        public string GetImageViewerSilverPartImageSRC(string folderId, string fileId)
        {
            // The file can come back null, for example when it is empty; a null result returns
            // null.
            FileData fileData = DownloadContentInChunk(fileId);
            if (fileData == null)
                return null;

            // The type is the text after the last dot, so "photo.png" gives "png" and a name
            // without a dot gives the whole name. The id depends only on the folder, so folder
            // "F1" always yields "F1.image".
            Document doc = new Document()
            {
                EntityFolderID = folderId,
                DocumentName = fileData.FileName,
                DocumentType = fileData.FileName.Split('.').Last(),
                DocumentID = string.Format("{0}.image", folderId)
            };

            documentService.AddDocumentInFolder(userContext, doc, fileData);

            string base64String = Convert.ToBase64String(fileData.Contents);

            // The prefix is always image/jpeg, whatever type the file name gave.
            return String.Format("data:image/jpeg;base64,{0}", base64String);
        }

        [Route("FileData/ImageFolderGetImg")]
        public FileContentResult ImageFolderGetImg([FromServices] ImageService imageService, string ImageId)
        {
            byte[] imgData = imageService.GetStoredImageById(userContext, ImageId);
            return imgData != null
                ? new FileContentResult(imgData, "image/jpeg")
                : null;
        }

        private FileData DownloadContentInChunk(string fileReferenceId)
        {
            FileReference file = fileReferenceService.GetFile(userContext, fileReferenceId);
            return GetFileDataFromFileReference(file);
        }

        private FileData GetFileDataFromFileReference(FileReference fileReference)
        {
            FileData fileData = null;
            // The chunk shrinks to the file size for small files and, on the last pass, to what is
            // left. For Size 120000 the reads are 0+50000, 50000+50000 and 100000+20000, then i
            // reaches 120000 and the loop ends.
            int dataChunk = 50000;
            int offSet = 0;
            int fileReminingSize = fileReference.Size;
            if (dataChunk > fileReference.Size)
                dataChunk = fileReference.Size;

            List<byte> data = new List<byte>();
            for (int i = offSet; i < fileReference.Size; i += dataChunk)
            {
                if (fileReminingSize < dataChunk)
                    dataChunk = fileReminingSize;

                fileData = fileReferenceService.GetData(userContext, fileReference, i, dataChunk);
                // A chunk that comes back null adds no bytes, and the loop still moves on to the
                // next offset.
                if (fileData != null)
                {
                    data.AddRange(fileData.Contents);
                }
                fileReminingSize = fileReminingSize - dataChunk;
            }

            // The object from the last chunk becomes the result, with its Contents replaced by all
            // collected bytes, so a null from that last call makes the whole result null.
            if (fileData != null)
            {
                fileData.Contents = data.ToArray();
                return fileData;
            }
            else
            {
                return null;
            }
        }
    }
}
