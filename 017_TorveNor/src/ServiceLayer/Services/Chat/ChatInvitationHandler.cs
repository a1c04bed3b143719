/*
 * Handles chat invitation assignments. When an assignment is shown, it offers a "Join Chat"
 * confirmation action aimed at the stored chat id, and only when that id is set and ChatService
 * finds data for it. The confirmation text uses the chat's title. The join callback itself does no
 * work.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Chat
{
    [Writable]
    public class ChatInvitationHandler : IAssignmentHandler
    {
        /// <summary>
        /// The only state: the chat id passed to FetchData and used as the action's target; a null
        /// or empty value means no actions are returned.
        /// </summary>
        [WritableValue]
        private string chatInviteId;

        
        /// <summary>
        /// Leaves the chat id null, so GetAssignmentActions returns an empty array until the field
        /// is filled.
        /// </summary>
        public ChatInvitationHandler()
        {

        }

        public ChatInvitationHandler(string chatId)
        {
            // Null is rejected, but an empty string is accepted and later yields no actions.
            if(chatId == null)
            {
                throw new ArgumentNullException();
            }

            chatInviteId = chatId;
        }

        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            if (!String.IsNullOrEmpty(chatInviteId))
            {
                ChatData chatData = ChatService.Instance.FetchData(userContext, chatInviteId);

                // With no chat data for the id, the assignment shows no actions instead of a join
                // prompt for a missing chat.
                if (chatData != null)
                {                  
                    actions.Add(new ConfirmGoToFolderAction("Join Chat", "Joins the chat", "", chatInviteId, "Chat", true, false ,JoinChat, "Join Chat", String.Format("Are you sure you want to join the chat {0}", chatData.ChatTitle), "Yes", "No"));
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The short name shown for the assignment is simply its EntityName.
        /// </summary>
        public string GetEntityShortName(Assignment assignment)
        {
            return assignment.EntityName;
        }

        // We do not need to add the user to participants at this point
        private void JoinChat(AbstractUserContext userContext, string assignmentId)
        {

        }
    }
}
