/*
 * Data contract for one approval chain entity, edited through property attributes: its name,
 * description, folder, approval levels and flow input descriptions, plus flags that hide fields.
 * Most setters raise PropertyChanged, and several also raise it for properties computed from the
 * value they set, such as IsHiddenLevel from EntityName and AllowRules from IsExistsInDb. The
 * identifier is created lazily on first read. Equals compares scalar values and only the lengths
 * of the two arrays.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.CompilerServices;
using TorveNor.Utilities;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [DataContract]
    [Writable]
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
        /// Starts with one default level, so a new entity already has a level to edit; assigning
        /// through Levels replaces the whole array, null included.
        /// </summary>
        [WritableValue]
        private ApprovalData[] levels = new[] { new ApprovalData() };

        [WritableValue]
        private FlowInputDataDescription[] dataDescriptions;
        
        [WritableValue]
        private bool hideNameField;

        [WritableValue]
        private bool hideDataDescriptions;

        [WritableValue]
        private bool hideAllowRules;

        [WritableValue]
        private bool hideAllowExpiration;

        /// <summary>
        /// Tracks whether the entity has been stored; AllowRules reads true only while this is
        /// true.
        /// </summary>
        [WritableValue]
        private bool isExistsInDb;


        [DataMember]
        [PropertyHidden(true)]
        public bool HideName
        {
            get
            {
                return hideNameField;
            }

            set
            {
                hideNameField = value;
                this.OnPropertyChanged();
                // IsHiddenLevel is announced too, so listeners also re-read it when the name field
                // is shown or hidden.
                this.OnPropertyChanged(nameof(IsHiddenLevel));
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public bool HideDataDesctiptions
        {
            get
            {
                return hideDataDescriptions;
            }

            set
            {
                hideDataDescriptions = value;
                this.OnPropertyChanged(nameof(HideName));
            }
        }


       [DataMember]
        [PropertyHidden(true)]
        public bool HideAllowRules
        {
            get
            {
                return hideAllowRules;
            }

            set
            {
                hideAllowRules = value;
                this.OnPropertyChanged(nameof(HideAllowRules));
            }
        }

       [DataMember]
        [PropertyHidden(true)]
        public bool HideAllowExpiration
        {
            get
            {
                return hideAllowExpiration;
            }

            set
            {
                hideAllowExpiration = value;
                this.OnPropertyChanged(nameof(HideAllowExpiration));
            }
        }
        [DataMember]
        [PropertyHidden(false)]
        public string ApprovalChainEntityID
        {
            get
            {
                // The first read creates a GUID string and stores it, so later reads, Equals and
                // serialization all see the same id; setting null makes the next read create a new
                // one.
                return approvalChainEntityID ?? (approvalChainEntityID = Guid.NewGuid().ToString());
            }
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
            get
            {
                return entityDescription;
            }
            set
            {
                entityDescription = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHiddenByValue(nameof(HideName), true, true)]
        [PropertyClassification("Name", 0)]
        [RequiredProperty("Name is required")]
        public string EntityName
        {
            get
            {
                return entityName;
            }
            set
            {
                entityName = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(IsHiddenLevel));
            }
        }

        [DataMember]
        [ApprovalLevelsEditor]
        [PropertyHiddenByValue(nameof(IsHiddenLevel), true, true)]
        [PropertyClassification("Levels", 5)]
        public virtual ApprovalData[] Levels
        {
            get
            {
                return levels;
            }
            set
            {
                levels = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHiddenByValue(nameof(HideAllowRules), true, true)]
        [PropertyClassification("AllowRules", 15)]
        public bool AllowRules
        {
            get
            {
                // Reports the stored flag only for an entity that exists in the database: with
                // allowRules true and isExistsInDb false this returns false, and Equals compares
                // this combined value.
                return allowRules && IsExistsInDb;
            }
            set
            {
                allowRules = value;
                this.OnPropertyChanged();
                // Levels is announced as well, so anything bound to the levels re-reads them after
                // this flag changes; AllowExpiration does the same.
                this.OnPropertyChanged(nameof(Levels));
            }
        }

        [DataMember]
        [PropertyHiddenByValue(nameof(HideAllowExpiration), true, true)]
        [PropertyClassification("AllowExpiration", 10)]
        public bool AllowExpiration
        {
            get
            {
                return allowExpiration;
            }
            set
            {
                allowExpiration = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(Levels));
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsHiddenLevel
        {
            get
            {
                // Computed only from EntityName: a null or empty name gives true, a non-empty name
                // such as "Chain A" gives false; the PropertyHiddenByValue attribute on Levels
                // names this property.
                return string.IsNullOrEmpty(EntityName);
            }
            // A set accessor is needed for a DataMember property to be deserialized; assigned
            // values are dropped because the value is derived from EntityName.
            set
            {
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsExistsInDb
        {
            get
            {
                return isExistsInDb;
            }
            set
            {
                isExistsInDb = value;
                // Only AllowRules is announced, since its getter depends on this flag; no event is
                // raised under this property's own name.
                this.OnPropertyChanged(nameof(AllowRules));
            }

        }

        [DataMember]
        [LinkArrayEditor(ArraySortOrder.None)]
        [PropertyHiddenByValue(nameof(HideDataDesctiptions), true, true)]
        public FlowInputDataDescription[] DataDescriptions
        {
            get
            {
                return dataDescriptions;
            }
            set
            {
                dataDescriptions = value;
                this.OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyHidden]
        public string EntityFolderID
        {
            get
            {
                // An empty folder id is normalized to null, so "" and null compare equal in
                // Equals; the setter stores the raw value and raises no PropertyChanged.
                if (String.IsNullOrEmpty(entityFolderID))
                {
                    return null;
                }
                else
                    return entityFolderID;
            }
            set => entityFolderID = value;
        }


        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // propertyName defaults to the calling member's name through CallerMemberName, so
            // parameterless calls inside a setter report that property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override bool Equals(object obj)
        {
            // Levels and DataDescriptions are compared only by count
            if (obj is ApprovalChainEntityDto entityDto)
            {
                // Goes through the getters, so an unread id is generated here and two fresh
                // instances differ by id, and AllowRules compares the combined value; arrays of
                // equal length but different items count as equal, and two null arrays match.
                return ApprovalChainEntityID == entityDto.ApprovalChainEntityID
                       && EntityDescription == entityDto.EntityDescription
                       && EntityName == entityDto.EntityName
                       && AllowRules == entityDto.AllowRules
                       && AllowExpiration == entityDto.AllowExpiration
                       && IsExistsInDb == entityDto.IsExistsInDb
                       && EntityFolderID == entityDto.EntityFolderID
                       && Levels?.Length == entityDto.Levels?.Length
                       && DataDescriptions?.Length == entityDto.DataDescriptions?.Length;
            }

            // Any other type, or null, is not equal.
            return false;
        }
    }
}
