/*
 * Represents a canned chat message that is stored as an entity inside a folder. The message text
 * itself lives in EntityName, and a primary-key field identifies the record. GetActions offers an
 * edit action only when the caller's account has the CanEdit flag on the entity's folder. That
 * action's callback, EditCannedMessage, validates the new text, fetches the stored record by id,
 * replaces its text and stores it again.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Chat
{
    /// <summary>
    /// This class represents the data entity of a chat canned messages
    /// </summary>
    [ORMEntity("chat_canned_messages_data", OldName = "entity_chat_canned_messages_data")]
    [DataContract]
    [Exportable]
    [Writable]
    public class ChatCannedMessagesData : AbstractFolderEntity
    {
        /// <summary>
        /// This is the ORM primary key. It is exposed through CannedMessageId, which is serialized
        /// but hidden from property views and descriptions.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string cannedMessageId;
        [DataMember]
        [ExcludeInDescription]
        [PropertyHidden]
        public string CannedMessageId { get => cannedMessageId; set => cannedMessageId = value; }

        /// <summary>
        /// The override adds only attributes: the "Canned Message" label and EmptyStringRule. Reads
        /// and writes go straight to the base name, which holds the message text.
        /// </summary>
        [DataMember]
        [PropertyClassification("Canned Message", 1)]
        [EmptyStringRule]
        public override string EntityName
        {
            get { return base.EntityName; }
            set { base.EntityName = value; }
        }

        /// <summary>
        /// The description is hidden because the message text is already carried by EntityName.
        /// </summary>
        [PropertyHidden]
        [ExcludeInDescription]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set { base.EntityDescription = value; }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            // The permission is looked up under a SystemUserContext, but for the calling user's
            // account ID.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            // This is a bit test. It passes when CanEdit is one of the flags in permission,
            // whatever other flags are set, and fails otherwise.
            if ( FolderPermission.CanEdit == ( FolderPermission.CanEdit & permission ) )
            {
                // The prompt is prefilled with the current text as long text, and its OK button is
                // labelled SAVE. The entered string is passed to EditCannedMessage.
                actions.Add(
                   new GetStringAction(
                        "Edit Canned Message",
                        "Edits a Canned Message",
                        new InvokeServiceParamMethod<string>(EditCannedMessage),
                        "Edit Canned Message",
                        "Enter Canned Message",
                        this.EntityName,
                        GetTextType.LongText
                    )
                    {
                        OkActionName = "SAVE",
                        CancelActionName = null
                    }
                    );
            }

            return actions.ToArray();
        }


        /// <summary>
        /// Validation runs in order: a null id, a null text, then whitespace-only text. For
        /// example, "   " trims to empty and throws ArgumentException.
        /// </summary>
        public void EditCannedMessage(AbstractUserContext user, string entityId, string cannedMesage)
        {
            if ( entityId == null )
            {
                throw new ArgumentNullException("entityId");
            }
            if ( cannedMesage == null )
            {
                throw new ArgumentNullException("cannedMesage");
            }
            if ( cannedMesage.Trim() == string.Empty )
            {
                throw new ArgumentException("Canned Mesage cannot be empty", "cannedMesage");
            }

            ORM<ChatCannedMessagesData> orm = new ORM<ChatCannedMessagesData>();
            // The record is reloaded by entityId instead of editing this instance, so the change
            // is applied to whatever is currently stored under that id.
            ChatCannedMessagesData ccm = orm.Fetch(entityId, false, false);
            ccm.EntityName = cannedMesage;
            orm.Store(ccm);
        }
    }
}
