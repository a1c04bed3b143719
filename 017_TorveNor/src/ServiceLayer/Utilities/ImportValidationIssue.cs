/*
 * Describes problems found while an import is validated and the resolutions each kind of problem
 * offers. ImportValidationIssue holds the affected entity, the missing item and the chosen
 * ErrorResolution, whose description it copies into ResolutionDescription when the resolution is
 * assigned, and ImportSessionEntity reads these values to derive its flags and texts. Subclasses
 * change the offered resolution labels, and the folder issues reject resolutions from the wrong
 * family. Issues are equal when Id and MissingItemId match, so a hash set keeps only one issue for
 * each such pair.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    [KnownType(typeof(FolderMissingForEntityIssue))]
    [KnownType(typeof(FolderMissingForFolderIssue))]
    [KnownType(typeof(CommonImportValidationIssue))]
    [KnownType(typeof(ImportAbstractEntityValidationIssue))]
    [Writable]
    public class ImportValidationIssue
    {
        private string id;
        private string entityName;
        private string typeName;
        private string shortTypeName;
        private string reason;
        private string moduleName;
        private string missingItemName;
        private string missingItemId;
        private string missingItemShortTypeName;
        private string missingItemTypeName;
        [DataMember]
        [WritableValue]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        [WritableValue]
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        [WritableValue]
        [DataMember]
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        [WritableValue] [DataMember]
        public string ShortTypeName
        {
            get { return shortTypeName; }
            set { shortTypeName = value; }
        }

        [WritableValue]
        [DataMember]
        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        [WritableValue]
        [DataMember]
        public string ModuleName
        {
            get { return moduleName; }
            set { moduleName = value; }
        }

        [WritableValue]
        [DataMember]
        public string MissingItemName
        {
            get { return missingItemName; }
            set { missingItemName = value; }
        }

        [WritableValue]
        [DataMember]
        public virtual string MissingItemId
        {
            get { return missingItemId; }
            set { missingItemId = value; }
        }

        [WritableValue]
        [DataMember]
        public virtual string MissingItemTypeName
        {
            get { return missingItemTypeName; }
            set { missingItemTypeName = value; }
        }

        [WritableValue] [DataMember]
        public virtual string MissingItemShortTypeName
        {
            get { return missingItemShortTypeName; }
            set { missingItemShortTypeName = value; }
        }

        protected string resolutionDescription;
        protected ImportSessionResolution errorResolution;

        [WritableValue]
        [DataMember]
        public string ResolutionDescription
        {
            get { return resolutionDescription; }
            set { resolutionDescription = value; }
        }

        /// <summary>
        /// Null sets ResolutionDescription to an empty string. Otherwise the description is
        /// captured once at assignment, so a later change inside the resolution, such as a new
        /// NewFolderId, shows up only after the resolution is assigned again.
        /// </summary>
        [DataMember]
        [WritableValue]
        public virtual ImportSessionResolution ErrorResolution
        {
            get { return errorResolution; }
            set
            {
                errorResolution = value;
                ResolutionDescription = errorResolution != null ? errorResolution.GetResolutionDescription() : "";
            }
        }

        /// <summary>
        /// Default labels offered for an issue; each subclass replaces the whole list instead of
        /// adding to it.
        /// </summary>
        public virtual string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Add Other File", "Move To Folder", "Move To Current Folder" };
        }

        /// <summary>
        /// Hashes Id and MissingItemId, the same values that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR stops two swapped values from simply
                // cancelling out; a null contributes 0, and overflow wraps inside unchecked.
                return ((Id != null ? Id.GetHashCode() : 0) * 397) ^ (MissingItemId != null ? MissingItemId.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Only Id and MissingItemId are compared, and two null MissingItemIds count as a match;
        /// the runtime types are not compared, so issues of different subclasses with the same pair
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var issue = obj as ImportValidationIssue;
            if (issue == null)
            {
                return false;
            }

            if (Id.Equals(issue.Id))
            {
                return MissingItemId == null ? issue.MissingItemId == null : MissingItemId.Equals(issue.MissingItemId);
            }

            return false;
        }
    }

    [DataContract]
    [Writable]
    public class FolderMissingForEntityIssue : ImportValidationIssue
    {
        /// <summary>
        /// When true, the offered labels include "Move To Imported Folder".
        /// </summary>
        public bool HasImportFolders { get; set; }
        [WritableValue]
        public override ImportSessionResolution ErrorResolution
        {
            get
            {
                return base.ErrorResolution;
            }
            set
            {
                if (value == null)
                {
                    base.ErrorResolution = null;
                    return;
                }
                if (value is FolderMissingResolution)
                {
                    base.ErrorResolution = value as FolderMissingResolution;
                }
                else
                {
                    throw new LoggedException("Try to set wrong resoulution object");
                }
            }
        }

        public override string[] AvailiableResolutionsDescription()
        {
            return HasImportFolders ?
                new[] { "Exclude From Import", "Add Other File", "Move To Folder", "Move To Current Folder", "Move To Imported Folder" } :
                new[] { "Exclude From Import", "Add Other File", "Move To Folder", "Move To Current Folder" };
        }
        
    }

    [DataContract]
    [Writable]
    public class FolderMissingForFolderIssue : ImportValidationIssue
    {
        public bool HasImportFolders { get; set; }
        private ParentMissingForFolderResolution resolution;

        [WritableValue]
        public override ImportSessionResolution ErrorResolution
        {
            get
            {
                return base.ErrorResolution;
            }
            set
            {
                if (value == null)
                {
                    base.ErrorResolution = null;
                    return;
                }
                if (value is ParentMissingForFolderResolution)
                {
                    base.ErrorResolution = value as ParentMissingForFolderResolution;
                }
                else
                {
                    throw new LoggedException("Try to set wrong resoulution object");
                }
            }
        }

        /// <summary>
        /// "Make as Root Folder" always comes last, with the imported-folder label inserted before
        /// it when HasImportFolders is true.
        /// </summary>
        public override string[] AvailiableResolutionsDescription()
        {
            return HasImportFolders ?
                new[] {"Exclude From Import", "Add Other File", "Move To Folder", "Move To Current Folder", "Move To Imported Folder", "Make as Root Folder"} :
                new[] { "Exclude From Import", "Add Other File", "Move To Folder", "Move To Current Folder", "Make as Root Folder"};
        }
        
    }

    [DataContract]
    public class WarningImportValidationIssue : ImportValidationIssue
    {
        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Ignore Issue and Import" };
        }
    }

    [DataContract]
    public class CommonImportValidationIssue : ImportValidationIssue
    {
        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Add Other File", "Ignore Issue and Import" };
        }
    }

    /// <summary>
    /// When resolved with KeepLocalVersionResolution, this issue makes
    /// ImportSessionEntity.HasSkipResolution true.
    /// </summary>
    [DataContract]
    public class ImportAbstractEntityValidationIssue : CommonImportValidationIssue
    {
        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Override", "Keep Local Version" };
        }
        public static String OVERRIDE_IMPORT_ISSUE_ID = "OVERRIDE IMPORT ISSUE ID";
        
    }


    /// <summary>
    /// Any issue of this type, DeletionSideEffectIssue included, makes
    /// ImportSessionEntity.HasSkipResolution true whatever its resolution.
    /// </summary>
    [DataContract]
    public class RemoveEntityValidationIssue : CommonImportValidationIssue
    {
        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Keep Local Version", "Override" };
        }
        public static String REMOVE_ENTITY_ISSUE_ID = "REMOVE_ENTITY_ISSUE_ID";
        
    }
    /// <summary>
    /// Offers exclusion and ignoring in addition to keeping the local version, and drops the plain
    /// "Override" label.
    /// </summary>
    [DataContract]
    public class DeletionSideEffectIssue : RemoveEntityValidationIssue
    {
        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Keep Local Version", "Ignore Issue and Import" };
        }
    }

    /// <summary>
    /// The missing item is always a module: the three overrides return fixed values and their
    /// setters discard input, so every instance has the same MissingItemId and equality reduces to
    /// comparing Id.
    /// </summary>
    [DataContract]
    public class MissingReiquiredModuleIssue : CommonImportValidationIssue
    {
        public static String MISS_REQUIRED_MODULE_ISSUE = "MISS_REQUIRED_MODULE_ISSUE_ID";

        public override string[] AvailiableResolutionsDescription()
        {
            return new[] { "Exclude From Import", "Ignore Issue and Import" };
        }


        [WritableValue]
        [DataMember]
        public override string MissingItemTypeName
        {
            get
            {
                return "Module";
            }
            set { }
        }

        [WritableValue]
        [DataMember]
        public override string MissingItemShortTypeName
        {
            get
            {
                return "Module";
            }
            set { }
        }

        [WritableValue]
        [DataMember]
        public override string MissingItemId
        {
            get
            {
                return MISS_REQUIRED_MODULE_ISSUE;
            }
            set { }
        }
    }
}
