/*
 * Folder-held, ORM-persisted entity that wraps an ApprovalChain, whose levels and data
 * descriptions are stored as serialized bytes in rawApprovalChain. On first read the bytes are
 * deserialized into the cached approvalChain, and from then on reads use the cache. Setters update
 * the cache and reserialize the whole chain so the bytes stay in step. Validation and BeforeSave
 * reject a name already used by another chain, GetActions offers an edit action only to accounts
 * that can edit the folder, and Upgrade moves legacy chainData into the current form. ToDto and
 * ApprovalChainHelper convert to and from the DTO.
 */
namespace TorveNor.ServiceLayer.Services.Approvals
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.Folder;
    using System.Runtime.CompilerServices;

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [Writable]
    [DataContract]
    [Exportable]
    [ValidationRules]
    [CategoryClassification(0, "Setup")]
    [CategoryClassification(1, "Approval Data")]
    public class ApprovalChainEntity : AbstractFolderEntity, IValidationSource, INotifyPropertyChanged, IWritable, ICloneable

    {
        /// <summary>
        /// Cache of the deserialized rawApprovalChain; once set, neither getter reads the raw bytes
        /// again.
        /// </summary>
        ApprovalChain approvalChain;

        [WritableValue]
        [ORMPrimaryKeyField]
        private string approvalChainEntityID;

        [WritableValue]
        private bool hideNameField;

        [WritableValue]
        private bool hideDataDescriptions;

        /// <summary>
        /// Upgrade converts legacy data only when upgrading from a code version lower than this
        /// number.
        /// </summary>
        private const int REVISION_NUMBER = 40453;

        [DataMember]
        [PropertyHidden]
        public bool HideName
        {
            get
            {
                return hideNameField;
            }
            set
            {
                hideNameField = value;
                OnPropertyChanged("HideName");
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool HideDataDesctiptions
        {
            get
            {
                return hideDataDescriptions;
            }
            set
            {
                hideDataDescriptions = value;
                OnPropertyChanged("HideDataDesctiptions");
            }
        }

        [WritableValue]
        [ORMField]
        private bool allowRules;
        /// <summary>
        /// Gets the id for this entity.
        /// </summary>
        [DataMember]
        [ExcludeInDescription]
        [PropertyHidden(false)]
        public string ApprovalChainEntityID
        {
            get
            {
                // Generated on first read: an unset id gets a new GUID, which is kept, so later
                // reads and the name-conflict check see the same id.
                return approvalChainEntityID ?? (approvalChainEntityID = Guid.NewGuid().ToString());
            }
            set
            {
                approvalChainEntityID = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {

                base.EntityDescription = value;
                
            }
        }


        [PropertyClassification(0, "Name", "Setup")]
        [PropertyHiddenByValue("HideName", true)]
        [ExcludeInDescription]
        [RequiredProperty("Name is required")]
        [DataMember]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                OnPropertyChanged(nameof(EntityName));
                // IsHiddenLevel is derived from the name, so a name change also signals that
                // property.
                OnPropertyChanged(nameof(IsHiddenLevel));
            }
        }

        [ORMField]
        [WritableValue]
        bool allowExpiration;

        /// <summary>
        /// Serialized ApprovalChain stored as an ORM field; it is the source for the cached
        /// approvalChain.
        /// </summary>
        [ORMField]
        [WritableValue]
        byte[] rawApprovalChain;
        [DataMember]
        [ApprovalLevelsEditor]
        [PropertyHiddenByValue("IsHiddenLevel", true)]
        [PropertyClassification(2, "Levels", "Approval Data")]
        public virtual ApprovalData[] Levels
        {
            // Three cases: cached chain; no stored bytes, which creates a one-level default chain
            // that is cached but not serialized until a setter runs; or stored bytes, which are
            // deserialized once and cached.
            get
            {
                if (this.approvalChain != null)
                {
                    return this.approvalChain.Levels;
                }
                else if (this.rawApprovalChain == null)
                {
                    this.approvalChain = CreateDefaultApprovalChain();
                    return this.approvalChain.Levels;
                }
                else
                {
                    this.approvalChain = (ApprovalChain)TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Deserialize(this.rawApprovalChain, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                    return this.approvalChain.Levels;
                }
            }
            set
            {
                // With nothing stored, creates a chain with no levels, unlike the DataDescriptions
                // setter, which starts from the one-level default.
                if (this.approvalChain == null)
                    this.approvalChain = this.rawApprovalChain != null
                        ? (ApprovalChain)TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Deserialize(this.rawApprovalChain, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate)
                        : new ApprovalChain();
                // Reserializing the whole chain after each change keeps rawApprovalChain, the
                // persisted form, matching the cache.
                this.approvalChain.Levels = value;
                this.rawApprovalChain = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(this.approvalChain);
                OnPropertyChanged("Levels");
            }
        }

        [PropertyClassification(4, "Allow Rules", "Approval Data")]
        [DataMember]
        [PropertyHiddenByValue("IsHiddenLevel", true)]
        public bool AllowRules
        {
            get
            {
                return this.allowRules;
            }
            set
            {
                this.allowRules = value;
                OnPropertyChanged("AllowRules");
                // Also signals Levels, so anything bound to the levels re-reads them after the
                // flag changes.
                OnPropertyChanged("Levels");
            }
        }

        [PropertyClassification(3, "Allow Expiration", "Approval Data")]
        [DataMember]
        [PropertyHiddenByValue("IsHiddenLevel", true)]
        public bool AllowExpiration
        {
            get
            {
                return allowExpiration;
            }
            set
            {
                allowExpiration = value;
                OnPropertyChanged("AllowExpiration");
                // Like AllowRules, this also raises a change for Levels.
                OnPropertyChanged("Levels");
            }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsHiddenLevel
        {
            get
            {
                // Example: a null or empty name gives true, which hides levels, rules and
                // expiration through their PropertyHiddenByValue attributes. The setter ignores
                // any value.
                return string.IsNullOrEmpty(this.EntityName);
            }
            internal set
            {
            }
        }
        /// <summary>
        /// Legacy storage of the serialized chain, read only by Upgrade.
        /// </summary>
        [ORMField]
        [WritableValue]
        byte[] chainData;

        [DataMember]
        [PropertyClassification(1, "Data Definitions", "Setup")]
        [LinkArrayEditor()]
        [PropertyHiddenByValue("HideDataDesctiptions", true)]
        public FlowInputDataDescription[] DataDescriptions
        {
            get
            {
                if (this.approvalChain != null)
                {
                    return this.approvalChain.ApprovalData;
                }
                // Unlike Levels, nothing stored yields null here and no default chain is created.
                if (this.rawApprovalChain == null)
                {
                    return null;
                }
                this.approvalChain = (ApprovalChain)TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Deserialize(this.rawApprovalChain, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                return this.approvalChain.ApprovalData;
            }
            set
            {
                if (this.approvalChain == null)
                {
                    // With nothing stored, starts from the one-level default, so setting
                    // descriptions first also yields one level.
                    this.approvalChain = this.rawApprovalChain != null
                        ? (ApprovalChain)TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Deserialize(this.rawApprovalChain, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate)
                        : CreateDefaultApprovalChain();
                }
                this.approvalChain.ApprovalData = value;
                this.rawApprovalChain = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(this.approvalChain);
                OnPropertyChanged("DataDescriptions");
            }
        }

        /// <summary>
        /// Gets available actions in UI
        /// </summary>
        /// <param name="userContext">User Context</param>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> toReturn = new List<BaseActionType>();
            // The folder permission is looked up as the system user for the caller's account;
            // without the CanEdit bit the returned array is empty.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, userContext.GetAccount().AccountID) & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                toReturn.Add
                    (
                        new EditObjectAction(typeof(ApprovalChainEntity), "Edit Approval Chain", "Edits approval chain", null,
                            delegate ()
                            {
                                // The edit action works on this same instance, not a copy, so
                                // edits change this object directly.
                                return this;
                            },
                            SaveApprovalChain
                        )
                        { OkActionName = "SAVE APPROVAL CHAIN", CancelActionName = null }
                    );
            }
            return toReturn.ToArray();
        }

        /// <summary>
        /// The edited object must be an ApprovalChainEntity, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        internal static void SaveApprovalChain(AbstractUserContext usercontext, object obj)
        {
            var newchain = (ApprovalChainEntity)obj;
            ORM<ApprovalChainEntity> orm = new ORM<Approvals.ApprovalChainEntity>();
            orm.Store(newchain);

        }
        /// <summary>
        /// Gets the validation issues
        /// </summary>
        /// <returns>Issue list</returns>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            // Reading Levels on an entity with nothing stored creates the one-level default, so
            // this fires only for an explicitly empty level array.
            if (this.Levels.Length == 0)
            {
                validationIssues.Add(new ValidationIssue(this, "At least one level should be specified", "There are no levels defined", BreakLevel.Fatal, "ApprovalChain"));
            }
            // Here only new entities are checked for a name clash; BeforeSave checks on every
            // save.
            if (IsNew() && IsNameBusyAlready())
            {
                validationIssues.Add(new ValidationIssue(this, "The approval chain with the same name exists already", "This name is busy", BreakLevel.Fatal, "EntityName"));
            }
            return validationIssues.ToArray();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Throws instead of returning an issue, so a duplicate name stops the save even when
            // validation was skipped.
            if (IsNameBusyAlready())
            {
                throw new BusinessRuleException($"{GetType().Name} already exists with name '{EntityName}'");
            }
        }

        public object Clone()
        {
            // A shallow copy: the clone shares the level and description arrays, the cached chain
            // and the raw bytes with the original.
            return (ApprovalChainEntity)this.MemberwiseClone();
        }

        public ApprovalChainEntityDto ToDto()
        {
            return new ApprovalChainEntityDto()
            {
                AllowExpiration = this.AllowExpiration,
                AllowRules = this.AllowRules,
                ApprovalChainEntityID = this.ApprovalChainEntityID,
                DataDescriptions = this.DataDescriptions,
                EntityDescription = this.EntityDescription,
                EntityName = this.EntityName,
                HideDataDesctiptions = this.HideDataDesctiptions,
                HideName = this.HideName,
                Levels = this.Levels,
                IsExistsInDb = this.IsExistsInDb
            };
        }

        /// <summary>
        /// Every read runs a database existence query for the current id.
        /// </summary>
        public bool IsExistsInDb => new ORM<ApprovalChainEntity>().Exists(this.ApprovalChainEntityID);

        /// <summary>
        /// Checks is the current item name busy already by another item.
        /// </summary>
        /// <returns>Is busy already?</returns>
        private bool IsNameBusyAlready()
        {
            // Fetches every stored entity of this type whose entity_name equals this name; it
            // counts as busy when any of them has a different id. Example: stored rows named
            // "Finance" with ids A and B, and this entity has id A, so B makes it busy.
            var orm = new DynamicORM();
            var entities = orm.Fetch(this.GetType(), new FieldWhereCondition("entity_name", QueryMatchType.Equals, this.EntityName));
            return entities != null && entities.Any(e => ((ApprovalChainEntity)e).ApprovalChainEntityID != this.ApprovalChainEntityID);
        }

        private void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private ApprovalChain CreateDefaultApprovalChain()
        {
            ApprovalChain chain = new ApprovalChain();
            // The default chain has exactly one new ApprovalData level.
            chain.Levels = new ApprovalData[] { new ApprovalData() };
            return chain;
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public byte[] ApprovalChainData
        {
            get
            {
                return this.chainData;
            }
            set
            {
                this.chainData = value;
            }
        }

        internal void Upgrade()
        {
            // Runs only when upgrading from a code version below REVISION_NUMBER and legacy
            // chainData is present.
            if(ZenriVia.UPGRADE_FROM_CODE_VERSION < REVISION_NUMBER && chainData != null)
            {
                try
                {
                    ApprovalChain chain = (ApprovalChain)ObjectGraphSerializer.Deserialize(this.chainData, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                    if(chain != null)
                    {
                        // Assigning through the setters reserializes the chain into
                        // rawApprovalChain before Store writes the entity.
                        this.Levels = chain.Levels;
                        this.DataDescriptions = chain.ApprovalData;
                        this.Store();
                    }
                    // When deserialization yields null, chainData is cleared without storing
                    // anything.
                    this.chainData = null;
                }
                catch (Exception)
                {
                    // Any exception is logged at Info level and swallowed, leaving chainData
                    // unchanged.
                    new Log(typeof(ApprovalChainEntity)).Info("Error on upgrading approval chain");
                }
            }
        }
    }
}
