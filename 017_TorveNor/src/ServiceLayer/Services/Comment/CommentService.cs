/*
 * Creates comments inside folders and queues notifications about them. The public add methods
 * stamp a comment with its type and folder and save it. Then, if a notification type with the
 * expected name exists, they build an HTML message and queue it. The private underscore methods
 * unpack form input and delegate to them. GetCreateMethods offers those private methods as folder
 * actions, filtered by the caller's folder permission and by CommentModuleSettings, and Initialize
 * makes sure a settings record exists. The sharing variants also grant mentioned accounts view and
 * use rights on the folder, and AddAuditComment turns a stored comment into a hidden audit record
 * while storing the edited one.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.KnowledgeBase;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Text;


namespace TorveNor.ServiceLayer.Services.Comment
{
	[AutoRegisterService("Comment", typeof(ICommentService))]
	[RegisterUser]
	public class CommentService : BaseEntityService<Comment>, ICommentService
	{
		public static ICommentService Instance => ServicesHolder.GetService(() => new CommentService());

		private static Log log = new Log("Service Layer");
		/// <summary>
		/// Debug enablement is read once, when the class is initialised, so later changes to the
		/// log level are not seen by the IsDebugLog checks.
		/// </summary>
		private static bool IsDebugLog = log.IsDebugEnabled;
		/// <summary>
		/// GetCreateMethods overwrites this static value on every run, so it holds the ID of the
		/// last folder whose create actions were built, one value for all callers.
		/// </summary>
		public static string folderId;

		/// <summary>
		/// A separate ORM for knowledge base items; within this class only AddLink uses it, to
		/// store external links.
		/// </summary>
		private ORM<Services.KnowledgeBase.KnowledgeBaseItem> knowledgeBaseORM = new ORM<Services.KnowledgeBase.KnowledgeBaseItem>();

		#region CreateMethods

		/// <summary>
		/// Builds an unsaved comment that holds only a title and a description; callers set type,
		/// folder and the other fields before saving.
		/// </summary>
		private Comment CreateComment(string name, string description)
		{
			return new Comment()
			{
				CommentName = name,
				CommentDescription = description
			};
		}

		#endregion

		#region Get

		/// <summary>
		/// Delegates to the base folder lookup; unlike GetUserCommentsforFolder, this method
		/// applies no comment type filter.
		/// </summary>
		public Comment[] GetFolderComments(AbstractUserContext userContext, string folderid)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");

			return base.GetByFolderID(userContext, folderid);
		}

		public Comment[] GetUserCommentsforFolder(AbstractUserContext userContext, string folderid)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");

			// Filters on the folder key, converted with KeyFieldConverter, and on comment type
			// User.
			var folderComments = orm.Fetch(
				new WhereCondition[]
				{
					new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderid) { FieldConverter = new KeyFieldConverter() },
					new FieldWhereCondition("comment_type", QueryMatchType.Equals, CommentType.User)
				},
				false,
				false
			);

			// Callers get null rather than an empty array when the folder has no matching
			// comments.
			if (folderComments.Length == 0)
				return null;

			return folderComments;
		}
		#endregion

		#region Add

		public void AddComment(AbstractUserContext userContext, string folderid, Comment comment)
		{

			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (userContext == null)
				throw new ArgumentNullException("usercontext");
			if (comment == null)
				throw new ArgumentNullException("comment");

			if(IsDebugLog)
				log.Debug("Adding Comment");

			// Type and folder are always overwritten, so any values the caller set on these two
			// fields are discarded.
			comment.Type = CommentType.User;
			comment.EntityFolderID = folderid;

			var folder = FolderService.Instance.GetByID(userContext, folderid);
			// If the folder lookup returns null, the comment's State becomes null instead of the
			// call failing.
			comment.State = folder?.State;

			// The save comes before the notification because the notification links to
			// comment.CommentId.
			Save(userContext, comment);

			var notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "Comment Created");
			if (notificationType != null)
			{
				NotificationMessage(folderid, userContext, comment, notificationType);
			}
        }

		/// <summary>
		/// Form callback for the Add Comment action: it turns the entered title and description
		/// into a new comment and passes it to AddComment.
		/// </summary>
		private void _AddComment(AbstractUserContext usercontext, string folderid, TitleAndDescription commentInfo)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (usercontext == null)
				throw new ArgumentNullException("usercontext");
			if (commentInfo == null)
				throw new ArgumentNullException("commentInfo");

			Comment comment = CreateComment(commentInfo.Title, commentInfo.Description);
			AddComment(usercontext, folderid, comment);
		}

		/// <summary>
		/// Saves the comment, then adds the file as a separate document in the same folder, then
		/// queues a Comment Created notification. Unlike AddComment, it does not look up the folder
		/// or set State.
		/// </summary>
		public void AddDocumentComment(AbstractUserContext userContext, string folderid, Comment comment, FileData filedata)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (userContext == null)
				throw new ArgumentNullException("userContext");
			if (comment == null)
				throw new ArgumentNullException("comment");

			if(IsDebugLog)
				log.Debug("Adding Comment with Document");

			comment.Type = CommentType.User;
			comment.EntityFolderID = folderid;

			Save(userContext, comment);

			// The document reuses the comment's name and description; filedata is passed on
			// without a null check here.
			var docInfo = new TitleDescriptionAndFile();
			docInfo.File = filedata;
			docInfo.Title = comment.CommentName;
			docInfo.Description = comment.CommentDescription;
			DocumentService.Instance.AddDocument(userContext, folderid, docInfo );
			var notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "Comment Created");
			if (notificationType != null)
			{
				NotificationMessage(folderid, userContext, comment, notificationType);
			}
		}

		/// <summary>
		/// Stores an ExternalLink knowledge base item through knowledgeBaseORM instead of this
		/// service's Save, then queues an External Link Created notification when that type exists.
		/// </summary>
		public void AddLink(AbstractUserContext userContext, string entityFolderID, string name, string url, string description)
		{
			if (userContext == null)
				throw new ArgumentNullException("userContext");
			// Folder, name and URL must be non-empty; the description may be empty but not null.
			if (string.IsNullOrEmpty(entityFolderID))
				throw new ArgumentException("FolderId cannot be Null or Empty");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Name cannot be Null or Empty");
			if (string.IsNullOrEmpty(url))
				throw new ArgumentException("URL cannot be Null or Empty");
			if (description == null)
				throw new ArgumentNullException("description");

			log.Debug("Creating an ExternalLink ");

			ExternalLink externalLink = new ExternalLink();

			externalLink.EntityName = name;
			externalLink.Url = url;
			externalLink.EntityDescription = description;
			externalLink.EntityFolderID = entityFolderID;

			this.knowledgeBaseORM.Store(externalLink);

			var notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "External Link Created");
			if (notificationType != null)
			{
				var notificationMessage = new NotificationMessage();
				notificationMessage.Subject = $"'{externalLink.EntityName}' External Link has been created.";

				StringBuilder messageToSent = new StringBuilder();
				messageToSent.AppendLine("<html><body>");
				messageToSent.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
				messageToSent.Append(userContext.GetAccount().EmailAddress);
				messageToSent.Append("</span></p>");

				// The description section is left out when empty; otherwise only the inner body
				// HTML of the description is embedded, so it nests inside this message's own html
				// and body tags.
				if (!string.IsNullOrEmpty(externalLink.EntityDescription))
				{
					messageToSent.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");
					messageToSent.Append(StringUtils.GetBodyInnerHtml(externalLink.EntityDescription));
				}

				messageToSent.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
				// The folder is fetched here and again for FolderPath below, and its FullPath is
				// read without a null check.
				messageToSent.Append(FolderService.Instance.GetByID(userContext, externalLink.EntityFolderID).FullPath);
				messageToSent.Append("</span></p>");
				messageToSent.Append("</body></html>");
				notificationMessage.Text = messageToSent.ToString();
				// Links the notification to the stored link through its KnowledgeBaseItemID.
				notificationMessage.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(ExternalLink), externalLink.KnowledgeBaseItemID) };
				notificationMessage.FolderId = externalLink.EntityFolderID;
				notificationMessage.FolderPath = FolderService.Instance.GetByID(userContext, externalLink.EntityFolderID).FullPath;

				notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, externalLink.EntityFolderID);
				NotificationService.Instance.QueueNotification(userContext, notificationType.NotificationTypeID, externalLink.KnowledgeBaseItemID, externalLink.EntityFolderID, notificationMessage);
			}
		}

		/// <summary>
		/// Shared by the comment add methods. The subject combines the quoted comment name with the
		/// notification type's EntityName: a comment named Budget and a type named Comment Created
		/// give "'Budget' Comment Created". The message is queued under the comment ID and its
		/// folder.
		/// </summary>
		private void NotificationMessage(string folderid, AbstractUserContext userContext, Comment comment, NotificationType notificationType)
		{
			var notificationMessage = new NotificationMessage();
			notificationMessage.Subject = $"'{comment.CommentName}' {notificationType.EntityName}";
			StringBuilder messageToSent = new StringBuilder();
			messageToSent.AppendLine("<html><body>");
			messageToSent.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
			messageToSent.Append(userContext.GetAccount().EmailAddress);
			messageToSent.Append("</span></p>");

			// The title paragraph, like the description paragraph below, appears only when its
			// text is non-empty.
			if (!string.IsNullOrEmpty(comment.CommentName))
			{
				messageToSent.Append("<p><span style=\"font-weight:bold\">Comment Title: </span>");
				messageToSent.Append(comment.CommentName);
				messageToSent.Append("</p>");
			}

			if (!string.IsNullOrEmpty(comment.CommentDescription))
			{
				messageToSent.Append("<p><span style=\"font-weight:bold\">Description: </span>");
				messageToSent.Append(StringUtils.GetBodyInnerHtml(comment.CommentDescription));
				messageToSent.Append("</p>");
			}
			messageToSent.Append("</body></html>");
			notificationMessage.Text = messageToSent.ToString();
			notificationMessage.FolderId = folderid;
			// FolderPath reads the folder lookup result directly, so a missing folder throws here,
			// after the comment has already been saved.
			notificationMessage.FolderPath = FolderService.Instance.GetByID(userContext, folderid).FullPath;

			notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, folderid);
			notificationMessage.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(Comment), comment.CommentId) };
			// Queued with comment.EntityFolderID, which every caller in this class sets to
			// folderid before calling.
			NotificationService.Instance.QueueNotification(userContext, notificationType.NotificationTypeID, comment.CommentId, comment.EntityFolderID, notificationMessage);
		}

		/// <summary>
		/// Form callback for Comment with Document: it splits the form into a new comment plus its
		/// file and delegates to AddDocumentComment.
		/// </summary>
		private void _AddDocumentComment(AbstractUserContext userContext , string folderid, TitleDescriptionAndFile Info)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (userContext == null)
				throw new ArgumentNullException("userContext");
			if (Info == null)
				throw new ArgumentNullException("Info");

			string title = Info.Title;
			string description = Info.Description;

			Comment comment = CreateComment(title,description);
			AddDocumentComment(userContext, folderid, comment,Info.File);
		}

		public void AddQuickCommentWithSharing(AbstractUserContext userContext, string folderid, string description, string[] accountIds)
		{
			// The comment is saved and notified first, and mentioned accounts are handled
			// afterwards, so a failure while sharing leaves the comment stored.
			AddQuickComment(userContext, folderid, description);

			SendSharingNotification(userContext, folderid, accountIds, description);
		}

		public string AddCommentWithSharing(AbstractUserContext userContext, string folderid, Comment comment, string[] accountIds)
		{
			// Returns the ID of the saved comment; the comment description is the text the
			// mentioned users see.
			AddComment(userContext, folderid, comment);

			SendSharingNotification(userContext, folderid, accountIds, comment.CommentDescription);
			return comment.CommentId;
		}

		/// <summary>
		/// For each account ID, grants CanView and CanUse on the folder, then queues a User
		/// Mentioned notification addressed to that account when the type exists. A null array
		/// means there is no one to handle, and unknown IDs are logged and skipped so the remaining
		/// accounts are still processed.
		/// </summary>
		private static void SendSharingNotification(AbstractUserContext userContext, string folderid, string[] accountIds, string comment)
		{
			if(accountIds == null)
				return;

			foreach (var accountId in accountIds)
			{
				var account = AccountService.Instance.GetByID(userContext, accountId);
				if (account == null)
				{
					log.Warn($"Error sharing folder with a user because account with id = {accountId} could not be found.");
					continue;
				}

				// The permission is granted even when the User Mentioned notification type is not
				// defined.
				FolderService.Instance.AddAccountPermission(userContext, folderid, accountId, FolderPermission.CanView | FolderPermission.CanUse);

				// The notification type and the folder are looked up again for every account in
				// the loop.
				var notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "User Mentioned");
				if (notificationType != null)
				{
					var folder = FolderService.Instance.GetByID(userContext, folderid);
					var notificationMessage = new NotificationMessage();
					notificationMessage.Subject = "Mentioned in " + folder.FolderName;
					var messageToSent = new StringBuilder();
					messageToSent.AppendLine("<html><body>");
					messageToSent.Append("<p><span>You were mentioned in </span>'<span>");
					messageToSent.Append(folder);
					messageToSent.Append("</span>'</p>");
					messageToSent.Append("<p><span>Shared by: </span><span>");
					messageToSent.Append(userContext.GetAccount().EmailAddress);
					messageToSent.Append("</span></p>");
					messageToSent.Append("<p><span>Comment: </span><span>");
					messageToSent.Append(comment);
					messageToSent.Append("</span></p>");
					messageToSent.Append("</body></html>");
					notificationMessage.Text = messageToSent.ToString();
					notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, folderid);
					notificationMessage.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(Folder.Folder), folderid) };
					// Here the entity ID passed to QueueNotification is the mentioned accountId,
					// not a comment ID.
					NotificationService.Instance.QueueNotification(userContext, notificationType.NotificationTypeID, accountId, folderid, notificationMessage);
				}
			}
		}

		/// <summary>
		/// Add a comment with description only. preset a short title from the description text.
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="folderid"></param>
		/// <param name="description"></param>
		public void AddQuickComment(AbstractUserContext userContext, string folderid, string description)
		{
			if(folderid == null)
				throw new ArgumentNullException("folderid");
			if(userContext == null)
				throw new ArgumentNullException("userContext");
			if(description == null)
				throw new ArgumentNullException("description");

			if(IsDebugLog)
				log.Debug("Adding Comment with Description only");

			// The title is derived from the description: the HTML is converted to plain text and
			// cut at 252 characters plus " ...", at most 256 characters. For example, a
			// 300-character text becomes its first 252 characters followed by " ...", while a
			// 252-character text is kept whole.
			string name = null;
			const int MAX_TITLE_LENGTH = 252;
			var ascii = StringUtils.HtmlToAscii(description);
			if(ascii.Length > MAX_TITLE_LENGTH)
				name = string.Format("{0} ...", ascii.Substring(0,MAX_TITLE_LENGTH));
			else
				name = ascii;

			Comment comment = CreateComment(name, description);
			// Like AddComment, this forces user type and the folder, but it does not copy the
			// folder's State.
			comment.Type = CommentType.User;
			comment.EntityFolderID = folderid;

			Save(userContext,comment);

			var notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "Comment Created");
			if (notificationType != null)
			{
				NotificationMessage(folderid, userContext, comment, notificationType);
			}
		}
        /// <summary>
        /// Adds a system comment.
        /// </summary>
        /// <param name="usercontext"></param>
        /// <param name="folderid"></param>
        /// <param name="comment"></param>
        public void AddSystemComment(AbstractUserContext usercontext, string folderid, Comment comment)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (usercontext == null)
				throw new ArgumentNullException("usercontext");
			if (comment == null)
				throw new ArgumentNullException("comment");

			if(IsDebugLog)
				log.Debug("Adding System Comment");

			// System comments are always hidden and visible only to administrators, and no
			// notification is queued for them.
			comment.Type = CommentType.System;
			comment.AdministratorViewOnly = true;
			comment.Hidden = true;
			comment.EntityFolderID = folderid;
			Save(usercontext, comment);
		}

		/// <summary>
		/// Unpacks the title and description into a new comment and passes it to AddSystemComment.
		/// </summary>
		private void _AddSystemComment(AbstractUserContext userContext, string folderid, TitleAndDescription Info)
		{
			if (folderid == null)
				throw new ArgumentNullException("folderid");
			if (userContext == null)
				throw new ArgumentNullException("userContext");
			if (Info == null)
				throw new ArgumentNullException("Info");

			string title = Info.Title;
			string description = Info.Description;

			Comment comment = CreateComment(title, description);
			AddSystemComment(userContext, folderid, comment);
		}
	    /// <summary>
	    /// Add Audit Comment
	    /// </summary>
	    /// <param name="usercontext"></param>
	    /// <param name="entityId"></param>
	    /// <param name="comment"></param>
	    public void AddAuditComment(AbstractUserContext usercontext, string entityId, Comment comment)
		{
			if (entityId == null)
				throw new ArgumentNullException("entityId");
			if (usercontext == null)
				throw new ArgumentNullException("usercontext");
			if (comment == null)
				throw new ArgumentNullException("comment");

			ORM<Comment> orm = new ORM<Comment>();

			// The stored comment entityId is rewritten into a hidden, admin-only Audit record
			// whose description records the editor, the date, and the original name and
			// description. The new comment takes over the original's folder, creator, creation
			// date and extension data.
			Comment original = GetByID(usercontext, entityId);

			string originalName = original.EntityName;
	        string originalDescription = original.EntityDescription;

	        // For example, an original named Plan becomes "** AUDIT ** Plan"; the audit record is
	        // also marked DoNotIndexContent.
	        original.EntityName = "** AUDIT ** " + originalName;
			original.DoNotIndexContent = true;

            StringBuilder messageToSent = new StringBuilder();
            messageToSent.AppendLine("<html><body>");
            messageToSent.Append("<p><span>*****</span></p>");
            messageToSent.AppendFormat("<p><span> Comment Edited By : {0} On: {1} </span></p>"
                                , usercontext.GetAccount().EmailAddress, DateUtilities.Now().ToLongDateString());
            messageToSent.Append("<p><span>Original Comment Below.</span></p>");
            messageToSent.AppendFormat("<p><span>Name : {0}</span></p><p><span> Description : </span></p> {1}",
                                 originalName, StringUtils.GetBodyInnerHtml(originalDescription) );
            messageToSent.Append("<p><span>*****</span></p>");
            messageToSent.Append("</body></html>");

            original.CommentDescription = messageToSent.ToString();
            original.Type = CommentType.Audit;
			original.AdministratorViewOnly = true;
			original.Hidden = true;

		    comment.EntityFolderID = original.EntityFolderID;
            comment.Type = CommentType.User;
            // Copying the creator and the creation date makes the edited comment carry the
            // original author and date instead of the editor's.
            comment.CreatedBy = original.CreatedBy;
		    comment.CreatedOnDate = original.CreatedOnDate;
            // Extension data is copied only when the original has it, so a null there leaves the
            // comment's own value in place.
            if (original.ExtensionData != null)
            {
                comment.ExtensionData = original.ExtensionData;
            }

            // Both records are stored through a local ORM instead of Save, the edited comment
            // first and then the audit record, and no notification is queued.
            orm.Store(comment);
			orm.Store(original);
		}

        public override BaseActionType[] GetCreateMethods(TorveNor.ServiceLayer.Services.Folder.Folder folder, AbstractUserContext userContext)
		{
			List<BaseActionType> list = new List<BaseActionType>();
			// The base class's actions come first, followed by up to three comment actions.
			BaseActionType[] superActionNames = base.GetCreateMethods(folder, userContext);

			if(superActionNames != null)
				list.AddRange(superActionNames);

		    // Records this folder in the static folderId before the permission check runs.
		    folderId = folder.FolderID;
			// The permission is computed for the caller's account under the caller's context;
			// either the CanAdd bit or the CanAdministrate bit is enough for any of the actions
			// below.
			FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(userContext, folder.FolderID, userContext.GetAccount().AccountID);
            try
            {
				if ((permission & FolderPermission.CanAdd) == FolderPermission.CanAdd || (permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate)
				{
					// Each action is gated by its own CommentModuleSettings flag, and GetSettings
					// is called again for each check.
					if (CommentModuleSettings.GetSettings().ShowCommentAction) {
						// Add Comment is wired to _AddComment with an HTML title and description
						// form that requires a title.
						list.Add(new GetTitleAndDescriptionAction("Comment", "Adds default comment", "Add", new InvokeServiceParamMethod<TitleAndDescription>(_AddComment)
							, "Add Comment", null, new TitleAndDescription(), TextType.HTML)
						{
							SubCategory = "Entity",
							ActionAddsType = typeof(Comment),
							EnsureTitleNotEmpty = true,
							OkActionName = "SAVE",
							CancelActionName = null
						});
					}

					if (CommentModuleSettings.GetSettings().ShowDocumentAction)
					{
						// Comment with Document is wired to _AddDocumentComment and requires both
						// a file and a title.
						list.Add(new GetTitleDescriptionAndFileAction("Comment with Document", "Adds new comment with attached document", "Add", new InvokeServiceParamMethod<TitleDescriptionAndFile>(_AddDocumentComment)
							, " Add Comment with Document", null, new TitleDescriptionAndFile(), TextType.HTML)
						{
							ActionAddsType = typeof(Comment),
							EnsureFileNotEmpty = true,
							EnsureTitleNotEmpty = true,
							OkActionName = "ADD COMMENT",
							CancelActionName = null
						});
					}

					if (CommentModuleSettings.GetSettings().ShowQuickCommentAction)
					{
						// Quick Comment collects only an HTML description, which must be
						// non-empty; AddQuickComment derives the title from it.
						list.Add(new GetStringAction("Quick Comment", "Adds Comment with description only", "Add", new InvokeServiceParamMethod<string>(AddQuickComment)
							, "Add Quick Comment", "Description", null, GetTextType.HTMLText)
						{
							ActionAddsType = typeof(Comment),
							EnforceNotEmptyRule = true,
							OkActionName = "ADD COMMENT",
							CancelActionName = null
						});
					}
				}
			}
            catch (Exception e)
            {
                // Failures while building the actions are wrapped in LoggedException; errors from
                // the permission lookup above happen outside the try and propagate unwrapped.
                throw new LoggedException("Error adding GetCreateMethods for Comment", e);
            }

			return list.ToArray();
		}

        #endregion
        public void Initialize()
	    {
	        // This service's ORM is cast to DynamicORM to fetch and store the settings type. A
	        // default record named Comment Module Setting is created only when none is stored, so
	        // repeated calls add no duplicates.
	        var commentModuleSettings = ((DynamicORM)orm).Fetch(typeof(CommentModuleSettings), false, false);
	        if (commentModuleSettings.Length == 0)
	        {
	            var commentSettings = new CommentModuleSettings();
	            commentSettings.EntityName = "Comment Module Setting";
	            ((DynamicORM)orm).Store(commentSettings);
	        }
        }
    }
}
