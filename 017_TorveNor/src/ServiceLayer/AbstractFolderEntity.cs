using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.EntityActions;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Base for records that live in a folder; save and delete check the folder's behavior and the
    /// RestrictEntityFolderAttribute on the type.
    /// </summary>
    [DataContract, Writable, Exportable, ORMFolderEntityTrigger]
    public abstract class AbstractFolderEntity : AbstractEntity, IFolderOwnedEntity, IPlatformEntityDetailsProvider
    {
        private static Log log = new Log("Service Layer");

        private static ORM<ServiceLayer.Services.Folder.Folder> folderORM = new ORM<Services.Folder.Folder>();
        private static ORM<ServiceLayer.Services.Folder.Folder> orm = new ORM<Services.Folder.Folder>();


        [WritableValue, ORMField] private bool hidden = false;
        [WritableValue, ORMField] private bool administratorViewOnly = false;
        [WritableValue, ORMField("entity_folder_id", typeof (KeyFieldConverter)), ORMFieldIndex("entity_folder_id_INDEX")] private string entityFolderID;
        [WritableValue, ORMField(typeof (KeyFieldConverter))] private string historyFolderID;

        public virtual TorveNor.ServiceLayer.Services.Folder.Folder GetFolder()
        {
            if (string.IsNullOrEmpty(entityFolderID))
            {
                return null;
            }
            return folderORM.Fetch(entityFolderID, false, false);
        }
        /// <summary>
        /// True if this entity doesn't display in any folder lists to users but is able to be shown if it's the result
        /// of an explicit lookup process, e.g., NavigateToEntityDetailsAction
        /// </summary>
        [DataMember, PropertyHidden, ExcludeInDescription]
        public virtual bool Hidden
        {
            get
            {
                return this.hidden;
            }
            set
            {
                this.hidden = value;
            }
        }

        /// <summary>
        /// True if entities should be setup where only Administrators can view them.
        /// So Standard Reports will work the same, but just Admins (regardless of modules) will be allowed
        /// </summary>
        [DataMember, PropertyHidden, ExcludeInDescription]
        public bool AdministratorViewOnly
        {
            get { return this.administratorViewOnly; }
            set { this.administratorViewOnly = value; }
        }

        [DataMember,PropertyHidden, ExcludeInDescription]
        public virtual string EntityFolderID
        {
            get
            {
                // when creating a new folder & it links to the newly created modules
                // before sending it to the service, the folder has its entityFolderID set to string.Empty, 
                // forcing to spoof it back to nulls
                if (entityFolderID == string.Empty)
                {
                    return null;
                }
                return this.entityFolderID;
            }
            set
            {
                this.entityFolderID = value;
            }
        }

        [DataMember, PropertyHidden, ExcludeInDescription]
        public string HistoryFolderID
        {
            get { return historyFolderID; }
            set { historyFolderID = value; }
        }

        // extra members related to waiting to save to a folder after an entity is created
        private bool beingCreated;
        internal ConcurrentBag<IThreadJob> runAfterSave;

        public override void BeforeSave()
        {
            // An empty CreatedBy marks a first save; read before base.BeforeSave, which may fill
            // it in, and used in AfterSave to attach the record to a module.
            beingCreated = string.IsNullOrEmpty(this.CreatedBy);

            base.BeforeSave();

            // should this be restricted to a specific folder?
            Object[] restricted = this.GetType().GetCustomAttributes(
                typeof(RestrictEntityFolderAttribute), true);
            if ((restricted != null) && (restricted.Length > 0))
            {
                // found a restricted piece of information
                RestrictEntityFolderAttribute atrb = restricted[0] as RestrictEntityFolderAttribute;
                // With CanBeInSubFolder the folder may be the restricted one or any folder beneath
                // it; otherwise the folder is forced to the restricted one with no error.
                if (atrb.CanBeInSubFolder)
                {
                    // check if it's the valid folder otherwise throw an error if it isn't in the folder
                    if (this.entityFolderID != atrb.FolderID)
                    {
                        Services.Folder.Folder folder = orm.Fetch(this.entityFolderID);

                        // navigate up the path until it is at the root
                        bool isValid = false;
                        // Walks parent folders to the root; a folder ID that fetches nothing
                        // leaves isValid false and throws as well.
                        while (folder != null)
                        {
                            if (folder.FolderID == atrb.FolderID)
                            {
                                // it is valid and we are in the proper sub-folder
                                isValid = true;
                                break;
                            }
                            else
                            {
                                // keep going up
                                folder = folder.GetFolder();
                            }
                        }

                        if (isValid == false)
                        {
                            throw new LoggedException("Entity must be in a folder under " + atrb.FolderID);
                        }
                    }

                    // already valid
                }
                else
                {
                    // we need to override
                    this.entityFolderID = atrb.FolderID;
                }
            }

            // check if it has a behavior on the folder we are going to save to
            if (!string.IsNullOrEmpty(this.entityFolderID))
            {
                // A missing folder is allowed here and skips the behavior check.
                Services.Folder.Folder folder = CheckAndReturnFolder(false);
                if (folder != null)
                {
                    // System folder records, IAllowFolderSave types and folders whose behavior is
                    // IAllowFolderSave bypass the behavior's CanAddEntity check.
                    if (folder.GetFolderBehavior() != null && (!this.CanBeSavedAlways()))
                    {
                        IFolderBehavior behavior = folder.GetFolderBehavior();
                        if (!behavior.CanAddEntity(this))
                        {
                            throw new BusinessRuleException(string.Format("Folder behavior doesn't allow an entity of type {0} to be added to a folder of type {1}",
                                this.GetType().Name, behavior.GetType().Name));
                        }
                    }
                }
            }

        }

        private bool CanBeSavedAlways()
        {
            bool saveAlways = false;
            if (this is ISystemFolderEntity || this is IAllowFolderSave)
            {
                saveAlways = true;
            }
            else
            {
                Services.Folder.Folder folder = this as Services.Folder.Folder;
                if (folder != null)
                {
                    IFolderBehavior behavior = folder.GetFolderBehavior();
                    if (behavior != null && behavior is IAllowFolderSave)
                    {
                        saveAlways = true;
                    }
                }
            }

            return saveAlways;
        }

        protected virtual Services.Folder.Folder CheckAndReturnFolder()
        {
            return this.CheckAndReturnFolder(true);
        }

        private Services.Folder.Folder CheckAndReturnFolder(bool throwErrorOnFolderNotFound)
        {
            Services.Folder.Folder folder;

            folder = orm.Fetch(this.entityFolderID);
            if (throwErrorOnFolderNotFound == true && folder == null)
            {
                throw new FolderNotFoundException() { FolderID = this.entityFolderID };
            }

            return folder;
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            
            actions.Add(new OpenEntityDetailsAction(this, GetEntityId()));

            if (!string.IsNullOrEmpty(this.entityFolderID))
            {
                // Existence is checked as the system user, so the navigate action is offered
                // whatever the caller's own folder rights.
                using (DisposableUserContext duc = UserContextHolder.Register(new SystemUserContext()))
                {
                    if (FolderService.Instance.Exists(duc, this.entityFolderID))
                    {
                        actions.Add(new NavigateToFolderAction(
                            string.Format("Open Containing Folder"), 
                            "Navigate to containing folder", "Manage", entityFolderID)
                        {
                            DisplayType = ActionDisplayType.Secondary
                        });
                    }
                }
            }

            return actions.ToArray();
        }

        public override void BeforeDelete()
        {
            base.BeforeDelete();

            // least important, but make sure it is the proper folder type
            if (!string.IsNullOrEmpty(this.entityFolderID))
            {
                ORM<Services.Folder.Folder> orm = new ORM<Services.Folder.Folder>();
                Services.Folder.Folder folder = orm.Fetch(this.entityFolderID);
                if (folder != null)
                {
                    if (folder.GetFolderBehavior() != null)
                    {
                        IFolderBehavior behavior = folder.GetFolderBehavior();
                        if (!behavior.CanRemoveEntity(this))
                        {
                            throw new LoggedException(
                                string.Format("Folder behavior doesn't allow an entity of type {0} to be removed from a folder of type {1}",
                                    this.GetType().Name, behavior.GetType().Name));
                        }
                    }
                }
                else
                {
                    log.Debug("BeforeDelete :: entity {0} is orphaned.", this.GetType().FullName);
                }
            }
        }

        /// <summary>
        /// Queues work to run once the current save finishes; a ConcurrentBag gives no run order.
        /// </summary>
        internal void RunAfterSave(IThreadJob job)
        {
            if (this.runAfterSave == null)
            {
                this.runAfterSave = new ConcurrentBag<IThreadJob>();
            }
            this.runAfterSave.Add(job);
        }

        public override void AfterSave()
        {
            // call other runners
            if (this.runAfterSave != null)
            {
                // The bag is copied and cleared before any job runs, so a job that queues more
                // work puts it in a fresh bag for the next save.
                IThreadJob[] jobs = this.runAfterSave.ToArray();
                this.runAfterSave = null;

                foreach (IThreadJob job in jobs)
                {
                    job.Run();
                }
            }

            // Only on a first save, after queued jobs have run.
            if (this.beingCreated == true)
            {
                this.AutoAddToModule();
            }


            if (!string.IsNullOrEmpty(this.entityFolderID))
            {
                // a folder's parent lists its subfolders anew (a created, renamed or moved folder) for the
                // current user, where there is one
                if (this is Services.Folder.Folder && UserContextHolder.GetCurrent() != null)
                    FolderService.ClearSubFoldersCache(this.entityFolderID);
                ORM<Services.Folder.Folder> orm = new ORM<Services.Folder.Folder>();
                Services.Folder.Folder folder = orm.Fetch(this.entityFolderID);
                if (folder != null)
                {
                    // it may have a behavior
                    if (folder.GetFolderBehavior() != null)
                    {
                        folder.GetFolderBehavior().AfterSave(this);
                    }
                }
                else
                {
                    log.Debug("BeforeDelete :: entity {0} is orphaned.", this.GetType().FullName);
                }
            }

            // Base runs before the client event so clients that refresh get the new cache state.
            base.AfterSave();

            // after the base (which handles cache invalidation) - send events so the client can be notified to refresh
            // If this called an invalidation process, it would have to have user rights on all folders
            // Sending it as an event allows each user to check if they've viewed a folder
            string notificationEvent = FolderEntitiesChangedMessage.EventId;
            FolderEntitiesChangedMessage msg = new FolderEntitiesChangedMessage
            {
                EntityIds = new [] {GetEntityId()},
                FolderId = this.EntityFolderID
            };
            ClientEventsService.SendEvent(notificationEvent, msg);
        }

        private void AutoAddToModule()
        {
            if (this.beingCreated)
            {
                // if it isn't exportable, then do not export
                bool doIt = true;
                DesignerSettings settings = null;
                // Settings are read only once startup is done; before that, auto-add is allowed
                // unless the other checks refuse it.
                if (SystemFolders.StartupProgress == SystemFolders.StartupProgressData.Initialized)
                {
                    settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
                }
                if (settings != null)
                {
                    if (settings.AutoAddEntitiesToParentFolderModule == false)
                    {
                        doIt = false;
                    }
                }

                if (!(this is IExportable))
                {
                    doIt = false;
                }

                if (this is IConditionalExportable &&
                    ((IConditionalExportable)this).IsExportable() == false)
                {
                    doIt = false;
                }

                if (this is IConditionalAutoAttachExportable && 
                    ((IConditionalAutoAttachExportable)this).IsAutoAttach() == false)
                {
                    doIt = false;
                }

                if (doIt)
                {
                    try
                    {
                        string primaryKeyValue = this.GetPrimaryKeyValue(false);
                        // Attaches only when the record has a key, a folder, no module yet, and
                        // the folder belongs to a named module.
                        if (!string.IsNullOrEmpty(primaryKeyValue))
                        {
                            // this entity has not been assigned to a module yet (or somehow was orphaned)
                            string currentPackageID = ImportExportSteps.GetExportModuleForEntity(primaryKeyValue);
                            if (!string.IsNullOrEmpty(EntityFolderID))
                            {
                                if (string.IsNullOrEmpty(currentPackageID))
                                {
                                    // we need to find the module that this entity is in
                                    string moduleName = RenroNix.ModuleResource.GetModuleResources(this.EntityFolderID, typeof(TorveNor.ServiceLayer.Services.Folder.Folder).FullName)?.ModuleName;

                                    if (!string.IsNullOrEmpty(moduleName))
                                    {
                                        // register it to the folder
                                        ImportExportSteps.AttachToModule(new ExportModuleData(this), moduleName);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("AutoAddToModule :: exception attempting to set module for entity {0} ({1}).  Exception: {2}.",
                            this.GetPrimaryKeyValue(false), this.GetType().FullName, e.Message);
                    }
                }
            }
        }

        public override void AfterDelete()
        {
            // least important, but make sure it is the proper folder type
            if (!string.IsNullOrEmpty(this.entityFolderID))
            {
                if (this is Services.Folder.Folder && UserContextHolder.GetCurrent() != null)
                    FolderService.ClearSubFoldersCache(this.entityFolderID);
                ORM<Services.Folder.Folder> orm = new ORM<Services.Folder.Folder>();
                Services.Folder.Folder folder = orm.Fetch(this.entityFolderID);
                if (folder != null)
                {
                    // it may have a behavior
                    if (folder.GetFolderBehavior() != null)
                    {
                        folder.GetFolderBehavior().AfterDelete(this);
                    }
                }
                else
                {
                    log.Debug("BeforeDelete :: entity {0} is orphaned.", this.GetType().FullName);
                }
            }

            // remove the history folder
            if (!string.IsNullOrEmpty(this.historyFolderID))
            {
                ORM<Services.Folder.Folder> historyOrm = new ORM<Services.Folder.Folder>();
                historyOrm.Delete(this.historyFolderID);
            }

            base.AfterDelete();

            // after the base (which handles cache invalidation) - send events so the client can be notified to refresh
            // If this called an invalidation process, it would have to have user rights on all folders
            // Sending it as an event allows each user to check if they've viewed a folder
            string notificationEvent = FolderEntitiesChangedMessage.EventId;
            FolderEntitiesChangedMessage msg = new FolderEntitiesChangedMessage
            {
                EntityIds = new[] { GetEntityId() },
                FolderId = this.EntityFolderID
            };
            ClientEventsService.SendEvent(notificationEvent, msg);
        }

        /// <summary>
        /// After a state change, gathers flows registered for the Folder type and then for the
        /// record's own extension type, and starts those whose rules pass.
        /// </summary>
        protected override void StateChangeCompleted(string newState)
        {
            base.StateChangeCompleted(newState);

            // Get event flows that should only be triggered based on state data
            List<Flow> eventFlows = new List<Flow>();
            Dictionary<string, DataPair[]> mapDataPairs = new Dictionary<string, DataPair[]>();
            var sharedRegistrations = ConfigurationExtensionCache
                .GetSharedTransitionFlows(typeof(ServiceLayer.Services.Folder.Folder));
            foreach (var sharedData in sharedRegistrations)
            {
                // Add shared flows that are connected to the Folder's transition actions
                var flow = FlowEngine.LoadFlowByID(sharedData.FlowId);
                if (flow != null && sharedData.IsValidForState(newState))
                {
                    eventFlows.Add(flow);
                    // Shared flows get the registration's EntityId as input; a later registration
                    // using the same flow overwrites the earlier one's input.
                    mapDataPairs[flow.Id] = new DataPair[] { new DataPair(SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedData.EntityId) };
                }
            }

            var elementRegistrations = ConfigurationExtensionCache
                .GetElementRegistrationsForType(typeof(ServiceLayer.Services.Folder.Folder), typeof(FolderBehaviorTransitionFlowBehavior), false);
            foreach (var elementRegistration in elementRegistrations)
            {
                // Add flows that are connected to the Folder type's transition actions
                var flow = FlowEngine.LoadFlowByID(elementRegistration.ComponentRegistrationId);
                if (flow != null && ValidForState(elementRegistration, newState))
                {
                    eventFlows.Add(flow);
                }
            }

            var type = this.GetExtensionType();
            if (type != null)
            {
                sharedRegistrations = ConfigurationExtensionCache.GetSharedTransitionFlows(type);
                foreach (var sharedData in sharedRegistrations)
                {
                    // Add shared flows that are connected to the entity's transition actions
                    var flow = FlowEngine.LoadFlowByID(sharedData.FlowId);
                    if (flow != null && sharedData.IsValidForState(newState))
                    {
                        eventFlows.Add(flow);
                        mapDataPairs[flow.Id] = new DataPair[] { new DataPair(SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedData.EntityId) };
                    }
                }
                
                elementRegistrations = ConfigurationExtensionCache
                    .GetElementRegistrationsForType(type, typeof(FolderBehaviorTransitionFlowBehavior), false);
                foreach (var elementRegistration in elementRegistrations)
                {
                    // Add flows that are connected to the entity type's transition actions
                    var flow = FlowEngine.LoadFlowByID(elementRegistration.ComponentRegistrationId);
                    if (flow != null && ValidForState(elementRegistration, newState))
                    {
                        eventFlows.Add(flow);
                    }
                }
            }

            foreach (Flow f in eventFlows)
            {
                FlowStateData stateData = new FlowStateData();
                stateData["FolderId"] = this.EntityFolderID;
                stateData["State"] = newState;

                AbstractEntityExtensionData extensionData = this.ExtensionData;
                DataPair[] data = null;
                if (mapDataPairs.TryGetValue(f.Id, out data))
                {
                    foreach (DataPair pair in data)
                    {
                        stateData[pair.Name] = pair.OutputValue;
                    }
                }

                if (extensionData != null)
                {
                    // should have EntityId and EntityTypeName
                    stateData["ExtensionData"] = extensionData;
                }

                ExtensionHelper.ProcessDataForEntity(typeof(ServiceLayer.Services.Folder.Folder), stateData, this.GetEntityId(), this);

                if (f.IsEnabledAllRules(stateData))
                {
                    // If we're editing we can just fire the event, otherwise we need to wait for all the save events to complete (e.g. custom folder behaviors adding fields)
                    if (this.IsNew() == false)
                    {
                        FlowEngine.Start(f, stateData);
                    }
                    else
                    {
                        // Update the state after we finish running this save, if we don't wait it will be called before the save is complete
                        this.RunAfterSave(new DefaultThreadJob(delegate ()
                        {
                            FlowEngine.Start(f, stateData);
                        }));
                    }
                }
            }
        }
        
        private bool ValidForState(ElementRegistration er, string newState)
        {
            // A registration with no ValidInStates list, or no classification extension, is valid
            // for every state.
            if (ArrayUtilities.IsEmpty(
                (er.ExtensionData as ActionClassificationExtension)?.ValidInStates) ||
                (er.ExtensionData as ActionClassificationExtension).ValidInStates.Contains(newState))
            {
                return true;
            }

            return false;
        }

        public bool IsHistoryFolder()
        {
            // Compares full names, so only the Folder type itself counts, not a subclass.
            if (this.GetType().FullName != typeof(ServiceLayer.Services.Folder.Folder).FullName)
            {
                return false;
            }

            string behaviorType = (this as ServiceLayer.Services.Folder.Folder).FolderBehaviorType;
            if (string.IsNullOrEmpty(behaviorType))
            {
                return false;
            }

            Type t = TypeUtilities.FindTypeByFullName(behaviorType);
            if (t == null)
            {
                // An unknown behavior type name throws instead of answering false.
                throw new EntityTypeNotFoundException(string.Format("behavior type '{0}' was not found", behaviorType));
            }
            return typeof(HistoryFolderBehavior).IsAssignableFrom(t);
        }

        #region Helper Methods for Formula Functions
        [ExcludeInDescription]
        public string ContainingFolderFullPath
        {
            get { return GetFolder() != null ? GetFolder().FullPath : null; }
        }

        [ExcludeInDescription]
        public string ContainingFolderName
        {
            get { return GetFolder() != null ? GetFolder().EntityName : null; }
        }

        public virtual string FolderFullPath
        {
            get { return ContainingFolderFullPath; }
        }

        [ExcludeInDescription]
        public virtual string FolderName
        {
            get { return ContainingFolderName; }
        }

        #endregion

        public override int GetImportOrder()
        {
            // Variations and Paths need to be imported after the things they depend on so only run after other system folders
            if(ImportOrderUtilities.IsProcessFolder(GetFolder()))
            {
                // Process folder contents import after their folder; e.g. a folder with import
                // order 20 gives 120.
                return GetFolder().GetImportOrder() + 100;
            }

            return base.GetImportOrder();
        }

        public virtual PlatformEntityDetails GetDetails()
        {
            return new AbstractFolderEntityDetails(this);
        }
    }
}
