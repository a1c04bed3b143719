/*
 * Module settings that hold ActiveMQ connection defaults and control the queue entities stored
 * through an ORM. Initialize registers the add and control actions and a name lookup for queue
 * export, then runs a full sync. SyncQueues always stops every queue and closes connections first.
 * It then either builds, registers and starts new queue implementations (full restart) or restarts
 * the ones already registered with MessagingService. AfterRead moves any queues still serialized
 * inside the settings record into their own stored entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apache.NMS;
using Apache.NMS.ActiveMQ;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Timers;
using System.Text;
using System.Net.Mail;
using TorveNor.Utilities;

namespace Decisions.ActiveMessageQueue
{
	public class ActiveMQSettings : AbstractModuleSettings, IInitializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Source of the queue list; each read of Queues runs a fresh fetch through it.
		/// </summary>
		ORM<ActiveMessageQueue> orm = new ORM<ActiveMessageQueue>();
		/// <summary>
		/// When a stored settings record still carries queues in this field, AfterRead stores each
		/// one as its own entity and then nulls the field.
		/// </summary>
		[ORMField(typeof(ORMXmlSerializedFieldConverter))]
		ActiveMessageQueue[] queues;

		[ORMField]
		[WritableValue]
		string server;

		[ORMField]
		[WritableValue]
		string failoverServer;

		[ORMField]
		[WritableValue]
		bool useFailOver = false;

		[ORMField]
        [WritableValue]
		bool useDefaultPort = true;

		[ORMField]
		[WritableValue]
		int portNumber;

		[ORMField]
		[WritableValue]
		string virtualHost;

		static Log log = new Log("Active MQ Settings");
		/// <summary>
		/// Fetches on every access, so callers that read it twice (StartQueues) query the store
		/// twice.
		/// </summary>
		internal ActiveMessageQueue[] Queues
		{
			get
			{
				return orm.Fetch();
			}
		}

		/// <summary>
		/// Read-only text shown in the editor; the setter discards any value so binding has
		/// somewhere to write.
		/// </summary>
		[PropertyClassification(0, "Message Queues", new string[] { "Settings" })]
		[ReadonlyEditor]
		[ExcludeInDescription]
		public string MovedMessage
		{
			get { return "Message queues can be found at System / Jobs and Events / Message Queues"; }
			set {}
		}

        
		[DataMember]
		[PropertyClassification(1, "Default Server IP or Name", new string[] { "Settings" })]
		public string Server
		{
			get { return server; }
			set { server = value; }
		}

		[DataMember]
		[PropertyClassification(2, "Use Failover with Connections", new string[] { "Settings" })]
		public bool UseFailover
		{
			get { return useFailOver; }
			set { useFailOver = value; }
		}
		[DataMember]
		[PropertyClassification(3, "Failover Server IP or Name", new string[] { "Settings" })]
		public string FailoverServer
		{
			get { return failoverServer; }
			set { failoverServer = value; }
		}

		/// <summary>
		/// Raises PropertyChanged because PortNumber's visibility depends on this value.
		/// </summary>
		[DataMember]
		[PropertyClassification(2, "Use Default Port (By Default)", new string[] { "Settings" })]
		public bool UseDefaultPort
		{
			get { return useDefaultPort; }
			set 
			{
				useDefaultPort = value;
				this.OnPropertyChanged("UseDefaultPort");
			}
		}
		/// <summary>
		/// Hidden while UseDefaultPort is true.
		/// </summary>
		[DataMember]
		[PropertyClassification(3, "Port", new string[] { "Settings" })]
        [BooleanPropertyHidden("UseDefaultPort", true)]
		public int PortNumber
		{
			get { return portNumber; }
			set { portNumber = value; }
		}

		[DataMember]
		[PropertyClassification(4, "Default Virtual Host", new string[] { "Settings" })]
		public string VirtualHost
		{
			get { return virtualHost; }
			set { virtualHost = value; }
		}

		[ORMField]
		[PropertyClassification(10, "Default User Name", new string[] { "Settings" })]
		public string DefaultUserName { get; set; }

		[ORMField]
		[PropertyClassification(11, "Default Password", new string[] { "Settings" }), PasswordText]
		public string DefaultPassword { get; set; }

		/// <summary>
		/// Offers the edit and queue-control actions only when the caller passes one of the three
		/// checks below; otherwise it returns an empty array, not null.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
            Account acc = userContext.GetAccount();
            // Permission is read under a system context, so the caller's own rights don't limit
            // the lookup itself.
            FolderPermission perm = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, acc.AccountID);
			if (perm.HasFlag(FolderPermission.CanView) || acc.GetUserRights<PortalAdministratorModuleRight>() != null || acc.IsAdministrator())
			{
				return new BaseActionType[]
				{
					new EditEntityAction(GetType(), "Edit", "Edit") { IsDefaultGridAction = true },
					new SimpleAction("Resync Queues", "Manage", SyncQueues),
					new SimpleAction("Test Queues", "Manage", TestQueues),
					new SimpleAction("Stop Queues", "Control", StopQueues),
					new SimpleAction("Start Queues", "Control", StartQueues),
					new SimpleAction("Disable Queues", "Control", DisableQueues),
					new SimpleAction("Enable Queues", "Control", EnableQueues)
				};
			}
			return new BaseActionType[] { };
		}

		/// <summary>
		/// Clears the disabled flag on each disabled queue, then syncs without a full restart, so
		/// only queues already registered with MessagingService are restarted.
		/// </summary>
		private void StartQueues()
		{
			foreach(ActiveMessageQueue queue in this.Queues)
			{
				if(queue.Disabled)
				{
					queue.ToggleDisableQueue();
				}
			}

			SyncQueues(Queues, false);
		}

		/// <summary>
		/// Stops each queue before closing the shared connections.
		/// </summary>
		private void StopQueues()
		{
			foreach (ActiveMessageQueue queue in this.Queues)
			{
				queue.StopQueue();
			}
			ActiveMQConnectionManager.CloseConnections();
		}

		/// <summary>
		/// Registers the create and control actions with the message-queue folder, registers
		/// FindActiveQueue for export, then does a full sync.
		/// </summary>
		public void Initialize()
		{
			// Sync uses the stored settings from the accessor rather than this instance.
			var settings = ModuleSettingsAccessor<ActiveMQSettings>.GetSettings();
			var act = new AddEntityAction(typeof(ActiveMessageQueue), "Add Active Queue", "Add Active Queue", "Add Active Queue") { DisplayType = ActionDisplayType.Secondary };
			MessageQueueFolderBehavior.RegisterMessageQueueCreateAction(act);
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Resync Queues", "Control", SyncQueues), "Active");
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Start Queues", "Control", StartQueues), "Active");
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Stop Queues", "Control", StopQueues), "Active");
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Test Queues", "Control", TestQueues), "Active");
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Disable Queues", "Control", DisableQueues), "Active");
			MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Enable Queues", "Control", EnableQueues), "Active");




			MessageQueueFlowRegistration.RegisterMessageQueueExport(FindActiveQueue);

			// Any sync failure, including the BusinessRuleException raised for failed queues, is
			// logged so initialization still completes.
			try
			{
				SyncQueues(settings.Queues, true);
			}

			catch(Exception ex)
			{
				log.Error(ex, "Could not initialize ActiveMQ queues. Messaging may not be functional currently.");
			}
		}

		/// <summary>
		/// Exact match on display_name; returns null when no queue has that name.
		/// </summary>
		internal IORMEntity FindActiveQueue(string name)
		{
			return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("display_name", QueryMatchType.Equals, name)}).FirstOrDefault();
		}

		public override void AfterRead()
		{
			base.AfterRead();
			if(this.queues != null)
			{
				foreach(ActiveMessageQueue amq in this.queues)
				{
					amq.Store();
				}

				this.queues = null;
				// Persists the settings with queues cleared, so the move runs only once per stored
				// record.
				base.Store();
			}
		}

		public void SyncQueues()
		{
			SyncQueues(Queues, true);
		}

		/// <summary>
		/// Lists the message count of each queue that has a registered implementation and silently
		/// skips the rest. The report goes back to the caller as a BusinessRuleException, so this
		/// method throws in every case, even when all queues are healthy.
		/// </summary>
		public void TestQueues()
		{
			var queues = ModuleSettingsAccessor<ActiveMQSettings>.GetSettings().Queues;
			StringBuilder response = new StringBuilder();
			if (queues.Length == 0)
				response.Append("No message queues configured.");
			else
			{
				foreach (ActiveMessageQueue amq in queues)
				{
					var q = MessagingService.GetQueueByName(amq.GetFullQueueName());
					// this should always be "connected" to a queue 
					if (q != null)
					{
						long count = q.MessageCount;
						response.AppendLine(string.Format("{0} has {1} messages.", amq.GetFullQueueName(), count));
					}
				}
			}
			throw new BusinessRuleException(response.ToString());
		}

		/// <summary>
		/// fullRestart true disposes and removes every registered implementation, then creates
		/// fresh ones. When it is false, the existing implementations are restarted in place.
		/// </summary>
		public void SyncQueues(ActiveMessageQueue[] queues, bool fullRestart)
		{
			log.Warn("Stopping all queues before restarting.");

			// Runs even when queues is null or empty; in that case connections are closed and
			// nothing is restarted.
			StopQueues();

			bool errors = false;
			if (queues != null && queues.Length > 0)
			{
				if (fullRestart)
				{
					log.Warn("Unregistering queues from messaging service.");
					foreach (ActiveMessageQueue amq in queues)
					{
						var curQueue = MessagingService.GetQueueByName(amq.GetFullQueueName());
						if (curQueue != null)
						{
							try
							{
								(curQueue as ActiveMessageQueueImpl).Dispose();
								MessagingService.RemoveQueue(amq.GetFullQueueName());
							}

							catch (Exception e)
							{
								log.Error(e, "Failure Removing Queue or Stopping Queue");
							}
						}
					}
				}

				log.Warn("Restarting queues");
				foreach (ActiveMessageQueue amq in queues)
				{
					// Disabled queues are skipped in both modes, so after a full restart they have
					// no registered implementation.
					if(amq.Disabled)
					{
						log.Debug("Not starting queue '" + amq.DisplayName + "': queue is disabled");
						continue;
					}
					if (fullRestart)
					{
						try
						{
							// Registered before Start so it can be looked up by name even if Start
							// throws.
							ActiveMessageQueueImpl q = new ActiveMessageQueueImpl(amq);
							MessagingService.AddQueue(q);
							q.Start();
						}
						catch (Exception e)
						{
							log.Error(e, "Failure starting queue.");
							errors = true;
						}
					}
					else
					{
						// restart the connection 
						try
						{
							// Queues with no registered implementation are left untouched here.
							var curQueue = MessagingService.GetQueueByName(amq.GetFullQueueName());
							if (curQueue != null)
								(curQueue as ActiveMessageQueueImpl)?.Restart();
						}
						catch (Exception e)
						{
							log.Error(e, "Failure restarting queue.");
							errors = true;
						}
					}
				}
				// Startup handlers are reinitialized after all queues are processed, before the
				// error check, so a partial failure still reaches them.
				new StartupMessageHandlers().Initialize();
				// Raised only after every queue was attempted; one failure doesn't stop the
				// others.
				if (errors)
					throw new BusinessRuleException("Some queues could not connect or failed.  Please check logs for more information.");
			}
		}

		/// <summary>
		/// Only flips the stored flag; running queues keep running until the next stop or sync.
		/// </summary>
		public void DisableQueues()
		{
			foreach (var queue in Queues)
			{
				if (!queue.Disabled)
				{
					queue.ToggleDisableQueue();
				}
			}
		}

		/// <summary>
		/// Only flips the flag; StartQueues also does the restart.
		/// </summary>
		public void EnableQueues()
		{
			foreach (var queue in Queues)
			{
				if (queue.Disabled)
				{
					queue.ToggleDisableQueue();
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Takes no copy of the handler, so the null check and the call read the event field
		/// separately.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
