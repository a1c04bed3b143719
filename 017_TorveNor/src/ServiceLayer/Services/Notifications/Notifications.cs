/*
 * Holds two ways of sending notifications. NotificationJob is a scheduled item that records one
 * delivery request: recipients, message and a NotificationJobType. When run, it dispatches to the
 * matching NotificationService method under a new SystemUserContext. PersistentNotificationJob is
 * the same job with IPersistentThreadJob added. SendNotificationStep is a flow step that reads
 * Subject and Message from its input. It sends them to the groups and accounts set on the step and
 * to any account or group IDs passed in, then always ends on the Done outcome.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Net.Mail;

namespace TorveNor.ServiceLayer.Services.Notifications
{
	/// <summary>
	/// Adds only the IPersistentThreadJob interface; all fields and behaviour come from
	/// NotificationJob.
	/// </summary>
	[Writable]
	public class PersistentNotificationJob : NotificationJob, IPersistentThreadJob
	{
		public PersistentNotificationJob()
		{
		}
	}
	[Writable]
	public class NotificationJob : IScheduledItem, IThreadJob
	{
		/// <summary>
		/// Assigned a new sequential GUID when the job is constructed; Id exposes it to the
		/// scheduler.
		/// </summary>
		[WritableValue]
		private string id = SequentialGuid.NewGuid().ToString();

		public NotificationJob()
		{
		}

		/// <summary>
		/// Chooses which of the fields below RunScheduledItem reads; the other fields are ignored
		/// for that job.
		/// </summary>
		public NotificationJobType JobType { 
			get
			{
				return this.jobType;
			}
			set
			{
				this.jobType = value;
			}
		}

		[WritableValue]
		private NotificationJobType jobType;

		public string EntityID { 
			get
			{
				return this.entityID;
			}
			set
			{
				this.entityID = value;
			}
		}
		public string EntityFolderID { 
			get
			{
				return this.entityFolderID;
			}
			set
			{
				this.entityFolderID = value;
			}
		}
		public NotificationMessage Message { 
			get
			{
				return this.message;
			}
			set
			{
				this.message = value;
			}
		}

		public NotificationCommunicationType CommunicationType { 
			get
			{
				return this.communicationType;
			}
			set
			{
				this.communicationType = value;
			}
		}

		public GroupIdentifierType GroupIdentifierType { 
			get
			{
				return this.groupIdentifierType;
			}
			set
			{
				this.groupIdentifierType = value;
			}
		}

		public UserIdentifierType UserIndentifierType { 
			get
			{
				return this.userIndentifierType;
			}
			set
			{
				this.userIndentifierType = value;
			}
		}

		public string GroupID { 
			get
			{
				return this.groupID;
			}
			set
			{
				this.groupID = value;
			}
		}

		public string[] Emails { 
			get
			{
				return this.emails;
			}
			set
			{
				this.emails = value;
			}
		}


		public string[] AccountIDs { 
			get
			{
				return this.accountIDs;
			}
			set
			{
				this.accountIDs = value;
			}
		}

		public string NotificationTypeID { 
			get
			{
				return this.notificationTypeID;
			}
			set
			{
				this.notificationTypeID = value;
			}
		}

		[WritableValue]
		private NotificationMessage message;

		[WritableValue]
		private NotificationCommunicationType communicationType;

		[WritableValue]
		private GroupIdentifierType groupIdentifierType;

		[WritableValue]
		private UserIdentifierType userIndentifierType;

		[WritableValue]
		private string groupID;

		[WritableValue]
		private string[] emails;

		[WritableValue]
		private string[] accountIDs;

		[WritableValue]
		private string notificationTypeID;

		[WritableValue]
		private string entityID;

		[WritableValue]
		private string entityFolderID;

		#region IScheduledItem Members

		public string ShortTypeName
		{
			get { return "Notification Job"; }
		}

		/// <summary>
		/// Gets the ID of the scheduled item. This is what the system uses to find what item to run in the thredpool.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		public void Run()
		{
			this.RunScheduledItem();
		}

		public string LeaseId { get; set; }
		#endregion

		#region IScheduledItem Members

		/// <summary>
		/// Always true, for every job instance.
		/// </summary>
		public bool IsHidden
		{
			get { return true; }
		}

		/// <summary>
		/// Each case reads only its own fields; for example, NotifyToEmail uses emails and message
		/// and ignores accountIDs and groupID. A JobType not listed here sends nothing and raises
		/// no error.
		/// </summary>
		public void RunScheduledItem()
		{
			switch(this.JobType)
			{
				case NotificationJobType.Notify:
					// Only this case passes the notification type, entity and folder IDs, so they
					// matter only for Notify jobs.
					NotificationService.Instance.SendNotification(new SystemUserContext(), this.notificationTypeID, this.entityID, this.entityFolderID, this.message);
					break;
				case NotificationJobType.NotifyToAccount:
					// Only the first account ID is used, and a null or empty array sends nothing;
					// for example, {"a","b"} notifies only "a".
					if (this.accountIDs != null && this.accountIDs.Length > 0)
						NotificationService.Instance.SendNotificationToAccount(
							new SystemUserContext(), this.accountIDs[0], this.userIndentifierType, this.communicationType, this.message);
					break;
				case NotificationJobType.NotifyToAccounts:
					// The whole accountIDs array is passed on, including every entry after the
					// first.
					NotificationService.Instance.SendNotificationToAccounts(
                        new SystemUserContext(), this.accountIDs, this.userIndentifierType, this.communicationType, this.message);
					break;
				case NotificationJobType.NotifyToEmail:
					NotificationService.Instance.SendNotificationToEmail(new SystemUserContext(), this.emails, this.message);
					break;
				case NotificationJobType.NotifyToGroup:
					NotificationService.Instance.SendNotificationToGroup(new SystemUserContext(), this.groupID, this.groupIdentifierType, this.communicationType, this.message);
					break;
			}
		}

		#endregion
	}
	/// <summary>
	/// The attributes register the class as a flow step under the Communication and Notification
	/// categories.
	/// </summary>
	[AutoRegisterStep("Send Notification To Accounts and Groups", new string[] { "Communication", "Notification" })]
	[ShapeImageAndColorProvider(null, "flow step images|communication.svg")]
	[Writable]
	public class SendNotificationStep : ISyncStep, IDataProducer, IDataConsumer
	{
		// New steps notify by PopUp until NotificationType is changed.
		[WritableValue]
		private NotificationCommunicationType types = NotificationCommunicationType.PopUp;
		// Input key that GetAccountsAndGroups looks up and that InputData declares.
		private const string INPUT_ACCOUNTS_AND_GROUPS = "Accounts and Groups";

		[WritableValue]
		private string[] notifyGroup;
		[WritableValue]
		private string[] assignToUser;

		#region Steps Properties
		[PropertyClassification(new string[] { "Notify To" })]
		[SelectGroupsEditor]
		public string[] NotifyGroup
		{
			get
			{
				return this.notifyGroup;
			}
			set
			{
				this.notifyGroup = value;
			}
		}

		// Entries are sent as email addresses (UserIdentifierType.EmailAddress), not as account
		// IDs.
		[PropertyClassification(new string[] { "Notify To" })]
		[SelectAccountsEditor]
		public string[] NotifyUser
		{
			get
			{
				return this.assignToUser;
			}
			set
			{
				this.assignToUser = value;
			}
		}

		[PropertyClassification(new string[] { "Notify To" })]
		public NotificationCommunicationType NotificationType
		{
			get
			{
                return this.types;
			}
			set
			{
				this.types = value;
			}
		}

		#endregion

		#region Methods Implementation
		public TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// The string is the name of the output.
				return new TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] { new TorveNor.Design.Flow.Mapping.OutcomeScenarioData("Done") };

			}
		}

		// Recipients come from three sources in order: configured groups by name, configured users
		// by email, then account and group IDs from the input. There is no de-duplication, so a
		// recipient reached twice gets two notifications. Each message is built fresh from
		// data.Data, where "as string" yields null for a non-string value.
		public TorveNor.Design.Flow.ResultData Run(StepStartData data)
		{
			if(this.notifyGroup != null && this.notifyGroup.Length > 0)
			{
				foreach(string groupname in this.notifyGroup)
				{
					NotificationService.Instance.SendNotificationToGroup(new SystemUserContext(), groupname, GroupIdentifierType.GroupName, this.NotificationType, 
						new NotificationMessage(data.Data["Subject"] as string, data.Data["Message"] as string));
				}
			}
			
			// get user 
			if(this.NotifyUser != null && this.NotifyUser.Length > 0)
			{
				foreach(string username in this.NotifyUser)
				{
					NotificationService.Instance.SendNotificationToAccount(new SystemUserContext(), username,UserIdentifierType.EmailAddress, this.NotificationType, 
                        new NotificationMessage(data.Data["Subject"] as string, data.Data["Message"] as string));
				}
			}

			// Null when the input key is absent, so this third source is then skipped.
			string[] accountIdsToCheck = this.GetAccountsAndGroups(data);

			if(accountIdsToCheck != null && accountIdsToCheck.Length > 0)
			{
				// A null lookup result is skipped, and null account or group arrays are replaced
				// with empty ones; resolved accounts are notified by email address and groups by
				// name.
				var accountAndGroups = AccountService.Instance.GetAccountAndGroupInfo(new SystemUserContext(), accountIdsToCheck);
				if(accountAndGroups != null)
				{
					foreach(Account a in accountAndGroups.AccountsInfo ?? new Account[0])
					{
						NotificationService.Instance.SendNotificationToAccount(new SystemUserContext(), a.EmailAddress, UserIdentifierType.EmailAddress, 
							this.NotificationType, new NotificationMessage(data.Data["Subject"] as string, data.Data["Message"] as string));
					}
					foreach(Group g in accountAndGroups.GroupInfo ?? new Group[0])
					{
						NotificationService.Instance.SendNotificationToGroup(new SystemUserContext(), g.EntityName, GroupIdentifierType.GroupName, 
							this.NotificationType, new NotificationMessage(data.Data["Subject"] as string, data.Data["Message"] as string));
					}
				}
			}
			// Always "Done", the single outcome declared in OutcomeScenarios, even when no
			// recipient was found.
			return new TorveNor.Design.Flow.ResultData("Done");
		}

		// The cast throws InvalidCastException if the input value is present but is not a string
		// array.
		private string[] GetAccountsAndGroups(StepStartData data)
		{
			if(data.Data.ContainsKey(INPUT_ACCOUNTS_AND_GROUPS))
			{
				return (string[])data.Data[INPUT_ACCOUNTS_AND_GROUPS];
			}
			return null;
		}

		// Declares Subject, Message and the accounts-and-groups input; the three extra flags apply
		// only to the last one.
		public DataDescription[] InputData
		{
			get
			{
				return new DataDescription[] 
				{
					new DataDescription(new QuameVex(typeof(string)), "Subject"),
					new DataDescription(new QuameVex(typeof(string)), "Message"),
                    new DataDescription(new QuameVex(typeof(string)), INPUT_ACCOUNTS_AND_GROUPS, true, true, true)
				};
			}
		}
		#endregion
	}
}
