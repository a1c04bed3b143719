/*
 * Installs a module from a configured app store in the background. StartInstallApp looks up the
 * store and the module, then ModuleInstallation.Start opens a checkout and a resource import. A
 * ModuleInstallThread job on a named queue then polls every five seconds until the import session
 * reports completion. At that point Finish completes the import, commits the checkout, can
 * deep-copy the project under a new name, and records the app as installed. The initiating user is
 * told of progress and errors through pop-up notifications.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client.AppStore;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client
{
    public static class AppInstallation
    {
        /// <summary>
        /// Throws LoggedException when no store has the given id or the store lists no module with
        /// that exact name. Each required project is then started by name through the same store,
        /// without the target folder, new name, type map or flow parameters passed here.
        /// </summary>
        internal static void StartInstallApp(string appStoreConfigId, string moduleName, string targetFolderId = null, string newAppName = null, Dictionary<string, string> typeMap = null, DataPair[] flowParameters = null)
        {
            AppStoreConfiguration appStore = AppStoreHelper.GetAppStoreConfigurations().FirstOrDefault(appstore => appstore.Id == appStoreConfigId);
            if (appStore == null)
            {
                throw new LoggedException("AppStore configuration is not found by Id: " + appStoreConfigId);
            }

            Decisions.DesignerRepository.ModuleDetails module = AppStorage.GetFromAppstore(appStore).FirstOrDefault(m => m.ModuleName == moduleName);
            if (module == null)
            {
                throw new LoggedException("No module found with name '" + moduleName + "' in appstore '" + appStore.EntityName + "'");
            }

            ModuleInstallation installation = new ModuleInstallation(appStore, module, targetFolderId, newAppName, typeMap, flowParameters);
            // Start must run before the job is queued, because IsComplete polls the import session
            // id that Start sets.
            installation.Start();
            ModuleInstallThread.RunMe(installation);

            if(module.RequiredProjects != null)
            {
                foreach(string reqProj in module.RequiredProjects)
                {
                    StartInstallApp(appStoreConfigId, reqProj);
                }
            }
        }
    }

    /// <summary>
    /// Queue job that checks one installation and queues a new job for the same installation until
    /// that installation is complete.
    /// </summary>
    public class ModuleInstallThread : IThreadJob
    {
        private const string QUEUE_NAME = "AppStore_Installation";

        private ModuleInstallation installation;
        /// <summary>
        /// Generated per job instance, so each re-queue of the same installation carries a new Id.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        public ModuleInstallThread(ModuleInstallation installation)
        {
            this.installation = installation;
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// A null time means the job is due at once.
        /// </summary>
        public static void RunMe(ModuleInstallation installation, DateTime? when = default(DateTime?))
        {

            ThreadJobService.AddToQueue(when ?? DateTime.Now, new ModuleInstallThread(installation), QUEUE_NAME);
        }

        /// <summary>
        /// With no installation it does nothing. Once complete, it runs Finish and clears the field
        /// so a repeated Run cannot finish twice. Otherwise it queues a fresh job five seconds out.
        /// </summary>
        public void Run()
        {
            if (installation == null)
            {
                return;
            }
            if (installation.IsComplete())
            {
                installation.Finish();
                installation = null;
                return;
            }

            RunMe(installation, DateTime.Now.AddSeconds(5));
        }
    }

    /// <summary>
    /// Holds the state shared by Start, IsComplete and Finish: the session ids and resources from
    /// Start are read again in Finish.
    /// </summary>
    public class ModuleInstallation
    {
        private string appStoreId;
        private string moduleFolderId;
        private string destinationFolderId;
        private string newAppName;
        private Dictionary<string, string> typeMap;
        private DataPair[] flowParameters;

        private AppStoreConfiguration appStoreConfig;
        private Decisions.DesignerRepository.ModuleDetails module;
        private string checkoutSessionId;
        private string importSessionId;
        private Decisions.DesignerRepository.Client.CheckoutResources res;
        /// <summary>
        /// Taken when the object is built, so service calls and notifications made later from the
        /// queue job still run as the user who started the install.
        /// </summary>
        private AbstractUserContext initiatedByUserContext;

        Log log = new Log(typeof(ModuleInstallation));
        ORM<TorveNor.ServiceLayer.Services.DesignerRepository.Client.AppStore.InstalledApp> orm = new ORM<TorveNor.ServiceLayer.Services.DesignerRepository.Client.AppStore.InstalledApp>();
        public ModuleInstallation(AppStoreConfiguration appStoreConfig, Decisions.DesignerRepository.ModuleDetails module, string destinationFolderId, string newAppName, Dictionary<string, string> typeMap, DataPair[] flowParameters)
        {
            this.destinationFolderId = destinationFolderId;
            this.appStoreConfig = appStoreConfig;
            this.module = module;
            this.newAppName = newAppName;
            this.typeMap = typeMap;
            this.flowParameters = flowParameters;
            this.initiatedByUserContext = UserContextHolder.GetCurrent();
        }

        /// <summary>
        /// Sends the message only to the initiating user's account, as a pop-up.
        /// </summary>
        private void ShowPopup(string message, string subject, NotificationMessageType type = NotificationMessageType.Information, Design.Report.EntityReportAction[] actions = null)
        {
            NotificationService.Instance.SendNotificationToAccount(
                    userContext: this.initiatedByUserContext,
                    accountID: this.initiatedByUserContext.GetAccount().AccountID,
                    identifierType: UserIdentifierType.AccountID,
                    communicationType: NotificationCommunicationType.PopUp,
                    message: new NotificationMessage(subject, message, type)
                    {
                        ActionEntities = actions
                    }
                );
        }

        /// <summary>
        /// Failures are logged and shown to the user, not rethrown, so the caller still queues the
        /// polling job. Any session id not yet set stays null, and Finish skips the step that needs
        /// it.
        /// </summary>
        public void Start()
        {
            try
            {
                //Show message - installation is starting...
                string moduleName = module.ModuleName;
                ShowPopup("Installing '" + moduleName + "' application...", "Install App");

                // The remote endpoint is derived from the store URL, and access uses the store's
                // named session key.
                Decisions.DesignerRepository.Client.Service.AppClientProxyAccessInfo accInfo = new Decisions.DesignerRepository.Client.Service.AppClientProxyAccessInfo(Decisions.DesignerRepository.Client.Service.AppStorageSession.GetRemoteServiceUrl(appStoreConfig.URL), appStoreConfig.NamedSessionKey);
                checkoutSessionId = Decisions.DesignerRepository.Client.Service.DesignerRepositoryClientService.Instance.StartCheckout(initiatedByUserContext, moduleName, null, null, accInfo);
                res = Decisions.DesignerRepository.Client.Service.AppStoreService.Instance.GetModuleResources(initiatedByUserContext, appStoreConfig.EntityName, moduleName);
                // Resources are imported into the "APPSTORE FOLDER" folder under the module name.
                importSessionId = Decisions.DesignerRepository.Client.Service.DesignerRepositoryClientService.Instance.StartImportResources(initiatedByUserContext, moduleName, null, "APPSTORE FOLDER", res, accInfo);
            }
            catch(Exception e)
            {
                log.Warn(e, "Error starting installation of " + module.ModuleName);
                ShowPopup("Error starting installation of " + module.ModuleName, "Install App", NotificationMessageType.Error);
            }
        }

        public bool IsComplete()
        {
            // Completion is judged from the import session id, not the checkout id.
            return Decisions.DesignerRepository.Client.Service.DesignerRepositoryClientService.Instance.IsCheckoutCompleted(initiatedByUserContext, importSessionId);
        }

        public void Finish()
        {
            try
            {
                // The import is finished before the checkout is committed. Later steps still run,
                // and success is still reported, when either id is null.
                Decisions.DesignerRepository.Client.Service.AppClientProxyAccessInfo accInfo = new Decisions.DesignerRepository.Client.Service.AppClientProxyAccessInfo(Decisions.DesignerRepository.Client.Service.AppStorageSession.GetRemoteServiceUrl(appStoreConfig.URL), appStoreConfig.NamedSessionKey);
                if (importSessionId != null)
                {
                    Decisions.DesignerRepository.Client.Service.DesignerRepositoryClientService.Instance.FinishImportResources(initiatedByUserContext, importSessionId, module.ModuleName, null, "APPSTORE FOLDER", res);
                }
                if (checkoutSessionId != null)
                {
                    Decisions.DesignerRepository.Client.Service.DesignerRepositoryClientService.Instance.CommitCheckout(initiatedByUserContext, checkoutSessionId, accInfo);
                }
                // A copy is made only when a new app name was supplied and the module demands a
                // copy.
                if (!string.IsNullOrEmpty(newAppName) && module.ForceCopy)
                {
                    DeepCopy();
                }
                // An InstalledApp row is added only if none exists for this module name and store
                // id, so reinstalling adds no duplicate.
                if(orm.GetCount(new WhereCondition[] { new FieldWhereCondition("module_name", QueryMatchType.Equals, module.ModuleName), new FieldWhereCondition("store_id",QueryMatchType.Equals, module.StoreId) }) <= 0)
                {
                    InstalledApp installedApp = new InstalledApp { ModuleName = module.ModuleName, StoreId = module.StoreId };
                    orm.Store(installedApp);
                }
                //Show message - Installation complete
                ShowPopup("Application '" + module.ModuleName + "' has been installed successfully.", "Install App");
            }
            catch (Exception e)
            {
                log.Warn(e, "Error finishing installation of " + module.ModuleName);
                ShowPopup("Error finishing installation of " + module.ModuleName, "Install App", NotificationMessageType.Error);
            }
        }

        /// <summary>
        /// When no type map was passed, it builds one that maps every type defined under the
        /// module's root folder to the name RenameTypeForApp gives it for the new app. The project
        /// is then copied into the destination folder, and the new project's folder id is used for
        /// everything that follows.
        /// </summary>
        private void DeepCopy()
        {
            //Rename all types in the designer project
            var types = Design.Flow.FlowUtilitiesCore.GetAllDefinedTypes(this.module.RootFolderId);
            if(typeMap == null)
            {
                typeMap = new Dictionary<string, string>();
                foreach (var type in types)
                {
                    this.typeMap[type] = AppStoreHelper.RenameTypeForApp(newAppName, type);
                }
            }

            string newDesignerProject = Design.Flow.FlowUtilitiesCore.DeepCopyDesignerProject(this.module.RootFolderId, this.newAppName, this.destinationFolderId, this.typeMap, new string[0]);

            //set the app look and feel on the new copied module
            bool isOverrideImageIconEnabled = this.module.Image != null;
            // Image takes precedence over Thumbnail as the source for the icon.
            var img = isOverrideImageIconEnabled ? this.module.Image : this.module.Thumbnail;
            // Raw image bytes with no file reference are uploaded as a single chunk, and the image
            // is pointed at the new reference before the look-and-feel is stored.
            if (img != null && img.ImageType == ImageInfoType.RawData && string.IsNullOrEmpty(img.ImageFileReferenceId))
            {
                var newRef = FileReferenceService.Handler.StartUpload(img.ImageName, img.RawData.Length, DateUtilities.FastNow(), false);
                FileReferenceService.Handler.UploadChunk(newRef.Id, img.RawData);
                FileReferenceService.Handler.FinishUpload(newRef.Id);
                // Point the image at the new file ref.
                img.ImageFileReferenceId = newRef.Id;
            }

            // When an override image exists, color and thumbnail are passed as null so that only
            // the image applies.
            LookAndFeel separateCustomizations = new LookAndFeel(newDesignerProject, isOverrideImageIconEnabled ? null : this.module.Color,
                isOverrideImageIconEnabled ? null : this.module.Thumbnail, this.module.Image);
            separateCustomizations.Store();

            if(flowParameters != null) {
                TorveNor.Design.Flow.Flow.SetFlowParametersForFolder(newDesignerProject, flowParameters.ToArray());
            }

            // Tells the user's clients that a folder was added under the destination so tree views
            // take in the new project.
            ClientEvents.ClientEventsService.SendEvent(this.initiatedByUserContext.GetAccount().AccountID, FolderMessage.FolderChangeEventId,
                new FolderAddedMessage()
                {
                    FolderId = newDesignerProject,
                    ParentFolderId = destinationFolderId,
                    TreeStructureImpact = true                    
                });

            // Sends a navigation event to the initiating session so its portal moves to the new
            // project.
            ClientEvents.ClientEventsService.SendEvent(
                this.initiatedByUserContext.GetAccount().AccountID,
                this.initiatedByUserContext.ClientEventSessionId,
                "PortalNavigationEvent",
                new Design.PortalNavigationMessage()
                {
                    FolderId = newDesignerProject
                });

        }
    }

}
