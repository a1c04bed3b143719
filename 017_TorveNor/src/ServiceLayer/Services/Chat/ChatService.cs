/*
 * Runs chat rooms that are stored as folders. Each chat folder carries a ChatData record, its
 * messages are comments in that folder, and its shared files are documents in it. Creating a chat
 * stores the folder and queues a "Chat Created" notification. Inviting users or groups widens
 * folder permissions, saves a one-day assignment and appends an Invitation to the stored ChatData.
 * Posting, joining and leaving push live events through ClientEventsService, keyed by the chat id,
 * and the history queries read comments back ordered by creation date. Closing a chat sets
 * ChatData.Closed and, for ChatType.Closed, either deletes the folder's entities or packs them
 * into a zip document in the folder that holds the chat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Actions;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Data;
using System.IO;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Session;

namespace TorveNor.ServiceLayer.Services.Chat
{
    [AutoRegisterService("ChatService", typeof(IChatService))]
    [RegisterUser()]
    public class ChatService : BaseExtensibleFolderService<ChatData, ChatFolderBehavior>, IChatService
    {
        /// <summary>
        /// Initialize looks up the canned-messages folder by this fixed id and, if it is missing,
        /// creates it with this id as its FolderID.
        /// </summary>
        private const string CHAT_MESSAGES_FOLDER_ID = "SYSTEM/CHAT MESSAGES";
        public const string DEFAULT_CHAT_PAGE_NAME = "ChatPage";

        /// <summary>
        /// Store writes the whole ChatData record back. For that reason every change here first
        /// fetches the current data, edits the Invitations or Closed value, and then stores it.
        /// </summary>
        private ORM<ChatData> chatOrm = new ORM<ChatData>();
        /// <summary>
        /// Reads the canned message records returned by GetCannedMessages.
        /// </summary>
        private ORM<ChatCannedMessagesData> chatCannedMessagesDataOrm = new ORM<ChatCannedMessagesData>();
        private static Log log = new Log("Service Layer");
        /// <summary>
        /// Read once when the type is initialized. A later change to the log level does not affect
        /// the guarded debug lines in CheckUserAccess and CheckGroupAccess.
        /// </summary>
        private static bool IsDebugLog = log.IsDebugEnabled;

        /// <summary>
        /// Static lists shared by every instance and thread. The invite methods append each newly
        /// invited user or group name, and nothing in this class removes entries.
        /// </summary>
        public static List<string> currentUserSelection = new List<string>();
        public static List<string> currentGroupSelection = new List<string>();

        public static IChatService Instance
        {
            // ServicesHolder supplies the registered service and receives a factory that builds a
            // new ChatService when one is needed.
            get { return ServicesHolder.GetService<IChatService>(() => new ChatService()); }
        }

        /// <summary>
        /// Only userContext and title are checked for null; the other arguments pass through as
        /// given. entityFolderId is the folder the chat is created in, and the chat starts with an
        /// empty invitation list.
        /// </summary>
        public string CreateChat(AbstractUserContext userContext, string title, ChatType type, ChatClosingOptions closingOptions, string entityFolderId, string period)
        {
            if(userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if(title == null)
            {
                throw new ArgumentNullException("title");
            }

            var data = new ChatData()
            {
                ChatTitle = title,
                ChatType = type,
                CloseOption = closingOptions,
                Invitations = new Invitation[0],
                EnityFolderID = entityFolderId,
                InactivityPeriod = period
            };

            // Create stores the folder together with its ChatData and returns the new chat id. The
            // notification has to be built afterwards, because ChatCreatedNotificationMessage
            // fetches that stored data back by id.
            var chatId = Create(userContext, title, "Chat folder created for " + data.ChatTitle, data.EnityFolderID, data);
            var chatCreatedNotification = this.ChatCreatedNotificationMessage(chatId, userContext);
            // The notification type is looked up by its name on every call.
            var chatCreatedNotificationType = this.ChatCreatedNotificationType(userContext);
            chatCreatedNotification.FolderId = data.EnityFolderID;
            chatCreatedNotification.FolderPath = FolderService.Instance.GetByID(userContext, data.EnityFolderID).FullPath;
            chatCreatedNotification.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, data.EnityFolderID);
            // The notification is queued with the chat id as the entity and the parent folder id
            // as its folder.
            NotificationService.Instance.QueueNotification(userContext, chatCreatedNotificationType.NotificationTypeID, chatId, data.EnityFolderID, chatCreatedNotification);

            return chatId;
        }

        /// <summary>
        /// Lists invited names first, in invitation order, flagged IsInvited. After them come
        /// people who have commented but are not invited. Example: invitations [a, b] and
        /// commenters a, c, c give a (invited), b (invited), c (not invited).
        /// </summary>
        public ChatParticipant[] CurrentParticipants(AbstractUserContext userContext, string chatID)
        {
            if (chatID == null)
            {
                throw new ArgumentNullException("chatID");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var orm = new ORM<TorveNor.ServiceLayer.Services.Comment.Comment>();
            var participants = new List<ChatParticipant>();

            Invitation[] invitations = FetchData(userContext, chatID).Invitations;
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                // Loads every comment in the chat folder, ordered by creator ascending. These are
                // the messages written through PostMessage.
                comments = orm.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatID) { FieldConverter = new KeyFieldConverter() },
                    -1, "created_by", ORMResultOrder.Ascending, false, false);
            }

            // When the fetch returns null, the result is empty even if invitations exist.
            if (comments != null)
            {
                var users = invitations.Select(i => i.InvitedTo);
                participants.AddRange(users.Select(i => new ChatParticipant { Name = i, IsInvited = true }));

                // Except removes commenters who are already invited and also collapses repeated
                // commenters, so each name appears once.
                var usersCommented = comments.Select(c => c.CreatedBy).Except(users);
                participants.AddRange(usersCommented.Select(u => new ChatParticipant { Name = u, IsInvited = false }));
            }

            return participants.ToArray();
        }

        /// <summary>
        /// Returns without changes when the chat is closed or the account is already listed. The
        /// caller needs CanAdd or All on the chat folder. The steps then grant access, save an
        /// assignment, record the invitation and store ChatData, in that order.
        /// </summary>
        public void InviteUsertoChat(AbstractUserContext userContext, string chatId, string user)
        {
            if (chatId == null)
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            var data = FetchData(userContext, chatId);
            if (data.Closed)
            {
                return;
            }
            var effective = GetAccountEffectivePermission(userContext, chatId, userContext.GetAccount().AccountID);
            // Passes when every CanAdd bit or every All bit is set in the caller's effective
            // permission on the chat folder.
            if ((effective & FolderPermission.CanAdd) != FolderPermission.CanAdd && (effective & FolderPermission.All) != FolderPermission.All)
            {
                throw new LoggedException("User does not have permissions to invite!");
            }

            var invitations = new List<Invitation>(data.Invitations);

            // Resolves the account under SystemUserContext, so the caller's own rights do not
            // limit the lookup.
            var account = AccountService.Instance.GetByID(new SystemUserContext(), user);

            // The user is already invited, nothing to do
            if (invitations.Exists(i => i.InvitedTo == account.EmailAddress))
            {
                return;
            }

            // Adds CanAdd to the invitee's permission on the chat folder when they have neither
            // CanAdd nor All.
            CheckUserAccess(userContext, account, chatId);

            // Each invitation gets a fresh sequential GUID, is valid for one day from now, and is
            // handled by a ChatInvitationHandler bound to this chat.
            var assignment = new Assignment
            {
                AssignmentId = SequentialGuid.NewGuid().ToString(),
                EntityName = " Chat Invitation for " + account.EntityName,
                StartDate = DateUtilities.Now(),
                ExpirationDate = DateUtilities.Now().AddDays(1),
                Handler = new ChatInvitationHandler(chatId),
                EntityFolderID = chatId,
            };
            AssignmentService.Instance.Save(userContext, assignment);

            var invitation = new Invitation
            {
                InvitedTo = account.EntityName
            };
            invitations.Add(invitation);

            // Re-reads the invitee's effective permission under SystemUserContext and grants
            // CanOpen and CanAdd in separate steps, each only when that bit is still missing.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), chatId, user) & FolderPermission.CanOpen) != FolderPermission.CanOpen)
            {
                FolderService.Instance.AddAccountPermission(new SystemUserContext(), chatId, user, FolderPermission.CanOpen);
            }

            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), chatId, user) & FolderPermission.CanAdd) != FolderPermission.CanAdd)
            {
                FolderService.Instance.AddAccountPermission(new SystemUserContext(), chatId, user, FolderPermission.CanAdd);
            }

            // Links the assignment to the invitee's EntityName, read as an email-address
            // identifier.
            AssignmentService.Instance.AddAssignmentForUser(userContext, assignment.AssignmentId, account.EntityName, UserIdentifierType.EmailAddress);
            currentUserSelection.Add(account.EntityName);
            // The grown list replaces the stored array, and the whole record is written back.
            data.Invitations = invitations.ToArray();
            this.chatOrm.Store(data);

            // If the invitee has no active session, listeners on the chat receive a
            // UserOfflineNotification for that email address.
            if (!SessionService.GetInstance().IsAccountLoggedIn(account.AccountID))
            {
                ClientEventsService.SendEvent(chatId, new UserOfflineNotification(account.EmailAddress, DateUtilities.Now()));
            }
        }

        /// <summary>
        /// Follows the same steps as the user invite, with three differences: there is no
        /// already-invited check, only CanOpen is granted directly (CanAdd comes through
        /// CheckGroupAccess), and no offline event is sent.
        /// </summary>
        public void InviteGrouptoChat(AbstractUserContext userContext, string chatId, string groupId)
        {
            if (chatId == null)
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (groupId == null)
            {
                throw new ArgumentNullException("groupId");
            }

            var data = FetchData(userContext, chatId);
            if (data.Closed)
            {
                return;
            }
            var effective = GetAccountEffectivePermission(userContext, chatId, userContext.GetAccount().AccountID);
            if ((effective & FolderPermission.CanAdd) != FolderPermission.CanAdd && (effective & FolderPermission.All) != FolderPermission.All)
            {
                throw new LoggedException("User does not have permissions to invite!");
            }

            var invitations = new List<Invitation>(data.Invitations);

            // Unlike the account lookup, the group is resolved under the caller's own context.
            var group = GroupService.Instance.GetByID(userContext, groupId);

            CheckGroupAccess(userContext, group, chatId);

            var assignment = new Assignment
            {
                AssignmentId = SequentialGuid.NewGuid().ToString(),
                EntityName = "Chat Invitation for " + group,
                StartDate = DateUtilities.Now(),
                ExpirationDate = DateUtilities.Now().AddDays(1),
                EntityFolderID = chatId,
                Handler = new ChatInvitationHandler(chatId),
            };
            AssignmentService.Instance.Save(userContext, assignment);

            var invitation = new Invitation
            {
                InvitedTo = group.EntityName
            };
            invitations.Add(invitation);
            // CanOpen is granted under SystemUserContext only when the group's effective
            // permission lacks it.
            if ((FolderService.Instance.GetGroupEffectivePermission(new SystemUserContext(), chatId, groupId) & FolderPermission.CanOpen) != FolderPermission.CanOpen)
            {
                FolderService.Instance.AddGroupPermission(new SystemUserContext(), chatId, groupId, FolderPermission.CanOpen);
            }
            // Links the assignment to the group by its name.
            AssignmentService.Instance.AddAssignmentForGroup(userContext, assignment.AssignmentId, group.EntityName, GroupIdentifierType.GroupName);

            currentGroupSelection.Add(group.EntityName);
            data.Invitations = invitations.ToArray();
            this.chatOrm.Store(data);
        }

        /// <summary>
        /// Stores nothing. It only broadcasts a UserJoinedNotification, flagged by whether the
        /// caller's email matches an InvitedTo entry. The chat's Closed state is not checked.
        /// </summary>
        public void JoinChat(AbstractUserContext userContext, string chatId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (chatId == null)
            {
                throw new ArgumentNullException("chatId");
            }

            var invitations = FetchData(userContext, chatId).Invitations;

            string email = userContext.GetAccount().EmailAddress;
            bool isInvited = invitations.Any(i => i.InvitedTo == email);

            ClientEventsService.SendEvent(chatId, new UserJoinedNotification(email, DateUtilities.Now(), isInvited));
        }

        /// <summary>
        /// Only broadcasts that the caller left. Unlike JoinChat, an empty chatId is rejected here
        /// as well as a null one.
        /// </summary>
        public void LeaveChat(AbstractUserContext userContext, string chatId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            ClientEventsService.SendEvent(chatId, new UserLeftNotification(userContext.GetAccount().EmailAddress, DateUtilities.Now()));
        }

        /// <summary>
        /// An empty message is rejected. On an open chat the message is stored as a quick comment
        /// in the chat folder before it is broadcast, so the history queries include it. On a
        /// closed chat a LoggedException is thrown.
        /// </summary>
        public void PostMessage(AbstractUserContext userContext, string chatId, string message)
        {
            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("message", "Message cannot be empty.");
            }

            var data = FetchData(userContext, chatId);
            if (!data.Closed)
            {
                Comment.CommentService.Instance.AddQuickComment(userContext, chatId, message);
                ClientEventsService.SendEvent(chatId, new ChatMessage(userContext.GetAccount().EmailAddress, DateUtilities.Now(), message));
                return;
            }
            throw new LoggedException("Message can not be posted. Chat is closed");
        }

        /// <summary>
        /// The description may be null or empty; title and file are required. The document is added
        /// to the chat folder, and the broadcast event carries its new id and title. A closed chat
        /// throws.
        /// </summary>
        public void PostDocument(AbstractUserContext userContext, string chatId, string title, string description, FileData filedata)
        {
            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (string.IsNullOrEmpty(title))
            {
                throw new ArgumentNullException("title");
            }

            if (filedata == null)
            {
                throw new ArgumentNullException("filedata");
            }

            var data = FetchData(userContext, chatId);
            if (!data.Closed)
            {
                var titleDescriptionFile = new TitleDescriptionAndFile
                {
                    File = filedata,
                    Title = title,
                    Description = description,
                };

                var documentId = DocumentService.Instance.AddDocument(userContext, chatId, titleDescriptionFile);

                ClientEventsService.SendEvent(chatId, new PostedDocument(userContext.GetAccount().EmailAddress, DateUtilities.Now(), documentId, title));
                return;
            }
            throw new LoggedException("Document can not be posted. Chat is closed");
        }

        /// <summary>
        /// The caller needs every CanAdministrate bit. Closed is stored before any cleanup runs, so
        /// posting fails from then on even if the cleanup throws. Only ChatType.Closed chats act on
        /// CloseOption; for other types the data stays in place.
        /// </summary>
        public void CloseChat(AbstractUserContext userContext, string chatId)
        {
            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var chatData = FetchData(userContext, chatId);
            var effective = GetAccountEffectivePermission(userContext, chatId, userContext.GetAccount().AccountID);
            if ((effective & FolderPermission.CanAdministrate) != FolderPermission.CanAdministrate)
            {
                throw new LoggedException("User does not have permissions to close the chat!");
            }

            chatData.Closed = true;
            this.chatOrm.Store(chatData);

            if (chatData.ChatType == ChatType.Closed)
            {
                // Delete and Archive are checked separately; a given CloseOption matches at most
                // one of them.
                if (chatData.CloseOption == ChatClosingOptions.Delete)
                {
                    //delete all chatdata after the chat is closed
                    DeleteChatData(userContext, chatId);
                }

                if (chatData.CloseOption == ChatClosingOptions.Archive)
                {
                    ArchiveChatData(userContext, chatId);
                }
            }
        }

        /// <summary>
        /// Writes a summary comment into the target folder, built by CreateHtml from all of the
        /// chat's comments. It then moves every document in the chat to that folder. The chat's
        /// comments stay where they are.
        /// </summary>
        public void MoveSummaryToFolder(AbstractUserContext userContext, string chatId, string folderId)
        {
            if (string.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            var orm = new ORM< TorveNor.ServiceLayer.Services.Comment.Comment>();
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                comments = orm.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatId) { FieldConverter = new KeyFieldConverter() },
                    false, false);
            }
            var data = new TorveNor.ServiceLayer.Services.Comment.Comment();
            // Marks the summary so its content is not indexed.
            data.DoNotIndexContent = true;
            data.CommentName = "Summary of the chat " + Instance.FetchData(userContext, chatId).ChatTitle;
            var html = CreateHtml(comments);
            data.CommentDescription = html;
            TorveNor.ServiceLayer.Services.Comment.CommentService.Instance.AddComment(userContext, folderId, data);

            var comOrm = new ORM<TorveNor.ServiceLayer.Services.Document.Document>();
            TorveNor.ServiceLayer.Services.Document.Document[] documents = null;
            {
                documents = comOrm.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatId) { FieldConverter = new KeyFieldConverter() },
                    false, false); ;
            }
            // Each document is moved by its type's full name and its DocumentID.
            foreach (var doc in documents)
            {
                MoveToFolder(userContext, typeof(TorveNor.ServiceLayer.Services.Document.Document).FullName, doc.DocumentID, folderId);
            }
        }

        /// <summary>
        /// Fetches a single comment, the earliest by created_on_date. An empty chat returns the
        /// current time. No argument checks are made.
        /// </summary>
        public DateTime GetOldestMessageDate(AbstractUserContext userContext, string chatID)
        {
            var orm = new ORM< TorveNor.ServiceLayer.Services.Comment.Comment>();

            var oldestMessageDate = orm.Fetch(
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatID) { FieldConverter = new KeyFieldConverter() },
                1, "created_on_date", ORMResultOrder.Ascending, false, false);
            if (oldestMessageDate == null || oldestMessageDate.Length == 0)
            {
                return DateUtilities.Now();
            }
            return oldestMessageDate.First().CreatedOnDate;
        }

        /// <summary>
        /// Returns messages created strictly before toTime, oldest first. The result is null if the
        /// fetch returns null.
        /// </summary>
        public ChatMessage[] GetMessageHistoryFromBeginning(AbstractUserContext userContext, string chatID, DateTime toTime)
        {
            if(string.IsNullOrEmpty(chatID))
            {
                throw new ArgumentNullException("chatID");
            }

            if(userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var orm = new ORM< TorveNor.ServiceLayer.Services.Comment.Comment>();
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                comments =
                    orm.Fetch(
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatID) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("created_on_date", QueryMatchType.LessThan, toTime)) ,
                    -1, "created_on_date", ORMResultOrder.Ascending, false, false);
            }

            if(comments == null)
            {
                return null;
            }

            return GetMessageArrayFromComments(comments);
        }

        /// <summary>
        /// The range is half-open. For example, fromTime 10:00 and toTime 11:00 include a message
        /// at 10:00 but not one at 11:00.
        /// </summary>
        public ChatMessage[] GetMessageHistory(AbstractUserContext userContext, string chatID, DateTime fromTime, DateTime toTime)
        {
            if (string.IsNullOrEmpty(chatID))
            {
                throw new ArgumentNullException("chatID");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var orm = new ORM<TorveNor.ServiceLayer.Services.Comment.Comment>();
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                comments =
                    orm.Fetch(
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatID) { FieldConverter = new KeyFieldConverter() },
                        new FieldWhereCondition("created_on_date", QueryMatchType.GreaterThanOrEqualTo, fromTime),
                        new FieldWhereCondition("created_on_date", QueryMatchType.LessThan, toTime)),
                    -1, "created_on_date", ORMResultOrder.Ascending, false, false);
            }

            if (comments == null)
            {
                return null;
            }

            return GetMessageArrayFromComments(comments);
        }

        /// <summary>
        /// Takes the newest count comments in descending order and reverses them so the result
        /// reads oldest first. Example: with messages m1 to m5 and count 3, the fetch gives m5, m4,
        /// m3 and the method returns m3, m4, m5.
        /// </summary>
        public ChatMessage[] GetMessageHistoryByCount(AbstractUserContext userContext, string chatID, int count)
        {
            if(string.IsNullOrEmpty(chatID))
            {
                throw new ArgumentNullException("chatID");
            }

            if(userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var orm = new ORM<TorveNor.ServiceLayer.Services.Comment.Comment>();
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                comments = orm.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatID) { FieldConverter = new KeyFieldConverter() },
                    count, "created_on_date", ORMResultOrder.Descending, false, false);
            }

            if(comments == null)
            {
                return null;
            }

            return GetMessageArrayFromComments(comments.Reverse());
        }

        /// <summary>
        /// Each comment becomes a ChatMessage made of its creator, its creation time and its
        /// EntityDescription as the text.
        /// </summary>
        private ChatMessage[] GetMessageArrayFromComments(IEnumerable<TorveNor.ServiceLayer.Services.Comment.Comment> comments)
        {
            return comments.Select(c => new ChatMessage(c.CreatedBy, c.CreatedOnDate, c.EntityDescription)).ToArray();
        }

        /// <summary>
        /// The subject names the chat title and the HTML body names the creating user's email.
        /// FolderId, FolderPath and ResponseUrl come from the chat's parent folder.
        /// </summary>
        private NotificationMessage ChatCreatedNotificationMessage(string chatId, AbstractUserContext userContext)
        {
            var data = FetchData(userContext, chatId);
            var notificationMessage = new NotificationMessage
            {
                Subject = $"Chat named as {data.ChatTitle} is created"
            };
            var builder = new StringBuilder();
            builder.AppendLine("<html><body>");
            builder.Append(@"<p><span style=""font-weight:bold"">Chat created by: </span><span>");
            builder.Append(userContext.GetAccount().EmailAddress);
            builder.Append(@"</span></p>");
            builder.Append("</body></html>");
            notificationMessage.FolderId = data.EnityFolderID;
            notificationMessage.Text = builder.ToString();
            notificationMessage.FolderPath = FolderService.Instance.GetByID(userContext, data.EnityFolderID).FullPath;
            notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, data.EnityFolderID);
            return notificationMessage;
        }

        private NotificationType ChatCreatedNotificationType(AbstractUserContext userContext)
        {
            return NotificationService.Instance.GetNotificationTypeByName(userContext, "Chat Created");
        }


        /// <summary>
        /// Does nothing when the account already has CanAdd or All. Otherwise it sets the
        /// permission to the existing bits plus CanAdd under SystemUserContext, so nothing already
        /// granted is lost. Example: CanOpen alone becomes CanOpen | CanAdd.
        /// </summary>
        private void CheckUserAccess(AbstractUserContext userContext, Account account, string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            var folderPermission = GetAccountEffectivePermission(userContext, folderId, account.AccountID);

            if ((folderPermission & FolderPermission.CanAdd) != FolderPermission.CanAdd && (folderPermission & FolderPermission.All) != FolderPermission.All)
            {
                if (IsDebugLog)
                {
                    log.Debug($"Setting folder permission to account {account.AccountID}");
                }

                this.SetAccountPermission(new SystemUserContext(), folderId, account.AccountID, (folderPermission | FolderPermission.CanAdd));
            }
            else if (IsDebugLog)
            {
                log.Debug($"Account {account.AccountID} has folder access");
            }
        }

        /// <summary>
        /// The group version of CheckUserAccess. It reads the group's effective permission and ORs
        /// CanAdd into it when neither CanAdd nor All is present.
        /// </summary>
        private void CheckGroupAccess(AbstractUserContext userContext, Accounts.Group group, string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            var folderPermission = GetGroupEffectivePermission(userContext, folderId, group.GroupId);

            if ((folderPermission & FolderPermission.CanAdd) != FolderPermission.CanAdd && (folderPermission & FolderPermission.All) != FolderPermission.All)
            {
                if (IsDebugLog)
                {
                    log.Debug($"Setting folder permission to account {group.GroupId}");
                }
                
                this.SetGroupPermission(new SystemUserContext(), folderId, group.GroupId, (folderPermission | FolderPermission.CanAdd));
            }
            else if (IsDebugLog)
            {
                log.Debug($"Group {group.GroupId} has folder access");
            }
        }

        /// <summary>
        /// Deletes the chat folder with preserveSubFolders set; no argument checks are made here.
        /// </summary>
        public void DeleteChat(AbstractUserContext userContext, string chatId)
        {
            FolderService.Instance.DeleteFolder(userContext, chatId, preserveSubFolders: true);
        }

        /// <summary>
        /// Each entity header in the chat folder is deleted by resolving its TypeName to a type and
        /// removing the record with that Id.
        /// </summary>
        private void DeleteChatData(AbstractUserContext userContext, string chatId)
        {
            if (String.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var headerData = GetAllEntities(userContext, chatId);
            ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();
            foreach (var data in headerData)
            {
                orm.Delete(TypeUtilities.FindTypeByFullName(data.TypeName, true), data.Id);
            }
        }

        /// <summary>
        /// Builds a zip in a new temporary directory that holds a text summary of the comments plus
        /// every document's contents. It reads the zip back into memory, removes the directory, and
        /// adds the zip as a document to the folder that contains the chat.
        /// </summary>
        private void ArchiveChatData(AbstractUserContext userContext, string chatId)
        {
            if (String.IsNullOrEmpty(chatId))
            {
                throw new ArgumentNullException("chatId");
            }

            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            var orm = new ORM<TorveNor.ServiceLayer.Services.Comment.Comment>();
            TorveNor.ServiceLayer.Services.Comment.Comment[] comments = null;
            {
                comments = orm.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatId) { FieldConverter = new KeyFieldConverter() },
                    false, false);
            }
            var comOrm = new ORM<TorveNor.ServiceLayer.Services.Document.Document>();
            TorveNor.ServiceLayer.Services.Document.Document[] documents = null;
            {
                documents = comOrm.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, chatId) { FieldConverter = new KeyFieldConverter() },
                    false, false);
            }

            string contents = CreateHtml(comments);

            // The chat title is sanitized for the file system. Example: the title "Q1/Q2" gives
            // "ChatSummary for Q1_Q2.html".
            string fileName = ToFileName("ChatSummary for " + Instance.FetchData(userContext, chatId).ChatTitle + ".html");

            var workDir = FileUtilities.CreateTempDirectory();
            var data = new UTF8Encoding().GetBytes(contents);
            // The summary is written to disk and also put into the zip from the same bytes.
            FileUtilities.WriteFile(new FileInfo(Path.Combine(workDir.FullName, fileName)), data);

            var zipPath = new FileInfo(Path.Combine(workDir.FullName, "ZipChatData.zip"));
            var map = new ZipArchiveMap(zipPath);
            map.Put(fileName, data);

            foreach (var document in documents)
            {
                // Document names are sanitized the same way before they become zip entry names.
                map.Put(ToFileName(document.EntityName), document.Data.GetFileData().Contents);
            }

            // Save writes the zip file to zipPath, which the next step reads.
            map.Save();

            // The bytes must be read before the temporary directory is deleted, because the zip
            // lives inside it.
            var filedata = new FileData("ZipChatData.zip", File.ReadAllBytes(zipPath.FullName));
            workDir.Delete(true);
            var titleDescriptionFile = new TitleDescriptionAndFile
            {
                File = filedata,
                Title = "Zip Chat data",
                Description = "Zipping chat data"
            };

            // EnityFolderID is the folder the chat was created in, so the archive is stored next
            // to the chat rather than inside it.
            var folderId = FetchData(userContext, chatId).EnityFolderID;
            DocumentService.Instance.AddDocument(userContext, folderId, titleDescriptionFile);
        }

        /// <summary>
        /// Replaces every character that Path.GetInvalidFileNameChars reports with an underscore.
        /// Both slash kinds are replaced explicitly, whatever the platform reports. A null name is
        /// returned unchanged.
        /// </summary>
        private static string ToFileName(string name)
        {
            if (name == null)
            {
                return name;
            }

            var invalid = Path.GetInvalidFileNameChars();
            var chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '/' || chars[i] == '\\')
                {
                    chars[i] = '_';
                }
            }

            return new string(chars);
        }

        /// <summary>
        /// Adds no markup. Each comment contributes its CommentName and its CreatedOnDate, each
        /// followed by Environment.NewLine. An empty array yields an empty string.
        /// </summary>
        private string CreateHtml(TorveNor.ServiceLayer.Services.Comment.Comment[] comments)
        {
            string contents = "";
            string newLine = Environment.NewLine;
            foreach (var com in comments)
            {
                contents += string.Format("{0}{2}{1}{2}",
                    com.CommentName,
                    com.CreatedOnDate,
                     newLine
                    );
            }

            return contents;
        }

        /// <summary>
        /// This is the SetValueDelegate target of the "Add Chat" action. It casts to ChatData, so
        /// any other object throws InvalidCastException, and it forwards the fields to CreateChat,
        /// discarding the returned id.
        /// </summary>
        public void Create(AbstractUserContext userContext, object newInstance)
        {
            ChatData data = (ChatData)newInstance;
            CreateChat(userContext, data.ChatTitle, data.ChatType, data.CloseOption, data.EnityFolderID, data.InactivityPeriod);
        }

        /// <summary>
        /// Only users in the designer or admin group get the "Add Chat" action; everyone else gets
        /// an empty array. The action's starting ChatData is built from the current folder's id.
        /// </summary>
        public override BaseActionType[] GetCreateMethods(TorveNor.ServiceLayer.Services.Folder.Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (AccountUtility.IsInDesignerOrAdminGroup(userContext))
            {
                actions.Add(new EditObjectAction(typeof(ChatData), "Chat", "Creates new chat", "Add", "Add Chat", new ChatData(folder.FolderID), new SetValueDelegate(this.Create))
                {
                    ActionAddsType = typeof(ChatData),
                    SubCategory = "Entity",
                    OkActionName = "CREATE",
                    CancelActionName = null
                });
            }
            return actions.ToArray();
        }

        /// <summary>
        /// Ensures the canned-messages folder exists with ChatCannedMessagesFolder as its behavior.
        /// A missing folder is created under "COMMON DATA ELEMENTS FOLDER", and an existing folder
        /// with another behavior is updated. Any failure is rethrown as a LoggedException.
        /// </summary>
        public override void Initialize()
        {
            var job = new InactiveChatJob();
            var chatCannedMessagesDataORM = new ORM<ChatCannedMessagesData>();
            // check for system/chat messages folder
            log.Debug("looking for 'Chat Messages' folder");
            TorveNor.ServiceLayer.Services.Folder.Folder folder;
            try
            {
                // Looks the folder up by type and the fixed id.
                folder = (TorveNor.ServiceLayer.Services.Folder.Folder)this.orm.Fetch(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), ChatService.CHAT_MESSAGES_FOLDER_ID, false, false);
            }
            catch (Exception e)
            {
                throw new LoggedException("error looking for 'Chat Messages' folder", e);
            }
            if (folder == null)
            {
                folder = new TorveNor.ServiceLayer.Services.Folder.Folder();
                folder.EntityName = "Chat Messages";
                folder.EntityDescription = "Stores Chat Messages entities";
                folder.FolderID = ChatService.CHAT_MESSAGES_FOLDER_ID;
                folder.FolderBehaviorType = typeof(ChatCannedMessagesFolder).FullName;
                folder.EntityFolderID = "COMMON DATA ELEMENTS FOLDER";
                log.Debug("creating 'Document Types' folder");
                try
                {
                    // Saving uses the current thread's user context from UserContextHolder.
                    TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);
                }
                catch (Exception e)
                {
                    throw new LoggedException("error creating 'Chat Messages' folder", e);
                }
            }
            else
            {
                // The folder is saved again only when its behavior type differs, so repeated
                // initialization with the right type writes nothing.
                if (folder.FolderBehaviorType != typeof(ChatCannedMessagesFolder).FullName)
                {
                    folder.FolderBehaviorType = typeof(ChatCannedMessagesFolder).FullName;
                    log.Debug("updating folder behavior of 'Chat Messages' folder");
                    try
                    {
                        TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("error updating folder behavior of 'Chat Messages' folder", e);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the EntityName of every canned message record. When there are none it returns
        /// null, not an empty array.
        /// </summary>
        public string[] GetCannedMessages(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            var chatCannedMessages = this.chatCannedMessagesDataOrm.Fetch(false, false);
            var chatCannedMessagesList = new List<string>();
            if (chatCannedMessages != null && chatCannedMessages.Length > 0)
            {
                foreach (var chatCannedMessage in chatCannedMessages)
                {
                    chatCannedMessagesList.Add(chatCannedMessage.EntityName);
                }
                return chatCannedMessagesList.ToArray();
            }
            else
            {
                return null;
            }
        }
    }
}
