/*
 * Controls the fixed logging system folder: it inherits permissions, cannot be unset, accepts no
 * entities, and shows a server and a client log viewer page. GetViewPages looks up both page
 * registrations in configuration storage and caches them in static fields that every instance
 * shares. GetFolderActions takes the base actions and, for folder administrators or portal
 * administrators, adds log management actions. These include a confirmed server log clear that
 * runs ClearServerLogs on the server, several client-side actions, and an editor for the file
 * logger sink settings. The action classes at the end only set their name, description and
 * category and resolve a client handler type name; SetClientLogCategoriesAction also carries a
 * serialized set type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.Logging
{
    public class LoggingFolderBehavior : SystemFolderBehavior
    {
        public const string LOGGING_FOLDER_ID = "LOGGING FOLDER";
        public const string FOLDER_NAME = "Logging";

        /// <summary>
        /// Static caches filled on the first successful GetViewPages call and kept for the life of
        /// the type; each stays null until its lookup succeeds.
        /// </summary>
        static ElementRegistration _ServerLoggingPageElement = null;
        static ElementRegistration _ClientLoggingPageElement = null;

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        
        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// Rejects every entity, so nothing can be added to the logging folder.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return false;
        }

        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            String serverLogPageName = "ServerLoggingPage";
            String clientLogPageName = "ClientLoggingPage";

            // Each page is looked up only while its cache is null, so after the first success no
            // further storage queries are made.
            if (_ServerLoggingPageElement == null)
                _ServerLoggingPageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", serverLogPageName, null, ElementType.Page);
            if (_ClientLoggingPageElement == null)
                _ClientLoggingPageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", clientLogPageName, null, ElementType.Page);

            // A failed lookup leaves the cache null, so the next call searches again before
            // throwing again.
            if (_ServerLoggingPageElement == null)
                throw new LoggedException("ServerLoggingPage was not found in system defaults folder.");
            if (_ClientLoggingPageElement == null)
                throw new LoggedException("ClientLoggingPage was not found in system defaults folder.");


            // The server viewer lists three display types; the client viewer sets none and keeps
            // the property's default.
            return new ViewPageData[] { 
				new SilverlightPortalPage(){
					ConfigurationStorageID = _ServerLoggingPageElement.ComponentRegistrationId,
					ViewPageName = "Server Log Viewer",
                    DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }
				}, 
				new SilverlightPortalPage(){
					ConfigurationStorageID = _ClientLoggingPageElement.ComponentRegistrationId,
					ViewPageName = "Client Log Viewer",
				},
				};
        }

        /// <summary>
        /// Must match the server page's ViewPageName above so the default resolves to an existing
        /// page.
        /// </summary>
        public override String GetDefaultPageName(Folder.Folder folder)
		{
			return "Server Log Viewer";
		}

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base may return null, so it is replaced by an empty array before the list is
            // built.
            List<BaseActionType> newActions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // Permission is checked for the account of the current user context, not for the
            // folder's owner.
            Account account = UserContextHolder.GetCurrent().GetAccount();
            FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);
            // Rights on this folder or the portal administrator module right both qualify; any
            // other account gets only the base actions.
            if ((FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & folderPermission))
                || account.GetUserRights<PortalAdministratorModuleRight>() != null)
            {
                // Runs ClearServerLogs on the server only after the user confirms the OK/Cancel
                // prompt, then refreshes only this folder.
                newActions.Add(new TorveNor.ServiceLayer.Actions.Common.OkCancelAction("Clear Server Log Files", "Clear Server Log Files", new TorveNor.ServiceLayer.Actions.Common.InvokeServiceMethod(ClearServerLogs), "Clear Server Log Files", "Do you want to clear server logs ?")
                {
                    RefreshScope = ActionRefreshScope.Self
                });
                newActions.Add(new ClearClientLogAction()
                {
                    RefreshScope = ActionRefreshScope.Self
                });
                newActions.Add(new SaveClientLogAction("Save Client Log", "Saves client log to a csv file", null)
                {
                    RefreshScope = ActionRefreshScope.Self
                });
                // The three category actions share the "Client Log Categories" category; this one
                // keeps the default SetType value, while the next two pass EnableAll and
                // DisableAll.
                newActions.Add(new SetClientLogCategoriesAction("Enable/Disable", "Enable or disable client log categories", "Client Log Categories"));
                newActions.Add(new SetClientLogCategoriesAction("Enable All", "Enables all client log categories", "Client Log Categories", ClientLogCategoriesSetType.EnableAll));
                newActions.Add(new SetClientLogCategoriesAction("Disable All", "Disables all client log categories", "Client Log Categories", ClientLogCategoriesSetType.DisableAll));
                newActions.Add(new ManageClientProfilerAction());
                newActions.Add(new SetClientLogLevelAction());
                newActions.Add(new SaveClientPerformanceDataAction());

                // The settings editor is offered only when a file logger sink is configured.
                FileLoggerSinkSettings fileLoggerSinkSettings = LogSettings.GetSinkSettingByType(typeof(FileLoggerSinkSettings)) as FileLoggerSinkSettings;
                if (fileLoggerSinkSettings != null)
                {
                    newActions.Add(new TorveNor.ServiceLayer.Actions.Common.EditObjectAction(
                        typeof(FileLoggerSinkSettings), "Edit Log Settings", "Edit Log Settings", fileLoggerSinkSettings?.Name,
                        delegate
                        {
                            // The editor works on the result of ObjectGraphSerializer.Clone rather
                            // than on the object held by LogSettings.
                            return Design.ConfigurationStorage.ObjectGraphSerializer.Clone(fileLoggerSinkSettings);
                        },
                        delegate(AbstractUserContext userContext, Object obj)
                        {
                            // Edited settings are applied through UpdateSinkSetting; the "as" cast
                            // passes null on if the edited object is not a sink setting.
                            LogSettings.UpdateSinkSetting(obj as AbstractSinkSetting);
                        }
                    ));
                }
            }

            return newActions.ToArray();
        }

        /// <summary>
        /// Matches the InvokeServiceMethod signature used by the clear action and clears the server
        /// logs through Log.LogClear.
        /// </summary>
        void ClearServerLogs(AbstractUserContext usercontext, string entityid)
        {
            Log.LogClear();
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class ClearClientLogAction : BaseActionType
    {
        /// <summary>
        /// Has no category; the client handler is located through the type name resolved from its
        /// short handler name.
        /// </summary>
        public ClearClientLogAction()
            : base("Clear Client Log", "Clear client logs", null)
        {
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ClearClientLogActionHandler");
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class SetClientLogCategoriesAction : BaseActionType
    {
        /// <summary>
        /// Keeps the enum's default value when the three-argument constructor is used.
        /// </summary>
        private ClientLogCategoriesSetType setType;

        public SetClientLogCategoriesAction(String name, String description, String category)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SetClientLogCategoriesActionHandler");
        }

        /// <summary>
        /// Chains to the first constructor, so the handler name is set before the set type is
        /// stored.
        /// </summary>
        public SetClientLogCategoriesAction(String name, String description, String category, ClientLogCategoriesSetType setType)
            : this(name, description, category)
        {
            this.setType = setType;
        }

        /// <summary>
        /// Serialized with the action, so the client handler receives the chosen set type.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ClientLogCategoriesSetType SetType
        {
            get { return setType; }
            set { setType = value; }
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class SetClientLogLevelAction : BaseActionType
    {
        /// <summary>
        /// Fixes its name, description and the "Client Log Level" category, so callers pass no
        /// arguments.
        /// </summary>
        public SetClientLogLevelAction()
            : base("Enable/Disable", "Enables or disables client log levels", "Client Log Level")
        {
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SetClientLogLevelActionHandler");
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class SaveClientLogAction : BaseActionType
    {
        /// <summary>
        /// Takes its caption and category from the caller, while the handler name stays fixed.
        /// </summary>
        public SaveClientLogAction(String name, String description, String category)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SaveClientLogActionHandler");
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class ManageClientProfilerAction : BaseActionType
    {
        public ManageClientProfilerAction() :
            base("Change client profiler", "Change client profiler", null)
        {
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ManageClientProfilerActionHandler");
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class SaveClientPerformanceDataAction : BaseActionType
    {
        public SaveClientPerformanceDataAction() :
            base("Save Client Performance Data", "Save Client Performance Data", null)
        {
            // Points to the client handler registered under the short name
            // "SavePerformanceDataActionHandler".
            this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SavePerformanceDataActionHandler");
        }
    }
}
