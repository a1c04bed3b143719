/*
 * Holds the stored switches that decide which comment creation actions are offered: a plain
 * comment, a quick comment, and a comment with a document. The three flags are ORM fields exposed
 * as data members under one property category. GetSettings and SaveSettings read and write the
 * single settings record through the shared module settings accessor. GetActions decides who may
 * edit that record.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Comment
{
    [DataContract]
    [ORMEntity("comment_settings", OldName = "module_settings_comment_module_settings")]
    [RestrictEntityFolder("SETTINGS_SYSTEM_FOLDER")]
    public class CommentModuleSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Only the plain comment action is on by default; the quick comment and document actions
        /// stay off until they are enabled.
        /// </summary>
        [ORMField]
        private bool showCommentAction = true;

        [ORMField]
        private bool showQuickCommentAction;

        [ORMField]
        private bool showDocumentAction;

        [DataMember]
        [PropertyClassification("Comment Settings")]
        public bool ShowCommentAction
        {
            get => showCommentAction;
            set => showCommentAction = value;
        }

        [DataMember]
        [PropertyClassification("Comment Settings")]
        public bool ShowQuickCommentAction
        {
            get => showQuickCommentAction;
            set => showQuickCommentAction = value;
        }

        [DataMember]
        [PropertyClassification("Comment Settings")]
        public bool ShowDocumentAction
        {
            get => showDocumentAction;
            set => showDocumentAction = value;
        }

        /// <summary>
        /// Returns one edit action, marked as the grid default, when the caller qualifies, and
        /// otherwise an empty array, never null.
        /// </summary>
        public override Actions.BaseActionType[] GetActions(AbstractUserContext userContext, Actions.EntityActionType[] types)
        {
            List<Actions.BaseActionType> types2 = new List<Actions.BaseActionType>();
            var account = userContext.GetAccount();
            // The permission on this settings record's folder is looked up for the caller's
            // account ID under a new system context.
            var folderPermission = Folder.FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);
            // Any one of three conditions is enough: the CanUse bit in that permission, a portal
            // administrator right, or the administrator flag.
            if ((FolderPermission.CanUse & folderPermission) == FolderPermission.CanUse || account.GetUserRights<Administration.PortalAdministratorModuleRight>() != null || account.IsAdministrator())
            {
                types2.Add(new Actions.Common.EditEntityAction(typeof(CommentModuleSettings), "Edit", "Edits Comment Module Settings") { IsDefaultGridAction = true });
            }

            return types2.ToArray();
        }

        public static CommentModuleSettings GetSettings()
        {
            return ModuleSettingsAccessor<CommentModuleSettings>.GetSettings();
        }

        public static void SaveSettings()
        {
            ModuleSettingsAccessor<CommentModuleSettings>.SaveSettings();
        }
    }
}
