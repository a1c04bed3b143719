/*
 * Persisted settings for a folder count flow, attached to the flow's registration as extension
 * data. CounterType decides which target must be filled in: a specific FolderId, or a FolderType
 * name picked from the folder behavior types. ChangeType and ChangeTime hold the timing settings,
 * and MaintainCountForEachUser asks for a separate count per account. The property accessors wrap
 * the private fields, which are the values the ORM and writer attributes persist.
 * GetValidationIssues checks only the target field that matches CounterType.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;

namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    [Writable]
    [ORMEntity()]
    [ExtensionForType(typeof (ElementRegistration))]
    [ValidationRules]
    public class FolderCountExtensionData : AbstractEntityExtensionData, IValidationSource
    {
        [PropertyClassification(1, "Counter Type", "Counter Setup")]
        public FolderCountType CounterType
        {
            get
            {
                return counterType;
            }
            set
            {
                counterType = value;
            }
        }


        /// <summary>
        /// FolderId and FolderType are hidden by the same CounterType value with opposite flags, so
        /// the editor shows only one of them for a given counter type.
        /// </summary>
        [FolderPickerEditor()]
        [PropertyHiddenByValue("CounterType", FolderCountType.ForFolder, false)]
        [PropertyClassification(2, "Folder", "Counter Setup")]
        public string FolderId
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        [PropertyHiddenByValue("CounterType", FolderCountType.ForFolder, true)]
        [PropertyClassification(2, "Folder Type", "Counter Setup")]
        [SelectStringEditor("AllFolderBehaviorTypes", SelectStringEditorType.DropdownList, true)]
        public string FolderType
        {
            get
            {
                return folderType;
            }
            set
            {
                folderType = value;
            }
        }

       
        [PropertyClassification(4, "Change Type", "Counter Setup")]
        public FolderChangeType ChangeType
        {
            get
            {
                return changeType;
            }
            set
            {
                changeType = value;
            }
        }

        [PropertyHiddenByValue("ChangeType", FolderChangeType.OnFolderChange, true)]
        [PropertyClassification(5, "Change Time", "Counter Setup")]
        public TimeSpan ChangeTime
        {
            get
            {
                // The field is stored in whole seconds, and any value under 10, including the
                // unset 0, is replaced on read with 120 seconds. Reading a stored 5 writes 120
                // back into the field and returns 2 minutes.
                if (changeTime < 10)
                {
                    changeTime = (int)TimeSpan.FromMinutes(2).TotalSeconds;
                }
                return TimeSpan.FromSeconds(changeTime);
            }
            set
            {
                // Fractional seconds are dropped by the int cast, so 90.7 seconds is stored as 90.
                changeTime = (int)value.TotalSeconds;
            }
        }

        [PropertyClassification(5, "Maintain Count By User", "Counter Setup")]
        public bool MaintainCountForEachUser
        {
            get
            {
                return maintainCountForEachUser;
            }
            set
            {
                maintainCountForEachUser = value;
            }
        }

        [PropertyHidden(true)]
        private string[] AllFolderBehaviorTypes
        {
            get
            {
                // Only type names are returned, not full names. These are the dropdown choices for
                // FolderType.
                return TypeUtilities.FindAllPublicTypes(typeof(IFolderBehavior), false, false).Select(f => f.Name).ToArray();
            }
        }

        public override bool IsUserSettable => false;

        /// <summary>
        /// Returns at most one fatal issue, tied to the property that needs a value, or an empty
        /// array when the check passes. ForFolder needs FolderId, and every other counter type
        /// needs FolderType, so a ForFolder counter with no FolderType still passes.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (CounterType == FolderCountType.ForFolder)
            {
                if (string.IsNullOrEmpty(FolderId))
                {
                    return new[] { new ValidationIssue(this, "Folder ID must be specified", null, BreakLevel.Fatal, "FolderId") };
                }
            }
            else if (string.IsNullOrEmpty(FolderType))
            {
                return new[] { new ValidationIssue(this, "Folder Type must be specified", null, BreakLevel.Fatal, "FolderType") };
            }
            return new ValidationIssue[0];
        }

        
        [WritableValue()]
        [ORMField()]
        private FolderCountType counterType;


        [WritableValue()]
        [ORMField()]
        private string folderId;


        [WritableValue()]
        [ORMField()]
        private string folderType;


        [WritableValue()]
        [ORMField()]
        private FolderChangeType changeType;

        /// <summary>
        /// Holds seconds, not a TimeSpan. Only ChangeTime converts it, and its getter may overwrite
        /// a value below 10.
        /// </summary>
        [ORMField()]
        [WritableValue()]
        private int changeTime;

        [WritableValue()]
        [ORMField()]
        private bool maintainCountForEachUser;
    }
}
