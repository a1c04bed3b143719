/*
 * Defines the folder behaviors for system folders. A base behavior stops users from setting,
 * unsetting, renaming or deleting such a folder, trims the actions it offers and decides its
 * visibility from the display type, the portal and the designer settings. Subclasses for
 * particular system folders each decide which child entities may be added, and the root system
 * folder adds administrator actions such as license display, style reset, security folder update
 * and maintenance mode. DashboardsFolderBehavior builds its view pages from stored page
 * configurations plus the base dynamic pages, ordered so that stored pages come first. Two small
 * holders carry folder and service setup descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using System.IO;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Email;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Support;
using System.Runtime.Serialization.Json;
using TorveNor.ServiceLayer.Services.MaintenanceMode;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Holds the description of one folder to be set up: its ID, its parent's ID, its name, the
    /// full name of its behavior type and the version it appeared in. Only Description can change
    /// after construction.
    /// </summary>
    internal class FolderSetupInfo
    {        
        string folderID;
        string parentFolderID;
        string behaviorType;
        string name;
        string description;
        private Version _introducedInVersion = null;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string FolderID
        {
            get { return folderID; }
        }

        public Version IntroducedInVersion { get { return this._introducedInVersion; } }

        public string Name
        {
            get { return name; }
        }

        public string FolderBehaviorType
        {
            get { return behaviorType; }
        }

        public string ParentFolderID
        {
            get { return parentFolderID; }
        }

        public FolderSetupInfo(string folderID, string parentFolderID, string name, string behaviorType, string description, string introducedInVersion)
        {
            this.folderID = folderID;
            this.behaviorType = behaviorType;
            this.name = name;
            this.parentFolderID = parentFolderID;
            this.description = description;

            // System.Version parses the string here, so a null, a string with fewer than two or
            // more than four parts, or a non-numeric part throws from the constructor. For example
            // "5.2" gives major 5, minor 2, and build and revision -1.
            this._introducedInVersion = new Version(introducedInVersion);
        }
    }

    /// <summary>
    /// Definition of a service setup information blob.
    /// 
    /// Note: For any new services/entities added to the database, create a new ServiceSetupInfo(...)
    ///       and add to ServiceUtilities.SERVICE_INFO_ARRAY[].
    ///       
    ///       There are several members in the constructor, but perhaps the only one that will
    ///       make any difference is the first one: the "service name".
    ///       This name, is the exact name of the entity used for folder creation and naming.
    ///       The other two members, are used for informational purposes only at this point.
    /// </summary>
    public class ServiceSetupInfo
    {
        private string serviceName;
        private string serviceInterfaceName;
        private string serviceImplementationName;

        public string ServiceName
        {
            get { return serviceName; }
        }
        public string ServiceInterfaceName
        {
            get { return serviceInterfaceName; }
        }
        public string ServiceImplementationName
        {
            get { return serviceImplementationName; }
        }

        /// <summary>
        /// The arguments come in a different order from the fields and properties: implementation
        /// name second, interface name third.
        /// </summary>
        public ServiceSetupInfo(string serviceName, string serviceImplementationName, string serviceInterfaceName)
        {
            this.serviceName = serviceName;
            this.serviceImplementationName = serviceImplementationName;
            this.serviceInterfaceName = serviceInterfaceName;
        }
    }

    /// <summary>
    /// This folder behavior is used for any system related folder.
    /// 
    /// This behavior does NOT use the default security identifier for permissions.
    /// System related folder permissions are set on a as needed or required basis.
    /// </summary>
    [DesignerVisible( false )]
    public class SystemFolderBehavior : DefaultFolderBehavior, ISystemFolderBehavior
    {
        /// <summary>
        /// This, CanBeUnset, CanChangeNameAndDescription and CanDeleteFolder each return a constant
        /// false, so a folder with this behavior cannot be chosen, removed, renamed or deleted
        /// through these checks.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }



        /// <summary>
        /// Builds the list in three steps: the edit action when the user may edit, then the default
        /// factory's own actions, then the permission management actions. The two filters run
        /// independently, so an action matching both is added twice.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> types1 = new List<BaseActionType>();
            if(LookAndFeelHelper.IsUserAllowedToEdit())
            {
                types1.Add(LookAndFeelHelper.GetEditAction(folder));
            }

            // A null proposedActions is treated as empty. The AddedBy check requires the exact
            // DefaultFolderActionFactory type, so actions added by a subclass of it are left out.
            // Actions that add a child type and the rename action are dropped as well.
            types1.AddRange(
                (proposedActions ?? new BaseActionType[0]).Where(a => 
                    a.AddedBy is Type && 
                    a.AddedBy as Type == typeof(DefaultFolderActionFactory) && 
                    a.ActionAddsType == null && 
                    a.Name != "Set Name and Description").ToArray());

            // Contains is a case-sensitive ordinal match. "Manage Permissions" in the Manage
            // category passes, but a name spelled with a lowercase "permission" does not.
            types1.AddRange(
                (proposedActions ?? new BaseActionType[0])
                    .Where(a => a.Category == "Manage" && a.Name.Contains("Permission"))
                    .ToArray());

            return types1.ToArray();
        }

        /// <summary>
        /// Passes the answer text to the SupportService singleton.
        /// </summary>
        protected void SendSupportEmailWithDetail(AbstractUserContext userContext, string entityID, string answer)
        {
            SupportService.Instance.SendSupportDataWithSpecificInfo(answer);
        }

        /// <summary>
        /// Visibility is decided in a fixed order. Mobile display always hides the folder, the
        /// designer portal always shows it, and any other portal follows the designer setting.
        /// </summary>
        public override bool IsVisible(Folder f)
        {
            // This check comes first, so a mobile display hides the folder even inside the
            // designer portal.
            if (UserContextHolder.GetRootUserContext().DisplayType == DisplayType.HtmlMobile)
            {
                return false;
            }


            // This will be always be shown in the DesignerPortal
            bool isDesignerPortal = UserContextHolder.GetRootUserContext().StudioPortal;
            if (isDesignerPortal && Settings.InstanceSettings.TypeOfInstance == InstanceType.Control)
            {
                return true;
            }
            else if (isDesignerPortal)
            {
                return true;
            }
            
            // The settings are read on every call, so a change to SystemFolder visibility takes
            // effect on the next check. For example, a desktop user portal with any policy other
            // than StudioAndUserPortal hides the folder.
            TorveNor.Design.DesignerSettings settings = ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.GetSettings();
            return settings.SystemFolder == StudioVisibilityPolicy.StudioAndUserPortal;
        }

        public override bool CanDeleteFolder( string folderID )
        {
            return false;
        }
    }


    /// <summary>
    /// Behavior of the root system folder. It inherits permissions from its parent, limits its
    /// children to system-type content and offers extra actions to administrators.
    /// </summary>
    internal class SystemFolder : SystemFolderBehavior
    {

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        /// <summary>
        /// A static log shared by all instances of this behavior.
        /// </summary>
        private static Log log = new Log("Service Layer");


        /// <summary>
        /// Access rights and history folders are always allowed. A child folder is allowed only
        /// when its behavior name resolves to a loaded type implementing ISystemFolderBehavior. For
        /// example, a folder whose FolderBehaviorType is DashboardsFolderBehavior's full name is
        /// accepted. A folder with a null behavior name, an unresolved or non-system behavior, or
        /// any other entity is rejected.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");
            if (folderEntity is AbstractFolderAccessRight)
                return true;
            if (folderEntity.IsHistoryFolder())
                return true;
            if (folderEntity is Folder && (folderEntity as Folder).FolderBehaviorType != null)
            {
                String folderBehavior = (folderEntity as Folder).FolderBehaviorType;
                // A null result means the type is not loaded; the folder is then rejected with a
                // warning instead of an exception.
                Type behaviorType = TypeUtilities.FindTypeByFullName(folderBehavior, true);
                if (behaviorType == null)
                {
                    log.Warn("folderBehavior '{0}' is not loaded", folderBehavior);
                }else
                {
                    if (typeof(ISystemFolderBehavior).IsAssignableFrom(behaviorType))
                    {
                        return true;
                    }else
                    {
                        log.Warn("folderBehavior '{0}' must be of type ISystemFolderBehavior to be added under System/", folderBehavior);
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Builds its list without calling the base version. proposedActions must not be null here,
        /// because Array.FindAll throws ArgumentNullException on a null array.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();

            // Restrict to admins
            if(LookAndFeelHelper.IsUserAllowedToEdit())
            {
                result.Add( LookAndFeelHelper.GetEditAction( folder ) );
            }
            
            // The matched actions are the proposed objects themselves, so setting DisplayType
            // changes them in place.
            foreach(BaseActionType act in Array.FindAll( proposedActions, action => action.Name.Contains( "Permissions:" ) || action.Name.Contains("Manage Permissions") ))
            {
                result.Add(act);
                act.DisplayType = ActionDisplayType.Secondary;
            }

            // Admin status comes from the root user context's account, not from the current
            // context.
            if(UserContextHolder.GetRootUserContext().GetAccount().IsAdministrator())
            {
                // The license text is fetched when the action list is built, so the action shows
                // the license as it was at that moment.
                result.Add( new DisplayStringAction( "Show License Information", "Displays information about the current license.", GetLicenseInfoToDisplay(), false, false ) );

                result.Add( new ThemeEditorAction() { DisplayType = ActionDisplayType.Secondary } );

                // Full text search counts as active only when the FolderService flag is set and
                // the instance setting is Enabled. The resulting string is fixed when the list is
                // built.
                bool isFullTextSearchActive = (FolderService.USE_FULL_TEXT_SEARCH && Settings.GetSettings().FullTextSearch == FullTextStatus.Enabled);
                result.Add( new DisplayStringAction( "Get Full Text Search Status", "Displays the value of Full Text Search Status", isFullTextSearchActive ? "Full Text Active" : "Full Text Not Active", false, false ) );

                // The lambda adapts InvokeServiceMethod's two-argument callback to the
                // parameterless UpdateSecurityFolders, ignoring the context and account ID.
                result.Add(
                    new YesNoAction( 
                        "Update Security Folders", 
                        "Update Security Folders", 
                        new InvokeServiceMethod( ( context, accountID ) => {
                            UpdateSecurityFolders();
                        }),
                        "Update Security Folders", 
                        "Are you sure you want to update the value of security_folder_id for all folders?"
                    ) { DisplayType = ActionDisplayType.Primary }
                );

                result.Add(new YesNoAction("Reset System Styles [CSS]", "this action will take the backup of all the CSS (LESS) files in the Less folder and, restore the Default files with its original name.", new InvokeServiceMethod(RestoreLessFiles), "Restore LESS.", "Are you sure you want to backup and restore the default styles?"));

                // Only one of the two maintenance actions is offered, chosen from the setting at
                // the time the list is built.
                if (Settings.GetSettings().MaintenanceMode)
                {
                    result.Add(new YesNoAction("Exit Maintenance Mode", "Restore instance to full working status", new InvokeServiceMethod(ExitMaintenanceMode), "Exit Maintenance Mode", "Are you sure you want to exit Maintenance Mode?"));
                }
                else
                {
                    result.Add(new YesNoAction("Enter Maintenance Mode", "Disallow non-administrator activity for upgrade/maintenance work.", new InvokeServiceMethod(EnterMaintenanceMode), "Enter Maintenance Mode", "This action will lock out non-Administrator users and halt background work.  Are you sure you want to enter Maintenance Mode?"));
                }

            }

            // Set the permission actions to primary
            Array.ForEach(result.ToArray().Where( a => a.Name.Contains("Perm") ).ToArray() , act => act.DisplayType = ActionDisplayType.Primary);

            // Move permission actions into "More ..." to hide them
            Array.ForEach(result.ToArray().Where( a => a.Name.Contains("Perm") ).ToArray() , act => act.Category = null);

            // By this point the two passes above have switched every action whose name contains
            // "Perm" to Primary and cleared its Category, overriding the Secondary value set in
            // the loop. Their ToArray snapshots let the lambdas change items while walking the
            // list.
            return result.ToArray();
        }

        /// <summary>
        /// Shows the current license policy in its ToString form.
        /// </summary>
        private string GetLicenseInfoToDisplay()
        {
            return LicensePolicyRegistry.GetLicensePolicy().ToString();
        }

        /// <summary>
        /// Backs up each top-level file in styles/less to a new time-stamped folder, then replaces
        /// it with its default when one exists. Subdirectories, including backup, are not walked.
        /// For example, "site.less" is copied to the backup and then overwritten by
        /// "site-Default.less". A file with no matching default is backed up and left unchanged.
        /// </summary>
        private void RestoreLessFiles(AbstractUserContext userContext, string entityID)
        {
            string lessDirPath = Path.Combine(WebHostLocator.GetWebHostPhysicalPath(), "styles", "less");
            string backupDirPath = Path.Combine(lessDirPath, "backup");
            if(!Directory.Exists(backupDirPath))
            {
                Directory.CreateDirectory(backupDirPath);
            }
            // The folder name comes from the current time down to the second, so two runs in the
            // same second produce the same name. The existing folder is removed before it is
            // created again.
            string directory = Path.Combine(backupDirPath, $"Less_Backup_{DateUtilities.Now().ToString("MM_dd_yyyy_hh_mm_ss")}");
            if(Directory.Exists(directory))
            {
                Directory.Delete(directory);
            }
            Directory.CreateDirectory(directory);
            foreach (string f in Directory.GetFiles(lessDirPath))
            {
                // Default files are recognized by a case-insensitive match anywhere in the name.
                // They are never backed up or replaced, so they remain the restore source.
                if (Path.GetFileName(f).IndexOf("-Default.less", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    string file = Path.Combine(directory, Path.GetFileName(f));
                    File.Copy(f, file);
                    // The default name is built from the name without its extension, so
                    // "theme.css" would look for "theme-Default.less".
                    string defaultFile = Path.Combine(lessDirPath, $"{Path.GetFileNameWithoutExtension(f)}-Default.less");
                    if (File.Exists(defaultFile))
                    {
                        // The file is deleted first because File.Copy without the overwrite flag
                        // fails when the target exists.
                        File.Delete(f);
                        File.Copy(defaultFile, f);
                    }
                }
            }
        }
        /// <summary>
        /// This and ExitMaintenanceMode match InvokeServiceMethod's (context, entity ID) shape and
        /// pass the context to the maintenance mode service.
        /// </summary>
        private void EnterMaintenanceMode(AbstractUserContext userContext, string entityID)
        {
            MaintenanceModeService.Instance.EnterMaintenanceMode(userContext);
        }
        private void ExitMaintenanceMode(AbstractUserContext userContext, string entityID)
        {
            MaintenanceModeService.Instance.ExitMaintenanceMode(userContext);
        }
        /// <summary>
        /// Runs the UpdateSecurityFolderId stored procedure, which writes to the database without
        /// going through Folder objects. Clearing the Folder cache afterwards makes later reads
        /// load the updated rows instead of entries cached earlier.
        /// </summary>
        private void UpdateSecurityFolders()
        {
            var orm = new DynamicORM();

            orm.RunUpdateQuery( new ExecuteStoredProcedureNoReturn( "UpdateSecurityFolderId" ) );
            
            orm.ClearCache(typeof(Folder));
        }    

        public override bool CanBeUnset()
        {
            return false;
        }


        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A single fixed "System" page bound to one stored configuration and offered on all five
        /// display types, including mobile. GetDefaultPageName returns the same name, so the two
        /// must change together.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
             return new ViewPageData[]
            {
                 new SilverlightPortalPage()
                 {
                     ConfigurationStorageID = "f060af59-4413-11e8-83a1-34f64bb288a0",
                     ViewPageName="System",
                     DisplayType = new DisplayType[]
                         {
                             DisplayType.Silverlight,
                             DisplayType.Html,
                             DisplayType.HtmlWithSilverlight,
                             DisplayType.HtmlTablet,
                             DisplayType.HtmlMobile,
                         }
                 }
             };
        
        }

        public override string GetDefaultPageName(Folder folder)
        {
            return "System";
        }

        /// <summary>
        /// The icon is looked up by the "system-folder" key.
        /// </summary>
        public override Services.Image.ImageInfo GetIcon()
        {
            return PlatformEntityImageProvision.GetEntityIcon("system-folder");
        }
    }

    /// <summary>
    /// Behavior for designer project folders that hold dashboards. It is also a system folder
    /// behavior, so SystemFolder and CommonDataElementsFolder accept it as a child.
    /// </summary>
    internal class DashboardsFolderBehavior : DesignerProjectFolder, ISystemFolderBehavior
    {
        /// <summary>
        /// An explicit DefaultPageName on the folder wins. Otherwise the page with the lowest Order
        /// is chosen, and a tie keeps the earlier page. With no pages the result is "Designer
        /// View". For example, stored pages A, B and C get orders -100, -101 and -102, so C, the
        /// last registered, is the default.
        /// </summary>
        public override string GetDefaultPageName(Folder folder)
        {
            if (folder.DefaultPageName != null)
            {
                return folder.DefaultPageName;
            }

            // revert to the basic behavior, with the addition of sorting
            ViewPageData[] pages = GetViewPages(folder);
            if (pages != null && pages.Length > 0)
            {
                ViewPageData lowestPage = pages[0];
                for (int page = 1; page < pages.Length; page++)
                {
                    if (pages[page].Order < lowestPage.Order)
                    {
                        lowestPage = pages[page];
                    }
                }

                return lowestPage.ViewPageName;
            }
            return "Designer View";
        }

        /// <summary>
        /// Stored page registrations come first with orders counting down from -100. The base
        /// dynamic pages follow with orders counting up from 100, so any stored page sorts before
        /// any dynamic one. Stored pages are not offered on HtmlMobile.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder folder)
        {
            ElementRegistration[] registrations = ConfigurationStorageService.Instance.FindConfigurationsInFolder(
                new SystemUserContext(), 
                folder.FolderID, 
                new ElementType[] { ElementType.Page});

            List<ViewPageData> viewPages = new List<ViewPageData>();

            int order = -100;
            if (registrations != null)
            {
                foreach (ElementRegistration registration in registrations)
                {
                    viewPages.Add(new SilverlightPortalPage(registration.EntityName, order--, null, registration.ComponentRegistrationId, 
                        new[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlTablet }));
                }
            }

            // now get the dynamic dashboard pages
            //base.GetViewPages returns the dynamic pages
            order = 100;
            // The permission is computed under a system context for the current user's account, so
            // checking it does not depend on the caller's rights to read permissions.
            FolderPermission accountPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
            bool canAdd = ((accountPermission & FolderPermission.CanAdd) == FolderPermission.CanAdd);
            // Bit 64 of the permission value is tested directly, apart from the CanAdd flag.
            bool canAddIfRegistration = (64 == (64 & (int)accountPermission));
            // Dynamic pages are added when there are no stored pages, or when either permission
            // test passes.
            if (viewPages.Count == 0 || canAddIfRegistration || canAdd)
            {
                foreach (ViewPageData page in base.GetViewPages(folder))
                {
                    // Each dynamic page's Order from the base is overwritten with 100, 101 and so
                    // on, in the order the base returns them.
                    page.Order = order++;
                    viewPages.Add(page);
                }
            }
            return viewPages.ToArray();
        }

        /// <summary>
        /// A child folder whose behavior is a DesignerProjectFolder, including this class, is
        /// switched to DashboardsFolderBehavior, so nested project folders get the same dashboard
        /// handling. The base check still runs, but this method returns true for every entity.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity is Folder &&
                (folderEntity as Folder).GetFolderBehavior() is DesignerProjectFolder)
            {
                (folderEntity as Folder).FolderBehaviorType = typeof(DashboardsFolderBehavior).FullName;
            }

            base.CanAddEntity(folderEntity);

            return true;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }


        /// <summary>
        /// Takes the base actions unchanged and renumbers those whose names start with "Create" to
        /// 100, 101 and so on, in list order. All other actions keep their Order.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types));

            int order = 100;
            foreach (BaseActionType action in actions)
            {
                if (action.Name.StartsWith("Create"))
                {
                    action.Order = order++;
                }
            }
            return actions.ToArray();
        }


    }

    /// <summary>
    /// Behavior of the import folder. It accepts only history folders, three specific child folders
    /// by ID, and access rights.
    /// </summary>
    internal class ImportFolder : SystemFolderBehavior
    {

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity.IsHistoryFolder())
                return true;
            Folder folder = folderEntity as Folder;
            if (folder != null)
            {
                // The IDs are compared with ==, so they must match exactly, case included.
                if (folder.FolderID == "SYSTEM/IMPORTING/IMPORTED ENTITIES" || folder.FolderID == "SYSTEM/IMPORTING/IMPORT ASSIGNMENTS" || folder.FolderID == "MODULES FOLDER")
                {
                    return true;
                }    
            }

            if (folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }


        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
    }

    // Not to be confused with Import Assignments Folder...
    internal class ImportedEntitiesFolder : SystemFolderBehavior
    {

        /// <summary>
        /// Behavior of the imported entities folder. It inherits permissions and accepts any
        /// non-null entity.
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }


        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }


        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");
            return true;            
        }

        public override bool CanBeUnset()
        {
            return false;
        }

    }

    // Not to be confused with the Imported Entities folder...
    internal class ImportAssignmentsFolder : SystemFolderBehavior
    {

        /// <summary>
        /// Behavior of the import assignments folder. It accepts only assignments, access rights
        /// and history folders.
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");
            if (folderEntity.IsHistoryFolder())
                return true;
            if (folderEntity is Assignment || folderEntity is AbstractFolderAccessRight)
                return true;
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }


        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Applies the same child rule as SystemFolder, with its own warning text and its own log
    /// instance.
    /// </summary>
    internal class CommonDataElementsFolder : SystemFolderBehavior
    {

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }


        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }


        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {

            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");

            if (folderEntity is AbstractFolderAccessRight)
                return true;
            if (folderEntity.IsHistoryFolder())
                return true;
            if(folderEntity is Folder && (folderEntity as Folder).FolderBehaviorType != null)
            {
                String folderBehavior = (folderEntity as Folder).FolderBehaviorType;
                Type behaviorType = TypeUtilities.FindTypeByFullName(folderBehavior, true);
                if(behaviorType == null)
                {
                    log.Warn("folderBehavior '{0}' is not loaded", folderBehavior);
                }else
                {
                    if(typeof(ISystemFolderBehavior).IsAssignableFrom(behaviorType))
                    {
                        return true;
                    }else
                    {
                        log.Warn("folderBehavior '{0}' must be of type ISystemFolderBehavior to be added under 'Common Data Elements Folder'", folderBehavior);
                    }
                }
            }
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// A per-instance log. The field initializer runs before any constructor body, so the field
        /// is set before CanAddEntity can use it.
        /// </summary>
        private readonly Log log = new Log("Service Layer");
    }


    // Folder behavior
    internal class UserDefinedFolderTypes : SystemFolderBehavior
    {
        /// <summary>
        /// Accepts only access rights, UserPagesFolderType entities and history folders. A null
        /// entity throws.
        /// </summary>
        public override bool CanAddEntity( AbstractFolderEntity folderEntity )
        {
            if( folderEntity == null )
            {
                throw new ArgumentNullException( "folderEntity" );
            }

            if( folderEntity is AbstractFolderAccessRight )
            {
                return true;
            }

            if( folderEntity is UserPagesFolderType )
            {
                return true;
            }
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Keeps the base actions, treating a null result as empty. It adds an action for creating
        /// a new user pages folder behavior, which is saved through FolderService, for
        /// administrators or for holders of permission bit 64 on this folder.
        /// </summary>
        public override BaseActionType[] GetFolderActions( Folder folder, BaseActionType[] proposedActions, EntityActionType[] types )
        {
            List<BaseActionType> actions = new List<BaseActionType>( base.GetFolderActions( folder, proposedActions, types ) ?? new BaseActionType[0] );

          // The account comes from the current user context, unlike SystemFolder, which uses the
          // root context.
          Account account = UserContextHolder.GetCurrent().GetAccount();
          // Administrator here means holding PortalAdministratorModuleRight, not the
          // IsAdministrator check that SystemFolder uses.
          bool isAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
          FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);           
          bool canViewAdd = (64 == (64 & (int)folderPermission));
            
            if(isAdmin || canViewAdd)
            {
                EditObjectAction actionAddUserDefinedFolderType = new EditObjectAction(
                    typeof( UserPagesFolderType ),
                    "Add New Folder Behavior",
                    "Adds a new user pages folder behavior type",
                    category: null,
                    title: "Add UserPagesFolderType",
                    value: new UserPagesFolderType(),
                    setValue: FolderService.SaveUserPagesFolderTypeCallback
                )
                {
                    Order = 1,
                    OkActionName = "ADD BEHAVIOR",
                    CancelActionName = null
                };

                actions.Add( actionAddUserDefinedFolderType );
            }

            return actions.ToArray();
        }
    }
    /// <summary>
    /// Adds no overrides, so every rule comes from SystemFolderBehavior and its base.
    /// </summary>
    internal class EventsFolder : SystemFolderBehavior
    {

    }
}
