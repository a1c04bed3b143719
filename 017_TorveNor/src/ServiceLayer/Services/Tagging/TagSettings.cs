/*
 * Holds the tagging module's stored settings: whether users need rights to create tags, and the
 * hint text shown in the tag editor. Code reads the settings through GetSettings. GetActions
 * offers an edit action only to accounts that can administrate the settings' folder, that hold
 * portal-administrator rights, or that are administrators.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    [DataContract]
    public class TagSettings : AbstractModuleSettings
    {
        public TagSettings()
            : base()
        {
            // Every new settings instance gets this fixed display name.
            EntityName = "Tags Settings";
        }

        [ORMField]
        bool mustHaveRights;

        /// <summary>
        /// Specifies if user must have rights to create tags
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "Must have rights to create tags", new string[] { "Tags Settings" })]
        public bool MustHaveRightsToCreateTags
        {
            get { return mustHaveRights; }
            set { mustHaveRights = value; }
        }

        [ORMField]
        string tagEditorHintText;

        /// <summary>
        /// Overrides default hint text in tags editor when the tag is being selected
        /// </summary>
        [DataMember]
        [PropertyClassification(1, "Tags Editor Hint Text", new string[] { "Tags Settings" })]
        public string TagEditorHintText
        {
            get 
            {

                // A null or empty stored value falls back to the default hint, so the getter never
                // returns empty; assigning an empty string brings back the default text.
                return String.IsNullOrEmpty(tagEditorHintText) ? "[type here to add tags]" : tagEditorHintText; 
            }
            set { tagEditorHintText = value; }
        }


        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            // The caller account's effective permissions on the settings folder are looked up
            // under a SystemUserContext, not under the caller's context.
            FolderPermission permissions = TorveNor.ServiceLayer.Services.Folder.FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            // The mask test passes only when every bit of CanAdministrate is present in
            // permissions, and any one of the three conditions is enough.
            if ((int)FolderPermission.CanAdministrate == ((int)FolderPermission.CanAdministrate & (int)permissions) || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
                return new BaseActionType[]
                {
                    new EditEntityAction(typeof(TagSettings), "Edit", "Edit Tags Module Settings")
                    {
                        IsDefaultGridAction = true
                    }
                };
            // Users without those rights get an empty array, not null.
            return new BaseActionType[0];
        }

        public static TagSettings GetSettings()
        {
            return ModuleSettingsAccessor<TagSettings>.GetSettings();
        }
    }
}
