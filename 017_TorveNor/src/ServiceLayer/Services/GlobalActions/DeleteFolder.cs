/*
 * Holds the options a user picks when deleting a folder: delete everything, or keep the contents
 * and move them to the parent or to a chosen folder. Attributes group these options, and they show
 * or hide the keep and target-folder fields based on the current Delete and Keep values. Each
 * setter raises PropertyChanged so listeners can react. GetValidationIssues blocks choices that
 * cannot be carried out.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.GlobalActions
{
	class DeleteFolder : IValidationSource, System.ComponentModel.INotifyPropertyChanged
    {
        #region private Properties
        /// <summary>
        /// Backing values for the public properties. folderId is set once by the constructor and
        /// exposed read-only through CurrentFolderId.
        /// </summary>
        private string folderId { get; set; }
        private string newParentFolderID { get; set; }
        private DeleteOptions delete { get; set; }
        private KeepOptions keep { get; set; }
        #endregion

        #region public Properties
        [PropertyHidden]
        public string CurrentFolderId { get { return folderId; } }

        [PropertyClassification(new string[] { "Delete Options" }, "Delete Options", 1)]
        public DeleteOptions Delete
        {
            get
            {
                return delete; 
            }
            set
            {
                delete = value;
                OnPropertyChanged("Delete");
            }
        }

        [PropertyHiddenByValue("Delete", DeleteOptions.Complete, true)]
        [PropertyClassification(new string[] { "Keep Folder Content Options" }, "Keep Options", 1)]
        public KeepOptions Keep
        {
            get
            {
                return keep;
            }
            set
            {
                keep = value;
                OnPropertyChanged("Keep");

            }
        }

        /// <summary>
        /// This field matters only when contents are kept and moved to a specific folder. The
        /// folder picker supplies the folder ID.
        /// </summary>
        [PropertyHiddenByValue("Delete", DeleteOptions.KeepContents, false)]
        [PropertyHiddenByValue("Keep", KeepOptions.MoveToFolder, false)]
        [FolderPickerEditor]
        [PropertyClassification(new string[] { "Keep Folder Content Options" }, "Move Contents To Folder", 2)]
        public string NewParentFolderID {
            get
            {
                return newParentFolderID;
            }
            set
            {
                newParentFolderID = value;
                OnPropertyChanged("NewParentFolderID");
            }
        }
        #endregion

        /// <summary>
        /// Takes the ID of the folder being deleted. Validation later looks up this ID to find the
        /// folder's parent.
        /// </summary>
        public DeleteFolder(string SeletedfolderId)
        {
            folderId = SeletedfolderId;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            IList<ValidationIssue> issues = new List<ValidationIssue>();
            // Moving to a specific folder needs a target. A null or empty ID produces a fatal
            // issue attached to NewParentFolderID.
            if (this.Delete == DeleteOptions.KeepContents && this.Keep == KeepOptions.MoveToFolder && string.IsNullOrEmpty(this.NewParentFolderID))
            {
                issues.Add(new ValidationIssue(this, "Please Select a Folder", "Please Select a folder", BreakLevel.Fatal, "NewParentFolderID"));
            }
            // A folder whose EntityFolderID is null is a root, so it has no parent to take its
            // contents. This choice produces a fatal issue attached to Keep.
            if(FolderService.Instance.GetByID(new SystemUserContext(), this.CurrentFolderId).EntityFolderID == null && this.Delete == DeleteOptions.KeepContents && this.Keep == KeepOptions.MoveToParent)
            {
                issues.Add(new ValidationIssue(this, "Cannot copy content of Current folder to Root Folder", "Cannot copy content of Current folder to Root Folder", BreakLevel.Fatal, "Keep"));
            }

            return issues.ToArray();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a call on null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));            
        }
    }
}
