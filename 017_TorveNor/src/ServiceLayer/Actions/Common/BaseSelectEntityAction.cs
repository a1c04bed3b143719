/*
 * Defines the serializable settings shared by entity-picker actions: which entity types to offer,
 * which root folder to start from, and how folders, actions and visibility are shown. Two
 * protected constructors fill either the type-name list or the richer type-info list; the other
 * one stays unset. Display flags and button labels start with defaults that subclasses or callers
 * overwrite after construction. Validation issues are exposed as a data member that is computed
 * each time it is read, through a virtual hook.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public abstract class BaseSelectEntityAction : BaseActionType, IValidationSource
    {
        [DataMember]
        public string[] TypeNames { get; set; }

        [DataMember]
        public string RootFolderID { get; set; }

        [DataMember]
        public EntityTypeInfo[] EntityTypeInfos { get; set; }

        [DataMember]
        public string Title { get; set; }
        
        [DataMember]
        public string[] Filters { get; set; }
        
        /// <summary>
        /// Starts at DefaultShow so a picker that never sets ShowFolders still gets the standard
        /// folder set; subclasses such as account pickers replace it in their constructors.
        /// </summary>
        private PickerFolders showFolders = PickerFolders.DefaultShow;
        [DataMember]
        public PickerFolders ShowFolders
        {
            get { return showFolders; }
            set { showFolders = value; }
        }
        
        private PickerFolders expandFolders = PickerFolders.DefaultExpand;
        [DataMember]
        public PickerFolders ExpandFolders
        {
            get { return expandFolders; }
            set { expandFolders = value; }
        }
        
        [DataMember]
        public PickerActions Actions { get; set; }
        
        [DataMember]
        public PickerEntityVisibility EntityVisibility { get; set; }
        
        [DataMember]
        public PickerFolderVisibility FolderVisibility { get; set; }

        /// <summary>
        /// Button labels default to "OK" and "CANCEL"; a subclass can assign null to hide a label,
        /// as the move-to-folder action does for cancel.
        /// </summary>
        private string _okActionName = "OK";

        [DataMember]
        public string OkActionName
        {
            get
            {
                return _okActionName;
            }
            set
            {
                this._okActionName = value;
            }
        }

        private string _cancelActionName = "CANCEL";

        [DataMember]
        public string CancelActionName
        {
            get
            {
                return this._cancelActionName;
            }
            set
            {
                this._cancelActionName = value;
            }
        }

        /// <summary>
        /// Fills TypeNames only; EntityTypeInfos stays null, so consumers must handle either list
        /// being absent.
        /// </summary>
        protected BaseSelectEntityAction(string name, string description, string category, string[] typeName, string rootFolderId) : base(name, description, category)
        {
            TypeNames = typeName;
            RootFolderID = rootFolderId;
        }

        /// <summary>
        /// Mirror of the other constructor: EntityTypeInfos is set and TypeNames stays null.
        /// </summary>
        protected BaseSelectEntityAction(string name, string description, string category, EntityTypeInfo[] entityTypeInfos, string rootFolderId) : base(name, description, category)
        {
            EntityTypeInfos = entityTypeInfos;
            RootFolderID = rootFolderId;
        }

        /// <summary>
        /// The getter calls GetValidationIssues on every read, so the serialized value always
        /// reflects the current state; the empty setter ignores incoming values during
        /// deserialization.
        /// </summary>
        [DataMember]
        public ValidationIssue[] ValidationIssues
        {
            get
            {
                return this.GetValidationIssues();
            }
            set
            { }
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can iterate without a null check;
        /// subclasses override it to report real issues.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[] { };
        }
    }
}
