/*
 * Uploads a decObj file and checks it into a repository branch, either as a new revision of an
 * existing resource or as a new resource. Update finds the branch folder and its parent module,
 * opens a check-in with Note as the message, sends the file, and commits. When a resource id was
 * given, the resource's stored revision, type, id, name and path are used. Otherwise, these
 * details are read from the ExportDescription XML inside the file. Validation checks the extension
 * and, for an existing resource, that the file's id and type match it.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using TorveNor;


namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class UpdateResourceContext : IValidationSource
    {
        /// <summary>
        /// Set only by the two-argument constructor; when present, Update and validation treat the
        /// upload as a change to that existing resource.
        /// </summary>
        protected string resourceId;
        protected string branchFolderId;
        private FileData _fileResource;
        public UpdateResourceContext(string branchFolderId)
        {
            this.branchFolderId = branchFolderId;
        }
        public UpdateResourceContext(string branchFolderId, string resourceId)
        {
            this.branchFolderId = branchFolderId;
            this.resourceId = resourceId;
        }

        [RequiredProperty("File is required")]
        [PropertyClassification(0, "File", new string[] { "Upload File" })]
        [FilePickerEditor]
        public virtual FileData FileResource
        {
            get => _fileResource;
            set
            {
                // A length of -1 is treated as no file, so the required-file rule applies.
                if(value == null || value.Length == -1)
                {
                    value = null;
                }
                _fileResource = value;
            }
        }
        [LongTextPropertyEditor]
        [RequiredProperty("Message is required")]
        [PropertyClassification(1, "Message", new string[] { "Upload File" })]
        public virtual string Note { get; set; }

        public void Update()
        {
            IDesignerRepositoryService service = BaseDesignerRepositoryService.Instance;
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            Folder branchFolder = FolderService.Instance.GetByID(userContext, branchFolderId);
            string moduleName = FolderService.Instance.GetByID(userContext, branchFolder.EntityFolderID).GetExtensionData<RepositoryModule>().ModuleName;
            // The check-in is opened first, with Note as its message. Its id ties the file update
            // to the final Commit, which must come last.
            string checkInId = service.StartCheckin(userContext, RepositoryHelper.GetServerSessionInfo(), moduleName, branchFolder.EntityName, Note); 

            if (!string.IsNullOrEmpty(resourceId))
            {
                RepositoryResource resource = GetResource();
                // Passing the resource's last revision id bases the new revision on the latest one
                // stored.
                service.UpdateModuleFile(userContext, checkInId, resource.LastRevisionId, resource.TypeName, resource.Id, resource.GetEntity().EntityName, resource.FolderFullPath, FileResource, null);

            }
            else
            {
                // For a new resource, the id, name and parent folder path come from the uploaded
                // file's description. The type name comes from the top entity imported from its
                // data.
                ExportDescription objDesc = GetObjectDescription();
                IORMEntity data = EntitySerializer.ImportEntities(objDesc.Data).TopObject;
                service.UpdateModuleFile(userContext, checkInId, null, data.GetType().FullName, objDesc.Id, objDesc.Name, objDesc.ParentFolderPath, FileResource, null);                
            }
            service.Commit(userContext, checkInId);
        }

        private ExportDescription GetObjectDescription()
        {
            // Returns null when no file is set, so callers must have a file before reading the
            // result.
            if (FileResource == null)
                return null;
            XmlSerializer ser = new XmlSerializer(typeof(ExportDescription));
            // DTDs are ignored and no XmlResolver is set, so the reader does not fetch anything
            // outside the file.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            return (ExportDescription)ser.Deserialize(XmlReader.Create(new MemoryStream(FileResource.Contents), settings));
        }

        private RepositoryResource GetResource()
        {
            // Returns null when no resource id was given.
            if (string.IsNullOrEmpty(resourceId))
                return null;
            TorveNor.Data.ORMapper.ORM<RepositoryResource> orm = new TorveNor.Data.ORMapper.ORM<RepositoryResource>();
            return orm.Fetch(resourceId, false, false);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // The checks run only for a file with content. A file with no name skips the extension
            // check and goes straight to the id and type checks.
            if (FileResource != null && FileResource.Length > 0)
            {
                if(FileResource.FileName != null && !FileResource.FileName.EndsWith(".decObj", StringComparison.InvariantCultureIgnoreCase))
                {
                    issues.Add(new ValidationIssue(this, "Could not upload the object because it is not a decObj file. Please use decObj file.", "", BreakLevel.Fatal, "File"));
                }
                else if (!string.IsNullOrEmpty(resourceId))
                {
                    ExportDescription objDesc = GetObjectDescription();
                    RepositoryResource resource = GetResource();
                
                    // A different id is fatal, while a different type only raises a warning.
                    if(objDesc.Id != resource.Id)
                    {
                        issues.Add(new ValidationIssue(this, "You try to update resource using wrong data file.", "", BreakLevel.Fatal, "File"));
                    }

                    if(objDesc.TypeName != resource.TypeName)
                    {
                        issues.Add(new ValidationIssue(this, "The type of resource from file is different with type of repository resource. Please check the file.", "", BreakLevel.Warning, "File"));
                    }
                }
            }
            return issues.ToArray();
        }
    }
}
