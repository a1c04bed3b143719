/*
 * Creates, reads, renames, versions and deletes documents through the entity ORM inherited from
 * BaseEntityService. Every write of contents goes through CreateStorage, which reads
 * DocumentModuleSettings at that moment. Changing the storage type therefore affects only contents
 * written afterwards, and existing documents keep the storage object they already have. Lookups by
 * id go through GetDocumentOrThrow, which turns a missing id into EntityNotFoundException.
 * Archived versions are separate hidden documents, and listings by folder leave out any document
 * whose DocumentReferenceID is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using SkiaSharp;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// Documents kept in folders. The contents are stored in the database or as files under the
    /// documents directory, as DocumentModuleSettings says. Updating a document with archive set
    /// keeps the old contents as a hidden version whose DocumentReferenceID is the document.
    /// </summary>
    public class DocumentService : BaseEntityService<Document>
    {
        private static readonly Log log = new Log("Document");

        /// <summary>
        /// Extensions the portal can show itself.
        /// </summary>
        private static readonly string[] internalViewerExtensions = { "png", "jpg", "jpeg", "gif", "bmp", "svg", "pdf", "txt" };

        /// <summary>
        /// The instance comes from ServicesHolder, which is given a factory that builds a new
        /// DocumentService.
        /// </summary>
        public static DocumentService Instance => ServicesHolder.GetService(() => new DocumentService());

        public string AddDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData)
        {
            // A missing file is reported under the name "fileData", the same as a missing
            // fileData.
            if (fileData == null || fileData.File == null)
            {
                throw new ArgumentNullException("fileData");
            }
            // An empty title falls back to the file name. For example, title "" with file "a.pdf"
            // gives the name "a.pdf".
            Document document = new Document
            {
                EntityFolderID = folderId,
                EntityName = string.IsNullOrEmpty(fileData.Title) ? fileData.File.FileName : fileData.Title,
                EntityDescription = fileData.Description,
                DocumentType = fileData.File.FileType,
                Data = CreateStorage(fileData.File)
            };
            log.Debug("adding document '{0}' to folder '{1}'", document.EntityName, folderId);
            // CreateStorage has already run, so in file system mode the bytes are on disk before
            // the document is stored.
            orm.Store(document);
            return document.DocumentID;
        }

        /// <summary>
        /// Stores the given document in its folder with the given contents; returns its id.
        /// </summary>
        public string AddDocumentInFolder(AbstractUserContext userContext, Document d, FileData data)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }
            // With null data, d is stored as given and keeps whatever Data it had. When data is
            // given, the type and name are taken from the file only where they are empty.
            if (data != null)
            {
                d.Data = CreateStorage(data);
                if (string.IsNullOrEmpty(d.DocumentType))
                {
                    d.DocumentType = data.FileType;
                }
                if (string.IsNullOrEmpty(d.EntityName))
                {
                    d.EntityName = data.FileName;
                }
            }
            orm.Store(d);
            return d.DocumentID;
        }

        public Document GetDocument(AbstractUserContext userContext, string documentID)
        {
            return orm.Fetch(documentID);
        }

        /// <summary>
        /// The current documents of a folder; archived versions are left out.
        /// </summary>
        public Document[] GetDocumentsByFolderId(AbstractUserContext userContext, string folderId)
        {
            // All documents of the folder are fetched first, and the archived versions are then
            // dropped in memory.
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } })
                .Where(d => d.DocumentReferenceID == null)
                .ToArray();
        }

        /// <summary>
        /// Name, size and times of the document's file.
        /// </summary>
        public FileInfoData GetDocumentFileInfo(AbstractUserContext userContext, string documentID)
        {
            Document document = GetDocumentOrThrow(documentID);
            // The file name falls back to the entity name and then to an empty string, so
            // FileInfoData is never built from null.
            return new FileInfoData(document.DocumentFileName ?? document.EntityName ?? string.Empty)
            {
                Length = document.DocumentSize,
                CreationTime = document.CreatedOnDate,
                LastWriteTime = document.ModifiedDate
            };
        }

        /// <summary>
        /// Like GetDocumentData, for callers without a user: only documents marked public.
        /// </summary>
        public FileData GetPublicDocumentData(string documentId)
        {
            // Returns null when the public document has no contents.
            return GetPublicDocumentOrThrow(documentId).Data?.GetFileData();
        }

        /// <summary>
        /// Like GetDocumentFileInfo, for callers without a user: only documents marked public.
        /// </summary>
        public FileInfoData GetPublicDocumentFileInfo(string documentId)
        {
            // The public check runs first and throws for private documents. The info is then read
            // under a SystemUserContext, which fetches the document a second time.
            GetPublicDocumentOrThrow(documentId);
            return GetDocumentFileInfo(new SystemUserContext(), documentId);
        }

        private Document GetPublicDocumentOrThrow(string documentId)
        {
            Document document = GetDocumentOrThrow(documentId);
            if (!document.IsPublic)
            {
                throw new UserNotAuthorizedException(string.Format("document '{0}' is not public", documentId));
            }
            return document;
        }

        public void DeleteDocument(AbstractUserContext userContext, string documentID)
        {
            Delete(userContext, documentID);
        }

        public void RenameDocument(AbstractUserContext usercontext, string documentID, string newDocumentName)
        {
            Document document = GetDocumentOrThrow(documentID);
            // Only the name changes; renaming never archives a version.
            document.EntityName = newDocumentName;
            orm.Store(document);
        }

        /// <summary>
        /// Replaces the contents; with archive set the old contents are kept first as a version.
        /// </summary>
        public void UpdateDocument(AbstractUserContext userContext, string documentID, FileData fileData, bool archive = true)
        {
            Document document = GetDocumentOrThrow(documentID);
            // A version is kept only when archive is set and the document already has contents.
            // The version copies the metadata and makes a fresh copy of the contents through
            // CreateStorage, so it gets its own storage under the current settings.
            if (archive && document.Data != null)
            {
                Document version = new Document
                {
                    EntityFolderID = document.EntityFolderID,
                    EntityName = document.EntityName,
                    EntityDescription = document.EntityDescription,
                    DocumentType = document.DocumentType,
                    DocumentReferenceID = document.DocumentID,
                    Hidden = true,
                    Data = CreateStorage(document.Data.GetFileData())
                };
                orm.Store(version);
            }
            // The new type follows the new file, while the name and description stay as they were.
            document.Data = CreateStorage(fileData);
            document.DocumentType = fileData.FileType;
            orm.Store(document);
        }

        public void AddThumbnailToDocument(AbstractUserContext usercontext, string documentID, FileData fileData)
        {
            Document document = GetDocumentOrThrow(documentID);
            // Thumbnails always go to database storage, whatever the storage type setting, and
            // they replace any earlier thumbnail.
            document.ThumbnailData = new DocumentThumbnailDBStorage { ThumbnailData = fileData.Contents, FileName = fileData.FileName };
            document.HasThumbnail = true;
            orm.Store(document);
        }

        public FileData GetDocumentData(AbstractUserContext userContext, string documentID)
        {
            Document document = GetDocumentOrThrow(documentID);
            return document.Data?.GetFileData();
        }

        /// <summary>
        /// The contents as a PNG image; other image formats are converted.
        /// </summary>
        public FileData GetDocumentDataAsPng(AbstractUserContext userContext, string documentID)
        {
            FileData data = GetDocumentData(userContext, documentID);
            // Null data and contents that are already PNG are returned unchanged. The comparison
            // ignores case, so "PNG" also passes.
            if (data == null || string.Equals(data.FileType, "png", StringComparison.OrdinalIgnoreCase))
            {
                return data;
            }
            // Decode returns null for bytes it cannot read, and that case is reported as "not an
            // image".
            using (SKBitmap bitmap = SKBitmap.Decode(data.Contents))
            {
                if (bitmap == null)
                {
                    throw new LoggedException(string.Format("document '{0}' is not an image", documentID));
                }
                using (SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    // Only the extension changes: "scan.jpg" becomes "scan.png".
                    return new FileData(Path.GetFileNameWithoutExtension(data.FileName) + ".png", png.ToArray());
                }
            }
        }

        /// <summary>
        /// The portal address that serves the document; host, when given, replaces the portal's
        /// base address.
        /// </summary>
        public string GetDocumentDataURL(AbstractUserContext userContext, string documentID, string host)
        {
            // The id is URL-encoded. For example, id "a b" gives
            // "Document/GetDocument?documentId=a+b". With host "srv/", the result is
            // "srv/Document/GetDocument?documentId=a+b", because trailing slashes are trimmed
            // before exactly one slash is added.
            string path = "Document/GetDocument?documentId=" + HttpUtility.UrlEncode(documentID);
            if (string.IsNullOrEmpty(host))
            {
                return PortalHelper.MakePortalUrl(path);
            }
            return host.TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// The archived versions of a document.
        /// </summary>
        public Document[] GetArchivedDocumentData(AbstractUserContext userContext, string documentID)
        {
            // Returns every document that refers to documentID, hidden or not, in no set order.
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("document_reference_id", QueryMatchType.Equals, documentID) { FieldConverter = new KeyFieldConverter() } });
        }

        /// <summary>
        /// Makes a new document, named documentName, from an archived version, in the folder of
        /// the version.
        /// </summary>
        public void UnArchive(AbstractUserContext userContext, string documentID, string documentName)
        {
            // The new document has no DocumentReferenceID and is not hidden, so it appears in
            // folder listings. The version it came from is left in place, and its contents are
            // copied into new storage.
            Document version = GetDocumentOrThrow(documentID);
            Document document = new Document
            {
                EntityFolderID = version.EntityFolderID,
                EntityName = string.IsNullOrEmpty(documentName) ? version.EntityName : documentName,
                EntityDescription = version.EntityDescription,
                DocumentType = version.DocumentType,
                Data = CreateStorage(version.Data.GetFileData())
            };
            orm.Store(document);
        }

        public Document GetDocumentByFolderIdAndName(AbstractUserContext userContext, string persistentFolderId, string fileName)
        {
            // The name must match exactly. The first match that is not an archived version is
            // returned, or null when there is none.
            return orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, persistentFolderId) { FieldConverter = new KeyFieldConverter() },
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, fileName)
            }).FirstOrDefault(d => d.DocumentReferenceID == null);
        }

        public DocumentType GetDocumentTypeByExtension(AbstractUserContext user, string extension)
        {
            return GetDocumentType(extension);
        }

        /// <summary>
        /// The document type of an extension ("png" or ".png"); with createIfMissing an unknown
        /// extension is stored as a new type.
        /// </summary>
        public static DocumentType GetDocumentType(string extension, bool createIfMissing = false)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }
            // Both ".PNG" and "png" give the key "png".
            string key = extension.TrimStart('.').ToLowerInvariant();
            ORM<DocumentType> typeOrm = new ORM<DocumentType>();
            DocumentType type = typeOrm.Fetch(key);
            if (type == null && createIfMissing)
            {
                // Whether the portal can show the type itself is decided from
                // internalViewerExtensions when the type is first created.
                type = new DocumentType(key, internalViewerExtensions.Contains(key));
                typeOrm.Store(type);
            }
            return type;
        }

        /// <summary>
        /// Storage for the contents, where the document settings say.
        /// </summary>
        private static AbstractDocumentStorage CreateStorage(FileData fileData)
        {
            DocumentModuleSettings settings = DocumentModuleSettings.GetSettings();
            if (settings.StorageType == StorageType.FileSystem)
            {
                // The stored name is a new GUID plus the original extension, so "report.pdf" gives
                // "<guid>.pdf". A null file name or one without an extension gives the bare GUID.
                string relativeFileName = Guid.NewGuid().ToString() + Path.GetExtension(fileData.FileName ?? string.Empty);
                // Creates the directory and any missing parents, and does nothing when the
                // directory already exists.
                Directory.CreateDirectory(settings.BaseDirectory);
                // Null contents are written as an empty file. Only the name relative to
                // BaseDirectory is kept in the storage object.
                File.WriteAllBytes(Path.Combine(settings.BaseDirectory, relativeFileName), fileData.Contents ?? new byte[0]);
                return new DocumentFileStorage { RelativeFileName = relativeFileName, FileName = fileData.FileName };
            }
            // Database storage holds the bytes as given, including null.
            return new DocumentDBStorage { DocumentData = fileData.Contents, FileName = fileData.FileName };
        }

        private Document GetDocumentOrThrow(string documentID)
        {
            Document document = orm.Fetch(documentID);
            if (document == null)
            {
                // The exception carries the entity type name and the id for callers that report
                // them.
                throw new EntityNotFoundException(string.Format("document '{0}' was not found", documentID)) { EntityTypeName = typeof(Document).FullName, EntityID = documentID };
            }
            return document;
        }
    }
}
