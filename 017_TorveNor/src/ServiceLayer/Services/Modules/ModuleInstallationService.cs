/*
 * Service registered as "Modules" that manages module installations, each stored as
 * ModuleInstallation extension data on a folder under "MODULES FOLDER". Install, create, add,
 * uninstall and export first check their arguments. They then work through
 * ModuleInstallationHelper, the folder ORM and the deploy directories from ModulePath. Installing
 * also writes an audit entry when enabled, sends the caller a pop-up and raises a FeaturesChanged
 * client event. Static helpers list module folders, installations, custom zip files and a combined
 * feature list in which helper modules come first and manifest modules are added only under names
 * not yet seen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.LicensingCore;
using TorveNor.Modules;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using RenroNix.Modules;

namespace TorveNor.ServiceLayer.Services.Modules
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    [AutoRegisterService("Modules", typeof(IModuleInstallationService))]
    [RegisterUser]
    public class ModuleInstallationService : BaseExtensibleFolderService<ModuleInstallation, ModuleFolderBehavior>, IModuleInstallationService
    {
        /// <summary>
        /// Name of the client event raised after InstallModule, carrying the installed module as a
        /// changed entity of the modules folder.
        /// </summary>
        public const string FEATURES_CHANGED_MESSAGE = "FeaturesChanged";
        private static Log log = new Log("Service Layer");
        /// <summary>
        /// Works on ModuleInstallation records directly; the inherited orm field used in
        /// CreateModule and ExportModule fetches folders instead.
        /// </summary>
        private ORM<ModuleInstallation> moduleORM = new ORM<ModuleInstallation>();

        /// <summary>
        /// Gets the service from ServicesHolder and passes a factory that builds a new
        /// ModuleInstallationService.
        /// </summary>
        public static IModuleInstallationService Instance
        {
            get
            {
                return (IModuleInstallationService) ServicesHolder.GetService<IModuleInstallationService>(
                       (Func<IModuleInstallationService>) (() => (IModuleInstallationService) new ModuleInstallationService()));
            }
        }

        private void AddAvailableModules(AbstractUserContext context)
        {
        }

        /// <summary>
        /// Collects the names of the directories directly under the base deploy path; files at that
        /// level are not listed.
        /// </summary>
        private string[] GetAllAvailableModulesNames()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(ModulePath.GetBaseDeployPath(false));
            List<string> moduleNames = new List<string>();
            foreach (FileSystemInfo directory in directoryInfo.GetDirectories())
                moduleNames.Add(directory.Name);
            return moduleNames.ToArray();
        }

        /// <summary>
        /// Fetches folders whose parent is the modules folder and whose name equals moduleName, and
        /// returns the first one, or null when none matches. A match that lacks ModuleInstallation
        /// extension data throws instead of being returned.
        /// </summary>
        public static Folder GetModuleFolder(string moduleName)
        {
            ORM<Folder> orm = new ORM<Folder>();
            Folder[] folderArray = orm.Fetch(new WhereCondition[2]
            {
        (WhereCondition) new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, (object) "MODULES FOLDER")
        {
          FieldConverter = new KeyFieldConverter()
        },
        (WhereCondition) new FieldWhereCondition("entity_name", QueryMatchType.Equals, (object) moduleName)
            }, false, false);
            if (folderArray != null && folderArray.Length != 0)
            {
                if (folderArray[0] != null)
                {
                    ModuleInstallation extensionData = folderArray[0].GetExtensionData<ModuleInstallation>();
                    if (extensionData == null)
                        throw new LoggedException(string.Format("Folder {0}/{1} is on modules folder has no ModuleInstallation extension data on it.",
                          (object)(folderArray[0].EntityName?? ""), (object)(folderArray[0].FolderID?? "")));
                }
                return folderArray[0];
            }
            return (Folder)null;
        }

        [LicenseLevelCheck(LicenseActions.InstallModules)]
        public void InstallModule(AbstractUserContext context, string moduleName)
        {
            if (moduleName == null)
                throw new ArgumentNullException("moduleName");
            if (context == null)
                throw new ArgumentNullException("context");
            log.Debug("Installing Module");
            // The module name is passed as both name arguments; the text returned here becomes the
            // body of the pop-up notification sent below.
            string text = ModuleInstallationHelper.InstallModule(context, moduleName, moduleName, true);
            // The audit entry is posted only when the default audit settings have ImportEntities
            // enabled.
            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().ImportEntities)
                AuditSteps.PostAuditMessageWithEntityName(typeof(AvailableModule).FullName, moduleName, moduleName, ChangeType.Activity, "Installed Feature: " + moduleName);
            NotificationService.Instance.SendNotificationToAccount(context, context.GetAccount().AccountID, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, new NotificationMessage(string.Format("{0} Installed", (object)moduleName), text));
            string messageType = FEATURES_CHANGED_MESSAGE;
            // The event lists the module name as the changed entity inside the modules folder, so
            // clients can refresh that folder.
            FolderEntitiesChangedMessage entitiesChangedMessage = new FolderEntitiesChangedMessage();
            entitiesChangedMessage.EntityIds = new string[] { moduleName };
            entitiesChangedMessage.FolderId = "MODULES FOLDER";
            ClientEventsService.SendEvent(messageType, (IPlatformEvent)entitiesChangedMessage);
        }

        public void UnInstallModule(AbstractUserContext context, string modulefolderId)
        {
            if (modulefolderId == null)
                throw new ArgumentNullException("modulefolderId");
            if (context == null)
                throw new ArgumentNullException("context");
            log.Debug("Deinstalling Module");
            // Uninstalling only sets IsInstalled to false on the stored record and saves it; the
            // folder and the deployed files are left in place.
            ModuleInstallation moduleInstallation = FetchData(context, modulefolderId);
            moduleInstallation.IsInstalled = false;
            this.moduleORM.Store(moduleInstallation);
        }

        [LicenseLevelCheck(LicenseActions.InstallModules)]
        public string CreateModule(AbstractUserContext userContext, string name, bool imported)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (name == null)
                throw new ArgumentNullException("name");
            log.Debug("Creating Module");
            // Creates a folder named after the module under the modules folder, with a new
            // ModuleInstallation as its extension data. The fetch below confirms the folder exists
            // before its id is returned.
            string _folderid = this.Create(userContext, name, "Added module " + name, "MODULES FOLDER", new ModuleInstallation(name, imported));
            if (_folderid == null)
                throw new LoggedException("Create returned null id");
            if (this.orm.Fetch(_folderid, false, false) == null)
                throw new TorveNor.ServiceLayer.Services.Folder.FolderNotFoundException(string.Format("module folder '{0}' was not found", (object)_folderid))
                {
                    FolderID = _folderid
                };
            return _folderid;
        }

        [LicenseLevelCheck(LicenseActions.InstallModules)]
        public void AddModule(AbstractUserContext userContext, string folderid, string name)
        {
            if (folderid == null)
                throw new ArgumentNullException("folderid");
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (name == null)
                throw new ArgumentNullException("name");
            log.Debug("Adding Module");
            ProfilerService.Increment(ProfilerType.Usage, "Module Install", name, TimeSpan.MinValue, 0);
            ModuleInstallation moduleInstallation = new ModuleInstallation(name, false);

            if (moduleInstallation == null)
                throw new LoggedException(string.Format("folder '{0}' has no ModuleInstallation data", (object)folderid));
            // Duplicates are found with ModuleInstallation's Equals across every stored record, so
            // that type decides what counts as the same module.
            ModuleInstallation[] moduleInstallationArray = this.moduleORM.Fetch(false, false);
            // When no installations are stored yet, there is nothing to compare against.
            if (moduleInstallationArray.Length != 0 && ((IEnumerable<ModuleInstallation>)moduleInstallationArray).Contains<ModuleInstallation>(moduleInstallation))
            {
                log.Debug("Module  already exists ");
                throw new LoggedException("Module already exists ");
            }
            // The folder record is created first, then the module's directory under the base
            // deploy path. CreateSubdirectory returns the existing directory if one is already
            // there.
            this.CreateModule(userContext, moduleInstallation.ModuleName, moduleInstallation.IsImported);
            DirectoryInfo directoryInfo = new DirectoryInfo(ModulePath.GetBaseDeployPath(false));
            directoryInfo.CreateSubdirectory(moduleInstallation.ModuleName);
        }

        [LicenseLevelCheck(LicenseActions.InstallModules)]
        public FileData ExportModule(AbstractUserContext userContext, string moduleFolderId)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");
            if (moduleFolderId == null)
                throw new ArgumentNullException("moduleFolderId");
            log.Debug("Exporting Module");
            Folder f = this.orm.Fetch(moduleFolderId, false, false);
            if (f == null)
                throw new TorveNor.ServiceLayer.Services.Folder.FolderNotFoundException(string.Format("Folder '{0}' was not found", (object)moduleFolderId))
                {
                    FolderID = moduleFolderId
                };
            ModuleInstallation extensionData = f.GetExtensionData<ModuleInstallation>();
            if (extensionData == null)
                throw new LoggedException(string.Format("folder '{0}' has no ModuleInstallation data", (object)moduleFolderId));
            
            if (string.IsNullOrEmpty(extensionData.ModuleName))
                throw new LoggedException(string.Format("ModuleInstallation.ModuleName is null or empty for '{0}'", (object)moduleFolderId));
            // Export works only on the module's deploy directory, which must exist. The directory
            // is zipped into a temp file, leaving out .xml files, and the zip is read into memory
            // and returned as "<ModuleName>.zip".
            string deployPath = ModulePath.GetDeployPath(extensionData.ModuleName, false);
            if (!Directory.Exists(deployPath))
                throw new LoggedException(string.Format("module directory {0} doesn't exist", (object)deployPath));
            FileInfo fileInfo = new FileInfo(Path.GetTempFileName());
            try
            {
                log.Debug("zipping module directory '{0}' to temp file '{1}'", new object[2]
                {
          (object) deployPath,
          (object) fileInfo.FullName
                });
                ZipUtilities.ZipDirectoryExcludingExtensions(fileInfo, new DirectoryInfo(deployPath), new string[1] { "*.xml" }, true);
                log.Debug("reading temp file");
                byte[] numArray = File.ReadAllBytes(fileInfo.FullName);
                return new FileData(extensionData.ModuleName + ".zip", numArray);
            }
            catch
            {
                // Any failure while zipping or reading is replaced by a generic LoggedException,
                // and the original exception is not passed on.
                throw new LoggedException("error creating module .zip file");
            }
            finally
            {
                // The temp file is deleted in every case, after the byte array has already been
                // read on success.
                FileUtilities.DeleteIfFileExists(fileInfo.FullName);
            }
        }

        public override void Initialize()
        {
            this.AddAvailableModules(UserContextHolder.GetCurrent());
        }

        /// <summary>
        /// Returns every folder whose parent is the modules folder, or an empty array when the
        /// fetch yields null.
        /// </summary>
        public static Folder[] GetAllModulesFolders()
        {
            ORM<Folder> orm = new ORM<Folder>();
            return orm.Fetch(new WhereCondition[1]
            {
        (WhereCondition) new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, (object) "MODULES FOLDER")
        {
          FieldConverter = new KeyFieldConverter()
        }
            }, false, false) ?? new Folder[0];
        }

        public static ModuleInstallation[] GetDecisionsModules(AbstractUserContext userContext)
        {
            return ModuleInstallationHelper.GetDecisionsModules(userContext);
        }

        public static ModuleInstallation[] GetCommunityModules(AbstractUserContext userContext)
        {
            // Always returns an empty array.
            return new ModuleInstallation[0];
        }

        /// <summary>
        /// Builds installations from every module folder except the all-services folder, skipping
        /// folders that yield null. A folder that throws is logged as a warning and skipped, so one
        /// bad folder does not stop the others.
        /// </summary>
        public static ModuleInstallation[] GetAllModuleInstallations()
        {
            List<ModuleInstallation> moduleInstallationList = new List<ModuleInstallation>();
            foreach (Folder moduleFolder in ModuleInstallationService.GetAllModulesFolders())
            {
                try
                {
                    if (!(moduleFolder.FolderID == Constants.ALL_SERVICES_FOLDER_ID))
                    {
                        ModuleInstallation moduleInstallation = ModuleInstallation.GetFromFolder(moduleFolder);
                        if (moduleInstallation != null)
                            moduleInstallationList.Add(moduleInstallation);
                    }
                }
                catch (Exception ex)
                {
                    ModuleInstallationService.log.Warn(ex, "Error getting module installations");
                }
            }
            return moduleInstallationList.ToArray();
        }

        public static string[] GetAllCustomModules()
        {
            // The relative path resolves against the process's current directory, and only
            // top-level zip files are listed. For example, "./CustomModules/Foo.zip" yields "Foo".
            return Directory.Exists("./CustomModules") ? 
                ((IEnumerable<string>)Directory.GetFiles("./CustomModules", "*.zip", SearchOption.TopDirectoryOnly)).Select<string, string>((Func<string, string>)(f => Path.GetFileNameWithoutExtension(f))).ToArray<string>() : 
                new string[0];
        }

        /// <summary>
        /// Modules from ModuleInstallationHelper come first and are flagged as GitHub modules.
        /// IsImported is mapped to Installed, and the module URL is used as the description.
        /// </summary>
        public ModuleInfo[] GetFeaturesList(AbstractUserContext userContext)
        {
            List<ModuleInfo> moduleInfos = new List<ModuleInfo>();
            foreach (ModuleInstallation decisionsModule in ModuleInstallationService.GetDecisionsModules(userContext))
            {
                ModuleInfo moduleInfo = new ModuleInfo();
                moduleInfo.ModuleName = decisionsModule.ModuleName;
                moduleInfo.Installed = decisionsModule.IsImported;
                moduleInfo.Description = decisionsModule.ModuleUrl;
                moduleInfo.ImagePath = decisionsModule.ModuleImageUrl;
                moduleInfo.IsGithubModule = true;
                moduleInfos.Add(moduleInfo);
            }
            // Manifest entries follow, except "Decisions.Hosting", "CyroTec" and any name already
            // in the list. When a name appears in both sources, the helper's entry is the one
            // kept.
            foreach (ModuleInfo module in ((IEnumerable<ModuleInfo>)ModulesHelper.GetModuleInfos()).Where<ModuleInfo>((Func<ModuleInfo, bool>)(module => module.ModuleName != "Decisions.Hosting" && module.ModuleName != "CyroTec")))
            {
                if (!moduleInfos.Any<ModuleInfo>((Func<ModuleInfo, bool>)(m => m.ModuleName == module.ModuleName)))
                    moduleInfos.Add(module);
            }
            return moduleInfos.ToArray();
        }
    }
}
