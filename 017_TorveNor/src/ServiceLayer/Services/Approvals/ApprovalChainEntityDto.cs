/*
 * Editable, serializable view model of an approval chain, used by the property editor and
 * registered as an editing context by ApprovalChainEntityService. Each setter stores its field and
 * raises PropertyChanged, and several also raise notifications for dependent properties so the
 * editor re-evaluates visibility. EntityName drives IsHiddenLevel, which hides Levels until a name
 * is entered. The Hide* flags drive the visibility of their matching fields, and AllowRules and
 * AllowExpiration refresh Levels. The [WritableValue] fields hold the persisted state; the public
 * properties expose them with change notification.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    [Writable]
    [DataContract]
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    public class ApprovalChainEntityDto : INotifyPropertyChanged
    {
        [WritableValue]
        private string entityFolderID;

        [WritableValue]
        private string approvalChainEntityID;

        [WritableValue]
        private bool allowRules;

        [WritableValue]
        private bool allowExpiration;

        [WritableValue]
        private string entityDescription;

        [WritableValue]
        private string entityName;

        /// <summary>
        /// Starts with one empty level, so a new chain shows a single level ready to fill in.
        /// </summary>
        [WritableValue]
        private ApprovalData[] levels = new[] { new ApprovalData() };

        [WritableValue]
        private TorveNor.Design.Flow.FlowInputDataDescription[] dataDescriptions; 

        [WritableValue]
        private bool hideNameField;

        [WritableValue]
        private bool hideDataDescriptions;

        [WritableValue]
        private bool hideAllowRules;

        [WritableValue]
        private bool hideAllowExpiration;

        /// <summary>
        /// Gates AllowRules, whose getter reads true only once this flag is set.
        /// </summary>
        [WritableValue]
        private bool isExistsInDb;

        [DataMember]
        [PropertyHidden(true)]
        public bool HideName
        {
            get => this.hideNameField;
            set
            {
                this.hideNameField = value;
                this.OnPropertyChanged();
                // IsHiddenLevel is also announced so the editor re-reads the computed visibility.
                this.OnPropertyChanged("IsHiddenLevel");
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public bool HideDataDesctiptions
        {
            get => this.hideDataDescriptions;
            set
            {
                this.hideDataDescriptions = value;
                this.OnPropertyChanged("HideName");
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public bool HideAllowRules
        {
            get => this.hideAllowRules;
            set
            {
                this.hideAllowRules = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public bool HideAllowExpiration
        {
            get => this.hideAllowExpiration;
            set
            {
                this.hideAllowExpiration = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHidden(false)]
        public string ApprovalChainEntityID
        {
            // Lazily assigns a new GUID on first read while the field is null. The getter
            // therefore never returns null, and an empty value only appears if an empty string was
            // set explicitly.
            get => this.approvalChainEntityID ?? (this.approvalChainEntityID = Guid.NewGuid().ToString());
            set
            {
                this.approvalChainEntityID = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHidden]
        public string EntityDescription
        {
            get => this.entityDescription;
            set
            {
                this.entityDescription = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHiddenByValue("HideName", true)]
        [PropertyClassification("Name", 0)]
        [RequiredProperty("Name is required")]
        public string EntityName
        {
            get => this.entityName;
            set
            {
                this.entityName = value;
                this.OnPropertyChanged();
                // Entering or clearing a name flips IsHiddenLevel, which hides Levels, so the
                // editor is told to re-check it.
                this.OnPropertyChanged("IsHiddenLevel");
            }
        }



        [DataMember]
        [ApprovalLevelsEditor]
        [PropertyHiddenByValue("IsHiddenLevel", true)]
        [PropertyClassification("Levels", 5)]
        public virtual ApprovalData[] Levels
        {
            get => this.levels;
            set
            {
                this.levels = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHiddenByValue("HideAllowRules", true)]
        [PropertyClassification("AllowRules", 15)]
        public bool AllowRules
        {
            // Reads true only when both the stored flag and IsExistsInDb are set. For example,
            // allowRules true with IsExistsInDb false gives false, so a chain that is not yet
            // stored never reports rules as allowed.
            get => this.allowRules && this.IsExistsInDb;
            set
            {
                this.allowRules = value;
                this.OnPropertyChanged();
                // Levels is announced as well, so the levels editor is redrawn after this setting
                // changes.
                this.OnPropertyChanged("Levels");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("HideAllowExpiration", true)]
        [PropertyClassification("AllowExpiration", 10)]
        public bool AllowExpiration
        {
            get => this.allowExpiration;
            set
            {
                this.allowExpiration = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged("Levels");
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsHiddenLevel
        {
            // Computed from EntityName on every read; the empty setter lets the property be a data
            // member without storing anything.
            get => string.IsNullOrEmpty(this.EntityName);
            set
            {
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsExistsInDb
        {
            get => this.isExistsInDb;
            set
            {
                this.isExistsInDb = value;
                // AllowRules' getter depends on this value, so that property's change is announced
                // instead of this one.
                this.OnPropertyChanged("AllowRules");
            }
        }

        [DataMember]
        [LinkArrayEditor(ArraySortOrder.None)]
        [PropertyHiddenByValue("HideDataDesctiptions", true)]
        public TorveNor.Design.Flow.FlowInputDataDescription[] DataDescriptions
        {
            get => this.dataDescriptions;
            set
            {
                this.dataDescriptions = value;
                this.OnPropertyChanged();
            }
        }


        [DataMember]
        [PropertyHidden]
        public string EntityFolderID
        {
            // Normalizes an empty folder id to null when read. Unlike the other properties, this
            // setter raises no PropertyChanged.
            get { return string.IsNullOrEmpty(this.entityFolderID) ? null : this.entityFolderID; }
            set { this.entityFolderID = value; }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj is ApprovalChainEntityDto entity)
            {
                // Compares scalar values but only the lengths of Levels and DataDescriptions, not
                // their contents. Two DTOs with the same number of differently configured levels
                // compare equal. AllowRules is compared through its getter, so IsExistsInDb also
                // affects that term.
                return this.ApprovalChainEntityID == entity.ApprovalChainEntityID
                       && this.EntityDescription == entity.EntityDescription
                       && this.EntityName == entity.EntityName
                       && this.Levels?.Length == entity.Levels?.Length
                       && this.AllowRules == entity.AllowRules
                       && this.AllowExpiration == entity.AllowExpiration
                       && this.IsExistsInDb == entity.IsExistsInDb
                       && this.EntityFolderID == entity.EntityFolderID
                       && this.DataDescriptions?.Length == entity.DataDescriptions?.Length;
            }

            return false;
        }
    }
}
