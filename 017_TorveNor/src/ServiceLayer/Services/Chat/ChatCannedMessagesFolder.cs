/*
 * Defines folder behavior for canned-message folders: they are never listed as recent, cannot be
 * unset and inherit permissions. GetFolderActions returns the base folder actions plus an "Add
 * Canned Message" primary action when the current account has CanEdit on the folder. That action
 * calls CreateChatCannedMessage, which validates the text, builds a new ChatCannedMessagesData in
 * the given folder and stores it. Any storage failure is rewrapped as a LoggedException.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Chat
{
    public class ChatCannedMessagesFolder : SystemFolderBehavior
    {

        #region SystemFolderBehavior implementation

        public override bool CanBeRecent
        {
            get
            {
                return false;
            }
        }

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Base actions come first in the result. They are skipped when ArrayUtilities.IsEmpty
            // reports none.
            BaseActionType[] folderActions = base.GetFolderActions(folder, proposedActions, types);
            if ( !ArrayUtilities.IsEmpty(folderActions) )
            {
                actions.AddRange(folderActions);
            }

            // No user context is passed into this method, so the account is taken from the current
            // context holder.
            Account account = UserContextHolder.GetCurrent().GetAccount();
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);
            // The same CanEdit bit test as on the message entity: the add action appears only when
            // that flag is present in the effective permission.
            if ( FolderPermission.CanEdit == (FolderPermission.CanEdit & permission) )
            {

                // The initial text is null, so the prompt starts empty. Primary display gives the
                // action prominence among the folder actions.
                actions.Add(
                  new GetStringAction(
                       "Add Canned Message",
                       "Adds a Canned Message",
                       new InvokeServiceParamMethod<string>(CreateChatCannedMessage),
                       "Add Canned Message",
                       "Enter Canned Message",
                       null,
                       GetTextType.LongText
                   )
                   {
                        DisplayType = ActionDisplayType.Primary,
                        OkActionName = "SAVE",
                        CancelActionName = null
                   } );
            }
            return actions.ToArray();
        }

        /// <summary>
        /// entityFolderID is the folder the action was invoked on. Whitespace-only text is rejected
        /// before anything is built.
        /// </summary>
        public void CreateChatCannedMessage(AbstractUserContext user, string entityFolderID, string cannedMesage)
        {
            if ( entityFolderID == null )
            {
                throw new ArgumentNullException("entityFolderID");
            }
            if ( cannedMesage == null )
            {
                throw new ArgumentNullException("cannedMesage");
            }
            if ( cannedMesage.Trim() == string.Empty )
            {
                throw new ArgumentException("chatMesage cannot be empty", "cannedMesage");
            }

            ORM<ChatCannedMessagesData> orm = new ORM<ChatCannedMessagesData>();
            // Only the text and folder are set here. The primary-key field is left unassigned
            // before Store.
            ChatCannedMessagesData chatCannedMessageData = new ChatCannedMessagesData();
            chatCannedMessageData.EntityName = cannedMesage;
            chatCannedMessageData.EntityFolderID = entityFolderID;
            try
            {
                orm.Store(chatCannedMessageData);
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and the message text is
                // included in the new message.
                throw new LoggedException(string.Format("error saving Canned Message {0}", cannedMesage), e);
            }
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// Canned-message folders take their permissions from their parent, which in turn feeds the
        /// CanEdit checks above.
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        #endregion

    }
}
