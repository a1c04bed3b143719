/*
 * Holds a chat's configuration as an extension of a Folder: title, type, closing option, closed
 * flag, inactivity period and invitations. New instances default to type Closed, closing option
 * History and inactivity "0". Invitations are a one-to-many relationship keyed by chat_id.
 * GetValidationIssues reports fatal issues for a blank title and for a title that already names a
 * folder under EnityFolderID. The extension is marked as not user-settable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation;

namespace TorveNor.ServiceLayer.Services.Chat
{
    /// <summary>
    /// This class represents the data entity of a chat
    /// </summary>
    [DataContract]
    [ExtensionForType(typeof(Folder.Folder))]
    [Exportable]
    public class ChatData : AbstractEntityExtensionData, IValidationSource
    {
        [WritableValue]
        [ORMField]
        private string chatTitle;
        /// <summary>
        /// Both enums are stored through EnumFieldConverter. Closed is the default type, and it is
        /// the value that the closing option and inactivity period visibility are tied to.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private ChatType chatType = ChatType.Closed;
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private ChatClosingOptions closeOption = ChatClosingOptions.History;
        [WritableValue]
        [ORMField]
        private bool closed;
        /// <summary>
        /// This field carries WritableValue but no ORMField, so the ORM does not store it. It is
        /// set by the folder constructor and read by the duplicate-title check.
        /// </summary>
        [WritableValue] private string enityFolderID;
        /// <summary>
        /// The period is kept as a string of minutes, matching the "(in Minutes)" label, and
        /// defaults to "0".
        /// </summary>
        [WritableValue]
        [ORMField]
        private string inactivityPeriod = "0";
        /// <summary>
        /// Invitation rows link to the chat through the chat_id column. DeleteOrphans is enabled on
        /// the relationship.
        /// </summary>
        private ORMOneToManyRelationship<Invitation> invitations = new ORMOneToManyRelationship<Invitation>("chat_id", false) { DeleteOrphans = true };
        /// <summary>
        /// Constructor used by ORMapper
        /// </summary>
        public ChatData()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="folderId">Folder where the chat is being created</param>
        public ChatData(string folderId)
        {
            // The parent folder id set here is the one GetValidationIssues searches for a
            // same-named folder.
            EnityFolderID = folderId;
        }

        /// <summary>
        /// Chat title
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Chat Information" }, "Chat Title", 0)]
        public string ChatTitle
        {
            get
            {
                return chatTitle;
            }
            set
            {
                chatTitle = value;
            }
        }

        /// <summary>
        /// Chat type
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Chat Information" }, "Chat Type", 1)]
        public ChatType ChatType
        {
            get
            {
                return chatType;
            }
            set
            {
                chatType = value;
            }
        }
        /// <summary>
        /// Visibility of this property depends on ChatType relative to Closed.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Chat Information" }, "Chat Closing Options", 2)]
        [PropertyHiddenByValue("ChatType", ChatType.Closed, false)]
        public ChatClosingOptions CloseOption
        {
            get { return this.closeOption; }
            set { this.closeOption = value; }
        }

        /// <summary>
        /// Entity ID
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override string EntityId
        {
            get
            {
                return base.EntityId;
            }
            set
            {
                base.EntityId = value;
            }
        }

        /// <summary>
        /// Entity Extension ID
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public override string ExtensionId
        {
            get
            {
                return base.ExtensionId;
            }
            set
            {
                base.ExtensionId = value;
            }
        }

        /// <summary>
        /// Entity Type
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string EntityTypeName
        {
            get
            {
                return base.EntityTypeName;
            }
            set
            {
                base.EntityTypeName = value;
            }
        }

        /// <summary>
        /// Encapsulates the folder to which we are creating a chat
        /// </summary>
        [PropertyHidden]
        public string EnityFolderID
        {
            get
            {
                return enityFolderID;
            }
            set
            {
                enityFolderID = value;
            }
        }

        /// <summary>
        /// Encapsulates the invitations made for a specific chat
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public Invitation[] Invitations
        {
            get
            {
                // Callers always get an array: it is empty when the relationship holds no items.
                return this.invitations.Items ?? new Invitation[0];
            }
            set { this.invitations.Items = value; }
        }

        /// <summary>
        /// To let everyone know if the chat has been manually closed by an admin or not
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool Closed
        {
            get
            {
                return closed;
            }
            set
            {
                closed = value;
            }
        }

        /// <summary>
        /// InactivityPeriod
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Chat Information" }, "Chat Inactivity Period (in Minutes)", 3)]
        [PropertyHiddenByValue("ChatType", ChatType.Closed, false)]
        public string InactivityPeriod
        {
            get { return this.inactivityPeriod; }
            set { this.inactivityPeriod = value; }
        }

        /// <summary>
        /// Entity Before saving
        /// </summary>
        public override void BeforeSave()
        {
            // The override adds nothing beyond the base behavior.
            base.BeforeSave();
        }

        /// <summary>
        /// This will let know that user cannot set the setting for Chat, ever!
        /// </summary>
        public override bool IsUserSettable
        {
            // Returning false marks this extension as not settable by users.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Both issues are Fatal and tied to ChatTitle. A title of "  " fails the first check and
        /// skips the second, because IsNullOrWhiteSpace is true. A title "Sales" raises the
        /// duplicate issue when a folder named "Sales" already exists under EnityFolderID.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();

            if ( string.IsNullOrEmpty(ChatTitle) || string.IsNullOrEmpty(ChatTitle.Trim()) )
            {
                result.Add(new ValidationIssue(this, "Title is required", "Title not provided", BreakLevel.Fatal, "ChatTitle"));
            }

            // The lookup uses the current user context and the untrimmed title.
            if ( !string.IsNullOrEmpty(ChatTitle) && !string.IsNullOrWhiteSpace(ChatTitle) &&
                FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), EnityFolderID, ChatTitle) != null )
            {
                result.Add(new ValidationIssue(this, "Chat already exists with the Chat title.", "Chat already exists.", BreakLevel.Fatal, "ChatTitle"));
            }

            return result.ToArray();
        }
    }
}
