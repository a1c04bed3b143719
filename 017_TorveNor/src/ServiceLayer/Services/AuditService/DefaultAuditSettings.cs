/*
 * Holds the stored auditing configuration: switches for data auditing and each kind of activity
 * auditing, whether records are stored immediately or queued, the session-history archive period,
 * and AuditSettingsType rows naming entity types to audit. IsAudited answers from a static set
 * built on first use from those rows plus every public type implementing IAuditEntity or
 * IChangedEntity; setting TypesToAudit clears that set. GetActions offers editing only to users
 * with full folder permission or administrator rights. Each AuditSettingsType row stores one type
 * name picked from public BaseORMEntity types.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions.Common;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    [ORMEntity("default_audit_settings", OldName = "module_settings_default_audit_settings")]
    [DataContract]
    public class DefaultAuditSettings : AbstractModuleSettings, System.ComponentModel.INotifyPropertyChanged, IInitializable
    {
        #region Instance StuffDefaultAuditSettingsPage
        static DefaultAuditSettings instance;
        #endregion

        /// <summary>
        /// Backing relationship for TypesToAudit, linked by the auditSettingsId column, with
        /// DeleteOrphans enabled.
        /// </summary>
        ORMOneToManyRelationship<AuditSettingsType> typeArchiveSettings = new ORMOneToManyRelationship<AuditSettingsType>("auditSettingsId", false)
        {
            DeleteOrphans = true
        };

        #region Constructors
        public DefaultAuditSettings()
        {
            EntityName = "Auditing Settings";
        }
        #endregion
        #region Singleton
        /// <summary>
        /// Not locked: threads reading it before it is set may each fetch the settings, and the
        /// last assignment wins.
        /// </summary>
        public static DefaultAuditSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings();
                }
                return instance;
            }
        }
        #endregion

        #region Public Properties
        [DataMember]
        [PropertyClassification(0, "Enable Auditing", "Data Auditing")]
        public bool EnableAuditing
        {
            get { return enableAuditing; }
            // Also raises TypesToAudit, whose visibility depends on EnableAuditing through
            // PropertyHiddenByValue, so editors refresh it.
            set
            {
                enableAuditing = value;
                OnPropertyChanged("EnableAuditing");
                OnPropertyChanged("TypesToAudit");
            }
        }
        [DataMember]
        [PropertyClassification(1, "Types To Audit", "Data Auditing")]
        [PropertyHiddenByValue("EnableAuditing", false, true)]
        public AuditSettingsType[] TypesToAudit
        {
            get { return this.typeArchiveSettings.Items; }
            // Replacing the list clears the static auditTypes cache so the next IsAudited call
            // rebuilds it; AnyAuditSettings keeps its cached value until BeforeSave.
            set
            {
                this.typeArchiveSettings.Items = value;
                OnPropertyChanged("TypesToAudit");
                ResetAuditTypes();
            }
        }

        [DataMember]
        [ORMField()]
        [PropertyClassification(3, "Enable Audit for Report Executions", "Activity Auditing")]
        public bool ReportExcecution { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(4, "Enable Audit for User Login", "Activity Auditing")]
        public bool UserLogin { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(5, "Enable Audit for Sessions", "Activity Auditing")]
        public bool SessionAuditEnabled { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(6, "Enable Audit for Log Settings", "Activity Auditing")]
        public bool LogSettings { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(7, "Enable Audit For Query Editor", "Activity Auditing")]
        public bool EnableAuditForQueryEditor { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(8, "Enable Audit For Feature Installation", "Activity Auditing")]
        public bool FeatureInstallation { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(9, "Enable Audit For Import Entities", "Activity Auditing")]
        public bool ImportEntities { get; set; }

        [DataMember]
        [ORMField()]
        [PropertyClassification(10, "Enable Audit For Export Entities", "Activity Auditing")]
        public bool ExportEntities { get; set; }

        /// <summary>
        /// AuditService.StoreAuditMessage queues records as thread jobs when this is Queued and
        /// stores them directly otherwise.
        /// </summary>
        [DataMember]
        [ORMField()]
        [PropertyClassification(14, "Process", "Settings")]
        public AuditingProcess Process { get; set; }

        /// <summary>
        /// For example, a stored 0 reads back as 90 while a stored 30 reads back as 30; only zero
        /// is replaced.
        /// </summary>
        [DataMember]
        [ORMField()]
        [PropertyClassification(15, "Auto Archive Session History after Days", "Settings")]
        // special check here - after upgrade with this property, value will be 0, which is not valid - use default in such case
        public int AutoArchiveSessionHistoryAfterDays { get { return autoArchiveSessionHistoryAfterDays == 0 ? 90 : autoArchiveSessionHistoryAfterDays; } set { autoArchiveSessionHistoryAfterDays = value; } }


        #endregion

        #region Private Properties
        /// <summary>
        /// The ORM persists this private field; the EnableAuditing property carries no ORMField of
        /// its own.
        /// </summary>
        [ORMField]
        bool enableAuditing;

        int autoArchiveSessionHistoryAfterDays = 90;
        #endregion

        #region Public Methods
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(String name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region IInitializable Methods
        /// <summary>
        /// Fetches the settings through the accessor, then, if this object's EntityName is empty,
        /// gives it a default name and saves through the accessor.
        /// </summary>
        public void Initialize()
        {
            ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings();
            if (String.IsNullOrEmpty(EntityName))
            {
                EntityName = "Default Auditing Settings";
                ModuleSettingsAccessor<DefaultAuditSettings>.SaveSettings();
            }
        }
        #endregion
        #region Entity Methods

        /// <summary>
        /// Computed once from whether the relationship holds any rows, then cached in
        /// anyAuditSettings until BeforeSave clears it.
        /// </summary>
        internal Boolean AnyAuditSettings
        {
            get
            {
                if (this.anyAuditSettings.HasValue)
                {
                    return (Boolean)this.anyAuditSettings;
                }
                this.anyAuditSettings = (this.typeArchiveSettings.Count > 0);
                return (Boolean)this.anyAuditSettings;
            }
        }

        Boolean? anyAuditSettings = null;

        /// <summary>
        /// Static cache shared by every instance; null means the next IsAudited call rebuilds it.
        /// </summary>
        internal static HashSet<Type> auditTypes = null;

        /// <summary>
        /// Permission is looked up with a system context on this object's folder. The mask test
        /// needs every bit of All: if All were Read | Write, a user holding only Read gets Read
        /// &amp; All = Read, not All, and falls through to the rights checks; when none pass, an
        /// empty array comes back.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Accounts.Account account = userContext.GetAccount();
            FolderPermission matchingPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            if (FolderPermission.All == (FolderPermission.All & matchingPermission) ||
                account.GetUserRights<PortalAdministratorModuleRight>() != null ||
                account.IsAdministrator())
            {
                return new BaseActionType[]{
                    new EditEntityAction(typeof(DefaultAuditSettings), "Edit", "Edit Settings"){
                        IsDefaultGridAction = true
                    }
                };
            }
            return new BaseActionType[]{
            };
        }
        #endregion

        #region Helper Methods
        public override void BeforeSave()
        {
            base.BeforeSave();
            this.anyAuditSettings = null;
        }
        /// <summary>
        /// Returns false while the instance is not Started, before touching Instance, so no
        /// settings are fetched that early.
        /// </summary>
        public static bool ShouldAudit(Type getType)
        {
            if (Settings.InstanceSettings.Status != InstanceStatus.Started)
                return false;

            return Instance.IsAudited(getType);
        }

        internal bool IsAudited(Type getType)
        {
            if (Settings.InstanceSettings.Status != InstanceStatus.Started)
                return false;

            // Double-checked: the set is built in a local and assigned in one step, so readers
            // outside the lock see either null or a finished set.
            if (auditTypes == null)
            {
                lock (this)
                {
                    if (auditTypes == null)
                    {
                        HashSet<Type> newList = new HashSet<Type>();
                        foreach (AuditSettingsType ast in TypesToAudit)
                        {
                            // Type names that do not resolve are skipped rather than failing the
                            // build.
                            Type auditType = TypeUtilities.FindTypeByFullName(ast.TypeName, true);
                            if (auditType != null)
                                newList.Add(auditType);
                        }
                        // IAuditEntity and IChangedEntity implementations are added whatever the
                        // configured list holds, so they are audited whenever the instance is
                        // Started.
                        foreach (Type auditType in TypeUtilities.FindAllPublicTypes(typeof(IAuditEntity), true, true))
                        {
                            if (!newList.Contains(auditType))
                                newList.Add(auditType);
                        }
                        foreach (Type auditType in TypeUtilities.FindAllPublicTypes(typeof(IChangedEntity), true, true))
                        {
                            if (!newList.Contains(auditType))
                                newList.Add(auditType);
                        }
                        auditTypes = newList;
                    }
                }
            }
            // Exact type match: a configured base type does not make its subclasses audited unless
            // they reach the set another way.
            return auditTypes.Contains(getType);
        }

        /// <summary>
        /// Only clears the cache; the next IsAudited call rebuilds it.
        /// </summary>
        public void ResetAuditTypes()
        {
            lock (this)
            {
                auditTypes = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// One row of the TypesToAudit list, holding a single type full name.
    /// </summary>
    [ORMEntity]
    public class AuditSettingsType : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [PropertyHidden]
        public string Id { get { return id; } set { id = value; } }

        [ORMField]
        private string typeName;

        [SelectStringEditor("TypeNames", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new[] { "Archive Settings" }, "Type Name", 0)]
        public string TypeName { get { return typeName; } set { typeName = value; } }

        /// <summary>
        /// Dropdown source for TypeName: full names of public BaseORMEntity types, scanned afresh
        /// on each read.
        /// </summary>
        [PropertyHidden(true)]
        public string[] TypeNames
        {
            get
            {
                    return
                        TypeUtilities.FindAllPublicTypes(typeof(BaseORMEntity), true)
                            .Select(t => t.FullName)
                            .ToArray();
            }
        }

        /// <summary>
        /// Shows the type name, or a fixed label while none is chosen.
        /// </summary>
        public override string ToString()
        {
            return TypeName ?? "Audit Type Record";
        }
    }
}
