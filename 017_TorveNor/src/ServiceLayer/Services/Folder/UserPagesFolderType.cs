using System;
using System.Linq;
using System.Runtime.Serialization;


using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.Data.DataTypes;


namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// This configuration storage element defines a user pages folder behavior type.
    /// a behavior type is the default behaviors that will created by default in any folder thats inherits from this configuration folder.
    /// as the user cannot create more behaviors of that same type, this becomes the default behavior of all folders that inherit from 
    /// this folder entity.
    /// 
    /// if the default pages configration id property is the id of a page, in a folder with this behavior, the page name will be the default
    /// page loaded in the interface, and it will also appear as a second overview page with a custom icon.
    /// </summary>
    [RestrictEntityFolder("USER DEFINED_FOLDER_TYPES")]
    [ORMEntity("user_pages_folder_type", OldName = "entity_user_pages_folder_type")]
    [Exportable]
    [Writable]
    public class UserPagesFolderType : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key of the stored row; Id below only exposes it hidden from the property editor.
        /// </summary>
        [Data.ORMapper.ORMPrimaryKeyField]
        [WritableValue()]
        private string id;

        [DataMember]
        [PropertyHidden()]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [Design.Properties.PropertyClassification(new string[] { "User Pages Folder Behavior Type" }, "Name", 0)]
        [RequiredProperty("Name is required")]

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

        [PropertyHidden]
        [ExcludeInDescription]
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
        /// The default page may be left empty; the picker only offers elements registered as pages.
        /// </summary>
        [EmptyStringRule]
        [Design.Properties.PropertyClassification(new string[] { "User Pages Folder Behavior Type" }, "Default Page", 1)]
        [Design.Properties.Attributes.ElementRegistrationPickerEditor(new ConfigurationStorage.ElementType[] { ConfigurationStorage.ElementType.Page })]

        [Data.ORMapper.ORMField()]
        [WritableValue()]
        public string DefaultPageConfigurationId
        {
            get;
            set;
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // check permissions since we're a folder entity
            FolderPermission permissions = FolderPermission.None;
            // A type with no folder id gets no permissions, which hides the actions below.
            if (!string.IsNullOrEmpty(this.EntityFolderID))
            {
                // The permission lookup runs as the system user but is checked against the calling
                // user's account.
                permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, userContext.GetAccount().AccountID);
            }

            // Edit and Delete are both offered only when the caller's effective permissions
            // include AddNew on the owning folder.
            if (FolderPermission.CanAdd == (FolderPermission.CanAdd & permissions))
            {

                return new BaseActionType[]{ 
                    new EditObjectAction(typeof(UserPagesFolderType),
                        "Edit", "Edits this user pages folder behavior type", "Edit", this, null,
                        new SetValueDelegate(FolderService.SaveUserPagesFolderTypeCallback)){OkActionName = "SAVE", CancelActionName = null}, 
                    new YesNoAction("Delete", "Deletes this user pages folder behavior type",
                        new InvokeServiceMethod(FolderService.DeleteUserPagesFolderTypeCallback),
                        "Delete User Pages Folder Behavior",
                        "Are you sure you want to delete this folder behavior?")
                };
            }

            // Without AddNew the caller gets an empty action list rather than null.
            return new BaseActionType[0];
        }



    }

}
