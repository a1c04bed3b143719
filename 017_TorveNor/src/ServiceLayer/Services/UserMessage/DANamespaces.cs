/*
 * Defines a user message stored in a folder, a read-only view of one, and a reply variant with
 * extra options. Recipients are edited as group names and account email addresses. Setters resolve
 * these into ORM one-to-many recipient rows, and getters rebuild the names from those rows on
 * first read and cache them. Subject maps onto the inherited entity name, and three body
 * properties share one stored field that BodyType switches between HTML and plain text. Changes
 * raise PropertyChanged so editors can refresh linked properties, and GetActions offers view and
 * reply actions.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Groups;

namespace TorveNor.ServiceLayer.Services.UserMessage
{
	[ORMEntity("user_message")]
	[Design.ConfigurationStorage.Attributes.Writable]
	[ServiceLayer.Utilities.Exportable]
	public class UserMessage : AbstractFolderEntity, IValidationSource, INotifyPropertyChanged, IPlatformEntityActionFilter
	{
		/// <summary>
		/// Sender account id, persisted through KeyFieldConverter.
		/// </summary>
		[Design.ConfigurationStorage.Attributes.WritableValue]
		[ORMField("from_user_id", typeof(KeyFieldConverter))]
		private string fromUserId;
		/// <summary>
		/// Cached sender email, filled lazily by From and cleared whenever FromUserId changes.
		/// </summary>
		private string from;

		/// <summary>
		/// Account and group lookups in this class run under this system context, not the caller's.
		/// </summary>
		private SystemUserContext system = new SystemUserContext();

		/// <summary>
		/// Cached recipient names; null means they have not yet been built from the relationship
		/// rows.
		/// </summary>
		private string[] toGroups;
		private string[] toAccounts;

		/// <summary>
		/// Direct recipients are stored as child rows linked by user_message_id and configured with
		/// CascadingDelete and DeleteOrphans.
		/// </summary>
		private ORMOneToManyRelationship<UserMessageUserRecipient> ormUsers = new ORMOneToManyRelationship<UserMessageUserRecipient>("user_message_id", false)
		{
			CascadingDelete = true,
			DeleteOrphans = true
		};


		/// <summary>
		/// Group recipients, configured the same way as the user recipients.
		/// </summary>
		private ORMOneToManyRelationship<UserMessageGroupRecipient> ormGroups = new ORMOneToManyRelationship<UserMessageGroupRecipient>("user_message_id", false)
		{
			CascadingDelete = true,
			DeleteOrphans = true
		};

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyHidden]
		[ORMPrimaryKeyField]
		public string Id { get; set; }

		[PropertyHidden]
		public string FromUserId
		{
			get
			{
				return fromUserId;
			}
			set
			{
				// Only a real change clears the cached email, so From looks up the account again
				// on its next read.
				if (fromUserId != value)
				{
					fromUserId = value;
					from = null;
				}
			}
		}

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(1, "From", "Message")]
		[TorveNor.Design.Properties.Attributes.ReadonlyEditor]
		public string From
		{
			get
			{
				if (fromUserId == null)
				{
					return null;
				}

				// The lookup runs once per cached value; if the account is missing, from stays
				// null and the lookup repeats on the next read.
				if (from == null)
				{
					Services.Accounts.Account account = Services.Accounts.AccountService.Instance.GetByID(system, fromUserId);
					if (account != null)
					{
						from = account.EmailAddress;
					}
				}
				return from;
			}
			// Assignments are ignored; the sender changes only through FromUserId.
			set
			{
				
			}
		}
		
		[Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.Attributes.SelectGroupsEditor]
		[PropertyClassification(2, "To Groups", "Message")]
		public string[] ToGroups
        {
			get
            {
				// Built once from the stored rows; groups that no longer resolve are left out, so
				// the list can be shorter than the rows.
				if (toGroups == null)
				{
					List<string> groups = new List<string>();
					foreach (UserMessageGroupRecipient groupRecipient in ormGroups.Items)
					{
						Group group = GroupService.Instance.GetByID(system, groupRecipient.GroupId);
						if (group != null)
						{
							groups.Add(group.EntityName);
						}
					}
					toGroups = groups.ToArray();
				}
				return toGroups;
            }
			set
			{
				// Null becomes an empty array. Names without a matching group stay in the cached
				// array but get no recipient row, so they are gone after a reload.
				toGroups = value ?? new string[] { };
				List <UserMessageGroupRecipient> users = new List<UserMessageGroupRecipient>();
				foreach (string g in toGroups)
                {
					Group group = GroupService.Instance.GetByGroupName(system, g);
					if (group != null)
					{
						users.Add(new UserMessageGroupRecipient(){GroupId = group.GroupId});
					}
				}
				// Assigning Items replaces the whole recipient set rather than merging into it.
				ormGroups.Items = users.ToArray();
				// Both recipient properties are announced; validation reads them together, so a
				// change in one can clear an issue on the other.
				OnPropertyChanged("ToGroups");
				OnPropertyChanged("ToAccounts");
			}
        }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.Attributes.SelectAccountsEditor]
		[PropertyClassification(3, "To Users", "Message")]
		public string[] ToAccounts
		{
			get
			{
				// Same lazy build as ToGroups, using each recipient account's email; accounts that
				// cannot be found are skipped.
				if (toAccounts == null)
				{
					List<string> accounts = new List<string>();
					foreach (UserMessageUserRecipient userRecipient in ormUsers.Items)
					{
						Services.Accounts.Account account = Services.Accounts.AccountService.Instance.GetByID(system, userRecipient.AccountId);
						if (account != null)
						{
							accounts.Add(account.EmailAddress);
						}
					}
					toAccounts = accounts.ToArray();
				}
				return toAccounts;
			}
			set
			{
				// Emails with no matching account get no stored row but stay in the cached array
				// until reload.
				toAccounts = value ?? new string[] { };
				List<UserMessageUserRecipient> users = new List<UserMessageUserRecipient>();
				foreach (string email in toAccounts)
				{
					Services.Accounts.Account account = Services.Accounts.AccountService.Instance.GetByEmail(system, email);
					if (account != null)
					{
						users.Add(new UserMessageUserRecipient(){AccountId = account.AccountID});
					}
				}
				ormUsers.Items = users.ToArray();
				OnPropertyChanged("ToAccounts");
				OnPropertyChanged("ToGroups");
			}
		}




		/// <summary>
		/// Hidden in the editor; Subject shows the same value under its own label.
		/// </summary>
		[PropertyHidden]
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
		/// Subject and EntityName read and write one stored value.
		/// </summary>
		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(4, "Subject", "Message")]
		public string Subject
		{
			get
			{
				return base.EntityName;
			}
			set
			{
				base.EntityName = value;
				OnPropertyChanged("Subject");
			}
		}




		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(5, "Type", "Message")]
		public UserMessageBodyType BodyType
		{
			get
			{
				return bodyType;
			}
			set
			{
				// The body is converted only when the type actually changes. Example: Text to HTML
				// passes body through AsciiToHtml, HTML to Text through HtmlToAscii, and setting
				// the same type again converts nothing.
				if (bodyType != value)
				{
					if (value == UserMessageBodyType.HTML)
					{
						body = StringUtils.AsciiToHtml(body);
					}
					else
					{
						body = StringUtils.HtmlToAscii(body);
					}
				}
				// HtmlBody and TextBody are announced too, because their PropertyHiddenByValue
				// attributes key on BodyType.
				bodyType = value;
				OnPropertyChanged("BodyType");
				OnPropertyChanged("HtmlBody");
				OnPropertyChanged("TextBody");
			}
		}

		[ORMField]
		private UserMessageBodyType bodyType;

		/// <summary>
		/// Body, HtmlBody and TextBody all read and write the single body field; the two
		/// editor-facing ones differ only in editor and in the flag paired with BodyType for
		/// hiding.
		/// </summary>
		[PropertyHidden]
		public string Body
		{
			get
			{
				return body;
			}
			set
			{
				body = value;
				OnPropertyChanged("Body");
			}
		}

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(6, "Body", "Message")]
		[Design.Properties.Attributes.RichTextInputEditor]
		[PropertyHiddenByValue("BodyType", UserMessageBodyType.HTML, false)]
		public string HtmlBody
		{
			get
			{
				return body;
			}
			set
			{
				Body = value;
				OnPropertyChanged("HtmlBody");
			}
		}

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(7, "Body", "Message")]
		[LongTextPropertyEditorAttribute]
		[PropertyHiddenByValue("BodyType", UserMessageBodyType.HTML, true)]
		public string TextBody
		{
			get
			{
				return body;
			}
			set
			{
				Body = value;
				OnPropertyChanged("TextBody");
			}
		}

		[ORMField(typeof(Data.ORMapper.TextFieldConverter))]
		private string body;

		[PropertyHidden]
		[ORMField]
		public string OriginalMessageId { get; set; }

		[PropertyHidden]
		[ORMField]
		public string MessageThreadId { get; set; }

		[PropertyHidden]
		[ORMField]
		public long MessageThreadNumber { get; set; }

		[PropertyHidden]
		[ORMField]
		public UserMessageStatus Status { get; set; }

		[PropertyHidden]
		[ORMField]
		public UserMessageDirection Direction { get; set; }

		[PropertyHidden]
		public Document.Document[] Attachments { get; set; }

		/// <summary>
		/// The types filter is not consulted; every message offers the same two actions.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			{
				// The view action edits a UserMessageReadonly snapshot and gets no save callback,
				// so confirming it stores nothing.
				actions.Add(new ServiceLayer.Actions.Common.EditObjectAction(typeof(UserMessageReadonly), "View Message", "View message", "Message", () =>
				{
					return new UserMessageReadonly(this);
				}, null)
				{
					OkActionName = "DONE",
					CancelActionName = null
				});
				// The reply action opens a new reply message and passes it to SendReply when
				// confirmed.
				actions.Add(new ServiceLayer.Actions.Common.EditObjectAction(typeof(UserMessage), "Reply", "Reply to this message", "Message", () =>
				{
					return GetReplyMessage(userContext);
				}, SendReply)
				{
					OkActionName = "REPLY",
					CancelActionName = null
				});
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Builds, but does not store, a reply from the current user.
		/// </summary>
		private object GetReplyMessage(AbstractUserContext userContext)
		{
			UserMessage message = new UserMessage();
			Account account = userContext.GetAccount();
			message.FromUserId = account.AccountID;
			message.ToGroups = ToGroups;
			// Recipients are the original direct recipients plus the original sender, minus the
			// replier's own email; List.Remove drops only the first match.
			List<string> toAccounts = new List<string>(ToAccounts);
			toAccounts.Add(From);
			toAccounts.Remove(account.EmailAddress);
			message.ToAccounts = toAccounts.ToArray();
			// The check is case-sensitive: "Re: Hi" is kept, while "RE: Hi" becomes "Re: RE: Hi".
			if (Subject.StartsWith("Re:"))
			{
				message.Subject = Subject;
			}
			else
			{
				message.Subject = "Re: " + Subject;
			}
			// Linking to the original and copying its thread id keeps the reply in that thread
			// when CreateMessage numbers it.
			message.OriginalMessageId = Id;
			message.MessageThreadId = MessageThreadId;
			message.Direction = UserMessageDirection.Outgoing;
			return message;
		}
		private void SendReply(AbstractUserContext userContext, object o)
		{
			UserMessage message = (UserMessage)o;
			UserMessageService.Instance.CreateMessage(userContext, message);
		}

		/// <summary>
		/// Reading ToAccounts and ToGroups here can trigger account and group lookups on first
		/// read.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			
			// Both properties get the same fatal issue, so the error shows on each recipient
			// editor.
			if (ToAccounts.Length == 0 && ToGroups.Length == 0)
			{
				issues.Add(new ValidationIssue(this, "Select recipient", null, BreakLevel.Fatal, "ToAccounts"));
				issues.Add(new ValidationIssue(this, "Select recipient", null, BreakLevel.Fatal, "ToGroups"));
			}
			if (String.IsNullOrWhiteSpace(Subject))
			{
				issues.Add(new ValidationIssue(this, "Subject cannot be empty", null, BreakLevel.Fatal, "Subject"));
			}
			string e;
			string name;
			if (BodyType == UserMessageBodyType.Text)
			{
				e = Body;
				name = "TextBody";
			}
			else
			{
				// HTML bodies are reduced to text with HtmlToAscii before the blank check, and an
				// empty body only raises a warning.
				e = StringUtils.HtmlToAscii(Body);
				name = "HtmlBody";
			}
			if (String.IsNullOrWhiteSpace(e))
			{
				issues.Add(new ValidationIssue(this, "Body is empty", null, BreakLevel.Warning, name));
			}
			return issues.ToArray();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

        /// <summary>
        /// Hides the generic delete actions. An action is suppressed only when its category is
        /// Manage, its group is Delete Entities and its name starts with Delete; every other action
        /// is shown.
        /// </summary>
        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
			if (action.Name != null && action.Category == "Manage" && action.ActionGroupName == "Delete Entities" && action.Name.StartsWith("Delete"))
			{
				return false;
			}
			return true;
        }
    }

	/// <summary>
	/// Flat snapshot of a message for read-only display.
	/// </summary>
	public class UserMessageReadonly
	{
		public UserMessageReadonly()
		{
		}

		/// <summary>
		/// Recipient arrays are joined with ", ", and the body always passes through HtmlToAscii
		/// whatever its BodyType.
		/// </summary>
		public UserMessageReadonly(UserMessage u)
		{
			From = u.From;
			ToGroups = String.Join(", ", u.ToGroups);
			ToAccounts = String.Join(", ", u.ToAccounts);
			Subject = u.Subject;
			Body = StringUtils.HtmlToAscii(u.Body);
		}

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(1, "From", "Message")]
		[Design.Properties.Attributes.ReadonlyEditor]
		public string From { get; set; }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(2, "To Groups", "Message")]
		[Design.Properties.Attributes.ReadonlyEditor]
		public string ToGroups { get; set; }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(3, "To Users", "Message")]
		[Design.Properties.Attributes.ReadonlyEditor]
		public string ToAccounts { get; set; }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(4, "Subject", "Message")]
		[Design.Properties.Attributes.ReadonlyEditor]
		public string Subject { get; set; }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(6, "Body", "Message")]
		[LongTextPropertyEditorAttribute]
		public string Body { get; set; }
	}

	/// <summary>
	/// Reply form that adds two editable options to UserMessage; nothing shown here acts on them.
	/// </summary>
	[Design.ConfigurationStorage.Attributes.Writable]
	[ServiceLayer.Utilities.Exportable]
	public class UserMessageReply : UserMessage
	{
		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(8, "Include Original Message in Reply", "Message")]
		public bool IncludeOriginalMessageInReply { get; set; }

		[Design.ConfigurationStorage.Attributes.WritableValue]
		[PropertyClassification(9, "Original Message Body", "Message")]
		[PropertyEditor("Silverdark.Editors.DisplayStringEditor, Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DisplayStringEditor")]
		public string OriginalMessageBody { get; set; }
	}
}
