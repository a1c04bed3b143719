/*
 * Defines the choices that can be applied to an import validation issue: through ProcessEntity
 * each resolution returns Skip or Continue for an entity, in some cases after changing the
 * entity's folder first, and it supplies the text that is shown for it. The KnownType list lets
 * data contract serialization carry any of these subclasses through an ImportSessionResolution
 * reference. ParentMissingForFolderResolution and FolderMissingResolution group the folder-related
 * choices so that issue types can limit which resolutions they accept, and FolderMissingResolution
 * keeps a target folder id together with its full path.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    [KnownType(typeof(SkipImportResolution))]
    [KnownType(typeof(IgnoreImportResolution))]
    [KnownType(typeof(OverrideImportResolution))]
    [KnownType(typeof(ChangeFolderResolution))]
    [KnownType(typeof(MakeRootFolderResolution))]
    [KnownType(typeof(MoveToCurrentFolderResolution))]
    [KnownType(typeof(KeepLocalVersionResolution))]
    public abstract class ImportSessionResolution
    {
        /// <summary>
        /// Implementations may modify the entity before returning Skip or Continue.
        /// </summary>
        public abstract ImportProcessResult ProcessEntity(IORMEntity entity);

        /// <summary>
        /// The text is copied into ImportValidationIssue.ResolutionDescription when the resolution
        /// is assigned, and RemovedSessionEntity looks for the words "Override" and "Ignore" in it,
        /// so rewording it changes behaviour there.
        /// </summary>
        public abstract string GetResolutionDescription();
    }

    [DataContract]
    public class SkipImportResolution : ImportSessionResolution
    {
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            return ImportProcessResult.Skip;
        }

        public override string GetResolutionDescription()
        {
            return "Exclude From Import";
        }
    }

    [DataContract]
    public class IgnoreImportResolution : ImportSessionResolution
    {
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            return ImportProcessResult.Continue;
        }

        public override string GetResolutionDescription()
        {
            return "Ignore Issue and Import";
        }
    }

    [DataContract]
    public class OverrideImportResolution : ImportSessionResolution
    {
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            return ImportProcessResult.Continue;
        }

        public override string GetResolutionDescription()
        {
            return "Override Newer Version With Import";
        }
    }


    [DataContract]
    public class KeepLocalVersionResolution : ImportSessionResolution
    {
        /// <summary>
        /// ImportSessionEntity.HasSkipResolution also counts this resolution as a skip when it
        /// resolves an abstract-entity issue.
        /// </summary>
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            return ImportProcessResult.Skip;
        }

        public override string GetResolutionDescription()
        {
            return "Keep Local Version";
        }
    }

    [DataContract]
    public abstract class ParentMissingForFolderResolution : ImportSessionResolution
    {
        protected ParentMissingForFolderResolution()
        {
            
        }
    }

    [DataContract]
    [Writable]
    public abstract class FolderMissingResolution : ParentMissingForFolderResolution
    {
        private string folderId;
        private string folderName;
        /// <summary>
        /// Assigning a different id looks the folder up with a system user context and stores its
        /// full path in FolderName, or an empty string when no folder is found; assigning the same
        /// id does nothing.
        /// </summary>
        [DataMember]
        [WritableValue]
        public virtual string NewFolderId
        {
            get { return folderId; }
            set
            {
                if (folderId != value)
                {
                    folderId = value;
                    if (folderId == null)
                    {
                        FolderName = "";
                    }
                    Folder f = FolderService.Instance.GetByID(new SystemUserContext(), NewFolderId);
                    FolderName = f == null ? "" : f.FolderFullPath;
                }
            }
        }

        [DataMember]
        [WritableValue]
        public string FolderName
        {
            get { return folderName; }
            set { folderName = value; }
        }

        protected FolderMissingResolution()
        {
            
        }
    }

    [DataContract]
    public class ChangeFolderResolution : FolderMissingResolution
    {
        /// <summary>
        /// Only folder-bound entities are moved; other entity types pass through unchanged and
        /// still continue.
        /// </summary>
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            if (entity is AbstractFolderEntity)
            {
                (entity as AbstractFolderEntity).EntityFolderID = NewFolderId;
            }

            return ImportProcessResult.Continue;
        }

        public override string GetResolutionDescription()
        {
            // E.g. FolderName "Root/Reports" gives "Move To Root/Reports"; with no id the generic
            // label is returned.
            return !string.IsNullOrEmpty(NewFolderId) ? ("Move To " + FolderName) : "Move To Folder";
        }
    }

    [DataContract]
    public class MakeRootFolderResolution : ParentMissingForFolderResolution
    {
        /// <summary>
        /// Clearing EntityFolderID detaches a Folder from any parent; other entities are left
        /// unchanged.
        /// </summary>
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            if (entity is Folder)
            {
                (entity as Folder).EntityFolderID = null;
            }

            return ImportProcessResult.Continue;
        }

        public override string GetResolutionDescription()
        {
            return "Make Root Folder";
        }
    }

    [DataContract]
    public class MoveToCurrentFolderResolution : FolderMissingResolution
    {
        /// <summary>
        /// Moves entities the same way as ChangeFolderResolution; only the description differs, and
        /// it is built even when FolderName is empty.
        /// </summary>
        public override ImportProcessResult ProcessEntity(IORMEntity entity)
        {
            if (entity is AbstractFolderEntity)
            {
                (entity as AbstractFolderEntity).EntityFolderID = NewFolderId;
            }
            
            return ImportProcessResult.Continue;
        }

        public override string GetResolutionDescription()
        {
            
            return "Move To Current Folder : " + FolderName;
        }
    }
    
}
