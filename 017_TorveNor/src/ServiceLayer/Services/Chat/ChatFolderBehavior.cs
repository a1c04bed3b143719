/*
 * Configures how a chat folder behaves in the folder framework. It exposes a single "Chat" view
 * page, hides the folder from browse views, tree views, recent items, favourites and
 * default-folder choices, and always opens it in a new window. GetFolderActions builds the
 * folder's action list. It starts from the default factory's actions and adds chat actions
 * according to the current user's effective folder permission and whether the chat is closed. The
 * chat page registration is looked up once and kept in a static field that all instances share.
 * Private helpers validate and post documents, and list accounts or groups that could still be
 * invited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
 using System.Runtime.CompilerServices;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Chat
{
	public class ChatFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// The same constant serves as the view page name, the default page name and the folder's
        /// short type name.
        /// </summary>
        private const string DEFAULT_CHAT_VIEW_PAGE_NAME = "Chat";

		/// <summary>
		/// Static cache filled lazily by GetChatPage and shared by every instance; a null lookup
		/// result is not cached, so the lookup repeats on later calls.
		/// </summary>
		private static ElementRegistration _chatPageElement;


        /// <summary>
        /// Returns the ids of all accounts visible to the current user except the user's own
        /// account, leaving out any account whose email equals an invitation's InvitedTo; for
        /// example, accounts A (a@x) and B (b@x) with one invitation to a@x give only B's id.
        /// </summary>
        private string[] GetUsers(Folder.Folder chatFolder)
        {
            Invitation[] invitations = chatFolder.GetExtensionData<ChatData>().Invitations;
            List<string> users = new List<string>();
            List<Account> allUsernames = new List<Account>(AccountService.Instance.GetAll(UserContextHolder.GetCurrent()));

            // Removing the current account first means the caller can never appear among the
            // candidates.
            allUsernames.Remove(UserContextHolder.GetCurrent().GetAccount());
            
            foreach (var account in allUsernames)
            {
                // With no invitations every remaining account is added directly; only the
                // invitation branch checks for a repeated id.
                if (invitations.Length != 0)
                {
                    if (!users.Contains(account.AccountID) && !Array.Exists(invitations, invitation => invitation.InvitedTo == account.EmailAddress))
                    {
                        users.Add(account.AccountID);
                    }
                }
                else
                {
                    users.Add(account.AccountID);
                }
            }
            return users.ToArray();
        }

        /// <summary>
        /// Returns the EntityName of each group visible to the current user whose member accounts
        /// do not include that user.
        /// </summary>
        private string[] GetGroups()
        {
            List<string> groupids = new List<string>();
            Group[] groups = GroupService.Instance.GetAll(UserContextHolder.GetCurrent());
            Account user = UserContextHolder.GetCurrent().GetAccount();
            foreach (Group group in groups)
            {
                if (!group.GetAccountsForCurrentGroup().Contains(user))
                {
                    groupids.Add(group.EntityName);
                }
            }
            return groupids.ToArray();
        }

        /// <summary>
        /// Callback for the "Post Document" action; it checks its arguments and then hands title,
        /// description and file to ChatService.PostDocument under the given id.
        /// </summary>
        private void AddDocumenttoChat(AbstractUserContext userContext, string id, TitleDescriptionAndFile answer)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (answer == null)
            {
                throw new ArgumentNullException("answer");
            }
            if (answer.File == null)
            {
                throw new ArgumentException("Please provide a file to add", "answer");
            }

            // A null or empty title is replaced in place by the file name, so a file "notes.pdf"
            // posted with title "" is posted as "notes.pdf".
            if (String.IsNullOrEmpty(answer.Title))
            {
                answer.Title = answer.File.FileName;
            }

            ChatService.Instance.PostDocument(userContext, id, answer.Title, answer.Description, answer.File);
        }

        private static ElementRegistration GetChatPage()
        {
            if (_chatPageElement == null)
	        {
                // The lookup runs under a new SystemUserContext, so the current user's rights do
                // not limit it, and it searches a fixed folder id for a Page element named
                // "ChatPage".
                _chatPageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", "ChatPage", (string)null, ElementType.Page);
	        }

            return _chatPageElement;
	     }

        /// <summary>
        /// Fails with a LoggedException when the chat page registration is missing; otherwise it
        /// returns one page that allows Silverlight, HTML and mixed display.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            ElementRegistration chatPage = GetChatPage();
            if (chatPage == null)
                throw new LoggedException("ChatPage was not found in system defaults folder.");

            return new ViewPageData[]
            {
                new SilverlightPortalPage()
                {
                    ConfigurationStorageID = chatPage.ComponentRegistrationId,
                    ViewPageName = DEFAULT_CHAT_VIEW_PAGE_NAME,
                    DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight }
                },
            };
        }

        public override string GetDefaultPageName(Folder.Folder folder)
        {
            return DEFAULT_CHAT_VIEW_PAGE_NAME;
        }

        public override bool? ShowBrowseView()
        {
            return false;
        }

        public override bool ShowAlternateViews
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps only proposed actions added by DefaultFolderActionFactory and then appends chat
        /// actions by permission. For example, a user with only CanEdit on an open chat gets the
        /// default actions plus Post Message and Post Document.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var tempActions = new List<BaseActionType>();

            foreach (BaseActionType ba in proposedActions)
            {
                // The "as Type" cast gives null when AddedBy is not a Type, and the comparison is
                // exact, so actions from any other source are dropped.
                if (ba.AddedBy as Type == typeof(DefaultFolderActionFactory))
                {
                    tempActions.Add(ba);
                }
            }
            IChatService chatService = ChatService.Instance;

            // A closed chat loses the posting, closing and inviting actions but keeps moving the
            // summary and deleting.
            bool isClosed = chatService.FetchData(UserContextHolder.GetCurrent(), folder.FolderID).Closed;

            var sysContext = SessionService.GetInstance().GetSystemUserContext();
            var user = UserContextHolder.GetCurrent().GetAccount();

            // The effective permission of the current account is read under a system context, so
            // the lookup itself is not filtered by that user's rights.
            var perm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, user.AccountID);

            // Each flag counts only when all of its bits are set in the effective permission, for
            // example CanAdministrate & perm == CanAdministrate.
            bool op = FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & perm);
            bool write = FolderPermission.CanEdit == (FolderPermission.CanEdit & perm);
            bool writePermissions = FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & perm);
            bool delete = FolderPermission.CanDelete == (FolderPermission.CanDelete & perm);

            // Moving the summary needs CanAdministrate and is offered whether or not the chat is
            // closed.
            if (op)
            {
                tempActions.Add(new SelectFolderAction("Move Summary to a folder", "Moves chat summary to selected folder", ChatService.Instance.MoveSummaryToFolder));
            }
            
            if (write && !isClosed)
            {
                tempActions.Add(new GetStringAction("Post Message", "Posts message to the chat", null,
                    ChatService.Instance.PostMessage, "Post message", "Message", null, GetTextType.HTMLText));
                
                // Only the file is required here, which matches AddDocumenttoChat's fallback from
                // an empty title to the file name.
                tempActions.Add(new GetTitleDescriptionAndFileAction("Post Document", "Posts a document", null,
                    AddDocumenttoChat, "Post Document", "Add Document", null, TextType.HTML)
                {
                     EnsureTitleNotEmpty = false,
                     EnsureDescriptionNotEmpty = false,
                     EnsureFileNotEmpty = true,
                     OkActionName = "POST DOCUMENT",
                     CancelActionName = null
                });
            }
            
            // Closing the chat and inviting users or groups need CanAdministrate and an open chat.
            if (writePermissions && !isClosed)
            {
                tempActions.Add(new YesNoAction("Close Chat", "Closes the chat",
                    ChatService.Instance.CloseChat, "Close Chat", String.Format("Are you sure you want to close the chat {0}", folder.EntityName)));

                tempActions.Add(new SelectAccountAction("Users", "Select User to Invite", "Invite", ChatService.Instance.InviteUsertoChat)
                {
                    RefreshScope = ActionRefreshScope.None
                });

                tempActions.Add(new SelectGroupAction("Groups", "Select Group to Invite", "Invite", ChatService.Instance.InviteGrouptoChat));
            }

            // Deleting needs CanDelete and is offered even after the chat is closed.
            if (delete)
            {
                tempActions.Add(new YesNoAction("Delete Chat", "Delete the chat",
                     ChatService.Instance.DeleteChat, "Delete Chat", String.Format("Are you sure you want to delete the chat {0}", folder.EntityName)));
            }
           


            return tempActions.ToArray();
        }

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent
        {
            get
            {
                return false;
            }
        }
        
        public override bool AlwaysOpenInNewWindow
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// ChatData is the extension type that GetUsers reads back through
        /// GetExtensionData&lt;ChatData&gt;.
        /// </summary>
        public override Type GetFolderExtensionDataType()
        {
            return typeof(ChatData);
        }

        /// <summary>
        /// Any entity may be added to a chat folder.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return DEFAULT_CHAT_VIEW_PAGE_NAME;
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override bool? CanBeRootFolder()
        {
            return false;
        }

        /// <summary>
        /// Users cannot set or unset this behavior on a folder themselves; CanBeUnset above also
        /// returns false.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool CanBeDefaultFolder
        {
            get
            {
                return false;
            }
        }

        public override bool CanBeFavorites
        {
            get
            {
                return false;
            }
        }

    }
}
