/*
 * Persists an uploaded or external file as a folder entity. Its reference id links the stored row
 * to the file that FileReferenceService keeps on disk. Several getters fill missing values on
 * first read: a new GUID for the reference id, the current time for the name and for the file
 * date. The entity offers download, link, delete and, for some document types, view actions. For
 * export it serializes the file contents. On import it writes them back as a temp file under the
 * same reference id.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Net;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    [DataContract]
    [Writable]
    [ServiceLayer.Utilities.Exportable]
    public class FileReferenceEntity : AbstractFolderEntity, IExportRelatedData
    {
        private static readonly Log log = new Log(typeof(FileReferenceEntity));

        [ORMPrimaryKeyField, WritableValue]
        private string fileReferenceId = null;

        [ORMField, WritableValue]
        private string referenceId = null;

        [ORMField("file_size", OldNameWasDefault = true), WritableValue]
        private int size;

        [ORMField, WritableValue]
        private DateTime fileDateTime;

        [ORMField, WritableValue]
        private bool isExternal;

        [ORMField, WritableValue]
        private string externalURL;

        [ORMField, WritableValue]
        private string documentTypeId;

        /// <summary>
        /// The external flag and URL are only used by GetData, which downloads the file when no
        /// local copy exists.
        /// </summary>
        [DataMember]
        public bool IsExternal
        {
            get { return isExternal; }
            set { isExternal = value; }
        }

        [DataMember]
        public string ExternalURL
        {
            get { return externalURL; }
            set { externalURL = value; }
        }
        
        [DataMember]
        public string DocumentTypeID
        {
            get { return documentTypeId; }
            set { documentTypeId = value; }
        }

        [DataMember]
        public string FileReferenceId
        {
            get { return fileReferenceId; }
            set { fileReferenceId = value; }
        }


        [DataMember]
        public string ReferenceId
        {
            // Reading this property generates and keeps a new GUID when the field is blank. A bare
            // read therefore changes the entity, and the change is only persisted if the entity is
            // later stored.
            get
            {
                if (string.IsNullOrWhiteSpace(referenceId))
                {
                    referenceId = Guid.NewGuid().ToString();
                }
                return referenceId;
            }
            set
            {
                referenceId = value;
            }
        }

        [DataMember]
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public override string EntityName
        {
            get
            {
                // An entity with a blank name reports the current date and time as its name, and
                // that value then sticks.
                if (string.IsNullOrWhiteSpace(base.EntityName))
                {
                    base.EntityName = DateUtilities.Now().ToString();
                }
                return base.EntityName;
            }

            set
            {
                base.EntityName = value;
            }
        }

        [DataMember]
        public DateTime FileDateTime
        {
            // DateTime.MinValue, the default for an unset field, is treated as "no date" and
            // replaced with the current time on first read.
            get
            {
                if (fileDateTime == DateTime.MinValue)
                {
                    fileDateTime = DateUtilities.Now();
                }

                return fileDateTime;
            }
            set { fileDateTime = value; }
        }

        [DataMember]
        public FileReference FileReference
        {
            // A new FileReference is built on every read from the raw fields, not the self-filling
            // getters. If ReferenceId or FileDateTime has not been read yet, the result may carry
            // a null Id or DateTime.MinValue.
            get
            {
                FileReference fileRef = new FileReference
                {
                    FileDateTime = fileDateTime,
                    FileName = this.EntityName,
                    Id = referenceId,
                    Size = size
                };
                return fileRef;
            }
            set
            {//this is only for serialization                 
            }
        }
        /// <inheritdoc/>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            FileInfoData fileInfo = new FileInfoData();
            // fileInfo stays empty when there is no name. In that case no extension is known and
            // the View action is skipped below.
            if (this.EntityName != null)
            {
                fileInfo.FileExtension = Path.GetExtension(this.EntityName);
                fileInfo.FileName = this.EntityName ?? "";
            }
            actions.Add(new GetStringAction("Get Download Link", null, "Manage", null, "File Direct URL", "URL",
                FileReferenceService.Instance.GetDirectDownloadURL(userContext, this.ReferenceId), GetTextType.LongText)
            {
                OkActionName = "DONE",
                CancelActionName = null
            });
            actions.Add(new YesNoAction("Delete File", "Removes the file", new InvokeServiceMethod(deleteFile),
                "Remove the file", "Are you sure you want to remove this File?"));
            actions.Add(new DownloadFileAction("Download File", "Downloads the  file", null, (usercontext, entityId)=>FileReference, fileInfo, true)
            { 
                DisplayType = ActionDisplayType.Primary,
                AllowGroupActions = false, 
                RefreshScope = ActionRefreshScope.None });
            // The stored extension keeps its leading dot, so Substring(1) strips it before the
            // document type lookup. For example, "report.pdf" gives ".pdf", and "pdf" is looked
            // up.
            if ((fileInfo.FileExtension?.Length > 0))
            {
                var documentType = DocumentService.Instance.GetDocumentTypeByExtension(UserContextHolder.GetCurrent(), fileInfo.FileExtension?.Substring(1));
                if (documentType?.OpenInInternalViewer ?? false)
                {
                    actions.Add(new OpenFileAction("View File", "Opens the  file for viewing", (usercontext, entityId) => FileReference)
                    {
                        AllowGroupActions = false, 
                        FileInfo = fileInfo, 
                        DisplayType = ActionDisplayType.Primary
                    });
                }
            }
            return actions.ToArray();
        }

        /// <summary>
        /// Used by export. A blank reference id is first replaced by a new GUID, and the entity is
        /// marked for storing.
        /// </summary>
        private FileData GetData()
        {
            var saveFile = false;
            if (string.IsNullOrWhiteSpace(referenceId))
            {
                referenceId = Guid.NewGuid().ToString();
                saveFile = true;
            }
            // The download runs only for an external entity that has a URL and no file on disk
            // under its reference id.
            if (isExternal && !string.IsNullOrWhiteSpace(externalURL) && string.IsNullOrWhiteSpace(FileReferenceHandler.SearchDirectoryById(referenceId)))
            {
                try
                {
                    // The target is TempPath followed by the file's relative subdirectories,
                    // created if missing.
                    string[] associatedDir = FileReferenceService.GetRelativeDirForFile(referenceId);
                    string path  = FileReferenceService.TempPath;
                    foreach (string dir in associatedDir)
                    {
                        path = Path.Combine(path, dir);
                    }
                    if(!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    using (WebClient webClient = new WebClient())
                    {
                        // An empty name gives "<referenceId>_" with no extension. For example, id
                        // "abc" gives "abc_".
                        string filename = FileReferenceHandler.GetUniqueFileName(referenceId, string.Empty, true);
                        webClient.DownloadFile(externalURL, Path.Combine(path, filename));
                        var stream = webClient.OpenRead(Path.Combine(path, filename));
                        if (stream != null)
                        {
                            // A successful download overwrites Size with the downloaded length, so
                            // the final read below covers the whole file.
                            Size = Convert.ToInt32(stream.Length);
                            saveFile = true;
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Any failure in the download step, including a bad URL or an I/O error,
                    // surfaces as a BusinessRuleException carrying the original message.
                    throw new BusinessRuleException(ex.Message, ex);
                }
            }
            // The entity is stored only if a reference id was generated or a download changed
            // Size.
            if(saveFile)
                new ORM<FileReferenceEntity>().Store(this);

            return FileReferenceService.Instance.GetData(UserContextHolder.GetCurrent(), this.FileReference, 0, this.Size);
        }


        private void deleteFile(AbstractUserContext usercontext, string entityid)
        {
            FileReferenceService.Instance.DeleteFile(usercontext, this.ReferenceId);
        }

        public byte[] GetRelatedData()
        {
            return ObjectGraphSerializer.Serialize(GetData());
        }

        /// <summary>
        /// The reverse of GetRelatedData: bytes that do not deserialize to FileData, or that are
        /// null, are ignored.
        /// </summary>
        public void RestoreRelatedData(byte[] data)
        {
            if (data != null)
            {
                var fileData = ObjectGraphSerializer.Deserialize(data) as FileData;
                if (fileData != null)
                {
                    this.SaveFile(fileData.Contents);
                }
            }
        }

        /// <summary>
        /// The file is written under the system user context, with the name
        /// "&lt;referenceId&gt;_&lt;EntityName&gt;" keeping the original extension. Failures are
        /// only logged, so an import continues without the file.
        /// </summary>
        private void SaveFile(byte[] rawData)
        {
            var systemUser = new SystemUserContext();
            try
            {
                FileReferenceService.Instance.WriteTempFile(systemUser, FileReferenceHandler.GetUniqueFileName(referenceId,
                    this.EntityName, true), DateUtilities.FastNow(), rawData, false);
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Error saving file for FileReferenceEntity.");
            }
        }
    }
}
