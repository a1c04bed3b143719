/*
 * Adapts the standard folder behavior to a folder type described by a stored definition record,
 * found by the DefinitionID that each subclass supplies. Nearly every override looks up that
 * record through GetStructure. When no record is found, it falls back to a fixed value or to the
 * base behavior. GetFolderActions filters the base action list by the record's flags and can add
 * an edit action. That action's form comes from GetProvider, which combines a name-and-description
 * edit object with the folder's extension data, and its save callback EditObject writes both back
 * to the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;

namespace TorveNor.Design.DataStructure
{
    //Used to override some standard behavior for our defined user created folder types
    public abstract class AbstractDefinedFolderExtensionBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Key that GetStructure uses to find this folder type's stored definition.
        /// </summary>
        protected abstract string DefinitionID { get; }

        public override bool? ShowInTreeView()
        {
            // With no definition the folder is kept out of the tree; otherwise the definition's
            // ShowInTree flag decides.
            return GetStructure() == null ? false : GetStructure().ShowInTree;
        }

        public override bool ShouldAutoLockScreen(Folder folder)
        {
            // Unlike the other flags here, a missing definition defaults to locking the screen.
            return GetStructure() == null || GetStructure().LockScreenOnTimeout;
        }

        public override PortalActionsBarVisibility DefaultActionsVisibility
        {
            get
            {
                // With no definition the base visibility applies.
                return GetStructure() == null ? base.DefaultActionsVisibility : GetStructure().DefaultActionBarVisibility;
            }
        }

        public override bool CanBeSetByUser()
        {
            // False unless a definition exists and allows it.
            return GetStructure() != null && GetStructure().CanBeSetByUser;
        }

        public override string OverrideCreateActionName
        {
            get
            {
                // An empty string means no override. It is returned when there is no definition or
                // its OverrideCreateActionName flag is off, even if CreateActionName holds text.
                return GetStructure() != null && GetStructure().OverrideCreateActionName ? GetStructure().CreateActionName : string.Empty;
            }
        }
        public override string GetDefaultPageName(Folder folder)
        {
            // The base page name is used unless a definition exists and has its
            // DefineDefaultPageName flag set.
            return GetStructure() != null && GetStructure().DefineDefaultPageName ? GetStructure().DefaultPageName : base.GetDefaultPageName(folder);
        }

        //Overrides the standard folders action menu
        //This method if implemented allows you to add/remove actions from the action menu
        //that show up for this folder. It does not override the specific create method ie
        //Create Case
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The caller's types are replaced by the types for the root user context's display
            // type, so the passed-in value never reaches the base call.
            types = DisplayTypeHelper.ConvertDisplayTypeToEntityActionType(UserContextHolder.GetRootUserContext().DisplayType);
            FolderExtensionDataStructure extensionDataType = GetStructure();
            List<BaseActionType> readyList = new List<BaseActionType>();

            // The base list is only a pool; any action that none of the filters below selects is
            // dropped.
            BaseActionType[] basicActions = base.GetFolderActions(folder, proposedActions, types);

            // Manage actions are added first.
            readyList.AddRange(basicActions.Where(a => a.Category == "Manage"));
            // The ForEach runs over a snapshot taken before the other groups are added, so only
            // Manage actions are marked Secondary.
            Array.ForEach(readyList.ToArray(), a =>
            {
                a.DisplayType = ActionDisplayType.Secondary;
            });

            readyList.AddRange(basicActions.Where(a => a is NavigateToFolderAction && a.Category != "Manage"));
            readyList.AddRange(basicActions.Where(a => a is TorveNor.Design.EntityActions.IUserAction));
            // Only Add actions in the user-defined subcategory are kept. This is the same
            // subcategory GetCreateMethods in the extension service falls back to for non-case
            // types: the designer setting, or "Entity [User Defined]" when that setting is null.
            readyList.AddRange(basicActions.Where(a => a.Category == "Add" && a.SubCategory == (ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]") && !(a is TorveNor.Design.EntityActions.IUserAction)));
            // With no definition, none of the flag filters run and no edit action is added, so the
            // grouped list is returned as is.
            if (extensionDataType != null)
            {
                if (!extensionDataType.AddCommentAction)
                {
                    // Removal matches the exact display name and category, so a base action with a
                    // different name is not filtered.
                    readyList.RemoveAll(act => act.Name == "Comment" && act.Category == "Add");
                }

                if (!extensionDataType.AddDocumentAction)
                {
                    readyList.RemoveAll(act => act.Name == "Document" && act.Category == "Add");
                }

                if (!extensionDataType.AddSubFolder)
                {
                    readyList.RemoveAll(act => act.Name == "SubFolder" && act.Category == "Add");
                }

                if (!extensionDataType.AddToDo)
                {
                    // StartsWith removes every Add action whose name begins with "To Do", not just
                    // one.
                    readyList.RemoveAll(act => act.Name.StartsWith("To Do") && act.Category =="Add");
                }

                if (!extensionDataType.ChangeNameAction)
                {
                    readyList.RemoveAll(act => act.Name == "Set Name and Description" && act.Category == "Manage");
                }

                // The edit form is built now from the folder's current values, and SAVE runs
                // EditObject with that form.
                if (extensionDataType.ShowEditAction)
                {
                    //Add the editor action.
                    readyList.Add(new EditProviderAction($"Edit {GetStructure().DataTypeName}", $"Edit {GetStructure().DataTypeName}", null, GetProvider(folder.FolderID, extensionDataType.ShowDescriptionOnAdd), EditObject, null)
                        { OkActionName = "SAVE", CancelActionName = null});
                }

                if (!extensionDataType.ShowDeleteAction)
                {
                    // Only the Manage-category "Delete Folder" action is removed.
                    readyList.RemoveAll(act => act.Name == "Delete Folder" && act.Category == "Manage");
                }

                if (!extensionDataType.MoveAction)
                {
                    readyList.RemoveAll(act => act.Name == "Move To" && act.Category == "Manage");
                }

                if (!extensionDataType.ManagePermissions)
                {
                    readyList.RemoveAll(act => act.Name == "Manage Permissions" && act.Category == "Manage");
                }
            }
            return readyList.ToArray();
        }

        internal FolderExtensionDataStructure GetStructure()
        {
            // Every override calls this again, so each property read repeats the full lookup.
            return GetStructure(DefinitionID);
        }

        /// <summary>
        /// Lookup order is the folder-extension cache, then the case cache, then a database fetch
        /// of a folder-extension record, then of a case record. It returns null when nothing
        /// matches. Case records can be returned because CaseDataStructure is assignable to
        /// FolderExtensionDataStructure.
        /// </summary>
        internal static FolderExtensionDataStructure GetStructure(string id)
        {
            FolderExtensionDataStructure eds = EntityCache<FolderExtensionDataStructure>.GetCache().GetById(id);
            if (eds != null)
            {
                return eds;
            }

            eds = EntityCache<CaseDataStructure>.GetCache().GetById(id);
            if (eds != null)
            {
                return eds;
            }

            eds = EntityCache<CaseDataStructure>.GetCache().GetById(id);
            if (eds != null)
            {
                return eds;
            }

            var orm = new ORM<FolderExtensionDataStructure>();
            eds = (FolderExtensionDataStructure)orm.Fetch(id);
            if (eds != null)
            {
                return eds;
            }

            var cOrm = new ORM<CaseDataStructure>();
            return cOrm.Fetch(id);
        }

        public override string GetFolderShortTypeName(Folder f)
        {
            // Returns an empty string when there is no definition.
            return GetStructure()!= null ? GetStructure().DataTypeName : "";
        }

        public override Type GetFolderExtensionDataType()
        {
            // With no stored definition there is no extension data type.
            return GetStructure() == null || string.IsNullOrEmpty(GetStructure().DataTypeFullName) ? null : TypeUtilities.FindTypeByFullName(GetStructure().DataTypeFullName);
        }

        /// <summary>
        /// Builds the edit form for an existing folder.
        /// </summary>
        private IContextProvider GetProvider(string folderID, bool showDescrition)
        {
            string toastMessage = $"Edit {GetStructure().DataTypeName}";
            DefinedExtentionEntityEditObject retVal = new DefinedExtentionEntityEditObject(showDescrition);

            //Manually set the base information
            Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderID);
            // The folder's current name, description and ID are copied into the edit object.
            // FolderID is what EditObject later uses to reload the folder.
            retVal.Name = folder.EntityName;
            retVal.Description = folder.EntityDescription;
            retVal.FolderID = folderID;

            BlenderContextProvider blender = new BlenderContextProvider();
            blender.AddProvider(new ReflectionContextProvider(retVal));

            //pull in the additional properties associated with this extension
            AbstractEntityExtensionData dataEntity = folder.ExtensionData;
            // If the folder has no extension data yet, a blank instance of the definition's data
            // type is created so the form still shows its fields.
            if (dataEntity == null)
            {
                dataEntity =
                    (AbstractEntityExtensionData)
                        Activator.CreateInstance(TypeUtilities.FindTypeByFullName(GetStructure().DataTypeFullName));
            }
            // The extension provider is added after the edit object. EditObject relies on this
            // order, taking the first provider as the edit object and the last as the extension
            // data.
            ReflectionContextProvider provider = new ReflectionContextProvider(dataEntity);
            blender.AddProvider(provider);
            ContextNode[] nodes = provider.GetRootNodes();
            Array.Sort(nodes);

            // The "Data" category (Name and Description) comes first, followed by the extension's
            // root nodes in sorted order.
            List<string> order = new List<string>
            {
                "Data"
            };
            order.AddRange(nodes.Select(cn => cn.Name));
            blender.SetOrderList(order.ToArray());
            
            return blender;
        }

        /// <summary>
        /// Save callback for the edit action; sender is the blender built by GetProvider.
        /// </summary>
        private void EditObject(IContextProvider sender)
        {
            string toastMessage = $"Edit {GetStructure().DataTypeName}";
            BlenderContextProvider blender = (BlenderContextProvider)sender;
            
            ReflectionContextProvider baseEntityProv = (ReflectionContextProvider)blender.GetProviders().FirstOrDefault();
            ReflectionContextProvider extendedEntityProv = (ReflectionContextProvider)blender.GetProviders().LastOrDefault();

            object dataEntity = extendedEntityProv.Target;
            DefinedExtentionEntityEditObject baseEntity = (DefinedExtentionEntityEditObject)baseEntityProv.Target;

            //pull In the info for the folder and save the new info.
            Folder fold = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), baseEntity.FolderID);
            fold.EntityName = baseEntity.Name;
            fold.EntityDescription = baseEntity.Description;
            // The as-cast gives null if the edited target is not extension data.
            fold.ExtensionData = dataEntity as AbstractEntityExtensionData;

            // Saved with the current user context, not a system context.
            FolderService.Instance.Save(UserContextHolder.GetCurrent(), fold);
        }

        public override bool? CanBeRootFolder()
        {
            // Every defined folder type may be a root folder, whatever its definition says.
            return true;
        }
    }
}
