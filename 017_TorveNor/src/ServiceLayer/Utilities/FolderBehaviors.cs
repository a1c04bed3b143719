/*
 * Defines several folder behaviors for system folders, each derived from SystemFolderBehavior.
 * Each one decides which entities may be added to its folder, how permissions are inherited, and
 * which actions or view pages the folder shows. Every class here reports that its folder cannot be
 * unset and can appear among recent items. Most filter the proposed actions down to navigation and
 * add an edit action when LookAndFeelHelper allows the user to edit. The performance folder adds a
 * diagnostic action that inspects entity types by reflection and writes a text report to disk. The
 * app store and settings folders supply their own view pages instead.
 */
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using TorveNor.ServiceLayer.Services.Folder;
using Folder = TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using ElementType = TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Behavior for the performance folder. Only subfolders may be added, and its actions are
    /// navigation, an optional edit action, and a diagnostic action that reports entity attribute
    /// coverage.
    /// </summary>
    internal class PerformanceFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissionsExclusive;

        /// <summary>
        /// The `is` test is false for null and for every entity that is not a Folder.Folder, so
        /// anything other than a subfolder is refused without an exception.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Folder.Folder;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        /// <summary>
        /// All proposed actions except NavigateToFolderAction are discarded. The result is ordered
        /// as navigation actions first, then the edit action if the user may edit, then the
        /// diagnostic action last.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> outActions = new List<BaseActionType>(proposedActions
                .Where(a => a is NavigateToFolderAction));

            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                outActions.Add(LookAndFeelHelper.GetEditAction(folder));
            }
            // The delegate runs only when the action is invoked, not when the action list is
            // built. Each call rescans every matching type and rebuilds the whole report.
            outActions.Add(new SimpleAction("Evaluate Writable", null, () =>
            {
                StringBuilder notWritableList = new StringBuilder();
                StringBuilder notExportableList = new StringBuilder();
                StringBuilder writableNotExportableList = new StringBuilder();
                StringBuilder properties = new StringBuilder();

                // Each type is checked against the conditions in order, and each `continue` stops
                // at the first match. A type therefore appears in at most one list, and only types
                // that pass every check reach the property scan below.
                foreach (Type t in TypeUtilities.FindAllPublicTypes(typeof(AbstractEntity), true, false))
                {
                    // Types marked Exportable but not Writable go to the first list. Types
                    // assignable to AbstractModuleSettings are prefixed with "** " so they stand
                    // out in the report.
                    if (t.GetCustomAttribute<ExportableAttribute>(false) != null &&
                        t.GetCustomAttribute<WritableAttribute>(false) == null)
                    {
                        if (typeof(AbstractModuleSettings).IsAssignableFrom(t))
                        {
                            notWritableList.Append("** ");
                        }
                        notWritableList.AppendLine(t.FullName);
                        continue;
                    }

                    // Any type without Exportable lands here, whether or not it is marked
                    // Writable.
                    if (t.GetCustomAttribute<ExportableAttribute>(false) == null)
                    {
                        if (typeof(AbstractModuleSettings).IsAssignableFrom(t))
                        {
                            notExportableList.Append("** ");
                        }
                        notExportableList.AppendLine(t.FullName);
                        continue;
                    }

                    if (t.GetCustomAttribute<ExportableAttribute>(false) == null &&
                        t.GetCustomAttribute<WritableAttribute>(false) != null)
                    {
                        if (typeof(AbstractModuleSettings).IsAssignableFrom(t))
                        {
                            writableNotExportableList.Append("** ");
                        }
                        writableNotExportableList.AppendLine(t.FullName);
                        continue;
                    }

                    // A type reaches this point only when it carries both Exportable and Writable,
                    // so only its data members are examined.
                    DataMemberAccessor[] dataProperties = DataUtilities.GetDataMemberAccessorsForClass(t);
                    // The flag becomes true once the type's header has been written. As a result,
                    // the header appears once per type, and only if at least one property of that
                    // type is reported.
                    bool firstTime = false;
                    foreach (var p in dataProperties)
                    {
                        // A member counts as persisted when it has ORMFieldAttribute or
                        // ORMPrimaryKeyFieldAttribute, with inherited attributes included. Such a
                        // member is listed when it lacks WritableValueAttribute.
                        if (ArrayUtilities.IsNotEmpty(p.GetCustomAttributes(typeof(ORMFieldAttribute), true)) ||
                            ArrayUtilities.IsNotEmpty(p.GetCustomAttributes(typeof(ORMPrimaryKeyFieldAttribute), true)))
                        {
                            var writableValueAttribute =
                                p.GetCustomAttributes(typeof(WritableValueAttribute), true);
                            if (ArrayUtilities.IsEmpty(writableValueAttribute))
                            {
                                if (!firstTime)
                                {
                                    firstTime = true;
                                    properties.AppendLine();
                                    properties.AppendLine("Type-" + t.FullName);
                                }

                                properties.AppendLine(p.Name);
                            }
                        }
                    }
                }

                // The report is written to a fixed path. The directory is created if it is absent,
                // and any earlier report is deleted before the new one is written.
                string dirAndPath = @"c:\temp";
                if (!Directory.Exists(dirAndPath))
                {
                    Directory.CreateDirectory(dirAndPath);
                }

                var fullPath = Path.Combine(dirAndPath, "output.txt");

                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }

                // The report has four sections, each made of a title, blank lines, and the
                // collected names. A section with nothing collected still keeps its title.
                var builder = new StringBuilder();
                builder.AppendLine("Not Writable");
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine(notWritableList.ToString());
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine();

                builder.AppendLine("Not Exportable");
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine(notExportableList.ToString());
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine();

                builder.AppendLine("Writable, Not Exportable");
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine(writableNotExportableList.ToString());
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine();

                builder.AppendLine("Property Issues");
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine(properties.ToString());

                File.WriteAllText(fullPath, builder.ToString());

            })
            { DisplayType = ActionDisplayType.Primary });
            

            return outActions.ToArray();
        }
    }


    /// <summary>
    /// Behavior for the jobs and events folder. It accepts only subfolders and shows only
    /// navigation actions, with no edit action.
    /// </summary>
    internal class JobAndEventFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissionsExclusive;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Folder.Folder;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return proposedActions
                .Where(a => a is NavigateToFolderAction)
                .ToArray();            
        }
    }


    /// <summary>
    /// Behavior for the applications folder. It accepts only subfolders and can offer an install
    /// action that opens the application store flow.
    /// </summary>
    internal class ApplicationsFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissionsExclusive;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Folder.Folder;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> outActions = new List<BaseActionType>(proposedActions
                .Where(a => a is NavigateToFolderAction));

            // Settings are read again on every call. When the deployment lock is enabled, the
            // method returns early with navigation actions only, so the edit and install actions
            // are both withheld.
            var settings = Settings.GetSettings();

            if (settings.DeploymentLockEnabled)
            {
                return outActions.ToArray();
            }

            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                outActions.Add(LookAndFeelHelper.GetEditAction(folder));
            }
            // The flow is identified by the fixed id string, and "targetFolderId" is passed with a
            // null value.
            outActions.Add(new RunUserFlowWithDataAction("Application and Template Store", 
                "Install a new application", 
                "Import/Export", 
                "7e425437-0a07-4371-8227-252534049c53",
                new []{new DataPair("targetFolderId", null)}));

            return outActions.ToArray();
        }
    }

    /// <summary>
    /// Behavior for the administration folder. Unlike the other behaviors, it places the edit
    /// action before the navigation actions.
    /// </summary>
    internal class AdministrationFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissionsExclusive;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Folder.Folder;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        /// <summary>
        /// The list starts empty instead of from the proposed actions, which is what lets the edit
        /// action come first.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> outActions = new List<BaseActionType>();
            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                outActions.Add(LookAndFeelHelper.GetEditAction(folder));
            }

            outActions.AddRange(proposedActions
                .Where(a => a is NavigateToFolderAction));            

            return outActions.ToArray();
        }
    }


    /// <summary>
    /// Behavior for the application store folder. CanAddEntity returns false for every entity, null
    /// included, so nothing can be added here.
    /// </summary>
    internal class AppStoreFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissionsExclusive;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        /// <summary>
        /// This field is overwritten on each GetViewPages call and holds only the result of the
        /// latest lookup.
        /// </summary>
        private ElementRegistration _AppStoreDefaultPageElement;

        /// <summary>
        /// The page element is looked up by name under a SystemUserContext in the folder identified
        /// by the fixed id, with ElementType.Page as the kind. If it is not found, a
        /// LoggedException is thrown, so the folder cannot display without that page. Otherwise the
        /// method returns a single page whose storage id is the element's ComponentRegistrationId.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {            
            
            var pageName = "Application Store View";
            _AppStoreDefaultPageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", pageName, null, ElementType.Page);
            
            if (_AppStoreDefaultPageElement == null)
            {
                throw new LoggedException($"{pageName} was not found in system defaults folder.");
            }

            ViewPageData[] pages =
            {
                new SilverlightPortalPage
                {
                    ConfigurationStorageID = _AppStoreDefaultPageElement.ComponentRegistrationId,
                    ViewPageName = pageName,
                    DisplayType = new[]
                    {
                        DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight
                    }
                }
            };

            return pages;
        }

        /// <summary>
        /// This name must stay equal to the page name used in GetViewPages, or the default page
        /// would not match the only page offered.
        /// </summary>
        public override string GetDefaultPageName(Folder.Folder folder)
        {
            return "Application Store View";
        }
    }

    /// <summary>
    /// Behavior for the settings folder. It accepts module settings, access rights, history
    /// folders, and subfolders that carry one of a fixed set of behaviors.
    /// </summary>
    internal class SettingsFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Unlike the subfolder-only behaviors above, a null argument throws here instead of
            // returning false.
            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }
            // History folders are accepted before any type check is made.
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            // Because && binds tighter than ||, each cast runs only after its own `is` check
            // succeeds. A subfolder is accepted only when its FolderBehaviorType string equals the
            // full name of one of the five listed behavior types exactly.
            if (folderEntity is AbstractModuleSettings
                || folderEntity is AbstractFolderAccessRight
                || folderEntity is Folder.Folder && ((Folder.Folder)folderEntity).FolderBehaviorType == typeof(RootNodesFolderBehaviour).FullName
                || folderEntity is Folder.Folder && ((Folder.Folder)folderEntity).FolderBehaviorType == typeof(PagePartFolderBehavior).FullName
                || folderEntity is Folder.Folder && ((Folder.Folder)folderEntity).FolderBehaviorType == typeof(ApplicationStoresFolderBehavior).FullName
                || folderEntity is Folder.Folder && ((Folder.Folder)folderEntity).FolderBehaviorType == typeof(MessageServerConfigurationFolder).FullName
                || folderEntity is Folder.Folder && ((Folder.Folder)folderEntity).FolderBehaviorType == typeof(LoggingSettingsFolderBehavior).FullName)
            {
                return true;
            }

            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;

        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {

            // The base pages are kept only when they contain a SilverlightPortalPage with
            // PortalSettings.DEFAULT_PAGE_ID. Otherwise they are replaced entirely, not merged.
            // For example, if the base returns two pages and neither has that id, the result is
            // only the single "Settings Page".
            var basePages = base.GetViewPages(folder);

            if (basePages == null || basePages.FirstOrDefault(p =>
                    p is SilverlightPortalPage && (p as SilverlightPortalPage).ConfigurationStorageID ==
                    PortalSettings.DEFAULT_PAGE_ID) == null)
            {
                ViewPageData[] pages =
                {
                    new SilverlightPortalPage
                    {
                        ConfigurationStorageID = 
                            PortalSettings.DEFAULT_PAGE_ID,
                        ViewPageName = "Settings Page",
                        Order = 1,
                        DisplayType = new[]
                        {
                            DisplayType.Silverlight, DisplayType.Html,
                            DisplayType.HtmlWithSilverlight
                        }
                    }
                };
                return pages;
            }

            return basePages;

        }

        /// <summary>
        /// The actions are the base behavior's actions with every action whose Category is
        /// "Import/Export" removed.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return base.GetFolderActions(folder, proposedActions, types).Where(a => a.Category != "Import/Export").ToArray();
        }
    }
    /// <summary>
    /// Behavior for the services folder. It accepts history folders, service registrations, and
    /// access rights, and throws on a null argument.
    /// </summary>
    internal class ServicesFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            if (folderEntity is ServiceRegistration
                || folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }

            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;
    }


    /// <summary>
    /// Behavior for the plugins and libraries folder. Its actions ignore proposedActions entirely,
    /// so no navigation actions appear here. The upload action comes first, followed by the edit
    /// action when the user may edit.
    /// </summary>
    internal class PluginsAndLibrariesFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> outActions = new List<BaseActionType>();
                     

            //Must be marked as ALLOW GROUP ACTIONS => FALSE
            InstallServiceAction action = new InstallServiceAction("Upload Plugin or Library", "Upload plugin or library", false,
                                                                   false,
                                                                   true,
                                                                   true,
                                                                   true) { AllowGroupActions = false };
            outActions.Add(action);

            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                outActions.Add(LookAndFeelHelper.GetEditAction(folder));
            }
            return outActions.ToArray();
        }
        /// <summary>
        /// The folder accepts web page files, the three library types, access rights, and history
        /// folders. Any other entity is refused, and null throws.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
            {
                throw new ArgumentNullException(nameof(folderEntity));
            }
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }

            if ((folderEntity is WebPagesFile)
                || folderEntity is CliLibrary || folderEntity is WebLibrary || folderEntity is SilverLightLibrary || folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }

            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent => true;
    }
}
