/*
 * Defines a cache as a stored, editable configuration entity. The entity is keyed by its
 * configuration name and can name a flow that fills missing entries. Concrete subclasses supply
 * `Create<T>`, which builds the live cache that `CacheFactory` keeps for a configuration name,
 * instance name and item type. The fill-flow properties are read by the factory when it creates a
 * cache. `GetExportEntities` adds the flow's registration to an export. Property setters raise
 * `PropertyChanged` so bound editors refresh.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Data.Caching.Interface
{
    /// <summary>
    /// Base for persisted cache definitions, which `CacheFactory.FindCacheDefinition` loads by
    /// configuration name and then asks to create cache instances.
    /// </summary>
    [Writable]
    [ExcludeFromEntityDataSourceFactory]
    public abstract class BaseCache : AbstractFolderEntity, INotifyPropertyChanged, IExportable
    {
        /// <summary>
        /// Primary key of the stored definition; `CacheFactory` looks definitions up by exactly
        /// this value, so it must match the configuration name callers pass in.
        /// </summary>
        [ORMPrimaryKeyField]
        private string configurationName;

        [ORMField]
        private string initialCacheFillFlow;
        [ORMField]
        private bool fillCacheUsingFlow;

        /// <summary>
        /// Builds the live cache for one configuration, instance and item type; `CacheFactory`
        /// throws if this returns null and reaches it by reflection under the name "Create" in the
        /// non-generic path.
        /// </summary>
        public abstract ICache<T> Create<T>(string configName, string instanceName, bool clusterAware);

        [WritableValue]
        [PropertyClassification(new string[] { "Cache Information" }, "Configuration Name", 0)]
        [RequiredProperty("Configuration Name is Required")]
        public string ConfigurationName 
        {
            get
            {
                return configurationName;
            }
            set
            {
                this.configurationName = value;
                OnPropertyChanged("ConfigurationName");
            }
        }

        [WritableValue]
        [PropertyHidden]
        [ExcludeInDescription]
        public override string EntityName 
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Cache Information" }, "Configuration Descripton", 1)]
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

        /// <summary>
        /// Copies the configuration name into `EntityName` before the base save runs, so the hidden
        /// entity name always follows the key.
        /// </summary>
        public override void BeforeSave()
        {
            this.EntityName = this.configurationName;
            base.BeforeSave();
        }


        /// <summary>
        /// Offers only an edit action, and only when the current account's effective folder
        /// permissions on the definition's folder include `CanEdit`.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> returnActions = new List<BaseActionType>();
            Account account = userContext.GetAccount();

            FolderPermission effectivePermissions = FolderPermission.None;
            // Permissions are resolved under a system context for the caller's account; with no
            // folder ID they stay `None`, so no actions are returned.
            if (!string.IsNullOrEmpty(this.EntityFolderID))
                effectivePermissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            // Bit test: `CanEdit` must be fully present in the combined flags, not merely overlap
            // them.
            if (FolderPermission.CanEdit == (FolderPermission.CanEdit & effectivePermissions))
                returnActions.Add(new EditEntityAction(this.GetType(), "Edit", "Edits cache definition"));

            return returnActions.ToArray();
        }

        private void DeleteCacheDefinition(AbstractUserContext userContext, string id)
        {
            DynamicORM dorm = new DynamicORM();
            dorm.Delete(this.GetType(), id);
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion

        /// <summary>
        /// Flow run when a key is missing from the cache; it is hidden in the editor while
        /// `FillCacheUsingFlow` is false.
        /// </summary>
        [WritableValue]
        [BooleanPropertyHidden("FillCacheUsingFlow", false)]
        [ElementRegistrationPickerEditor(new ElementType[] {
            ElementType.Flow
        }, typeof(CacheFetchFlowBehavior), PickerActions.All)]
        [TorveNor.Design.Properties.PropertyClassification(1, "Cache Fill Flow", new string[] {
                "Cache"})]
        public string InitialCacheFillFlow
        {
            get
            {
                // The getter yields null while filling is switched off, so callers such as
                // `CacheFactory` never see a stale flow name even though the field keeps it.
                if (FillCacheUsingFlow == false)
                    return null;

                return this.initialCacheFillFlow;
            }
            set
            {
                this.initialCacheFillFlow = value;
                OnPropertyChanged("InitialCacheFillFlow");
            }
        }
        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(0, "Fill Cache Using Flow", new string[] {
                "Cache"})]
        public bool FillCacheUsingFlow
        {
            get
            {
                return this.fillCacheUsingFlow;
            }
            // Raises change events for both properties because the `InitialCacheFillFlow` getter
            // depends on this flag.
            set
            {
                this.fillCacheUsingFlow = value;
                OnPropertyChanged("FillCacheUsingFlow");
                OnPropertyChanged("InitialCacheFillFlow");
            }
        }
        /// <summary>
        /// Reads the backing field, not the property, so the fill flow's registration is exported
        /// whenever a flow name is stored, even with filling switched off; an unknown flow yields
        /// an empty array.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (!string.IsNullOrEmpty(this.initialCacheFillFlow))
            {
                ORM<ElementRegistration> m = new ORM<ElementRegistration>();
                ElementRegistration reg = m.Fetch(this.initialCacheFillFlow, false, false);
                if (reg != null)
                    return new IORMEntity[] { reg };
            }
            return new IORMEntity[0];
        }
    }
}
