/*
 * Builds the list of generic actions offered on any folder, whatever its folder type, for one
 * user. GetActions checks the inputs, reads the account's effective permission on the folder and
 * turns it into view, administrate, edit and full-access flags. Each group of actions is then
 * added only when its flags, the user's designer or admin group membership, the deployment lock
 * and the display settings allow it. For administrators it also walks several entity caches and
 * adds an add-entity action or a create-flow action for every resolvable type. Actions are
 * returned in the order they were added.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Generates the actions that aren't (folder type) specific. E.g, things that should be available to all folder types.
    /// </summary>
    public class DefaultFolderActionFactory : IEntityActionFactory
    {
        private readonly ORM<Folder> orm = new ORM<Folder>();
        private static Log log = new Log("Service Layer");
        /// <summary>
        /// Only the user context, the target folder and the values read from it and from settings
        /// shape the result; actionTypes and entityId are not read here.
        /// </summary>
        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            // A null context is rejected at once, because the account, display type and portal
            // flags all come from it.
            if (userContext == null)
                throw new ArgumentNullException(nameof(userContext));

            // The pattern match both checks the type and binds folder, so any other entity type,
            // or null, fails here before any permission lookup.
            if (!(target is Folder folder))
                throw new ArgumentException("this action factory is only mean to be used for Folders", nameof(target));

            Account account = userContext.GetAccount();
            // Without an account there is no AccountID to compute permissions for, so the call
            // fails instead of returning an empty list.
            if (account == null)
                throw new LoggedException("account cannot be null");

            // Every later decision rests on this combined permission value for this account on
            // this folder.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(userContext, folder.FolderID, account.AccountID);

            List<BaseActionType> returnActions = new List<BaseActionType>();

            // A flag counts only when every bit of it is set in the effective permission, so a
            // partial overlap with a multi-bit flag such as All does not grant it. All implies
            // View, Administrate and CanEdit.
            bool fullPermission = FolderPermission.All == (permission & FolderPermission.All);
            // For example, a permission holding only CanView gives fullPermission false and
            // canView true, with canAdmin and canEditFolderStructure false, so only the view block
            // below runs.
            bool canView = fullPermission || FolderPermission.CanView == (permission & FolderPermission.CanView);
            bool canAdmin = fullPermission || FolderPermission.CanAdministrate == (permission & FolderPermission.CanAdministrate);
            bool canEditFolderStructure = fullPermission || FolderPermission.CanEdit == (permission & FolderPermission.CanEdit);

            // Renaming and export/import both need this group membership on top of folder
            // permission.
            bool inDesignerOrAdminGroup = AccountUtility.IsInDesignerOrAdminGroup(userContext);
            // An active deployment lock hides the rename, import and store actions below, even for
            // full-permission users.
            bool deploymentLocked = Settings.GetSettings().DeploymentLockEnabled;

            if (canView)
            {
                // This is the folder's default grid action and has no category. RefreshScope None
                // means navigating does not reload anything.
                returnActions.Add(new NavigateToFolderAction("Go To " + folder.GetFolderBehavior().GetFolderShortTypeName(folder) + " : " + folder.EntityName, "Goes to selected folder", null, folder.FolderID) { RefreshScope = ActionRefreshScope.None, IsDefaultGridAction = true});

                // The new-tab/dialog variant is left out only for a DesignerProjectFolder viewed
                // on a display type other than Silverlight or Unknown. The behavior type is
                // compared by full name here, not by Type identity.
                if (userContext.DisplayType == DisplayType.Silverlight || userContext.DisplayType == DisplayType.Unknown || folder.GetFolderBehavior().GetType().FullName != typeof(DesignerProjectFolder).FullName)
                {
                    // On Silverlight the label says Dialog; on every other display type it says
                    // New Tab, though NavigationType is NewWindow in both cases.
                    string navigationActionString = userContext.DisplayType == DisplayType.Silverlight ? "Dialog" : "New Tab";
                    returnActions.Add(new NavigateToFolderAction($"[{navigationActionString}] Open {folder.GetFolderBehavior().GetFolderShortTypeName(folder)} : {folder.EntityName}", "Goes to selected folder", Categories.Open, folder.FolderID) { RefreshScope = ActionRefreshScope.None, NavigationType = Actions.Common.NavigateType.NewWindow});
                }
                
                // The Open category always gets a portal navigation entry, whatever the display
                // type.
                returnActions.Add(new NavigateToFolderAction("Open " + folder.GetFolderBehavior().GetFolderShortTypeName(folder) + " : " + folder.EntityName, "Goes to selected folder", Categories.Open, folder.FolderID) {RefreshScope = ActionRefreshScope.None, NavigationType = Actions.Common.NavigateType.Portal });

                // The URL carries the folder ID and an action=viewapi query, resolved against the
                // portal path.
                string url = PortalHelper.GetAbsolutePath($"?folderId={ HttpUtility.HtmlEncode(folder.FolderID) }&action=viewapi");
                // Integration details appear in the studio portal, or in the user portal too when
                // the designer setting is StudioAndUserPortal.
                if (userContext.StudioPortal || DesignerSettings.Instance.IntegrationActions == StudioVisibilityPolicy.StudioAndUserPortal)
                {
                    returnActions.Add( new OpenUrlAction( "View Integration Details", null, Categories.Manage, url) {SubCategory = "Integration", IsRelative = true} );
                }

                // The home-page action is offered only for folder types that can be a default
                // folder, and only when this folder is not already the account's default.
                if (folder.GetFolderBehavior().CanBeDefaultFolder && FolderService.GetDefaultFolderForAccount(userContext, userContext.GetAccount(), false) != folder.FolderID )
                {
                    // Group actions are off, so it applies to a single folder. Display type None
                    // keeps it from showing a result display after the yes/no confirmation.
                    returnActions.Add( new YesNoAction( "Make this My Home Page", "Makes this folder the default folder for this account", Categories.Manage, FolderService.Instance.SetMyDefaultFolder, "Make this folder Home Page", "Are you sure you want to make this folder a home page") { AllowGroupActions = false, DisplayType = ActionDisplayType.None });
                }
            }

            // Renaming needs all four: edit permission (or full), a folder type that allows name
            // changes, designer/admin membership, and no deployment lock.
            if (canEditFolderStructure && folder.GetFolderBehavior().CanChangeNameAndDescription() && inDesignerOrAdminGroup && !deploymentLocked)
            {
                // The lambda runs later, when the user saves the dialog. It receives the context,
                // the folder ID and the entered TitleAndDescription. The dialog is pre-filled with
                // the current name and description, with null shown as empty.
                returnActions.Add(new GetTitleAndDescriptionAction("Set Name and Description", "Changes the folder's name and description", Categories.Manage,
                    new InvokeServiceParamMethod<TitleAndDescription>(( context, folderId, data ) =>
                    {
                        // A missing payload is rejected before any name change is attempted.
                        if (data == null)
                            throw new ArgumentNullException(nameof(data));

                        // After the save, RefreshScope Tree reloads the folder tree so the new
                        // name shows.
                        FolderService.Instance.SetNameAndDescription(context, folderId, data.Title, data.Description);
                    }), "Set Name and Description", "Type new name and description",
                    new TitleAndDescription(folder.EntityName ?? "", folder.EntityDescription ?? ""), TextType.HTML)
                        { OkActionName = "SAVE", CancelActionName = null, RefreshScope = ActionRefreshScope.Tree });
            }

            // Unlike the view and edit checks, import and store need full permission. A single
            // flag such as CanAdministrate is not enough.
            if (folder.IsExportable() && fullPermission && !deploymentLocked && inDesignerOrAdminGroup) 
            {
                // The same studio-or-policy rule as for integration details, driven here by the
                // ExportActions setting.
                if (userContext.StudioPortal || DesignerSettings.Instance.ExportActions == StudioVisibilityPolicy.StudioAndUserPortal)
                {
                    // The import runs the flow with the fixed ID after a file upload, passing this
                    // folder's ID as folderId. It then refreshes both the tree and the owning
                    // folder.
                    returnActions.Add(new RunFlowWithFileAction("Import", "Import entites into this folder or a selected one", "Import/Export", "634dbebc-0d67-11e6-9bd5-88532e0aaabd", new DataPair[] { new DataPair( "folderId", folder.FolderID ) }, false) {AllowGroupActions = false, RefreshScope = ActionRefreshScope.TreeAndOwningFolder} );

                    // This check uses exact Type equality, so only a behavior whose type is
                    // exactly DesignerProjectFolder gets the store and consistency actions.
                    if (folder.GetFolderBehavior().GetType() == typeof(DesignerProjectFolder))
                    {
                        returnActions.Add(new RunUserFlowWithDataAction("Application and Template Store","Install a new application","Import/Export", "7e425437-0a07-4371-8227-252534049c53", new DataPair[] { new DataPair( "targetFolderId", folder.FolderID ) }, false));
                        // The consistency check passes a FileUpload pair with a null value, is
                        // hidden on mobile and sorts at position 4.
                        returnActions.Add(new RunFlowWithDataAction("Check Export Consistency", "", "Import/Export", "4e559d09-f251-11e8-9bec-28f10e26f2c1", new DataPair[] { new DataPair("FileUpload", null) }, false)
                        {
                            MobileSupportedAction = false,
                            Order = 4
                        });
                    }
                }
            }

            // Add folder type manageable entities actions
            FolderEntityDataStructure[] folderEntities = EntityCache<FolderEntityDataStructure>.GetCache().AllEntities;
            // Every later entity section sits inside this block. When the folder-entity cache is
            // null or empty, or the user cannot administrate, no add or create-flow actions of any
            // kind are produced.
            if ((folderEntities != null && folderEntities.Length > 0) && canAdmin)
            {
                foreach (FolderEntityDataStructure folderEntity in folderEntities)
                {
                    // Entries whose type name cannot be resolved to a loaded Type are skipped
                    // entirely.
                    Type addType = TypeUtilities.FindTypeByFullName(folderEntity.DataTypeFullName, true);
                    if (addType != null)
                    {
                        // Category falls back to the standard Add category. The subcategory falls
                        // back first to the designer setting, then to the fixed "Entity [User
                        // Defined]" label.
                        string categoryName = folderEntity.AddCategoryName ?? Categories.Add;
                        string subCategoryName = folderEntity.AddSubCategoryName ?? ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                        if (folderEntity.AddAction)
                        {
                            // The menu label is the type name unless the entity overrides it with
                            // a non-empty create action name. For example, an override set with an
                            // empty name still shows the type name.
                            string actionName = $"{folderEntity.DataTypeName}";
                            if (folderEntity.OverrideCreateActionName && !string.IsNullOrEmpty(folderEntity.CreateActionName))
                            {
                                actionName = folderEntity.CreateActionName;
                            }
                            // ActionAddsType tags the action with the type it creates, on top of
                            // the category and subcategory.
                            returnActions.Add(new AddUserEntityAction(addType, actionName, $"Add {folderEntity.DataTypeName}", categoryName, actionName) { ActionAddsType = addType, SubCategory = subCategoryName });
                        }

                        // Every enabled create-entity flow registered for this type becomes its
                        // own action, and each receives the folder ID as FolderId. Disabled
                        // registrations are ignored.
                        ElementRegistration[] registrations = ConfigurationExtensionCache.GetElementRegistrationsForType(addType, typeof(CreateEntityFlowBehavior), false).ToArray();
                        foreach (ElementRegistration registration in registrations)
                        {
                            if (registration.Enabled)
                            {
                                returnActions.Add(new RunUserFlowWithDataAction(registration.EntityName, null, categoryName, registration.ComponentRegistrationId, new DataPair[] { new DataPair("FolderId", folder.FolderID) }, false) { ActionAddsType = addType, SubCategory = subCategoryName });
                            }
                        }
                    }
                }

                // Add entity extension actions
                EntityExtensionDataStructure[] entityExtensions = EntityCache<EntityExtensionDataStructure>.GetCache().AllEntities;

                // Entity extensions get no direct add action, only their enabled create-entity
                // flows.
                if (entityExtensions != null && entityExtensions.Length > 0 && canAdmin)
                {
                    foreach (EntityExtensionDataStructure entityExtension in entityExtensions)
                    {
                        string categoryName = entityExtension.AddCategoryName ?? Categories.Add;
                        string subCategoryName = entityExtension.AddSubCategoryName ?? ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                        Type addType = TypeUtilities.FindTypeByFullName(entityExtension.DataTypeFullName, true);
                        if (addType != null)
                        {

                            ElementRegistration[] registrations = ConfigurationExtensionCache.GetElementRegistrationsForType(addType, typeof(CreateEntityFlowBehavior), false).ToArray();
                            foreach (ElementRegistration registration in registrations)
                            {
                                if (registration.Enabled)
                                {
                                    returnActions.Add(new RunUserFlowWithDataAction(registration.EntityName, null, categoryName, registration.ComponentRegistrationId, new DataPair[] { new DataPair("FolderId", folder.FolderID) }, false) { ActionAddsType = addType, SubCategory = subCategoryName });
                                }
                            }
                        }
                    }
                }
                
                // Only simple data structures with EnableActions set are considered, and each
                // contributes only its enabled create-entity flows.
                SimpleDataStructure[] simpleDataStructures = EntityCache<SimpleDataStructure>.GetCache().FindAll((ds) => ds.EnableActions);
                if(ArrayUtilities.IsNotEmpty(simpleDataStructures) && canAdmin)
                {
                    foreach(SimpleDataStructure dataStructure in simpleDataStructures)
                    {
                        string categoryName = dataStructure.AddCategoryName ?? Categories.Add;
                        string subCategoryName = dataStructure.AddSubCategoryName ?? ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                        Type dsType = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                        if(dsType != null)
                        {
                            ElementRegistration[] registrations = ConfigurationExtensionCache.GetElementRegistrationsForType(dsType, typeof(CreateEntityFlowBehavior), false).ToArray();
                            foreach(ElementRegistration registration in registrations)
                            {
                                if(registration.Enabled)
                                {
                                    returnActions.Add(new RunUserFlowWithDataAction(registration.EntityName, null, categoryName, registration.ComponentRegistrationId, new DataPair[] { new DataPair("FolderId", folder.FolderID) }, false) { ActionAddsType = dsType, SubCategory = subCategoryName });
                                }
                            }
                        }
                    }
                }

                // Leased data structures follow the same rule: EnableActions must be set and only
                // enabled create flows are added.
                LeasedDataStructure[] leasedDataStructures = EntityCache<LeasedDataStructure>.GetCache().FindAll((ds) => ds.EnableActions);
                if (ArrayUtilities.IsNotEmpty(leasedDataStructures) && canAdmin)
                {
                    foreach (LeasedDataStructure dataStructure in leasedDataStructures)
                    {
                        string categoryName = dataStructure.AddCategoryName ?? Categories.Add;
                        string subCategoryName = dataStructure.AddSubCategoryName ?? ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                        Type dsType = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                        if (dsType != null)
                        {
                            ElementRegistration[] registrations = ConfigurationExtensionCache.GetElementRegistrationsForType(dsType, typeof(CreateEntityFlowBehavior), false).ToArray();
                            foreach (ElementRegistration registration in registrations)
                            {
                                if (registration.Enabled)
                                {
                                    returnActions.Add(new RunUserFlowWithDataAction(registration.EntityName, null, categoryName, registration.ComponentRegistrationId, new DataPair[] { new DataPair("FolderId", folder.FolderID) }, false) { ActionAddsType = dsType, SubCategory = subCategoryName });
                                }
                            }
                        }
                    }
                }

                // Defined external entities are not filtered by EnableActions. Each resolvable
                // type contributes its enabled create flows.
                DefinedExternalEntity[] definedExternalEntities = EntityCache<DefinedExternalEntity>.GetCache().AllEntities;
                if (ArrayUtilities.IsNotEmpty(definedExternalEntities) && canAdmin)
                {
                    foreach (DefinedExternalEntity dataStructure in definedExternalEntities)
                    {
                        string categoryName = dataStructure.AddCategoryName ?? Categories.Add;
                        string subCategoryName = dataStructure.AddSubCategoryName ?? ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                        Type dsType = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                        if (dsType != null)
                        {
                            ElementRegistration[] registrations = ConfigurationExtensionCache.GetElementRegistrationsForType(dsType, typeof(CreateEntityFlowBehavior), false).ToArray();
                            foreach (ElementRegistration registration in registrations)
                            {
                                if (registration.Enabled)
                                {
                                    returnActions.Add(new RunUserFlowWithDataAction(registration.EntityName, null, categoryName, registration.ComponentRegistrationId, new DataPair[] { new DataPair("FolderId", folder.FolderID) }, false) { ActionAddsType = dsType, SubCategory = subCategoryName });
                                }
                            }
                        }
                    }
                }
            }

            // Actions come back in the order they were added: navigation, management,
            // import/export, then entity creation. The array is empty when the permissions allow
            // none.
            return returnActions.ToArray();

        }

    }
}
